/*
 * Wraps a DominationControl for a host application: starts and stops it, hides or shows its
 * built-in UI, opens views, seeks playback to a requested time on a named view or a single camera,
 * and republishes play mode and play time as events. Seeking often cannot happen at once, so the
 * target time is parked in _wTime and applied by the ReadyToPlay handler. A camera on a server not
 * yet connected is parked in the m_wait* fields and added by the ServerStateChanged handler once
 * that server connects. Writers of _wTime and the ReadyToPlay handler all hold _listRecievedSync.
 */
using System;
using System.Collections;
using System.Net;
using System.Windows.Forms;
using Domination;
using Alrelin.AppFramework;

namespace Alrelin.DominationWrapper
{
    public class DominationHelperBase
    {
        private IDominationControl2 _idomControl;
        private IViewManager3 viewManager;
        private IServersManager2 serversManager;
        private IPlayController3 playController;

        private DominationControl _domControl;
        private IToolBar2 _toolBar;
        private ILocalSecurityManager _localSecurityManager;

        /// <summary>
        /// Pending camera request for a server still connecting: set by Connect and ShowView,
        /// consumed once in ServerStateChanged.
        /// </summary>
        bool m_waitConnection;
        HOST m_waitConnHost;
        int m_waitCamIndex;
        long m_waitCamTime;
        ICell m_waitCell;

        /// <summary>
        /// Guards _wTime together with the addCam or changeView call issued beside it, so
        /// ReadyToPlay reads the time as a unit with that call.
        /// </summary>
        private readonly object _listRecievedSync = new object();
        /// <summary>
        /// Play time waiting for ReadyToPlay, as a file time; 0 means nothing is pending.
        /// </summary>
        private long _wTime;


        public DominationHelperBase(DominationControl dominationControl)
        {
            _domControl = dominationControl;
            _idomControl = dominationControl;
            _toolBar = (IToolBar2)(_idomControl.ToolBar);
            _localSecurityManager = _idomControl.LocalSecurityManager;
            viewManager = (IViewManager3)(_idomControl.ViewManager);
            playController = (IPlayController3)(_idomControl.PlayController);
            // The three player events feed PlayerChangeState, TimeChanged and the deferred play in
            // playController_ReadyToPlay.
            playController.PlayModeChaged += new PlayModeChagedHandler(playController_PlayModeChaged);
            playController.PlayTimeChaged += new PlayTimeChagedHandler(playController_PlayTimeChaged);
            playController.ReadyToPlay += new ReadyToPlayHandler(playController_ReadyToPlay);
            serversManager = (IServersManager2)(_idomControl.ServersManager);
            serversManager.ServerStateChanged += ServerStateChanged;
        }

        public string CurrentUserName
        {
            get { return ((ILoginManager)_domControl).Name; }
        }

        public string CurrentViewName
        {
            get { return viewManager.CurrentView.Description.Name; }
        }

        public void Start()
        {
            // Settings are selected by the application name before start; the order start, hide
            // UI, open an archive 1x1 view, then onMove leaves the control ready with no controls
            // visible.
            _idomControl.impersonateSettings(App.Name);
            _idomControl.start(null, null);
            HideControls();
            OpenNewView1x1(false);


            _idomControl.onMove();
            _toolBar.MenuItem_Help_Visible = false;
        }

        public bool ControlsEnabled
        {
            get { return _idomControl.ToolBar.Visible; }
        }

        public void HideControls()
        {
            _idomControl.ToolBar.Visible = false;
            _idomControl.ObjectInspector.Visible = false;
            // KeepInvisible is not reset in ShowOrHideControls, so the log stays hidden when the
            // toolbar and inspector reappear.
            _idomControl.LogControl.KeepInvisible = true;
            _idomControl.LogControl.hide();
            // All three security settings go off with the hidden controls; ShowOrHideControls
            // turns them back on.
            _localSecurityManager.applySecuritySettings(false, false, false);
        }

        public void ShowOrHideControls()
        {
            // Toggles on toolbar visibility, the same test ControlsEnabled uses.
            if (ControlsEnabled)
                HideControls();
            else
            {
                _idomControl.ToolBar.Visible = true;
                _idomControl.ObjectInspector.Visible = true;
                _localSecurityManager.applySecuritySettings(true, true, true);
            }
        }

        void ServerStateChanged(Domination.ServerState server, Domination.ServerAction action)
        {
            // Only the pending host's ip is compared, not its port. The pending flag is cleared
            // first so a repeated event does not add the camera twice; m_waitCell is passed by ref
            // to addCam.
            if (m_waitConnection && m_waitConnHost.ip == server.Server.ip &&
                server.State == ConnectionState.Connected)
            {
                m_waitConnection = false;

                lock (_listRecievedSync)
                {
                    _wTime = m_waitCamTime;
                    viewManager.CurrentView.addCam(m_waitConnHost, m_waitCamIndex, ref m_waitCell);
                }
            }
        }

        bool Connect(HOST host)
        {
            // Scans every known server; the host counts as present only if ip, port and Connected
            // state all match.
            IEnumerator serversEnum = serversManager.Servers;
            bool have = false;
            while (serversEnum.MoveNext())
            {
                ServerState ss = (ServerState)serversEnum.Current;//Domination.ServerState
                if (ss.Server.ip == host.ip &&
                    ss.Server.port == host.port &&
                    ss.State == ConnectionState.Connected)
                    have = true;
            }

            // A missing or unconnected server is added and remembered as pending; false tells the
            // caller to defer the camera until ServerStateChanged reports the connection.
            if (!have)
            {
                serversManager.addServer(host);
                m_waitConnection = true;
                m_waitConnHost = host;
                return false;
            }
            else
            {
                return true;
            }
        }



        public void OpenNewView1x1(bool realtime)
        {
            playController.stop();
            // Play time is reset to now as a UTC file time before the new view opens.
            playController.PlayTime = DateTime.Now.ToFileTimeUtc();

            ViewType viewDescr;
            VideoPanelType panelType;
            panelType.Class = PanelClass._table;
            // A one-by-one table panel gives the view a single cell, which ShowView takes as its
            // first cell.
            panelType.Columns = 1;
            panelType.Rows = 1;
            viewDescr.Name = "virtual view";
            viewDescr.MaxLoad = 60;
            viewDescr.RealTime = realtime;
            viewDescr.VideoPanelConfiguration = panelType;
            viewManager.openVirtualView(viewDescr);
        }

        void ShowView(HOST camHost, int camIndex, long time)
        {
            // Fast path: if the current view's first cell already shows this camera (same ip and
            // video source) and its server is connected, only seek and play. Connect is not called
            // when the view has no cells.
            IEnumerator cells = viewManager.CurrentView.Cells;
            if (cells.MoveNext() && Connect(camHost))
            {
                ICell cell = (ICell)cells.Current;//Domination.ICell
                if (cell.Host.ip == camHost.ip && cell.VideoSource == camIndex)
                {
                    playController.PlayTime = time;
                    playController.play();
                    return;
                }
            }

            // Otherwise replace the view with a fresh single cell and record its cell, camera
            // index and time as pending, for the branch below or for ServerStateChanged later.
            OpenNewView1x1(false);

            IEnumerator cells2 = viewManager.CurrentView.Cells;
            cells2.MoveNext();
            ICell firstCell = (ICell)cells2.Current;
            m_waitCell = firstCell;
            m_waitCamIndex = camIndex;
            m_waitCamTime = time;

            // Server already connected: add the camera now and park the time in _wTime so
            // ReadyToPlay starts playback at it.
            if (Connect(camHost))
            {
                lock (_listRecievedSync)
                {
                    _wTime = time;
                    viewManager.CurrentView.addCam(camHost, camIndex, ref firstCell);
                }
            }
        }






        /// <summary>
        /// Returns the port of the first known server with this ip, or -1 when none has it;
        /// ShowCell uses this for hosts given with port 0.
        /// </summary>
        int GetServerPort(string ipAddress)
        {
            IEnumerator servers = serversManager.Servers;
            while (servers.MoveNext())
            {
                ServerState ss = (ServerState)servers.Current;//Domination.ServerState
                if (ss.Server.ip == ipAddress)
                    return ss.Server.port;
            }
            return -1;
        }




        public delegate void TimeChangedHandler(DateTime time);
        public event PlayerEventHandler PlayerChangeState;
        public event TimeChangedHandler TimeChanged;

        /// <summary>
        /// Shows a named view at a time. Returns false for a null name or one not found among
        /// archive views; an empty name skips the existence check. Example: asking for view "B"
        /// while "A" is current changes the view and leaves playback to ReadyToPlay; asking for "A"
        /// seeks and plays at once.
        /// </summary>
        public bool ShowCell
            (DateTime time, string viewName)
        {
            playController.stop();

            // ToFileTime turns the local time into a UTC file time, the unit PlayTime uses.
            long ts = TimeZone.CurrentTimeZone.ToLocalTime(time).ToFileTime();//UTC

            if (viewName != null && (viewName == String.Empty || ViewIsExists(viewName, false)))
            {
                if (viewManager.CurrentView.Description.Name != viewName)
                {
                    lock (_listRecievedSync)
                    {
                        _wTime = ts;
                        viewManager.changeView(viewName);

                        // An empty view after the change is handed to OnEmptyViewOpen, whose
                        // result is returned.
                        if (((IView2)(viewManager.CurrentView)).IsEmpty)
                            return OnEmptyViewOpen(viewName);
                    }
                }
                else
                {
                    playController.PlayTime = ts;
                    playController.play();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hook for derived classes when ShowCell opens a view with no cameras; its result becomes
        /// ShowCell's result, true in this base version.
        /// </summary>
        protected virtual bool OnEmptyViewOpen(string viewName)
        {
            return true;
        }

        /// <summary>
        /// Shows one camera at a time. A blank ip (null or only spaces) does nothing beyond
        /// stopping playback. An ip of four dot-separated parts that parses as an IP address is a
        /// remote server; anything else, such as "storage" or "1.2.3", counts as local and only
        /// seeks the current view.
        /// </summary>
        public void ShowCell
            (DateTime time, HOST host, int camIndex)
        {
            playController.stop();

            bool isLocal = false;

            if (host.ip == null || host.ip.Replace(" ", String.Empty) == string.Empty)
            {
                return;
            }
            else if (host.ip.Split('.').Length == 4)
            {
                try { IPAddress.Parse(host.ip); }
                catch { isLocal = true; }
            }
            else isLocal = true;

            if (isLocal)
            {
                playController.PlayTime = time.ToFileTimeUtc();
                playController.play();
            }
            else
            {
                // Port 0 means unspecified: it is taken from a known server with the same ip, and
                // the request is dropped if none is known.
                if (host.port == 0)
                {
                    int port = GetServerPort(host.ip);
                    if (port == -1) return;
                    host.port = (ushort)port;
                }
                long ts = TimeZone.CurrentTimeZone.ToLocalTime(time).ToFileTime();
                ShowView(host, camIndex, ts);
            }
        }

        /// <summary>
        /// Matches on both name and RealTime flag, so ShowCell only accepts archive views.
        /// </summary>
        bool ViewIsExists(string viewName, bool realtime)
        {
            ViewType[] views = viewManager.ViewsDescription;
            for (int i = 0, n = views.Length; i < n; i++)
            {
                if (viewName == views[i].Name && views[i].RealTime == realtime)
                    return true;
            }
            return false;
        }




        public void PlayBack()
        {
            playController.playBack();
        }

        public void StopPlay()
        {
            playController.stop();
        }

        public void Play()
        {
            playController.play();
        }

        public void PlayFrameForward()
        {
            playController.playFrameForward();
        }

        public void PlayFrameBack()
        {
            playController.playFrameBackward();
        }

        public DateTime PlayerTime
        {
            get
            {
                // PlayTime holds a UTC file time; it comes back as a DateTime of Kind Utc.
                return DateTime.FromFileTimeUtc(playController.PlayTime);
            }
        }

        void playController_PlayModeChaged(PlayMode playMode)
        {
            if (PlayerChangeState != null)
                PlayerChangeState(playMode);
        }

        void playController_PlayTimeChaged(long time)
        {
            if (TimeChanged != null)
                TimeChanged(DateTime.FromFileTimeUtc(time));
        }

        public void ChangeView(string viewName)
        {
            if (viewManager.CurrentView.Description.Name != viewName)
                viewManager.changeView(viewName);
        }

        public void Stop()
        {
            _idomControl.stop();
        }

        void playController_ReadyToPlay(bool ready)
        {
            lock (_listRecievedSync)
            {
                if (ready)
                {
                    // The pending time is applied once and then cleared, so later ReadyToPlay
                    // events do not jump back to it; 0 means no pending seek.
                    if (_wTime != 0)
                    {
                        playController.PlayTime = _wTime;
                        playController.play();
                        _wTime = 0;
                    }
                }
            }
        }

        public void OnMove()
        {
            try
            {
                // Moves are forwarded only once the control's window exists; a
                // NullReferenceException from onMove is ignored.
                if (_domControl != null && _domControl.Created)
                    _idomControl.onMove();
            }
            catch (NullReferenceException) { }
        }

        public bool CurrentViewIsRealtime()
        {
            return viewManager.CurrentView.Description.RealTime;
        }

        public bool CurrentViewIsEmpty()
        {
            return ((IView2)(viewManager.CurrentView)).IsEmpty;
        }

        /// <summary>
        /// For an unnamed view (empty Name) emptiness is judged by the cells: empty means no cell
        /// has a non-empty host ip. Named views use IView2.IsEmpty.
        /// </summary>
        public bool CurrentViewIsEmptyEx()
        {
            IView2 v = (IView2)(viewManager.CurrentView);
            if (v.Description.Name == String.Empty)
            {
                IEnumerator cells = v.Cells;
                while (cells.MoveNext())
                {
                    if (!String.IsNullOrEmpty(((ICell)cells.Current).Host.ip))
                        return false;
                }
                return true;
            }
            return v.IsEmpty;
        }

        public string IsLocalStorageSetToView()
        {
            IView2 v = (IView2)(viewManager.CurrentView);
            IEnumerator cells = v.Cells;
            while (cells.MoveNext())
            {
                ICell cell = (ICell)cells.Current;
                if (cell.Host.ip != null && cell.Host.ip.Replace(" ", String.Empty) != string.Empty)
                {
                    if (cell.Host.ip.Split('.').Length == 4)
                    {
                        try { IPAddress.Parse(cell.Host.ip); }
                        catch { return cell.Host.ip; }
                    }
                    else return cell.Host.ip;
                }
            }
            return null;
        }

    }
}
