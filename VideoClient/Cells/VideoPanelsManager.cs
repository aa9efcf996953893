/*
 * Manages the set of video panels. It builds a factory that gives each panel the dispatcher's
 * draw-thread invoke service, and it registers every created panel both in its own list and with
 * the dispatcher. It can keep one primary panel and can rebuild it on another monitor while
 * carrying over panel and cell state. It forwards panel mouse and debug events, and it pushes
 * settings and flags to all panels. Cell queries read the dispatcher's panels, while broadcasts
 * and coordinate lookups use its own list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using commonUtils;
using vi;
using 

DirectDrawInterfaces;
using Domination.Drawing;
using Domination.VideoOutput;
using Domination.Net;


namespace Cells
{
	public class VideoPanelsManager : IVideoPanelsManager
	{
        public event Action<string> DebugMessages;
        public event Action<IVideoPanel> PanelAdded;
        public event Action<IVideoPanel> PanelRemoved;
        public event Action<IVideoPanel, IVideoCell> MouseCellEnter;
	    public event Action<IVideoPanel, IVideoCell> MouseCellExit;

		private readonly VideoPanelsFactory videoPanelsFactory;
		private readonly VideoPanelsDispatcher videoPanelsDispatcher;

        /// <summary>
        /// This list holds the same panels as the dispatcher. AddPanel and RemovePanel keep the two
        /// in step.
        /// </summary>
        private readonly List<IVideoPanel> panels;
        IEnumerable<IVideoPanel> IVideoPanelsManager.VideoPanels
	    {
            get { return panels; }
	    }
        public IEnumerable<IVideoPanel> Panels
        {
            get { return panels; }
        }

        public VideoPanelsManager(bool isNVR, 
            ILogSystem logSystem,
            ICollection<VideoDeviceInfoPattern> forcedStrechDevices,
             bool useSafeYUVConvertion
            )
        {
            videoPanelsDispatcher = new VideoPanelsDispatcher();
            videoPanelsFactory = new VideoPanelsFactory(isNVR, logSystem, forcedStrechDevices, useSafeYUVConvertion, videoPanelsDispatcher.SynchronizeService);
            panels = new List<IVideoPanel>();
            // These no-op handlers let Dispose raise PanelRemoved without a null check.
            PanelAdded = (panel) => { };
            PanelRemoved = (panel) => { };
		}

        public void SetSettings(IVideoPanelSettings settings)
        {
          foreach (var panel in panels)
            panel.SetSettings(settings);
        }

        /// <summary>
        /// The monitor name is trimmed at its first NUL, the same way as in the factory. An empty
        /// or null name, or one with no match, gives the primary screen.
        /// </summary>
        public static Screen FindScreenOrDefault(string screenName)
        {
            if (!string.IsNullOrEmpty(screenName))
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    string deviceName = screen.DeviceName;
                    int i = screen.DeviceName.IndexOf('\0');
                    if (i > 0)
                        deviceName = deviceName.Substring(0, i);
                    if (deviceName == screenName)
                    {
                        return screen;
                    }
                }
            }
            return Screen.PrimaryScreen;
        }

        IVideoCell IVideoPanelsManager.SelectedCell
        {
            get
            {
                return Cells.FirstOrDefault(cell => cell.Selected);
            }
            // A non-null cell only has its own flag set. Null clears the selection by setting
            // SelectedCellNo to -1 on every panel.
            set
            {
                if (value != null) value.Selected = true;
                else foreach (var panel in panels) panel.SelectedCellNo = -1;
            }
        }

        IVideoCell IVideoPanelsManager.ExpandedCell
        {
            get
            {
                return Cells.FirstOrDefault(cell => cell.Expanded);
            }
            set
            {
                if (value != null) value.Expanded = true;
                else foreach (var panel in panels) panel.ExpandedCellNo = -1;
            }
        }

        public System.Collections.Generic.IEnumerable<Domination.VideoOutput.IVideoCell> Cells
        {
            get
            {
                // Cells are gathered lazily, panel by panel, in dispatcher order.
                return from panel in videoPanelsDispatcher.Panels
                       from cell in panel.Cells
                       select cell;
            }
        }

        public bool Enabled { get { return videoPanelsDispatcher.Enabled; } }

        public bool DrawEnabled
        {
            get { return videoPanelsDispatcher.DrawEnabled; }
            set { videoPanelsDispatcher.DrawEnabled = value; }
        }

        public bool EnableWaiting
        {
            get { return videoPanelsDispatcher.EnableWaiting; }
            set { videoPanelsDispatcher.EnableWaiting = value; }
        }

        public Size MaxTextureSize
        {
            get { return videoPanelsFactory.MaxTextureSize; }
        }

        public IVideoCell SelectedCell
        {
            get
            {
                // This returns the first selected cell across all panels, or null if none is
                // selected.
                return Cells.FirstOrDefault(cell => cell.Selected);
            }
            set
            {
                if (value != null) value.Selected = true;
                else foreach (var panel in panels) panel.SelectedCellNo = -1;
            }
        }

        public IVideoCell ExpandedCell
        {
            get
            {
                return Cells.FirstOrDefault(cell => cell.Expanded);
            }
            set
            {
                // A non-null cell is marked expanded. Null sets ExpandedCellNo to -1 on every
                // panel.
                if (value != null) value.Expanded = true;
                else foreach (var panel in panels) panel.ExpandedCellNo = -1;
            }
        }

        public IVideoPanel PrimaryVideoPanel { get; private set; }

        public IVideoPanel CreatePanel(Screen screen, SurfacesAllocation surfacesAllocation)
        {
            // A panel added after Start is started at once by the dispatcher.
            var videoPanel = videoPanelsFactory.Create(screen, surfacesAllocation);
            AddPanel(videoPanel);
            return videoPanel;
        }

        public IVideoPanel CreatePrimaryPanel(string monitorName, SurfacesAllocation surfacesAllocation)
        {
            // Once a primary panel exists, a second call rebuilds it instead of adding another
            // one.
            if (PrimaryVideoPanel != null)
            {
                return RecreatePrimaryPanel(monitorName, surfacesAllocation);
            }
            var screen = FindScreenOrDefault(monitorName);
            var videoPanel = videoPanelsFactory.Create(screen, surfacesAllocation);
            AddPanel(videoPanel);
            PrimaryVideoPanel = videoPanel;
            return PrimaryVideoPanel;
        }

        public IVideoPanel RecreatePrimaryPanel(string monitor, SurfacesAllocation ускорение)
        {
            // The previous primary panel must be a TVideoPanel.
            var old = PrimaryVideoPanel as TVideoPanel;
            // The panels' thread, the caller's, disposes the old panel at the end.
            var uiContext = System.Threading.SynchronizationContext.Current ?? new System.Threading.SynchronizationContext();
            old.Suspend();
            var screen = FindScreenOrDefault(monitor);
            var videoPanel = videoPanelsFactory.Create(screen, ускорение);
            videoPanel.CopyState(old);
            // Cell states are copied by index until the new panel runs out of cells. For example,
            // a new panel with 4 cells copies old cells 0 to 3.
            for (int i = 0; videoPanel.GetCellByNo(i) != null; i++)
                videoPanel.GetCellByNo(i).CopyState(old.GetCellByNo(i));
            // The primary reference moves to the new panel before the old one is removed and the
            // new one is added.
            PrimaryVideoPanel = videoPanel;
            RemovePanel(old);
            AddPanel(videoPanel);
            // Disposed on this (the panel's) thread once the draw thread has run the stop that
            // removal queued there, so the draw thread no longer works on it.
            videoPanelsDispatcher.SynchronizeService.BeginInvoke(new Action(() => uiContext.Post(_ => old.Dispose(), null)), null);
            // Forces a collection of what the recreation left unreferenced.
            GC.Collect();
            return PrimaryVideoPanel;
        }

		public IEnumerable<IVideoPanelDiagnosticInfo> DiagnosticInfo
		{
            // The projection is evaluated each time the sequence is enumerated.
            get { return videoPanelsDispatcher.Panels.Select(panel => panel.DiagnosticInfo); }
		}

        IEnumerable<IVideoCell> IVideoPanelsManager.Cells
        {
            get
            {
                return from panel in videoPanelsDispatcher.Panels
                       from cell in panel.Cells
                       select cell;
            }
        }

	    public void Start()
		{
            videoPanelsDispatcher.Start();
		}

		public void Dispose()
		{
            // PanelRemoved is raised for every panel before the list is cleared. The dispatcher
            // then queues the panels' stop and waits for the draw thread to end.
            foreach (var videoPanel in panels) PanelRemoved(videoPanel);
		    panels.Clear();

			videoPanelsDispatcher.Dispose();
		}

		public void SetCursor(Cursor cursor)
		{
			foreach (IVideoPanel panel in panels)
			{
				panel.Cursor = cursor;
			}
		}

		public IVideoCell GetCellByCoords(AbsoluteCoords coords)
		{
			// Panels are tried in list order, and the first non-null hit wins. If no panel has a
			// cell at the point, the result is null.
			return panels.Select(panel => panel.GetCellByCoords(coords)).FirstOrDefault(cell => cell != null);
		}

		public IVideoCell GetCellBySource(int source, Host host)
		{
            // A cell matches only when both its host and its source number equal the arguments.
            return Cells.FirstOrDefault(cell => cell.Host == host && cell.SourceNo == source);
		}

        IVideoCell IVideoPanelsManager.GetCellBySource(int source, Host host)
        {
            return Cells.FirstOrDefault(cell => cell.Host == host && cell.SourceNo == source);
        }

        IVideoCell IVideoPanelsManager.GetCellByCoords(AbsoluteCoords coords)
        {
            return panels.Select(panel => panel.GetCellByCoords(coords)).FirstOrDefault(cell => cell != null);
        }

        /// <summary>
        /// Configurations are paired with panels by position, and pairing stops at the shorter
        /// sequence. For example, three configurations and two panels leave the third configuration
        /// unused.
        /// </summary>
        public void UpdateCells(IEnumerable<PanelConfiguration> panelsConfigurations)
		{
		    var panelsConfigsEnumerator = panelsConfigurations.GetEnumerator();
		    var panelsEnumerator = panels.GetEnumerator();
            while (panelsConfigsEnumerator.MoveNext() && panelsEnumerator.MoveNext())
		    {
                panelsEnumerator.Current.Configuration = panelsConfigsEnumerator.Current;
		    }
		}

        private bool прореживатьОтрисовкуРамки = false;
        public bool ПрореживатьОтрисовкуРамки
        {
            get
            {
                return прореживатьОтрисовкуРамки;
            }
            set
            {
                // The new value is copied to every panel currently in the list.
                прореживатьОтрисовкуРамки = value;
                foreach (IVideoPanel panel in panels)
                    panel.ПрореживатьОтрисовкуРамки = value;
            }
        }

        /// <summary>
        /// The panel joins this list first. Registering it with the dispatcher may start it, and
        /// only after that are its events wired and PanelAdded raised.
        /// </summary>
        private void AddPanel(TVideoPanel panel)
        {
            panels.Add(panel);
            videoPanelsDispatcher.AddPanel(panel);

            panel.DebugStatistic += VideoPanelOnDebugStatistic;
		    panel.MouseCellEnter += VideoPanelOnMouseCellEnter;
		    panel.MouseCellExit += VideoPanelOnMouseCellExit;

            if (PanelAdded != null)
                PanelAdded(panel);
        }

        /// <summary>
        /// The panel must be both a TVideoPanel and an IVideoPanelImp, or the casts throw. Its
        /// handlers are detached, and its stop is queued to the draw thread.
        /// </summary>
        public void RemovePanel(IVideoPanel panel)
        {
			((TVideoPanel) panel).DebugStatistic -= VideoPanelOnDebugStatistic;
            panel.MouseCellEnter -= VideoPanelOnMouseCellEnter;
            panel.MouseCellExit -= VideoPanelOnMouseCellExit;

            panels.Remove(panel);
            videoPanelsDispatcher.RemovePanel((IVideoPanelImp) panel);

            if (PanelRemoved != null)
                PanelRemoved(panel);
        }

        /// <summary>
        /// Panel mouse events are re-raised with this manager's own handlers, and only when someone
        /// is subscribed.
        /// </summary>
        private void VideoPanelOnMouseCellEnter(IVideoPanel videoPanel, IVideoCell videoCell)
        {
            if (MouseCellEnter != null)
                MouseCellEnter(videoPanel, videoCell);
        }

        private void VideoPanelOnMouseCellExit(IVideoPanel videoPanel, IVideoCell videoCell)
        {
            if (MouseCellExit != null)
                MouseCellExit(videoPanel, videoCell);
        }

		private void VideoPanelOnDebugStatistic(string s)
		{
            if (DebugMessages != null)
                DebugMessages(s);
        }
	}
}
