/*
 * Shows cameras in the cells of a Domination virtual view, using ServerManagerBase to track
 * connections. Each source channel becomes a Cell entry keyed by host, camera index and cell
 * index. Once the host's server is ready, the base class calls DoSubscribe, which places the
 * camera into the matching view cell. SetSources must run first, because it captures the current
 * view that placement uses. RefuseAll and SetNewView drop the stored sources, and SetNewView also
 * opens a fresh view layout.
 */
using Alrelin.AppFramework;
using Domination;

namespace Alrelin.DominationWrapper
{
    public delegate void PlayerEventHandler(PlayMode state);

    public class VirtualViewManager : ServerManagerBase
    {
        const int INT_VIEW_COLUMNS = 2;
        const int INT_VIEW_ROWS = 2;
        const int INT_MAX_LOAD = 80;
        /// <summary>
        /// Passed to the base class as the traced action, so queued and disconnected cells are
        /// subscribed when a server reports ConnectionComplete.
        /// </summary>
        private const ServerAction SERVER_ACTION_CONNECTED = ServerAction.ConnectionComplete;
        
        private IViewManager3 _viewManager;
        private IView _view;
        private ChannelDescription[] _sources;
        
        /// <summary>
        /// Opens a 2 by 2 table view with maximum load 80, and the realtime flag goes straight into
        /// the view type. The view reference itself is taken later, in SetSources.
        /// </summary>
        public VirtualViewManager(IDominationControl control, bool realtime)
            : base(control, SERVER_ACTION_CONNECTED)
        {
            VideoPanelType panelConfiguration;
            panelConfiguration.Class = PanelClass._table;
            panelConfiguration.Columns = INT_VIEW_COLUMNS;
            panelConfiguration.Rows = INT_VIEW_ROWS;

            ViewType viewType;
            viewType.Name = null;
            viewType.MaxLoad = INT_MAX_LOAD;
            viewType.RealTime = realtime;
            viewType.VideoPanelConfiguration = panelConfiguration;

            _viewManager = (IViewManager3)control.ViewManager;
            _viewManager.openVirtualView(viewType);
        }


        public void AddCell(HOST host, int camIndex, int cellIndex)
        {
            Add(new Cell(host, camIndex, cellIndex));
        }

        public void Refuse(HOST host, int camIndex, int cellIndex)
        {
            Refuse(new Cell(host, camIndex, cellIndex));
        }

        /// <summary>
        /// Reconnection places the camera into its cell again, the same way as the first
        /// subscription.
        /// </summary>
        protected override void DoResubscribe(IHasHost val)
        {
            DoSubscribe(val);
        }

        protected override void DoSubscribe(IHasHost val)
        {
            Cell cell = (Cell)val;
            SetSourceToCell(cell.cellIndex, cell.host, cell.camIndex);
        }
        
        /// <summary>
        /// Nothing to do here: the base class keeps the cell in its disconnected list and
        /// resubscribes it on reconnection.
        /// </summary>
        protected override void OnValDisconnected(IHasHost host)
        {
        }

        protected override void OnValRefused(IHasHost val)
        {
        }

        /// <summary>
        /// Empties the base lists without refusing their cells, then adds a Cell for every source
        /// marked correct with a correct ip; channelIndex becomes the cell index.
        /// </summary>
        public void SetSources(ChannelDescription[] sources)
        {
            _sources = sources;
            _view = _viewManager.CurrentView;
            Clear();
            foreach (ChannelDescription it in sources)
            {
                if (it.Correct && it.IsIpAddressCorrect)
                {
                    HOST host;
                    host.ip = it.ip;
                    host.port = it.port;
                    Add(new Cell(host, it.camIndex, it.channelIndex));
                }
            }
        }
        
        /// <summary>
        /// Rebuilds from the stored sources; once RefuseAll has cleared them, this does nothing.
        /// </summary>
        public override void Resubscribe()
        {
            if (_sources != null)
            {
                SetSources(_sources);
            }
        }
        
        public void RefuseAll()
        {
            if (_sources != null)
            {
                foreach (ChannelDescription it in _sources)
                {
                    if (it.Correct && it.IsIpAddressCorrect)
                    {
                        HOST host;
                        host.ip = it.ip;
                        host.port = it.port;
                        Refuse(new Cell(host, it.camIndex, it.channelIndex));
                    }
                }
				// Clearing the sources makes a later Resubscribe a no-op until SetSources is
				// called again.
				_sources = null;
            }
        }

        /// <summary>
        /// Walks the view's cell enumerator to the zero-based position cellNo and adds the camera
        /// there; for cellNo 2 it skips two cells and uses the third. If the view has fewer cells,
        /// nothing is added.
        /// </summary>
        private void SetSourceToCell(int cellNo, HOST host, int sourceNo)
        {
            int i = 0;
            System.Collections.IEnumerator cells = _view.Cells;
            while (cells.MoveNext())
            {
                if (i != cellNo)
                {
                    ++i;
                    continue;
                }

                ICell cell = (ICell)cells.Current;
                _view.addCam(host, sourceNo, ref cell);
                return;
            }
        }

        private class Cell : IHasHost
        {
            public HOST host;
            public int camIndex;
            public int cellIndex;

            public Cell(HOST host, int camIndex, int cellIndex)
            {
                this.host = host;
                this.camIndex = camIndex;
                this.cellIndex = cellIndex;
            }

            public override string ToString()
            {
                return string.Format("Cell: host {0}, camIndex {1}, cellIndex {2}", host, camIndex, cellIndex);
            }

            public HOST GetHost()
            {
                return host;
            }
            
            public bool IsHostEqual(HOST val)
            {
                return (host.ip == val.ip) && (host.port == val.port);
            }
            
            public bool IsHostEqual(IHasHost val)
            {
                return IsHostEqual(val.GetHost());
            }

            /// <summary>
            /// True only for another Cell with the same ip and port, camera index and cell index.
            /// </summary>
            public bool IsFullEqual(IHasHost val)
            {
                Cell cell = val as Cell;
                if (cell == null || !IsHostEqual(val))
                {
                     return false;
                }
                return (cell.camIndex == camIndex) && (cell.cellIndex == cellIndex);
            }
        }


        public void SetNewView(bool realtime)
        {
            SetNewView(realtime, INT_VIEW_COLUMNS, INT_VIEW_ROWS);
        }

        /// <summary>
        /// Refuses every stored source before opening the new layout; _view keeps the old view
        /// until SetSources runs again.
        /// </summary>
        public void SetNewView(bool realtime, int cols, int rows)
        {
            RefuseAll();
            VideoPanelType panelConfiguration;
            panelConfiguration.Class = PanelClass._table;
            panelConfiguration.Columns = cols;
            panelConfiguration.Rows = rows;

            ViewType viewType;
            viewType.Name = null;
            viewType.MaxLoad = INT_MAX_LOAD;
            viewType.RealTime = realtime;
            viewType.VideoPanelConfiguration = panelConfiguration;

            _viewManager.openVirtualView(viewType);
        }
    }
}
