/*
 * Keeps each entry (an IHasHost) in one of three lists: waiting for its server to connect,
 * subscribed, or disconnected, and moves entries between them as the servers manager reports state
 * changes. Add looks at the host's ip text and then does one of three things: it registers the
 * server and subscribes at once, it subscribes to a server that is already connected, or it queues
 * the entry. ServerStateChanged then subscribes queued entries and resubscribes disconnected ones
 * when the traced action arrives, and it moves subscribed entries to the disconnected list when
 * the server is lost. Subclasses do the actual subscribe, resubscribe, disconnect and refuse work
 * through the abstract hooks, which are always called with _syncRoot held.
 */
using System.Collections;
using Domination;
using NLog;

namespace Alrelin.DominationWrapper
{
    public delegate void VoidDelegate();
    
    public abstract class ServerManagerBase
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// List helpers over ArrayLists of IHasHost entries; each scans from the end, so RemoveAt
        /// never shifts an entry not yet visited.
        /// </summary>
        private abstract class Helper
        {
            private const int WrongIndex = -1;

            /// <summary>
            /// Returns the highest index whose entry matches host, or WrongIndex (-1) if none does
            /// or the list is empty.
            /// </summary>
            private static int GetIndex(HOST host, ArrayList list)
            {
                int index = WrongIndex;
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (((IHasHost)list[i]).IsHostEqual(host))
                    {
                        index = i;
                        break;
                    }
                }
                
                return index;
            }
            
            public static bool IsHostExists(HOST host, ArrayList list)
            {
                return WrongIndex != GetIndex(host, list);
            }

            public static void RemoveAllByHost(IHasHost val, ArrayList list)
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    IHasHost obj = (IHasHost)list[i];
                    if (val.IsHostEqual(obj))
                    {
                        list.RemoveAt(i);
                    }
                } 
            }

            /// <summary>
            /// Removes every entry for which val.IsFullEqual is true, not just the first one, and
            /// reports whether at least one was removed.
            /// </summary>
            public static bool RemoveOneByFullCoincidence(IHasHost val, ArrayList list)
            {
                bool removed = false;
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    IHasHost obj = (IHasHost)list[i];
                    if (val.IsFullEqual(obj))
                    {
                        list.RemoveAt(i);
                        removed = true;
                    }
                } 
                return removed;
            }
        }
        
        /// <summary>
        /// Guards the three lists and the calls to the servers manager; taken by the methods that
        /// change the lists and by the server-state handler.
        /// </summary>
        private Alrelin.AppFramework.Core.Lock.NamedObject _syncRoot;


        private IServersManager2 _serversManager;
        /// <summary>
        /// Entries waiting for their server to connect before DoSubscribe is called.
        /// </summary>
        private ArrayList _needSubscList;
        /// <summary>
        /// Entries that have been passed to DoSubscribe or DoResubscribe.
        /// </summary>
        private ArrayList _subscrList;

        /// <summary>
        /// Entries taken out of _subscrList when their server was lost; they are resubscribed on
        /// reconnection.
        /// </summary>
        private ArrayList _disconnectedList;

        /// <summary>
        /// The server action that counts as a finished connection for this manager; fixed by the
        /// subclass.
        /// </summary>
        private ServerAction _actionNeededToTrace;

        /// <summary>
        /// Counts pending and subscribed entries; disconnected ones are counted only by
        /// DisconnectedCount.
        /// </summary>
        public int ConnectCount
        {
            get
            {
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    return _needSubscList.Count + _subscrList.Count;
                }
            }
        }

        public int DisconnectedCount
        {
            get
            {
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    return _disconnectedList.Count;
                }
            }
        }

        
        protected ServerManagerBase(IDominationControl domControl, ServerAction actionNeededToTrace)
        {
            _actionNeededToTrace = actionNeededToTrace;
            _needSubscList = new ArrayList();
            _subscrList = new ArrayList();
            _disconnectedList = new ArrayList();
            _syncRoot = new Alrelin.AppFramework.Core.Lock.NamedObject("синхронизация ImageSubscriber");

            _serversManager = (IServersManager2)domControl.ServersManager;
            // Registered in the base constructor, so state changes can arrive before a subclass
            // constructor has run.
            _serversManager.ServerStateChanged += ServerStateChanged;
        }

        private void ServerStateChanged(ServerState server, ServerAction action)
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                // The traced action counts only when some pending or disconnected entry uses this
                // host. Otherwise the event falls through to the loss checks, where a Disconnected
                // state or a Remove, ConnectionLost or Disconnect action moves the host's
                // subscribed entries to the disconnected list. Any other event changes nothing.
                if ((action == _actionNeededToTrace) && IsNeedAddThisServer(server.Server))
                {
                    OnHostConnected(server.Server);
                }
                else if ((server.State == ConnectionState.Disconnected) ||
                         (action == ServerAction.Remove) || 
                         (action == ServerAction.ConnectionLost) ||
                         (action == ServerAction.Disconnect))
                {
                    OnHostDisonnected(server.Server);
                }
            }
        }

        /// <summary>
        /// Runs under the lock taken in ServerStateChanged. Pending entries for the host get
        /// DoSubscribe and disconnected ones get DoResubscribe; both kinds then move to
        /// _subscrList.
        /// </summary>
        private void OnHostConnected(HOST host)
        {
            // Добавить каналы из _needSubscList
            try
            {
                // Backward loop, so RemoveAt(i) does not shift indices still to be visited. On
                // ArgumentOutOfRangeException the error is logged, an attached debugger breaks,
                // and the rest of this list is skipped; the second loop still runs.
                for (int i = _needSubscList.Count - 1; i >= 0; --i)
                {
                    IHasHost val = (IHasHost)_needSubscList[i];
                    if (val.IsHostEqual(host))
                    {
                        DoSubscribe(val);
                        _needSubscList.RemoveAt(i);
                        _subscrList.Add(val);
                    }
                }
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                System.Diagnostics.Debugger.Break();
                Logger.Error(e);
            }

            // Обработать объекты из _disconnectedList
            try
            {
                for (int i = _disconnectedList.Count - 1; i >= 0; --i)
                {
                    IHasHost val = (IHasHost)_disconnectedList[i];
                    if (val.IsHostEqual(host))
                    {
                        DoResubscribe(val);
                        _disconnectedList.RemoveAt(i);
                        _subscrList.Add(val);
                    }
                }
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                System.Diagnostics.Debugger.Break();
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Runs under the lock taken in ServerStateChanged. Each subscribed entry on this host is
        /// moved to _disconnectedList before OnValDisconnected is called, so the hook sees the
        /// entry already counted as disconnected.
        /// </summary>
        private void OnHostDisonnected(HOST host)
        {
            // The count is read once; the loop runs from the end so that RemoveAt(i) leaves lower
            // indices in place.
            int cameraCount = _subscrList.Count;
            try
            {
                for (int i = cameraCount - 1; i >= 0; --i)
                {
                    IHasHost val = (IHasHost)_subscrList[i];
                    if (val.IsHostEqual(host))
                    {
                        _disconnectedList.Add(val);
                        _subscrList.RemoveAt(i);
                        OnValDisconnected(val);
                    }
                }
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                System.Diagnostics.Debugger.Break();
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Drops all entries without calling OnValRefused and without touching the servers manager.
        /// </summary>
        protected void Clear()
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                _disconnectedList.Clear();
                _needSubscList.Clear();
                _subscrList.Clear();
            }
        }

        /// <summary>
        /// Chooses a path from the ip text, and a blank ip throws. isIpCorrect becomes true when
        /// the text does not split into exactly four dot-separated parts, or when it does but
        /// IPAddress.Parse throws. For example, "cam.local" (two parts) takes the first path, and
        /// four parts that parse take the second.
        /// </summary>
        protected void Add(IHasHost val)
        {
            HOST host = val.GetHost();

            bool isIpCorrect = false;
            bool isIpEmpty = false;
            // Spaces are stripped before the emptiness test, so "   " counts as empty.
            if (string.IsNullOrEmpty(host.ip) || (host.ip.Replace(" ", string.Empty) == string.Empty))
            {
                isIpEmpty = true;
            }
            else
            {
                if (host.ip.Split('.').Length == 4)
                {
                    try
                    {
                        System.Net.IPAddress.Parse(host.ip);
                    }
                    catch
                    {
                        isIpCorrect = true;
                    }
                }
                else
                {
                    isIpCorrect = true;
                }
            }

            // This path registers the server with addServer and subscribes at once, without
            // waiting for a connection. It is skipped entirely when any subscribed entry already
            // has the same ip string, even if the ports or cameras differ.
            if (isIpCorrect)
            {
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    if (!IsThisIpSubscribed(host.ip))
                    {
                        _serversManager.addServer(host);
                        DoSubscribe(val);
                        _subscrList.Add(val);
                    }
                }
            }
            else if (!isIpEmpty)
            {
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    // A parseable four-part address subscribes at once only if its server is
                    // already Connected; otherwise the entry is queued until ServerStateChanged
                    // reports the traced action.
                    if (IsServerReady(host))
                    {
                        DoSubscribe(val);
                        _subscrList.Add(val);
                    }
                    else
                    {
                        Connect(val);
                    }
                }  
            }
            else
            {
                // Reached only for a null, empty or whitespace-only ip.
                throw new System.Exception(string.Format("значение \"{0}\" не является корректным ip адресом", host.ip));
            }
        }

        /// <summary>
        /// Caller holds _syncRoot. addServer is skipped while the server is already Connecting, so
        /// several entries on one host queue behind a single connection attempt.
        /// </summary>
        private void Connect(IHasHost val)
        {
            HOST host = val.GetHost();
            _needSubscList.Add(val);
            if (!IsServerConnecting(host))
            {
                _serversManager.addServer(host);
            }
        }

        /// <summary>
        /// Classifies the ip the same way as Add; a null or blank ip returns with no change.
        /// </summary>
        protected void Refuse(IHasHost val)
        {
            HOST host = val.GetHost();

            bool isIpCorrect = false;
            if ((host.ip != null) && (host.ip.Replace(" ", string.Empty) != string.Empty))
            {
                if (host.ip.Split('.').Length == 4)
                {
                    try
                    {
                        System.Net.IPAddress.Parse(host.ip);
                    }
                    catch
                    {
                        isIpCorrect = true;
                    }
                }
                else
                {
                    isIpCorrect = true;
                }
            }
            else
            {
                return;
            }

            if (isIpCorrect)
            {
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    // On this path OnValRefused gets the caller's val, and only the first
                    // subscribed entry with the same ip string is removed; the pending and
                    // disconnected lists are not touched.
                    if (IsThisIpSubscribed(host.ip))
                    {
                        OnValRefused(val);
                        for (int i = 0; i < _subscrList.Count; ++i)
                        {
                            if (((IHasHost)_subscrList[i]).GetHost().ip == host.ip)
                            {
                                _subscrList.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }  
            }
            else
            {
                // Removes every pending and disconnected entry with the same ip and port. Then
                // each matching subscribed entry is removed after that stored entry is passed to
                // OnValRefused.
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    Helper.RemoveAllByHost(val, _needSubscList);
                    Helper.RemoveAllByHost(val, _disconnectedList);
                    for (int i = _subscrList.Count - 1; i >= 0; --i )
                    {
                        if (((IHasHost)_subscrList[i]).IsHostEqual(val))
                        {
                            OnValRefused((IHasHost)_subscrList[i]);
                            _subscrList.RemoveAt(i);
                        }
                    }
                }  
            }
        }

        public void RefuseAllCam()
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                // Iterates a copy because Refuse removes items from _subscrList while the loop
                // runs.
                foreach (IHasHost it in (ArrayList)_subscrList.Clone())
                {
                    Refuse(it);
                }
                // Also empties the pending and disconnected lists, which the first Refuse path
                // leaves alone.
                Clear();
            }
        }
        
        /// <summary>
        /// Возвращает итератор отображающий список подключённой камер.
        /// </summary>
        /// <returns>итератор</returns>
        protected IEnumerator GetSubscribedVal()
        {
            // Returns a live enumerator without taking the lock; by ArrayList rules it throws
            // InvalidOperationException if the list changes while it is in use.
            return _subscrList.GetEnumerator();
        }

        /// <summary>
        /// A host absent from the Servers enumeration counts as Disconnected, so this is false for
        /// it.
        /// </summary>
        protected bool IsServerReady(HOST host)
        {
            return ConnectionState.Connected == GetServerConnectionState(host, _serversManager.Servers);
        }

        private bool IsServerConnecting(HOST host)
        {
            return ConnectionState.Connecting == GetServerConnectionState(host, _serversManager.Servers);
        }

        private bool IsNeedAddThisServer(HOST host)
        {
            return Helper.IsHostExists(host, _needSubscList) || Helper.IsHostExists(host, _disconnectedList);
        }

        private bool IsThisIpSubscribed(string ip)
        {
            foreach (object item in _subscrList)
            {
                IHasHost val = (IHasHost)item;
                if (val.GetHost().ip == ip)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the state of the first server with the same ip and port, scanning from the
        /// enumerator's current position; with no match the result is Disconnected.
        /// </summary>
        private static ConnectionState GetServerConnectionState(HOST host, IEnumerator servers) 
        {
            ConnectionState state = ConnectionState.Disconnected;
            while (servers.MoveNext())
            {
                ServerState serverState = (ServerState)servers.Current;
                if ((serverState.Server.ip == host.ip) && (serverState.Server.port == host.port))
                {
                    state = serverState.State;
                    break;
                }
            }
            return state;
        } 

        /// <summary>
        /// Called under _syncRoot when an entry should start receiving; the entry is added to
        /// _subscrList right after.
        /// </summary>
        protected abstract void DoSubscribe(IHasHost val); 
       
        protected abstract void DoResubscribe(IHasHost val);
        
        /// <summary>
        /// Вызывается после отключения сервера с камерой.
        /// </summary>
        /// <param name="host">Данные об отключённой камере</param>
        protected abstract void OnValDisconnected(IHasHost host);


        /// <summary>
        /// Called under _syncRoot before Refuse drops a subscribed entry.
        /// </summary>
        protected abstract void OnValRefused(IHasHost val);

        /// <summary>
        /// Collects the entries in the order disconnected, pending, subscribed, clears the lists
        /// and feeds each entry back through Add. Every entry is therefore classified again against
        /// the current server states, and first-path entries sharing an ip with one already
        /// re-added are skipped.
        /// </summary>
        public virtual void Resubscribe()
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                ArrayList arr = new ArrayList();
                foreach (IHasHost val in _disconnectedList)
                {
                    arr.Add(val);
                }
                foreach (IHasHost val in _needSubscList)
                {
                    arr.Add(val);
                }
                foreach (IHasHost val in _subscrList)
                {
                    arr.Add(val);
                }
                Clear();
                foreach (IHasHost val in arr)
                {
                    Add(val);
                }
            }
        }
    }
}
