/*
 * Lists the control's servers and, for one chosen server, delivers its camera list as a
 * CamerasDescription once it is connected. CamerasListSubscribe and ManuallyAddHost either report
 * at once or mark the server as awaited in _waitingServer and _waitingHost; ServerStateChanged
 * then reports ServerConnected or ServerDisconnected and clears the wait. Both sides change that
 * state under lockObj. CamerasDescription and ServersDescription are snapshots mapping camera
 * names to indexes and server names to hosts.
 */
using System;
using System.Collections;
using Domination;

namespace Alrelin.DominationWrapper
{
    public class MyServerManager
    {
        private IDominationControl _domControl;
        private IServersManager2 _serverManager;

        /// <summary>
        /// Список хостов. Нужен для того, чтобы добавлять сервер
        /// только 1 раз (а он иногда дублировался в домиате).
        /// </summary>
        private ArrayList _hostList;

        private object lockObj;

        /// <summary>
        /// Ждём ли мы соединения с сервером для получения списка камер.
        /// </summary>
        private bool _waitingServer;
        /// <summary>
        /// Хост сервера. Проверка на null не катит, т.к. вначале хост всегда равен null.
        /// (происходит преобразование).
        /// </summary>
        private HOST _waitingHost;

        public event CamerasDescriptionDelegate ServerConnected;
        public event VoidDelegate ServersListChanged;
        public event VoidDelegate ServerDisconnected;
        public event VoidDelegate ServerConnecting;

        /// <summary>
        /// Список известных серверов.
        /// </summary>
        public ServersDescription GetServersList()
        {
            return new ServersDescription(_serverManager);
        }

        /// <summary>
        /// Пытаемся соедениться с сервером для получения списка камер.
        /// </summary>
        public void CamerasListSubscribe(HOST host)
        {
            // Only a null ip is rejected; an empty one simply finds no match. A host absent from
            // the manager's Servers list raises no event.
            if (host.ip == null)
                return;
            IEnumerator servers = _serverManager.Servers;
            while (servers.MoveNext())
            {
                ServerState server = (ServerState)servers.Current;
                if (server.Server.ip == host.ip && server.Server.port == host.port)
                {
                    lock (lockObj)
                    {
                        switch (server.State)
                        {
                            case ConnectionState.Connected: // Уже подключен.
                                _waitingServer = false;
                                IServer serv;
                                // addServer2 supplies the IServer whose cameras are listed.
                                serv = _serverManager.addServer2(server.Server);
                                // No null check, unlike ServerStateChanged, so this throws if
                                // nobody subscribes.
                                ServerConnected(new CamerasDescription(serv));
                                break;
                            case ConnectionState.Connecting: // В процессе подключения.
                                _waitingServer = true;
                                _waitingHost = server.Server;
                                if (ServerConnecting != null)
                                    ServerConnecting();
                                break;
                            default: // Начинает подключаться сейчас (в поток из очереди)
                                _waitingServer = true;
                                _waitingHost = server.Server;
                                _serverManager.addServer(server.Server);
                                if (ServerConnecting != null)
                                    ServerConnecting();
                                break;
                        }
                    }
                    break;
                }
            }
        }

        void ServerStateChanged(ServerState server, ServerAction action)
        {
            if (action == ServerAction.Create && ServersListChanged != null)
                ServersListChanged();

            lock (lockObj)
            {
                // Events for any other server, or while nothing is awaited, only pass through to
                // AddHost.
                if (_waitingServer && _waitingHost.ip == server.Server.ip &&
                    _waitingHost.port == server.Server.port) // Подключились к серверу,
                {
                    if (action == ServerAction.ConnectionComplete)
                    {
                        IServer serv = _serverManager.addServer2(server.Server);
                        if (ServerConnected != null)
                            ServerConnected(new CamerasDescription(serv));
                        _waitingServer = false;
                    }
                    else if (action == ServerAction.Disconnect)
                    {
                        if (ServerDisconnected != null)
                            ServerDisconnected();
                        _waitingServer = false;
                    }
                }
            }
            // Every reported server is recorded, outside the lock; only a new ip and port raises
            // ServersListChanged.
            AddHost(server.Server);
        }

        /// <summary>
        /// При ручном добавлении сервера принудительно его подключаем.
        /// </summary>
        public void ManuallyAddHost(HOST host)
        {
            lock (lockObj)
            {
                // addServer2 returns the server with its current state: if already connected
                // nothing is awaited, otherwise the host waits for ServerStateChanged.
                if (_serverManager.addServer2(host).State == ConnectionState.Connected)
                    _waitingServer = false;
                else
                {
                    _waitingServer = true;
                    _waitingHost = host;
                }
                AddHost(host);
            }
        }

        /// <summary>
        /// A host already present by ip and port returns silently; a new one raises
        /// ServersListChanged and is then appended.
        /// </summary>
        void AddHost(HOST host)
        {
            for (int i = 0, n = _hostList.Count; i < n; i++)
            {
                HOST h = (HOST)_hostList[i];
                if (h.ip == host.ip && h.port == host.port)
                    return;
            }
            if (ServersListChanged != null)
                ServersListChanged();
            _hostList.Add(host);
        }
    }

    //===============================================

    public class CamerasDescription
    {
        /// <summary>
        /// Parallel arrays: _names[i] is the camera at index _camIndexes[i] on _host.
        /// </summary>
        private string[] _names;
        private int[] _camIndexes;
        private HOST _host;

        public string[] Names
        {
            get { return _names; }
        }

        public HOST Host
        {
            get { return _host; }
        }

        /// <summary>
        /// Index of the first camera with this name, or -1, also when built from a null server.
        /// Example: names ["Gate","Hall"] with indexes [0,3]: "Hall" gives 3.
        /// </summary>
        public int GetCamIndex(string camName)
        {
            if (_camIndexes == null) return -1;
            for (int i = 0, n = _names.Length; i < n; i++)
            {
                if (_names[i] == camName)
                    return _camIndexes[i];
            }
            return -1;
        }

        public CamerasDescription(IServer server)
        {
            // A null server leaves both arrays null and the host default; Names then returns null.
            if (server == null)
            {
                _names = null;
                _camIndexes = null;
                return;
            }

            ArrayList names = new ArrayList(16);
            ArrayList camIndexes = new ArrayList(16);
            IEnumerator enumerator = server.Cameras;
            while (enumerator.MoveNext())
            {
                ICamera cameraDescription = (ICamera)enumerator.Current;
                names.Add(cameraDescription.Name);
                camIndexes.Add(cameraDescription.Index);
            }
            _names = (string[])names.ToArray(typeof(String));
            _camIndexes = (int[])camIndexes.ToArray(typeof(int));
            _host = server.Host;
        }
    }

    //===============================================

    public class ServersDescription
    {
        /// <summary>
        /// Parallel arrays: _names[i] labels _hosts[i].
        /// </summary>
        private string[] _names;
        private HOST[] _hosts;

        public string[] Names
        {
            get { return _names; }
        }

        /// <summary>
        /// Для Domination Client свойство содержит всего 1 элемент.
        /// </summary>
        public ServersDescription(IServersManager2 disp)
        {
            // First pass lists every known server under its HOST text; the second renames each
            // connected server to its own Name, matched by ip and port.
            ArrayList names = new ArrayList();
            ArrayList hosts = new ArrayList();

            IEnumerator servers = disp.Servers;
            while (servers.MoveNext())
            {
                ServerState ss = (ServerState)servers.Current;
                names.Add(ss.Server.ToString());
                hosts.Add(ss.Server);
            }

            servers = disp.ConnectedServers;
            while (servers.MoveNext())
            {
                IServer srv = (IServer)servers.Current;
                HOST h;
                for (int i = 0; i < hosts.Count; i++)
                {
                    h = (HOST)hosts[i];
                    if (h.ip == srv.Host.ip && h.port == srv.Host.port)
                    {
                        // Example: servers A and B known, only A connected with Name "Main": names
                        // become ["Main", B's HOST text].
                        names[i] = srv.Name;
                        break;
                    }
                }
            }
            _hosts = (HOST[])hosts.ToArray(typeof(HOST));
            _names = (string[])names.ToArray(typeof(String));
        }

        /// <summary>
        /// Returns the first host labelled with this name, or a default HOST when none matches.
        /// </summary>
        public HOST GetHost(string serverName)
        {
            if (_hosts == null) return new HOST();
            for (int i = 0, n = _names.Length; i < n; i++)
            {
                if (_names[i] == serverName)
                    return _hosts[i];
            }
            return new HOST();
        }

        /// <summary>
        /// Reverse lookup by ip and port; null when the host is unknown.
        /// </summary>
        public string GetHostName(HOST host)
        {
            if (_hosts == null) return null;
            for (int i = 0, n = _names.Length; i < n; i++)
            {
                if (_hosts[i].ip == host.ip && _hosts[i].port == host.port)
                    return _names[i];
            }
            return null;
        }

    }
}
