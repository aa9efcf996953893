/*
 * Follows the control's servers and fetches a server's macro list (its user events), so a caller
 * can receive it through MacrosCame or trigger a macro by name with RaiseEvent. A subscription
 * asks a connected server for its events at once, or starts or awaits the connection while
 * remembering the server in _waitingHost; ServerStateChanged finishes the request when that server
 * connects. Replies are handled in _miscUtils_UserEventsRecieved, which both delivers the list and
 * completes a RaiseEvent waiting for it. lockObj guards the waiting-host state, _syncMacrosDescr
 * the cached description and the pending event.
 */
using System;
using System.Collections;
using Alrelin.AppFramework.Core.Lock;
using Domination;

namespace Alrelin.DominationWrapper
{
    public class MacrosManager
    {
        private IDominationControl _domControl;
        private IServersManager2 _serverManager;
        private IMiscUtils _miscUtils;
        
        /// <summary>
        /// Every ip and port seen, kept only to raise ServersListChanged once per new host.
        /// </summary>
        private ArrayList _hostList;

        private NamedObject lockObj;

        /// <summary>
        /// Server whose connection is awaited; a null ip means none.
        /// </summary>
        private HOST _waitingHost;
        /// <summary>
        /// Server whose user-event reply goes to MacrosCame.
        /// </summary>
        private HOST _waitingMacrosHost;

        /// <summary>
        /// Macro list built for the last pending RaiseEvent, reused when the next RaiseEvent
        /// targets the same host.
        /// </summary>
        private MacrosDescription _currentDescription;
        /// <summary>
        /// Name and server of a RaiseEvent that waits for that server's macro list.
        /// </summary>
        private string _need_RaiseEventName;
        private HOST _need_RaiseEventServer;

        private NamedObject _syncMacrosDescr;

        public event VoidDelegate ServerConnected;
        public event VoidDelegate ServersListChanged;
        public event VoidDelegate ServerDisconnected;
        public event VoidDelegate ServerConnecting;
        public event MacrosDescriptionCameHandler MacrosCame;

        /// <summary>
        /// Works over the control's server manager and utilities: follows the servers' state and
        /// receives the servers' macro lists.
        /// </summary>
        public MacrosManager(IDominationControl domControl)
        {
            _domControl = domControl;
            _serverManager = (IServersManager2)domControl.ServersManager;
            _miscUtils = domControl.MiscUtils;
            _hostList = new ArrayList();
            lockObj = new NamedObject("синхронизация MacrosManager");
            _syncMacrosDescr = new NamedObject("синхронизация MacrosManager.MacrosDescription");
            _serverManager.ServerStateChanged += ServerStateChanged;
            _miscUtils.UserEventsRecieved += _miscUtils_UserEventsRecieved;
        }

        public ServersDescription GetServersList()
        {
            return new ServersDescription(_serverManager);
        }

        public void MacrosListSubscribe(HOST host)
        {
            // A null or empty ip does nothing, and so does a host not found in the manager's
            // Servers list by ip and port.
            if (String.IsNullOrEmpty(host.ip))
                return;

            IEnumerator servers = _serverManager.Servers;
            while (servers.MoveNext())
            {
                ServerState server = (ServerState)servers.Current;
                if (server.Server.ip == host.ip && server.Server.port == host.port)
                {
                    // Connected: ask for the events now and clear the wait. Connecting: wait for
                    // ServerStateChanged. Any other state: add the server to start connecting,
                    // then wait.
                    using (TimedLock.Lock(lockObj))
                    {
                        switch (server.State)
                        {
                            case ConnectionState.Connected:
                                _waitingHost.ip = null;
                                _waitingMacrosHost = host;
                                _miscUtils.getUserEvents(server.Server);
                                if (ServerConnected != null) ServerConnected();
                                break;
                            case ConnectionState.Connecting:
                                _waitingHost = server.Server;
                                if (ServerConnecting != null) ServerConnecting();
                                break;
                            default:
                                _waitingHost = server.Server;
                                _serverManager.addServer(server.Server);
                                if (ServerConnecting != null) ServerConnecting();
                                break;
                        }
                    }
                    break;
                }
            }
        }

        public void ManuallyAddHost(HOST host)
        {
            // The host is the awaited one unless addServer2 reports it already connected;
            // CheckHost then records it as known.
            _waitingHost = host;
            using (TimedLock.Lock(lockObj))
            {
                if (_serverManager.addServer2(host).State == ConnectionState.Connected)
                    _waitingHost.ip = null;
                else
                    _waitingHost = host;
                CheckHost(host);
            }
        }

        void ServerStateChanged(ServerState server, ServerAction action)
        {
            // A newly created server changes the list; this event is raised outside the lock.
            if (action == ServerAction.Create && ServersListChanged != null)
                ServersListChanged();
            using (TimedLock.Lock(lockObj))
            {
                // Only the awaited server matters: on completed connection its events are
                // requested and it becomes the host whose reply goes to MacrosCame; on disconnect
                // the wait is dropped.
                if (_waitingHost.ip == server.Server.ip && _waitingHost.port == server.Server.port) 
                {
                    if (action == ServerAction.ConnectionComplete)
                    {
                        _waitingMacrosHost = _waitingHost;
                        _miscUtils.getUserEvents(server.Server);
                        if (ServerConnected != null)
                            ServerConnected();
                        _waitingHost.ip = null;
                    }
                    else if (action == ServerAction.Disconnect)
                    {
                        if (ServerDisconnected != null) ServerDisconnected();
                        _waitingHost.ip = null;
                    }
                }
            }
            CheckHost(server.Server);
        }

        /// <summary>
        /// Linear search by ip and port; an unseen host raises ServersListChanged and is appended,
        /// a known one returns without any event.
        /// </summary>
        void CheckHost(HOST host)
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

        private void _miscUtils_UserEventsRecieved(HOST server, IEnumerator enumerator)
        {
            MacrosDescription descr = null;
            // A RaiseEvent is pending for this server: cache the new description, look up the
            // macro ID by name, raise it, then clear the request so it fires once. An unknown name
            // gives index -1, which is passed on as is.
            if (_need_RaiseEventServer.ip == server.ip && _need_RaiseEventServer.port == server.port)
            {
                using (TimedLock.Lock(_syncMacrosDescr))
                {
                    descr = _currentDescription = new MacrosDescription(server, enumerator);
                    int index = _currentDescription.GetMacrosIndex(_need_RaiseEventName);

                    _miscUtils.raiseEvent(server, index);
                    _need_RaiseEventServer.ip = null;
                    _need_RaiseEventName = null;
                }
            }
            // The list goes to MacrosCame only for the awaited host and only if someone listens;
            // the description built above is reused when present.
            if (_waitingMacrosHost.ip == server.ip && _waitingMacrosHost.port == server.port && MacrosCame != null)
            {
                MacrosCame(descr ?? new MacrosDescription(server, enumerator));
                _waitingMacrosHost.ip = "";
            }
        }

        /// <summary>
        /// With a cached list for the same ip and port the macro is raised at once; otherwise the
        /// request is stored and the list is fetched first, and the reply handler raises it.
        /// Example: a first call for host A fetches A's list; a second call for A uses the cache.
        /// </summary>
        public void RaiseEvent(HOST host, string eventName)
        {
            using (TimedLock.Lock(_syncMacrosDescr))
            {
                if (_currentDescription == null ||
                    _currentDescription.Host.ip != host.ip ||
                    _currentDescription.Host.port != host.port)
                {
                    _need_RaiseEventServer = host;
                    _need_RaiseEventName = eventName;
                    MacrosListSubscribe(_need_RaiseEventServer);
                }
                else
                {
                    int index = _currentDescription.GetMacrosIndex(eventName);
                    _miscUtils.raiseEvent(host, index);
                }
            }
        }
    }

    /// <summary>
    /// Parallel arrays: _names[i] is the title of the user event whose ID is _mcrId[i], in the
    /// order the server returned them.
    /// </summary>
    public class MacrosDescription
    {
        private string[] _names;
        private int[] _mcrId;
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
        /// Returns the ID of the first event whose title equals the name, or -1. Example: titles
        /// ["Open","Close"] with IDs [5,9]: "Close" gives 9, "Lock" gives -1.
        /// </summary>
        public int GetMacrosIndex(string camName)
        {
            if (_mcrId == null) return -1;
            for (int i = 0, n = _names.Length; i < n; i++)
            {
                if (_names[i] == camName)
                    return _mcrId[i];
            }
            return -1;
        }

        /// <summary>
        /// Reverse lookup: the title of the first event with this ID, or null.
        /// </summary>
        public string GetMacrosName(int index)
        {
            for (int i = 0, n = _names.Length; i < n; i++)
            {
                if (_mcrId[i] == index)
                    return _names[i];
            }
            return null;
        }

        public MacrosDescription(HOST server, IEnumerator enumerator)
        {
            ArrayList names = new ArrayList(16);
            ArrayList mcrId = new ArrayList(16);
            while (enumerator.MoveNext())
            {
                UserEvent evt = (UserEvent)enumerator.Current;
                names.Add(evt.MacrosTitle);
                mcrId.Add(evt.ID);
            }
            _names = (string[])names.ToArray(typeof(String));
            _mcrId = (int[])mcrId.ToArray(typeof(int));
            _host = server;
        }
    }
}
