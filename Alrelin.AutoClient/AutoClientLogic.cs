/*
 * Runs a client for car detection events. The nested Connection and SqlServer types log in to a
 * SQL database and connect to the recognition servers listed for the user. Reconnect then wraps
 * each connected server in an RTClientMediator, whose events feed a ClientListView. Selecting a
 * row queues the event for a background consumer, which looks for its images in the clients'
 * memory or requests them. A second task clears the images if no reply matches within about a
 * second. Every state change goes through OnConnectingStateChanged, which switches all clients'
 * modes; the constructor must run before any login because it assigns the static config fields
 * that SqlServer.Connect reads.
 */
using System;
using Alrelin.Auto.Controls;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alrelin.AutoClient.Controls;
using Alrelin.AutoClient.Controls.ClientListView;
using Alrelin.AutoClient.Options;
using Alrelin.BL;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Net;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.Extentions.Loging;
using Domination;
using Alrelin.AutoClient.Options.Config;
using Alrelin.BL.Exeptions;
using Alrelin.BL.BaseControls;
using Alrelin.DominationWrapper;
using Alrelin.BL.BD.Users;
using Alrelin.Auto.Controls.CarNoCorrection;
using Alrelin.AppFramework;
using System.Drawing;
namespace Alrelin.AutoClient
{
    public class AutoClientLogic
    {
        #region Fields

		/// <summary>
		/// Wraps the video control passed to the constructor. It is started there and used for
		/// playback, for showing cells and as the source of TimeChanged.
		/// </summary>
		DominationHelper _dominHelper;
		/// <summary>
		/// Copied from SqlServer.MayRemoteReg on each Reconnect and never cleared by Disconnect.
		/// </summary>
		bool _mayRemoteOwnerReg;
		/// <summary>
		/// The focused event whose images are awaited. The queue consumer writes it, while the
		/// reset task and _netClient_CarRequestReaded read and clear it on other threads, hence
		/// volatile.
		/// </summary>
		private volatile AutoEvent _lastAutoEvent;
		#endregion
        #region Public variables
        public delegate void CarImagesHandles(CarDescription car);
        public event CarImagesHandles NewImages;
        public delegate void VoidHandler();
        public event VoidHandler NewCarsComing;
        public event VoidHandler ListItemsCountChanged;
        public delegate void ConnectingStateChangedHandler(ConnectingState state);
        public event ConnectingStateChangedHandler ConnectingStateChanged;

        public bool MayRemoteOwnerReg { get { return _mayRemoteOwnerReg; } }
        internal DominationHelper DominationHelper { get { return _dominHelper; } }
        /// <summary>
        /// Subtracted from an event's time before its archive video is shown; zero unless set.
        /// </summary>
        public TimeSpan Delay
        {
            set { _delay = value; }
            get { return _delay; }
        }
        public Control RealtimeListViewControl
        {
            get { return _carsList.RealtimeView; }
        }
        public Control ArchiveListViewControl
        {
            get { return _carsList.ArchView; }
        }
        public int LinesCountInArchList { get { return _carsList.LinesCountInArchList; } }
        public int LinesCountInRtList { get { return _carsList.LinesCountInRtList; } }
        public ConnectingState CnState { get { return _connectingState; } }
        #endregion
        #region Private variables
        /// <summary>
        /// One mediator per connected server. Reconnect appends to it and only Unsbuscribe empties
        /// it; several handlers use just its first entry.
        /// </summary>
        readonly IList<RTClientMediator> _netClients;
        ClientListView _carsList;
        private TimeSpan _delay = new TimeSpan(0, 0, 0, 0, 0);
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Serialises _netClient_CarDetected, so list insertions coming from different clients
        /// never interleave.
        /// </summary>
        private readonly Object _locker = new Object();
        private ConnectingState _connectingState;
        /// <summary>
        /// Unbounded queue of focused events. The focus handler only enqueues, and the task from
        /// StartAutoEventTask drains it off the UI thread.
        /// </summary>
        readonly BlockingCollection<AutoEvent> _bc = new BlockingCollection<AutoEvent>();
        readonly Form _owner;
        /// <summary>
        /// Cached channel indexes the user may see. Null means not loaded yet; Disconnect and
        /// Reconnect set it back to null so the next CheckChannel reloads it.
        /// </summary>
        int[] _acceptedChannels;
        /// <summary>
        /// Id of a car requested for printing; zero means none is pending. Only one is tracked, so
        /// a second print request before the reply replaces the first.
        /// </summary>
        ulong _screenshotImageId = 0;
        /// <summary>
        /// Static, so SetClientMode calls from every instance are serialised together.
        /// </summary>
        static readonly object LockObj = new object();
        /// <summary>
        /// Set while an image request is outstanding. The reset task waits on it and clears the
        /// images if it stays set for a second with the same event.
        /// </summary>
        private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// These statics are assigned by every constructor call, so a later instance overwrites
        /// them for all others and for SqlServer.Connect.
        /// </summary>
        private static IConfigManager _configManager;
        private static IDbConfig _dbConfig;
        private static IClientConfig _clientConfig;
        /// <summary>
        /// Host of the last successful login, kept for the whole process. It starts null, so the
        /// first successful login with a host set reports AddressChanged.
        /// </summary>
        private static string _oldAddress;
        /// <summary>
        /// Last filter accepted in ShowFilterDialog; Reconnect drops it so the next dialog starts
        /// fresh.
        /// </summary>
        private RequestFilter _reqFilter;
        #endregion subclasses
        #region SubClasses
        /// <summary>
        /// Process-wide holder of the SQL login and the list of reached recognition servers. It
        /// keeps the RecognitionServers list in DCRClientOptions in step with which addresses were
        /// reached, saving it after each change.
        /// </summary>
        public class Connection
        {
            /// <summary>
            /// Private so the only instance comes from Instance; it reads DCRClientOptions, not the
            /// outer class's config fields.
            /// </summary>
            private Connection()
            {
                _configManager = DCRClientOptions.Instance;
                _clientConfig = _configManager.Options;
                SqlSrver = new SqlServer();
                _servers = new List<RemoteServer>();
                ConnectingState = ConnectingState.notConnected;
            }
            private static Connection instance;
            static readonly Object lockObject = new Object();
            DCRClientOptions _configManager;
            ClientConfig _clientConfig;
            IList<RemoteServer> _servers;
            /// <summary>
            /// Double-checked locking: the lock is taken only while no instance exists, and the
            /// second null test stops two threads racing past the first test from both creating
            /// one.
            /// </summary>
            public static Connection Instance
            {
                get
                {
                    if (instance == null)
                    {
                        lock (lockObject)
                        {
                            if (instance == null)
                            {
                                instance = new Connection();
                            }
                        }
                    }
                    return instance;
                }
            }
            public SqlServer SqlSrver { get; }
            public IEnumerable<RemoteServer> Servers
            {
                get { return _servers; }
                private set { _servers = value.ToList(); }
            }
            public ConnectingState ConnectingState { get; private set; }
            /// <summary>
            /// Logs in to SQL, then asks the database for this user's servers, matches them against
            /// the config and connects those that need it. A failure after the login gives
            /// sqlConnected; only an exception from SqlSrver.Connect gives notConnected.
            /// </summary>
            public ConnectingState Connect()
            {
                ConnectingState result;

                try
                {
                    var sqlSrvResult = SqlSrver.Connect();
                    try
                    {
                        if (sqlSrvResult == ConnectingState.sqlConnected)
                        {
                            var servers = ServersRequester.GetServersByUserId(SqlSrver.UserId);
                            var srv = SynchronizeWithConfig(servers);
                            Servers = ConnectingRecognitionServers(srv);
                            // Every server left in Servers went through ConnectToServer with
                            // ConnectionNeed true, so the first flag is true exactly when at least
                            // one server was reached. An empty list gives false and sqlConnected.
                            result = Servers.Select(x => x.ConnectionNeed).FirstOrDefault() ?
                                                                              ConnectingState.serverConnected : ConnectingState.sqlConnected;
                        }
                        else
                        {
                            result = ConnectingState.sqlConnected;
                        }
                      
                    }
                    catch(Exception ex)
                    {
                        // Errors from the server lookup or connection are logged and leave the SQL
                        // login standing.
                        Log.AddLog(ex);
                        result = ConnectingState.sqlConnected;
                    }
                }
                catch(Exception ex)
                {
                    Log.AddLog(ex);
                    result = ConnectingState.notConnected;
                }
                ConnectingState = result;
                return result;
            }

            /// <summary>
            /// Reconnects one server. It drops the server's config entries and any _servers entry
            /// matching its inner or outer address, reconnects it, saves the config and returns the
            /// server's own state. The success path returns before the ConnectingState property is
            /// updated.
            /// </summary>
            public ConnectingState ConnectToSingleServer(RemoteServer server)
            {
                ConnectingState result;
                try
                {
                    try
                    {
                        // Must run before the removals below. It reads the existing entries to set
                        // ConnectionNeed, and for an unknown server it adds an entry that the next
                        // loop removes again.
                        var srv = SynchronizeWithConfig(server);
                        foreach (var x in _clientConfig.RecognitionServers.Where(s => s.Host == server.Ip
                                                                                     || s.Host == server.OuterIp).ToList())
                        {
                            _clientConfig.RecognitionServers.Remove(x);
                        }
                        // Servers are matched on the inner address or, when it is set, the outer
                        // address.
                        foreach (var remoteServer in _servers.Where(s => s.Ip == server.Ip || (!String.IsNullOrEmpty(server.OuterIp) && s.OuterIp == server.OuterIp)).ToList())
                        {
                            _servers.Remove(remoteServer);
                        }

                        // ConnectToServer re-adds config entries for the addresses it tries, and
                        // adds the server to _servers only if it is reached.
                        ConnectToServer(srv);

                        _configManager.Save();
                        return srv.ConnectingState;
                    }
                    catch(Exception ex)
                    {
                        Log.AddLog(ex);
                        result = ConnectingState.sqlConnected;
                    }
                }
                catch(Exception ex)
                {
                    Log.AddLog(ex);
                    result = ConnectingState.notConnected;
                }
                ConnectingState = result;
                return result;
            }
            /// <summary>
            /// Decides whether a server should be connected, based on the saved RecognitionServers
            /// entries for its inner or outer address.
            /// </summary>
            RemoteServer SynchronizeWithConfig(RemoteServer server)
            {
                var confSrv = _clientConfig.RecognitionServers.Where(srv => srv.Host == server.Ip || srv.Host == server.OuterIp)
                                                   .ToList();
                // An unknown server is recorded under its inner address only and marked as needing
                // connection. A new server with both addresses therefore gets a single entry, for
                // Ip.
                if (!confSrv.Any())
                {
                    _clientConfig.RecognitionServers.Add(new RecognitionServer()
                    {
                        Host = server.Ip,
                        IsConnected = false,
                        ConnectionFail = false,
                    });
                    _configManager.Save();
                    server.ConnectionNeed = true;
                    return server;
                }
                // A known server needs connection when any entry for either of its addresses is
                // marked connected.
                server.ConnectionNeed = confSrv.Any(s => s.IsConnected);
                return server;
            }
            IEnumerable<RemoteServer> SynchronizeWithConfig(IEnumerable<RemoteServer> servers)
            {
                // ToList forces every lookup now. With a lazy Select, the lookups would run inside
                // ConnectingRecognitionServers after it clears the config, and every server would
                // look unknown and need connection.
                return servers.Select(SynchronizeWithConfig).ToList();
            }
            /// <summary>
            /// Rebuilds _servers and the config list from scratch. Servers needing no connection
            /// only get unconnected config entries; the rest go through ConnectToServer. The result
            /// holds only reached servers, and the config is saved once at the end.
            /// </summary>
            IEnumerable<RemoteServer> ConnectingRecognitionServers(IEnumerable<RemoteServer> remoteServers)
            {
                _servers.Clear();
                _clientConfig.RecognitionServers.Clear();
                // The List from SynchronizeWithConfig is not an array, so it is copied once here.
                foreach (var server in remoteServers as RemoteServer[] ?? remoteServers.ToArray())
                {
                    if (!server.ConnectionNeed)
                    {
                        _clientConfig.RecognitionServers.Add(new RecognitionServer(server.Ip, false, false));
                        if(!String.IsNullOrEmpty(server.OuterIp))
                            _clientConfig.RecognitionServers.Add(new RecognitionServer(server.OuterIp, false, false));
                    }
                    else
                    {
                        ConnectToServer(server);
                    }
                }
                _configManager.Save();
                return _servers;
            }

            /// <summary>
            /// Tries the inner address and then, if set, the outer one, treating a null from
            /// GetRealtimeConnPoint as failure. On success it stores both endpoints, marks the
            /// server connected and adds it to _servers. Either way it records config entries for
            /// the addresses tried.
            /// </summary>
            private void ConnectToServer(RemoteServer server)
            {
                var conn = new Client();
                var endpoint = conn.ConstructEndPoint(server.Ip, server.Port);

                var ep = conn.GetRealtimeConnPoint(endpoint);
                if (ep != null)
                {
                    // IPEndPoint.Port is an int no larger than 65535, so narrowing it to ushort
                    // keeps its value.
                    server.ServerRTPort = (ushort)ep.Port;
                    server.RealtimeEndPoint = ep;
                    server.ServiceEndPoint = endpoint;
                    server.ConnectingState = ConnectingState.serverConnected;
                    _clientConfig.RecognitionServers.Add(new RecognitionServer(server.Ip,true, false));
                    if (!String.IsNullOrEmpty(server.OuterIp))
                        _clientConfig.RecognitionServers.Add(new RecognitionServer(server.OuterIp,false,false));
                    _servers.Add(server);
                    return;
                }
                if (!String.IsNullOrEmpty(server.OuterIp))
                {
                    _clientConfig.RecognitionServers.Add(new RecognitionServer(server.Ip, false, true));
                    // The same Client and port are reused with the outer address.
                    endpoint = conn.ConstructEndPoint(server.OuterIp, server.Port);

                    ep = conn.GetRealtimeConnPoint(endpoint);
                    if (ep != null)
                    {
                        server.ServerRTPort = (ushort)ep.Port;
                        server.RealtimeEndPoint = ep;
                        server.ServiceEndPoint = endpoint;
                        server.ConnectingState = ConnectingState.serverConnected;
                        _clientConfig.RecognitionServers.Add(new RecognitionServer(server.OuterIp, true, false));
                        _clientConfig.RecognitionServers.Add(new RecognitionServer(server.Ip, false, false));
                        _servers.Add(server);
                        return;
                    }
                    _clientConfig.RecognitionServers.Add(new RecognitionServer(server.OuterIp, true, true));
                }
                // Reached when every address tried failed; this inner entry carries the server's
                // ConnectionNeed flag.
                _clientConfig.RecognitionServers.Add(new RecognitionServer(server.Ip, server.ConnectionNeed, true));
            }
        }
        /// <summary>
        /// Database login for the user named in ProjectOptions. It exposes the user's id, rights
        /// and remote permissions once a login succeeds.
        /// </summary>
        public class SqlServer
        {
            private readonly AuthenticationOptions _authOption;
            public SqlServer()
            {
                _authOption = ProjectOptions.Instance.Authentication;
                ConnectingState = ConnectingState.notConnected;
            }
            public string Address { set; get; }
            public ushort Port { set; get; }
            public User User { get; private set; }
            public UserRights UsrRights { get; private set; }
            public int UserId { get; private set; }
            public uint DbVersionNumber { get; private set; }
            public bool AddressChanged { get; set; }

            public ConnectingState ConnectingState { get; private set; }
            public bool MayRemoteReg { set; get; }
            public bool MayRemoteEdit { set; get; }
            public ConnectingState Connect()
            {
                // Host, port and user are re-read on each call, so changed options take effect on
                // the next Connect.
                Address = _authOption.Host.IpAddress;
                Port = _authOption.Host.Port;
                User = _authOption.User.GetUserAutification();
                // Reads AutoClientLogic._dbConfig, which only the AutoClientLogic constructor
                // assigns. Before any instance exists it throws a NullReferenceException here, and
                // Connection.Connect then reports notConnected.
                DBRequester.SetOptions(Address, Port, AutoClientLogic._dbConfig.UserClientName, AutoClientLogic._dbConfig.UserClientPassword,
                                 AutoClientLogic._dbConfig.DatabaseName);
                // Nothing here catches errors, so a failed version query propagates to
                // Connection.Connect.
                DbVersionNumber = DBRequester.Version();
                // On a successful login the user id, rights and remote registration and edit
                // permissions are loaded. AddressChanged is set only when the host differs from
                // the one used at the previous login.
                AddressChanged = false;
                if (UserRequester.GetAuthorisationState(User, true, out int userId) == UserAuthorisationState.OK)
                {
                    if (AutoClientLogic._oldAddress != Address)
                    {
                        AddressChanged = true;
                        AutoClientLogic._oldAddress = Address;
                    }
                    UserId = userId;
                    UsrRights = UserRequester.GetUser(UserId);
                    // Published globally as well; ShowRemoteEditDialog later sends its ID as the
                    // editing user.
                    AuthUserHelper.Instance.UserRights = UsrRights;
                    MayRemoteReg = UsrRights.AllowRemoteCarRegistry;
                    MayRemoteEdit = UsrRights.AllowRemoteCarEdit;
                    ConnectingState = ConnectingState.sqlConnected;
                    return ConnectingState.sqlConnected;
                }
                ConnectingState = ConnectingState.notConnected;
                return ConnectingState.notConnected;
            }
        }

        #endregion

        /// <summary>
        /// Wires the list view's events to this class and starts the video helper. It leaves the
        /// network clients empty until Reconnect, and starts the two background loops that serve
        /// image requests.
        /// </summary>
        public AutoClientLogic(DominationControl dc, Form owner)
        {
            _mayRemoteOwnerReg = false;
            _configManager = ConfigManager.Instance;
            _dbConfig = _configManager.Current;
            _clientConfig = _configManager.Current;
            _owner = owner;
            _dominHelper = new DominationHelper(dc);
            _dominHelper.Start();
            _dominHelper.TimeChanged += _dominHelper_TimeChanged;
            _carsList = new Alrelin.AutoClient.Controls.ClientListView.ClientListView();
            _carsList.EnterEvent += _carsList_EnterEvent;
            _carsList.EventOnFocus += _carsList_EventOnFocus;
            _carsList.EventPrinted += _carsList_EventPrinted;
            _carsList.EventEdit += _carsList_EventEdit;
            _carsList.EventRegistred += _carsList_EventRegistred;
            _carsList.ListWidthChanged += _carsList_ListWidthChanged;
            _carsList.DescriptionRemoved += _carsList_DescriptionRemoved;
            _netClients = new List<RTClientMediator>();
            _acceptedChannels = null;
            _screenshotImageId = 0;


            // The consumer must exist before any focus event arrives, and the reset task pairs
            // with it through _resetEvent; both loops watch _cts's token.
            StartAutoEventTask(_cts.Token);
            StartResetAutoEventTask(_cts.Token);
        }
        /// <summary>
        /// Выйти из своего аккаунта
        /// </summary>
        public void Disconnect()
        {
            // Forgets the per-login caches so the next login reloads the channel list and drops
            // any pending print request.
            _acceptedChannels = null;
            _screenshotImageId = 0;
            var user = new User("", "");
            ProjectOptions.Instance.Authentication.User.SetAutification(user, true);
            // The clients are kept; OnConnectingStateChanged only switches each of them to
            // notConnected.
            OnConnectingStateChanged(ConnectingState.notConnected);
        }
        /// <summary>
        /// Перезапустить подключение и перезагрузить список причин
        /// </summary>
        public async void Reconnect()
        {
            _acceptedChannels = null;
            _screenshotImageId = 0;
            Connection conn;
            ConnectingState result;
            // Splash form shown while connecting. DoEvents lets it paint, because Connect below
            // runs synchronously on this thread.
            using (var connectLoadingForm = new DominationHeadForm(_clientConfig.ConnectingServersImg))
            {
                connectLoadingForm.Show();
                Application.DoEvents();
                conn = Connection.Instance;
                result = conn.Connect();
                // One retry after three seconds when the first attempt reached neither SQL nor a
                // server. As the method is async void, its caller resumes at this await and may
                // run before the clients below exist.
                if (result != ConnectingState.serverConnected && result != ConnectingState.sqlConnected)
                {
                    await TaskEx.Delay(3000);
                    result = conn.Connect();
                }
                connectLoadingForm.Close();
            }
            var sqlsrv = conn.SqlSrver;
            _mayRemoteOwnerReg = sqlsrv.MayRemoteReg;
            _carsList.SetMayRemoteEdit(sqlsrv.MayRemoteEdit, sqlsrv.MayRemoteReg);

            var user = ProjectOptions.Instance.Authentication.User.GetUserAutification();
            // One mediator per reached server, appended without clearing _netClients. Without a
            // prior Unsbuscribe, earlier mediators stay in the list and subscribed.
            foreach (var server in conn.Servers)
            { 
                var cl = new RTClientMediator(ClientType.notConnected, user, server.Id) {
                    EndPointRT1 = server.RealtimeEndPoint,
                    ServiceEndPoint = server.ServiceEndPoint
                };
                cl.CarDetected += _netClient_CarDetected;
                cl.CarRename += _netClient_CarRename;
                cl.Close +=  _netClient_Close;
                cl.CarRequestReaded += _netClient_CarRequestReaded;
                _netClients.Add(cl);
            }
            _connectingState = result;
            // Dropping the filter makes ShowFilterDialog start from a new RequestFilter.
            _reqFilter = null;
            try
            {
                // A login to a different host clears the whole list. The same host only runs
                // ClearNamed with the user's name, and only when SQL or a server was reached.
                if (conn.SqlSrver.AddressChanged)
                {//обработан_Выбран другой адрес
                    _carsList.Clear();
                }
                else
                {
                    if (_connectingState == ConnectingState.sqlConnected || _connectingState == ConnectingState.serverConnected)
                    {
                        try
                        {
                            _carsList.ClearNamed(conn.SqlSrver.User.name);
                        }
                        catch (Exception ex)
                        {
                            Log.Add(ex);
                        }
                    }
                }
                // Applies the state to every client; for example, serverConnected puts the new
                // mediators into fullRealtime mode.
                OnConnectingStateChanged(_connectingState);
            }   
            catch (SQLServerOpenException ex)
            {
                OnConnectingStateChanged(ConnectingState.notConnected);
            }
        }
        /// <summary>
        /// Отменить все подписки
        /// </summary>
        public void Unsbuscribe()
        {
            // Stops each client; this is the only place where _netClients shrinks.
            foreach (var cln in _netClients)
            {
                cln.Stop();
            }
            _netClients.Clear();
        }
        public void ShowFilterDialog(Form owner)
        {
            try
            {
                // The previous filter seeds the dialog; a result that is not Correct leaves the
                // old filter and the list untouched.
                if (_reqFilter == null) _reqFilter = new RequestFilter();
                using (var dlg = new RequestFilterForm(_reqFilter, owner.TopMost))
                {
                    dlg.ShowDialog(owner);
                    RequestFilter filter = dlg.Filter;
                    if (!filter.Correct) return;

                    _reqFilter = filter;

                    // ReSharper disable once UseNullPropagation
                    var net = _netClients.FirstOrDefault();

                    // Only the first client is queried. With no clients the list stays as it was,
                    // but the count event still fires.
                    if (net != null)
                    {
                        if (filter.filterType != RequestFilter.FilterType.Parking)
                        {
                            // Passed by ref, so the request may replace the stored filter.
                            DataTable table = net.GetCarsByRequest(ref _reqFilter);
                            _carsList.FillListViewByDataTable(table);
                        }
                        else
                        {
                            var filterData = net.GetOutOfParkingList(_reqFilter);
                            _carsList.FillListByParkingList(filterData, filter);
                        }
                    }
                    if (ListItemsCountChanged != null) ListItemsCountChanged();
                }
            }
            catch (SQLServerOpenException ex)
            {
                OnConnectingStateChanged(ConnectingState.notConnected);
            }
        }

        /// <summary>
        /// Raised by the network clients, possibly at the same time; the lock keeps list updates
        /// one at a time.
        /// </summary>
        void _netClient_CarDetected(ref CarDescription dsc, bool realAdeed)
        {
            lock (_locker)
            {
                try
                {
                    // Replaces the incoming index with the database id for the channel, which
                    // CheckChannel then tests.
                    dsc.channelIndex = ChannelsRequester.GetIdChannel(dsc.channelIndex, dsc.channelName);

                    if (!CheckChannel(dsc.channelIndex)) return;//если пользователь не имеет доступ к каналу выходим
                    // The alert fires only for cars on permitted channels, and only when
                    // ShowOnAlert is on.
                    if (DCRClientOptions.Instance.Options.ShowOnAlert && NewCarsComing != null)
                        NewCarsComing();
                    // realAdeed chooses DeleteExtraRowsAndInsertDecription; otherwise the car is
                    // appended at the end of the list.
                    if (realAdeed)
                    {
                        _carsList.DeleteExtraRowsAndInsertDecription(dsc);
                    }
                    else
                    { 
                        _carsList.AddCarToEnd(dsc);
                    }
                    if (ListItemsCountChanged != null) ListItemsCountChanged();
                }
                catch (SQLServerOpenException ex)
                {
                    OnConnectingStateChanged(ConnectingState.notConnected);
                }
                
            }
        }
        /// <summary>
        /// Handles a lost connection. It switches the client off, finds the server by the client's
        /// service address, and either falls back to archive mode or asks the user whether to
        /// reconnect.
        /// </summary>
        void _netClient_Close(object obj, EventArgs args)
        {
            var client = obj as RTClientMediator;
            if (client == null) return;
            var user = ProjectOptions.Instance.Authentication.User.GetUserAutification();
            client.SetMode(ClientType.notConnected, user);

            var conn = Connection.Instance;
            foreach (var server in conn.Servers)
            {
                // The service endpoint may hold either the inner or the outer address, depending
                // on which one ConnectToServer reached.
                if (Equals(server.Ip, client.ServiceEndPoint.Address.ToString()) 
                    || Equals(server.OuterIp, client.ServiceEndPoint.Address.ToString()))
                {
                    server.ConnectingState = ConnectingState.sqlConnected;
                    server.ConnectionNeed = true;
                    // When no connected server remains, the whole client drops to archive mode and
                    // no reconnect prompt is shown.
                    if (conn.Servers.All(s => s.ConnectingState != ConnectingState.serverConnected))
                    {
                        OnConnectingStateChanged(ConnectingState.sqlConnected);
                        break;
                    }
                    // The prompt and its retries run on a pool task, so this network callback is
                    // not held up by the dialog.
                    Task.Factory.StartNew(() =>
                    {
                        var reconnect = ShowTimeoutForm(server);

                        if(reconnect)
                            client.SetMode(ClientType.fullRealtime, user);
                        else
                        {

                            // Declined: the config entry for either address is marked failed and
                            // unconnected and then saved, and the client stays notConnected.
                            var srv = DCRClientOptions.Instance.Options.RecognitionServers.FirstOrDefault(s => s.Host == server.Ip
                                                                                || s.Host == server.OuterIp);
                            if(srv != null)
                            {
                                srv.ConnectionFail = true;
                                srv.IsConnected = false;
                                Options.Config.DCRClientOptions.Instance.Save();
                            }
                        }
                    });
                    break;
                }
            }
        }
        /// <summary>
        /// Returns true once the server is reached again or has been handed to ConnectInBackground,
        /// and false when the user gives up. Each failed OK attempt reopens the form one level
        /// deeper.
        /// </summary>
        bool ShowTimeoutForm(RemoteServer server)
        {
            using (var form = new TimeoutForm(string.Format("Связь с сервером {0} разорвана", server), 10, true))
            {
                form.ShowDialog();
                if (form.IsOk)
                {
                    if (Connection.Instance.ConnectToSingleServer(server) != ConnectingState.serverConnected)
                        return ShowTimeoutForm(server);
                    return true;
                }
                if (form.IsInBackground)
                {
                    // Blocks this task until the server connects, so true here also means
                    // connected.
                    ConnectInBackground(server);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Retries every ten seconds with no limit. The sleep follows each attempt, including the
        /// one that succeeds, so the message appears about ten seconds after connecting.
        /// </summary>
        private void ConnectInBackground(RemoteServer server)
        {
            ConnectingState connectingState;
            do
            {
                connectingState = Connection.Instance.ConnectToSingleServer(server);
                Thread.Sleep(10000);
            } while(connectingState != ConnectingState.serverConnected);
            MessageBox.Show(string.Format("Подключение к серверу {0} выполнено", server), App.Name,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void _carsList_EnterEvent(AutoEvent autoEvent)
        { 
            try
            {
                // Events flagged Uncorrect are ignored on enter.
                if (autoEvent.Uncorrect) return;
                if (_carsList.IsArchListInParkingMode)
                {
                    MessageBox.Show(
                        @"Отчет ""проехавшие по парковке"" не поддерживает проигрывание архива. При необходимости просмотреть архив, сформируйте другой отчет, содержащий необходимые записи.",
                        App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Playback stops before the player is repositioned, which also re-enables the
                // archive headers.
                SetPlayerMode(PlayMode.Stop);
                try
                {
                    // Shifts the event time back by Delay; if the subtraction throws, the event is
                    // dropped. AutoEvent is a reference type, so the list's own object is changed.
                    autoEvent.time-=_delay;
                }
                catch(Exception)
                {
                    return;
                }
                // A view configured for this event and the player's current user is tried first.
                var viewName = DCRClientOptions.Instance.Options.GetCorrViewName(autoEvent.eventId, _dominHelper.CurrentUserName);
                if (viewName != null)
                {
                    // If the view cannot show the time, the cell is opened directly by the
                    // channel's host, port and camera index.
                    if (!_dominHelper.ShowCell(autoEvent.time, viewName))
                    {
                        var channel = ChannelsRequester.GetChannel(autoEvent.channelName);
                        HOST host;
                        host.ip = channel.ip;
                        host.port = channel.port;
                        _dominHelper.ShowCell(autoEvent.time, host, channel.camIndex);
                    }
                }
                else
                {
                    var channel = ChannelsRequester.GetChannel(autoEvent.channelName);
                    HOST host;
                    host.ip = channel.ip;
                    host.port = channel.port;
                    _dominHelper.ShowCell(autoEvent.time, host, channel.camIndex);
                }
            }
            catch (SQLServerOpenException ex)
            {
                OnConnectingStateChanged(ConnectingState.notConnected);
            }
        }
        /// <summary>
        /// Clears the images when an image request gets no matching reply within about a second.
        /// </summary>
        private void StartResetAutoEventTask(CancellationToken ctsToken)
        {
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        while (!ctsToken.IsCancellationRequested)
                        {
                            _resetEvent.Wait(ctsToken);
                            var oldEvent = _lastAutoEvent;
                            // For example, a request set at t=0 whose reply never comes: at t=1 s
                            // the flag is still set and the event unchanged, so NewImages(null)
                            // clears the images.
                            Thread.Sleep(1000);
                            // A new request during the wait replaces _lastAutoEvent, and a
                            // matching reply resets the flag; either one cancels the clear.
                            if (_resetEvent.IsSet && _lastAutoEvent == oldEvent)
                            {
                                _lastAutoEvent = null;
                                if (NewImages != null)
                                    NewImages(null);
                                _resetEvent.Reset();
                            }
                        }
                    }
                    catch
                    {
                    }

                },TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// Consumes focused events one at a time, showing images already held in memory and
        /// requesting them from the servers.
        /// </summary>
        private void StartAutoEventTask(CancellationToken ctsToken)
        {


            Task.Factory.StartNew(() =>
            {
                try
                {
                    foreach (var autoEvent in _bc.GetConsumingEnumerable(ctsToken))
                    {
                        if (ctsToken.IsCancellationRequested) break;
                        // Events with id zero, and every event while no server is connected, are
                        // dropped.
                        if (autoEvent.eventId != 0 && _connectingState == ConnectingState.serverConnected)
                        {
                            // Reset first, so the reset task cannot clear this request's images
                            // using the previous event.
                            _resetEvent.Reset();
                            try
                            {
                                var foundCars = new List<CarDescription>();
                                foreach (var item in _netClients)
                                {
                                    if (item.IsThisCarInMemory(autoEvent.eventId))
                                        foundCars.Add(item.GetFromMemoryBuffer(autoEvent.eventId));
                                }
                                // The first non-empty description from any client is shown at
                                // once.
                                var car = foundCars.FirstOrDefault(s => !s.IsEmpty);
                                if (car != null && NewImages != null)
                                    NewImages(car);
                            }
                            catch (SocketException)
                            {
                                // A socket failure drops the client to archive mode; a database
                                // failure drops it to notConnected.
                                OnConnectingStateChanged(ConnectingState.sqlConnected);
                            }
                            catch (SQLServerOpenException ex)
                            {
                                OnConnectingStateChanged(ConnectingState.notConnected);
                            }
                            var id = autoEvent.eventId;

                            // Only ids up to 1000000 are requested from the servers, and the
                            // request is sent even when memory already held the images. Larger ids
                            // get the memory lookup only.
                            if (autoEvent.eventId <= 1000000)
                            {
                                _lastAutoEvent = autoEvent;
                                SendCarRequest(id);
                                _resetEvent.Set();
                            }
                        }
                    }

                }
                catch (OperationCanceledException)
                {}
            }, TaskCreationOptions.LongRunning);
        }
        private void _carsList_EventOnFocus(AutoEvent autoEvent)
        {
            // Once adding is completed, Add would throw, so later focus events are ignored.
            if (_bc.IsAddingCompleted) return;
            _bc.Add(autoEvent);
        }
        private void SendCarRequest(UInt64 id)
        {
            // Id zero means no car, so nothing is sent; otherwise every client gets the same
            // request.
            if (id == 0) return;
            foreach (var item in _netClients)
            {
                item.SendCarRequest(id);
            }
        }
        public DateTime PlayTime
        {
            get
            {
                return _dominHelper.PlayerTime;
            }
        }
        public void SetPlayerMode(PlayMode playMode)
        {
            // Stop also re-enables the archive list headers; the other modes leave them as they
            // are, and unknown values do nothing.
            switch (playMode)
            {
                case PlayMode.Back:
                    _dominHelper.Play();
                    break;
                case PlayMode.Forward:
                    _dominHelper.PlayBack();
                    break;
                case PlayMode.BackOneFrame:
                    _dominHelper.PlayFrameBack();
                    break;
                case PlayMode.ForwardOneFrame:
                    _dominHelper.PlayFrameForward();
                    break;
                case PlayMode.Stop:
                    _carsList.SetArchiveListHeadersEnabled(true);
                    _dominHelper.StopPlay();
                    break;
                default:
                    break;
            }
        }
        public void FullStop()
        {
            // Stops playback, the helper and each client, but keeps the clients in _netClients and
            // leaves both background loops running.
            _dominHelper.StopPlay();
            _dominHelper.Stop();
            foreach (var item in _netClients)
            {
                item.Stop();
            }
            
        }
        public event DominationHelperBase.TimeChangedHandler TimeChanged;
        void _dominHelper_TimeChanged(DateTime time)
        {
            try
            {
                // The list is updated before outside listeners hear of the new time.
                _carsList.SetTime(time);
                if (TimeChanged != null) TimeChanged(time);
            }
            catch (SQLServerOpenException ex)
            {
                OnConnectingStateChanged(ConnectingState.notConnected);
            }
        }
        public string UserName
        {
            get { return ProjectOptions.Instance.Authentication.User.Name; }
        }
        bool CheckChannel(int channelIndex)
        {
            // Returns true only when the index is among the user's channels. A database failure
            // returns false and leaves the cache null, so the next call retries the query.
            try
            {
                if (_acceptedChannels == null)
                    _acceptedChannels = UserRequester.ChannelIndexes(UserName);
                foreach (var chanelIndex in _acceptedChannels)
                {
                    if (chanelIndex == channelIndex) return true;
                }
            }
            catch (SQLServerOpenException ex)
            {
                OnConnectingStateChanged(ConnectingState.notConnected);
            }
            return false;
        }
        public event ClientListView.ListWidthChangedHandler ListWidthChanged;
        void _carsList_ListWidthChanged(int width)
        {
            if (ListWidthChanged != null) ListWidthChanged(width);
        }
        /// <summary>
        /// Saves a car image for printing, from memory when possible and otherwise after a server
        /// reply.
        /// </summary>
        void _carsList_EventPrinted(AutoEvent autoEvent)
        {
            foreach (var item in _netClients)
            {
                // If any client lacks the car, one request goes to all clients, and saving waits
                // for _netClient_CarRequestReaded to see the reply.
                if(!item.IsThisCarInMemory(autoEvent.eventId))
                {
                    _screenshotImageId = autoEvent.eventId;
                    SendCarRequest(_screenshotImageId);
                    return;
                }
            }
            // Otherwise each client's buffered copy is saved, then released even if saving throws.
            foreach (var item in _netClients)
            {
                var car = item.GetFromMemoryBuffer(autoEvent.eventId);
                try
                {
                    SaveScreenshot(car);
                }
                finally
                {
                    car.Release();
                }
            }
        }
        /// <summary>
        /// Writes the car image as a JPEG into ImageFolder. The name holds the printable name
        /// without bars, the short date with slashes turned to dots, and hour_minute_second without
        /// padding, so 9:05:03 gives 9_5_3.
        /// </summary>
        private void SaveScreenshot(CarDescription dsc)
        {
            var sFilePath = DCRClientOptions.Instance.Options.ImageFolder;
            var name = dsc.PrintableName;
            var time = dsc.time;
            var fullFileName = String.Format("{0}\\{1} {2} {3}_{4}_{5}.jpg", sFilePath,
                name.Replace("|", ""), time.ToShortDateString().Replace('/', '.'), time.Hour,
                time.Minute, time.Second);
            // Asterisks become underscores, since they cannot appear in Windows file names.
            fullFileName = fullFileName.Replace("*", "_");
            var img = dsc.carImage;
            if (img != null)
            {
                // Such frames are stretched to double height, e.g. 704x288 is saved as 704x576;
                // other sizes are copied unchanged.
                if ((img.Width == 704 || img.Width == 768) && img.Height == 288)//интерлейсинг
                {
                    using (var newImg = new Bitmap(img, new Size(img.Width, img.Height * 2)))
                    {
                        newImg.Save(fullFileName, StoreImagesDispatcher.ParamCarCodec, StoreImagesDispatcher.ParamCarEncoder);
                    }
                }
                else
                {
                    using (var newImg = new Bitmap(img))
                    {
                        newImg.Save(fullFileName, StoreImagesDispatcher.ParamCarCodec, StoreImagesDispatcher.ParamCarEncoder);
                    }
                }
            }
        }
        /// <summary>
        /// Calls RemoveFromBuffer only on the clients whose memory holds the car.
        /// </summary>
        void _carsList_DescriptionRemoved(ulong carId)
        {
            foreach (var item in _netClients)
            {
                if (item.IsThisCarInMemory(carId))
                {
                    item.RemoveFromBuffer(carId);
                }
            }
        }
        void _netClient_CarRename(ulong carId, string newCarNo, int direction)
        {
            // A rename reported by a server updates the matching list row with the new number and
            // direction.
            _carsList.RenameCar(carId, newCarNo, direction);
        }

        /// <summary>
        /// Single place where the connection state changes. It records the state, updates the list,
        /// stops playback, switches each client's mode and then notifies listeners.
        /// </summary>
        private void OnConnectingStateChanged(ConnectingState state)
        {
            _connectingState = state;
            // The list stays enabled in both connected states but is marked as having a server
            // only in serverConnected.
            _carsList.ConnectedWithServer = state == ConnectingState.serverConnected;
            _carsList.Enabled = state == ConnectingState.serverConnected || state == ConnectingState.sqlConnected;
            SetPlayerMode(PlayMode.Stop);
            var user = ProjectOptions.Instance.Authentication.User.GetUserAutification();
            switch (_connectingState)
            {
                case ConnectingState.sqlConnected:
                    SetClientMode(ClientType.archiveOnly, user);
                    break;
                case ConnectingState.serverConnected:
                    SetClientMode(ClientType.fullRealtime, user);
                    break;
                default:
                    SetClientMode(ClientType.notConnected, user);
                    break;
            }
            if (ConnectingStateChanged != null) ConnectingStateChanged(state);
            if (ListItemsCountChanged != null)
                ListItemsCountChanged();
        }
        /// <summary>
        /// An exception from one client is logged and skips the remaining clients in this pass.
        /// </summary>
        void SetClientMode(ClientType type, User user)
        {
            try
            {
                lock(LockObj)
                {
                    foreach (var item in _netClients)
                    {
                        item.SetMode(type, user);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            
        }
        public void SetNewRealtimeView()
        {
            // Clears the table for the realtime type and reports the new item count.
            _carsList.ClearTableAndSetType(false);
            if (ListItemsCountChanged != null)
                ListItemsCountChanged();
        }
        private void _carsList_EventRegistred(AutoEvent autoEvent)
        {
            ShowRemoteRegCarDialog(autoEvent);
        }
        public void ShowRemoteRegCarDialog(AutoEvent evn)
        {
            // Asks for owner details for the event. The list is updated first, then the owner goes
            // to the first client, if there is one.
            if (_netClients == null) return;
            using (
                var frm = new RemoteAddOwnerForm(evn))
            {
                if (frm.ShowDialog(_owner) == DialogResult.OK)
                {
                    var client = _netClients.FirstOrDefault();
                    try
                    {
                        // A failed list update is logged and does not stop the owner from being
                        // sent.
                        _carsList.SetEditedEvent(frm.AutoOwner, frm.AutoEvent);
                    }
                    catch (Exception ex)
                    {
                        Log.AddLog(ex);
                    }

                    if (client == null) return;
                    client.RemoteAddAutoOwner(frm.AutoOwner);
                }
            }
        }
        private void _carsList_EventEdit(AutoEvent autoEvent)
        {
            ShowRemoteEditDialog(autoEvent);
        }
        /// <summary>
        /// Asks for a corrected number and direction, then sends the edit with the current user's
        /// id.
        /// </summary>
        private void ShowRemoteEditDialog(AutoEvent evn)
        {
            if (_netClients == null) return;
            using (
                var frm = new CarNoCorrectionForm(evn.carNo, evn.direction))
            {
                if (frm.ShowDialog(_owner) == DialogResult.OK)
                {
                    var editInfo = new CarRemoteEditInfo
                    {
                        carNo = frm.CarNo,
                        carDirection = frm.CarDirection,
                        drivewayEventIndex = evn.eventId,
                        userId = AuthUserHelper.Instance.UserRights.ID
                    };
                    try
                    {
                        // Sent to the first client only, then mirrored into the list. If sending
                        // throws, the list is left as it was.
                        _netClients.FirstOrDefault()?.RemoteEditEvent(editInfo);
                        _carsList.SetEditedEvent(editInfo);
                    }
                    catch (Exception ex)
                    {
                        Log.Add(ex);
                    }
                }
            }
        }

        private void _netClient_CarRequestReaded(ref CarDescription description)
        {
            // A reply for the pending print request is saved once, and the pending id is then
            // cleared.
            if (_screenshotImageId != 0 && _screenshotImageId == description.carId)
            {
                _screenshotImageId = 0;
                SaveScreenshot(description);
            }
            if (_lastAutoEvent == null)
                return;
            // Matching uses number and time rather than id, so a reply whose carNo and time equal
            // the last focused event's is shown.
            if(_lastAutoEvent.carNo == description.carNo && _lastAutoEvent.time == description.time)
            {
                try
                {
                    if (NewImages != null)
                        NewImages(description);
                    // Resetting stops the reset task from clearing the images just shown. Clearing
                    // _lastAutoEvent in finally makes later replies for the same car ignored.
                    _resetEvent.Reset();
                }
                finally
                {
                    _lastAutoEvent = null;
                }
            }
           
        }

    }
}
