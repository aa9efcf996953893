/*
 * Shows a grid of video cells on a WinForms control by drawing each cell's frame onto a DirectDraw
 * primary surface, and can also copy the cells onto an off-screen export surface. A caller drives
 * Process again and again, which runs a state machine. TryInit builds the device, primary surface,
 * clipper, fonts and service surfaces; Run calls DoEvents; UnInit releases everything and goes
 * back to TryInit. DoEvents grabs each cell's frame, queues it, paces it against decoder
 * timestamps and blits it, then draws borders, titles, paddings, glyphs and the export copy.
 * Configuration resizes the cell list, reusing cells through a pool, and ChangeCellsSize lays the
 * cells out for both targets. Several locks guard shared state, and some setters repost themselves
 * to the synchronizeInvoke thread before they touch surfaces.
 */
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DirectDrawInterfaces;
using DirectDrawUtils;
using Domination.Drawing;
using Domination.Net;
using Domination.VideoOutput;
using Clients;
using Codecs;
using vi;

namespace Cells
{
    /// <summary>
    /// Enumerating the panel yields the current cell list. That list is only ever replaced by a new
    /// read-only wrapper (SwapCells, UpdateCells) and never changed in place, so an enumerator
    /// keeps the snapshot it started with.
    /// </summary>
    public class TVideoPanel : Control, IVideoPanel, IVideoPanelControl, IVideoPanelImp, IEnumerable<IVideoCell>
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static readonly Color ЦветТитровПоУмолчанию = Color.FromArgb(0, 255, 0);

        /// <summary>
        /// Used by ClearTransparentSurface as both the fill and the colour key of transparent
        /// service surfaces. BlitRGBToYUV12 also turns any 2x2 block made only of this colour into
        /// black.
        /// </summary>
        private static readonly Color KeyColor = Color.FromArgb(0);
        /// <summary>
        /// Packed by MakeFourCC with the first character in the lowest byte: 'Y' (0x59), 'V'
        /// (0x56), '1' (0x31) and '2' (0x32) give 0x32315659.
        /// </summary>
        internal static readonly int YV12 = TVideoPanel.MakeFourCC('Y', 'V', '1', '2');

        public static readonly TimeSpan CellsDraw_LockTimeout = TimeSpan.FromSeconds(1);

        public static readonly Color ЦВЕТ_ДРУГОЙ_ЗОНЫ = Color.FromArgb(247, 145, 13);

        public static readonly Color ЦВЕТ_ЗОНЫ_ВАЛИДНОСТИ = Color.Red;

        public static readonly Color ЦВЕТ_PrivacyZone = Color.GreenYellow;

        public static readonly Rectangle PrivacyZoneRect = new Rectangle(0, 0, 704, 576);

        Point IVideoPanel.PointToScreen(Point arg)
        {
            return this.PointToScreen(arg);
        }

        /// <summary>
        /// The explicit interface members here forward to the Control members of the same name.
        /// This lets callers that hold only IVideoPanel or IVideoPanelControl size, show, hide and
        /// repaint the control.
        /// </summary>
        int IVideoPanelControl.Width
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        int IVideoPanelControl.Height
        {
            get { return this.Height; }
            set { this.Height = value; }
        }

        void IVideoPanelControl.Invalidate()
        {
            this.Invalidate();
        }

        void IVideoPanelControl.Hide()
        {
            this.Hide();
        }

        void IVideoPanelControl.Show()
        {
            this.Show();
        }

        /// <summary>
        /// Process moves through these states. Start sets TryInit, and a successful
        /// InitializeDirectX moves to Run. Run drops to UnInit when reinitialization is requested,
        /// and UnInit releases every DirectDraw object and returns to TryInit. Stop parks the panel
        /// until Start is called again.
        /// </summary>
        public enum VideoPanelState
        {
            Stop,
            TryInit,
            Run,
            UnInit
        }

        /// <summary>
        /// Raised from the lambdas handed to MouseCellHoverLogic in the constructor, with this
        /// panel and the cell the pointer entered or left.
        /// </summary>
        public event Action<IVideoPanel, IVideoCell> MouseCellEnter;

        public event Action<IVideoPanel, IVideoCell> MouseCellExit;

        /// <summary>
        /// Receives statistic.ToString() each time Process handles the UnInit state, just before
        /// the counters are reset. Stop removes all subscribers.
        /// </summary>
        public event Action<string> DebugStatistic;

        public ImageList IconList { get; set; }

        /// <summary>
        /// Set by InitializeDirectX when the primary surface is not 32 bits per pixel. While it is
        /// true, OnPaint draws the three wrongVideoModeMessage lines instead of video, and
        /// initialization keeps failing.
        /// </summary>
        private bool wrongVideoMode;

        private KeepFrameRatioMethod сохраненияОтношенияСторонКадра;

        /// <summary>
        /// Setting the method only flags paddings for redraw. сохранитьОтношениеСторон reads the
        /// stored value on every blit, so the new method takes effect at each cell's next output.
        /// </summary>
        public KeepFrameRatioMethod СохраненияОтношенияСторонКадра
        {
            set
            {
                сохраненияОтношенияСторонКадра = value;
                needInvalidateCuttings = true;
            }
        }

        private bool drawTrueImageSize;

        public bool EnableWaiting { get; set; }

        public bool ShowNoSignalBanner { get; private set; }

        private bool isNVR;

        /// <summary>
        /// Set when a cell's surface creation has failed more than MaxSurfaceErrors times, or when
        /// drawing titles throws. Process turns it into the UnInit state and clears it after the
        /// next successful TryInit.
        /// </summary>
        private bool reinitializeRequired;

        private bool formMinimize;

        /// <summary>
        /// When true (the default), DrawBorders redraws a cell's own pending border only when
        /// cell.ПораОтрисоватьРамку allows it for the current tick count. A panel-wide border
        /// invalidation ignores this throttle.
        /// </summary>
        public bool ПрореживатьОтрисовкуРамки {set { прореживатьОтрисовкуРамки = value; }}

        private bool прореживатьОтрисовкуРамки = true;

        /// <summary>
        /// Shared threshold for several counters. More than this many failed surface creations for
        /// one cell, or more blit errors, forces reinitialization. In TryInit, more than half of it
        /// (32) switches allocation to system memory, and for NVR panels more than all of it stops
        /// output.
        /// </summary>
        internal readonly uint MaxSurfaceErrors = 64;

        /// <summary>
        /// Changing the mode invalidates every cell's image, so each frame is laid out again under
        /// the new rule at its next draw.
        /// </summary>
        public bool DrawTrueImageSize
        {
            get
            {
                return drawTrueImageSize;
            }
            set
            {
                drawTrueImageSize = value;

                foreach (TVideoCell cell in cells)
                {
                    cell.InvalidateImage();
                }
            }
        }

        /// <summary>
        /// Its only effect here is in Process: an NVR panel stops trying to initialize once the
        /// error counters pass MaxSurfaceErrors.
        /// </summary>
        public bool IsNVR
        {
            get { return isNVR; }
            set
            {
                isNVR = value;
            }
        }

        /// <summary>
        /// While true, DoEvents still grabs and dequeues frames and still feeds the export surface,
        /// but it skips primary-surface blits and every overlay drawn with Graphics.
        /// </summary>
        public bool FormMinimize
        {
            get { return formMinimize; }
            set
            {
                formMinimize = value;
            }
        }

        /// <summary>
        /// The largest cell TimeStampMs that DrawCellOnVirtualSurface has seen.
        /// ResetVirtualSurfaceTime zeroes it together with the cells' stamps.
        /// </summary>
        private long virtualSurfaceTime;
        public long VirtualSurfaceTime
        {
            get { return virtualSurfaceTime; }
        }

        /// <summary>
        /// True when the export surface was created for a server. Only then does
        /// processVirtualSurface throttle repaints to ИнтервалПерерисовкиVirtualSurface.
        /// </summary>
        bool createdForServer;

        public bool VirtualSurfaceCreatedForExport
        {
            get
            {
                return VirtualSurface != null && !createdForServer;
            }
        }

        /// <summary>
        /// Held whenever VirtualSurface or virtualSurfaceSize is read or replaced, so a surface
        /// cannot be disposed while cells are being drawn onto it or the cells are being laid out
        /// for it.
        /// </summary>
        public readonly NamedObject VirtualSurface_SyncRoot = new NamedObject("VirtualSurface_SyncRoot");

        Size virtualSurfaceSize = Size.Empty;
        public Size VirtualSurfaceSize
        {
            get { return virtualSurfaceSize; }
        }

        public bool VirtualSurfaceExist
        {
            get { return VirtualSurface != null; }
        }

        /// <summary>
        /// Serializes the draw pass with layout changes. DoEvents holds it while grabbing frames
        /// and while drawing borders and titles, and UpdateCells, SwapCells,
        /// отрисоватьРамкиНаVirtualSurface and (in YUV mode) CalculateBounds take it too.
        /// </summary>
        NamedObject lockForDrawThread = new NamedObject("lockForDrawThread");

        /// <summary>
        /// Taken for writing while the cell list is replaced (swap, new grid); a reader that walks
        /// the cells and needs them to stay the same cells meanwhile takes it for reading.
        /// </summary>
        public readonly NamedReaderWriterLock CellsLock = new NamedReaderWriterLock("TVideoPanel.CellsLock", false);

        /// <summary>
        /// Device GUID handed to the DirectDraw Device constructor and exposed through ScreenGuid.
        /// </summary>
        string guid = "";

        internal const string NoSignalYUV = "Нет сигнала";

        /// <summary>
        /// Drawn into NoSignalSurface by drawText, both at creation and again after the surface is
        /// restored.
        /// </summary>
        private const string NoSignal = "Нет видеосигнала";

        // Для изображения статуса "Сигнал пропал" или "нет соединения"
        DirectDrawUtils.Surface NoSignalSurface;

        Lazy<Surface> NoSignalSurfaceYUV;
        /// <summary>
        /// Stays empty until InitializeDirectX creates NoSignalSurface, then becomes 374x40 to
        /// match that surface.
        /// </summary>
        internal Rectangle NoSignalSurfaceRect = Rectangle.Empty;
        internal const string Rec = "REC";

        // Для вывода статуса "запись"
        DirectDrawUtils.Surface recSurface;
        /// <summary>
        /// Stays empty until recSurface is created, then becomes 80x40.
        /// </summary>
        internal Rectangle RecSurfaceRect = Rectangle.Empty;

        // Поверхность в которая дублируется при выводе
        internal DirectDrawUtils.Surface VirtualSurface;

        /// <summary>
        /// Receives the export surface after each throttled repaint in processVirtualSurface. It is
        /// created and destroyed only on the synchronizeInvoke thread.
        /// </summary>
        CompressionManager compressionManager;

        /// <summary>
        /// Copied from Handle when the control is created. InitializeDirectX uses this copy for the
        /// device and the clipper instead of reading Control.Handle again, and it stays zero until
        /// then, which OnPaint reports.
        /// </summary>
        IntPtr selfHandle = IntPtr.Zero;

        /// <summary>
        /// Null until InitializeDirectX succeeds and again after UnInitializeDirectX. In a 64-bit
        /// process it is never created.
        /// </summary>
        internal DirectDrawUtils.Device DirectDraw;

        // Поверхность для отображения маски детекторов или других вещей накладываемых на изображение
        DirectDrawUtils.Surface SurfaceForMaskOverlay;

        /// <summary>
        /// Intermediate surface for BlitWithForceStretch. prepareWorkSurface recreates it only when
        /// it is too small, so it can stay larger than the current target.
        /// </summary>
        DirectDrawUtils.Surface surfaceForHardwareStretch;

        /// <summary>
        /// A single mask surface shared by every cell. отрисоватьМаскуДетекторов recreates it
        /// whenever a cell needs a different size.
        /// </summary>
        internal DirectDrawUtils.Surface MaskSurface;
        internal DirectDrawUtils.Surface EmptySurface;
        Rectangle EmptySurfaceRect = Rectangle.Empty;

        /// <summary>
        /// Rectangle of the whole panel in the coordinate frame used by cell BoundsRect, refreshed
        /// by the on-screen branch of ChangeCellsSize. An expanded cell is blitted into this
        /// rectangle instead of its own.
        /// </summary>
        internal Rectangle BoundsRect;

        DirectDrawUtils.Surface PrimarySurface;
        DirectDrawUtils.Clipper Clipper;

        /// <summary>
        /// Holds the names of surfaces whose creation failed, one entry per name. UpdateCells
        /// clears it on every layout change.
        /// </summary>
        Hashtable выводилиСообщениеОбОшибкеСозданияПоверхности = new Hashtable();

        ReadOnlyCollection<TVideoCell> cells;

        /// <summary>
        /// Cells removed from the grid are kept here for reuse. RemoveCells adds a cell only while
        /// Count &lt; Capacity, so the capacity stays at 16 and at most 16 cells with video-memory
        /// surfaces are kept.
        /// </summary>
        List<TVideoCell> poolOfCells = new List<TVideoCell>(16);

        private int _selectedCellNo;

        /// <summary>
        /// These three flags are panel-wide redraw requests. Each draw helper copies its flag and
        /// clears it at the start of its pass, so a request made during a pass survives until the
        /// next one.
        /// </summary>
        bool needInvalidateTitles;

        bool needInvalidateBorders;

        bool needInvalidateCuttings;

        private int expandedCellNo;

        /// <summary>
        /// Set through the out parameters of createPrimarySurface. They hold default(Color) until
        /// the first primary surface exists, and are then used for borders, detector masks and
        /// service text.
        /// </summary>
        internal Color red;
        internal Color blue;
        internal Color green;

        /// <summary>
        /// Written under lockForDrawThread in UpdateCells. Rows and Cols are used only by the Gird
        /// layout; the other grid types have fixed shapes.
        /// </summary>
        private GridType GridType;
        private int Rows;
        private int Cols;

        /// <summary>
        /// Number of caption rows a layout shows, used by
        /// ВысотаТитровИРамокОтнимаемаяОтВысотыПанели. Example: 1 for a single cell, 3 for OnePlus9
        /// and OnePlus12, and rows for Gird.
        /// </summary>
        private int числоСтрокВВиде = 1;

        private ILogSystem logSystem;

        private readonly ISynchronizeInvoke synchronizeInvoke;

        private vi.VideoPanel.VideoPanelHardwareSettings hardwareSettings;

        /// <summary>
        /// Recomputed on each InitializeDirectX from whether the current adapter matches one of the
        /// ForcedStrechDevices patterns.
        /// </summary>
        private bool forceHardwareStretch;

        private vi.VideoPanel.MouseCellHoverLogic mouseCellHoverLogic;

        private PanelConfiguration configuration;

        private bool fullScreenMode;

        private NamedObject outputQueue_SyncRoot = new NamedObject("TVideoPanel.outputQueue_SyncRoot");

        /// <summary>
        /// Cells whose surface holds a frame that still has to reach the screen. DoEvents fills it
        /// while grabbing and drains it under outputQueue_SyncRoot. A cell that wait holds back
        /// stays in the queue, and the grab phase skips it so its pending frame is not overwritten.
        /// </summary>
        private List<TVideoCell> outputQueue = new List<TVideoCell>(16);

        /// <summary>
        /// Cells taken from outputQueue that still need copying onto the export surface.
        /// processVirtualSurface empties it only when it actually paints.
        /// </summary>
        private List<TVideoCell> cellsToDrawingOnVirtualSurface = new List<TVideoCell>(4);

        private VideoPanelStatistic statistic = new VideoPanelStatistic();

        /// <summary>
        /// Scratch list of the cells shown in one processOutputQueue pass. They are removed from
        /// outputQueue only after the loop, because a list cannot change while it is being
        /// enumerated.
        /// </summary>
        private List<TVideoCell> outputQueue_Processed = new List<TVideoCell>();

        /// <summary>
        /// The order of steps matters. DrawEvent, cells and TitlesLogicContext must exist before
        /// the SelectedCellNo, ExpandedCellNo and Configuration setters run, because those setters
        /// signal DrawEvent, walk the cells and build new cells with
        /// TitlesLogicContext.TextColorKey. The cells created here get a null DirectDraw, since no
        /// device exists yet.
        /// </summary>
        public TVideoPanel(string device_guid, Rectangle screenBounds, vi.VideoPanel.VideoPanelHardwareSettings hardwareSettings, ILogSystem logSystem, ISynchronizeInvoke synchronizeInvoke)
        {
            mouseCellHoverLogic = new vi.VideoPanel.MouseCellHoverLogic(this,
                (IVideoPanel panel, IVideoCell cell) => { MouseCellEnter?.Invoke(panel, cell); },
                (IVideoPanel panel, IVideoCell cell) => { MouseCellExit?.Invoke(panel, cell); });

            this.logSystem = logSystem;
            this.synchronizeInvoke = synchronizeInvoke;
            // Keeps the result of Clone() rather than the caller's object. Later writes, such as
            // Process switching SurfacesAllocation to system memory, go to this copy.
            this.hardwareSettings = hardwareSettings.Clone();
            guid = device_guid;
            ScreenBounds = screenBounds;
            State = VideoPanelState.Stop;
            titlesSettings = vi.VideoPanel.TitlesSettings.Default;
            // The titles context shares this panel's titlesSettings object and statistic, so later
            // changes to either are seen by the titles logic.
            TitlesLogicContext = new TitlesLogicContext(titlesSettings) { Statistic = statistic, LogSystem = logSystem };
            EnableWaiting = true;
            DrawEvent = new AutoResetEvent(false);
            cells = new List<TVideoCell>().AsReadOnly();
            SelectedCellNo = -1;
            ExpandedCellNo = -1;
            Configuration = PanelConfiguration.OneToOne;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            selfHandle = Handle;
        }

        /// <summary>
        /// True when the caller is not on the thread that synchronizeInvoke belongs to. Setters
        /// that touch surfaces use it to repost themselves through beginInvokeFromDrawThread and
        /// return.
        /// </summary>
        internal bool DrawThreadNeedInvoke
        {
            get { return synchronizeInvoke.InvokeRequired; }
        }

        internal void beginInvokeFromDrawThread(Delegate d, params object[] args)
        {
            synchronizeInvoke.BeginInvoke(d, args);
        }

        /// <summary>
        /// -1 means no cell is selected. Setting the value only requests a border redraw;
        /// отрисоватьРамку then outlines the selected cell in green.
        /// </summary>
        public int SelectedCellNo
        {
            get { return _selectedCellNo; }
            set
            {
                _selectedCellNo = value;
                needInvalidateBorders = true;
            }
        }

        /// <summary>
        /// -1 shows the whole grid, while a cell number shows that one cell across the whole panel.
        /// Setting it flags borders, paddings and titles for recalculation and signals DrawEvent.
        /// </summary>
        public int ExpandedCellNo
        {
            get { return expandedCellNo; }
            set
            {
                // Looked up before expandedCellNo changes, so this is the cell that was expanded.
                // Its title positions are recomputed after the change, for its normal size.
                var прежняяЯчейка = Cells.FirstOrDefault(cell => cell.Expanded) as TVideoCell;

                expandedCellNo = value;

                if (прежняяЯчейка != null)
                {
                    прежняяЯчейка.OverlayTitlesLogic.ПересчитатьКоординатыТитровИВремени();
                }

                needInvalidateBorders = true;
                needInvalidateCuttings = true;
                needInvalidateTitles = true;

                // Expanding one cell redraws only that cell, with titles and toolbar moved to the
                // enlarged rectangle. Collapsing marks every cell for redraw, because the whole
                // grid becomes visible again.
                if (value >= 0)
                {
                    var cell = GetCellByNo(value) as TVideoCell;

                    if (cell != null)
                    {
                        cell.NeedInvalidate = true;

                        cell.OverlayTitlesLogic.ПересчитатьКоординатыТитровИВремени();

                        cell.updateToolBarBounds();
                    }
                }
                else
                {
                    foreach (TVideoCell cell in cells)
                    {
                        cell.NeedInvalidate = true;
                    }
                }

                DrawEvent.Set();
            }
        }

        bool drawSelectionRect;

        bool drawZoomRect;

        public const int WM_ERASEBKGND = 0x14;

        /// <summary>
        /// Stores the colours first and then, if called off the synchronizeInvoke thread, reposts
        /// itself, so cell surfaces are redrawn only on that thread. The text colour key differs
        /// from the title colour in the lowest bit, so title pixels never match the key.
        /// </summary>
        private void SetTitlesColors(Color foreColor, Color backColor)
        {
            titlesSettings.TitleColor = foreColor;
            titlesSettings.TitleBackColor = backColor;

            if (DrawThreadNeedInvoke)
            {
                beginInvokeFromDrawThread(new установитьЦветТитровInvoke(SetTitlesColors), new object[] { foreColor, backColor});
                return;
            }

            TitlesLogicContext.TextColorKey = CalcColorKey(titlesSettings.TitleColor);

            foreach (TVideoCell cell in cells)
            {
                cell.setCaptionColorKey(TitlesLogicContext.TextColorKey);
                cell.RedrawIconsSurface();
                cell.RedrawCaptionSurface();
                cell.RedrawTimeSurface();
                cell.RedrawDateSurface();
            }
        }

        private delegate void установитьЦветТитровInvoke(Color color, Color цветФона);

        /// <summary>
        /// Flips the lowest bit of the ARGB value by adding or subtracting one. Example: the
        /// default title colour 0xFF00FF00 has an even low bit, so it becomes 0xFF00FF01, which is
        /// a different colour that looks the same.
        /// </summary>
        private static Color CalcColorKey(Color color)
        {
            int argb = color.ToArgb();
            return Color.FromArgb((argb & 1) != 0? argb - 1: argb + 1);
        }

        public string ScreenGuid
        {
            get { return guid; }
        }

        public Rectangle ScreenBounds { get; }

        public EventWaitHandle DrawEvent { get; private set; }

        /// <summary>
        /// A lost surface comes back from Restore with undefined content, so the REC text is drawn
        /// again before the surface is returned.
        /// </summary>
        internal DirectDrawUtils.Surface RecSurface
        {
            get
            {
                if (Surface_IsLost(this.recSurface))
                {
                    this.recSurface.Restore();
                    this.drawText(this.recSurface, Rec);
                }

                return this.recSurface;
            }
        }

        /// <summary>
        /// Handlers get the data pointer and pitch of the locked export surface.
        /// processVirtualSurface unlocks the surface right after the call, so the pointer is valid
        /// only during the handler.
        /// </summary>
        public event Action<IntPtr, int> VirtualSurfaceInvalidated;

        public IEnumerable<IVideoCell> Cells
        {
            get { return cells; }
        }

        public void SetSettings(IVideoPanelSettings settings)
        {
            this.TitlesSettings = settings.TitlesSettings;
            this.СохраненияОтношенияСторонКадра = settings.KeepFrameRatio;
            this.DrawTrueImageSize = settings.DrawTrueImageSize;
            this.ShowNoSignalBanner = settings.ShowNoSignalBanner;
        }

        public bool NeedCaptionsOutput
        {
            get { return titlesSettings.NeedCaptionsOutput; }
        }

        private bool drawEnabled = false;

        /// <summary>
        /// The getter also requires the Run state, so it is false until initialization succeeds
        /// even after Start. The setter stores only the flag.
        /// </summary>
        public bool DrawEnabled { get { return drawEnabled && State == VideoPanelState.Run; } set { drawEnabled = value; } }

        private readonly vi.VideoPanel.TitlesSettings titlesSettings;

        public ITitlesSettings TitlesSettings
        {
            get { return titlesSettings; }
            set { SetTitlesSettings(value); }
        }

        /// <summary>
        /// Colours are reapplied only when they change. The scale factor is applied only when it
        /// differs by more than 0.1: 1.0 to 1.05 is ignored, while 1.0 to 1.2 is applied. The font
        /// is rebuilt by a posted call, because it is measured against PrimarySurface and the cell
        /// title surfaces must be redrawn on that thread.
        /// </summary>
        private void SetTitlesSettings(ITitlesSettings value)
        {
            titlesSettings.NeedCaptionsOutput = value.NeedCaptionsOutput;
            titlesSettings.NeedTimeCaptionsOutput = value.NeedTimeCaptionsOutput;
            titlesSettings.NeedDateCaptionsOutput = value.NeedDateCaptionsOutput;

            if (titlesSettings.TitleColor != value.TitleColor || titlesSettings.TitleBackColor != value.TitleBackColor)
                SetTitlesColors(value.TitleColor, value.TitleBackColor);

            if (Math.Abs(titlesSettings.UserScaleFactor - value.UserScaleFactor) > 0.1)
            {
                titlesSettings.UserScaleFactor = value.UserScaleFactor;

                this.beginInvokeFromDrawThread(
                    (System.Action)(() =>
                    {
                        // The self-contained titles font is 10 points times the scale factor, so a
                        // factor of 1.5 gives 15 points.
                        CreateSelfContainedTitlesFont(titlesSettings.UserScaleFactor);

                        TitlesLogicContext.MeasureTitlesSizesAndDpi(PrimarySurface);

                        foreach (var cell in cells)
                        {
                            cell.OverlayTitlesLogic.ПересчитатьКоординатыТитровИВремени();

                            cell.SelfContainedTitlesLogic.RedrawIconsSurface();
                            cell.SelfContainedTitlesLogic.RedrawCaptionSurface();
                            cell.SelfContainedTitlesLogic.RedrawTimeSurface();
                            cell.SelfContainedTitlesLogic.RedrawDateSurface();
                        }
                    }),
                    null);
            }
        }

        internal TitlesLogicContext TitlesLogicContext { get; private set; }

        public Font OverlayTitlesFont { get { return TitlesLogicContext.OverlayTitlesFont; } }

        private Font videoOnRequestFont;

        /// <summary>
        /// Created on first use. UnInitializeDirectX disposes it and sets it to null, so the next
        /// use after reinitialization builds a new one.
        /// </summary>
        internal Font VideoOnRequestFont
        {
            get
            {
                if (videoOnRequestFont == null)
                {
                    videoOnRequestFont = new Font("Arial", 14, FontStyle.Bold);
                }

                return videoOnRequestFont;
            }
        }

        /// <summary>
        /// Returns null for negative numbers and for numbers past the end of the list, never
        /// throwing.
        /// </summary>
        public IVideoCell GetCellByNo(int no)
        {
            if (no < 0)
                return null;

            if (no < cells.Count)
                return cells[no];

            return null;
        }

        /// <summary>
        /// Returns the first cell whose SourceNo matches and whose Host compares equal with ==, or
        /// null if no cell matches.
        /// </summary>
        public IVideoCell GetCellBySource(int SourceNo, Host host)
        {
            foreach (TVideoCell cell in cells)
            {
                if (cell.SourceNo == SourceNo && cell.Host == host)
                    return cell;
            }

            return null;
        }

        /// <summary>
        /// Swaps two cells' positions in the list and their CellNo values, keeping the selection on
        /// the same cell object. Cells that are not TVideoCell, or not in the list, are ignored.
        /// </summary>
        public void SwapCells(IVideoCell icell1, IVideoCell icell2)
        {
            var cell1 = icell1 as TVideoCell;
            if (cell1 == null)
                return;

            var cell2 = icell2 as TVideoCell;
            if (cell2 == null)
                return;

            // Draw-thread lock first, then both cell locks, so no draw pass sees the list half
            // swapped.
            using (var drawLock = TimedLock.Lock(lockForDrawThread))
            using (var lock1 = TimedLock.Lock(cell1.SyncRoot))
            using (var lock2 = TimedLock.Lock(cell2.SyncRoot))
            {
                int index1 = cells.IndexOf(cell1);
                int index2 = cells.IndexOf(cell2);
                if (index1 < 0 || index2 < 0)
                    return;

                // Remove and insert reproduce the swap. Example: [A,B,C] with A at 0 and C at 2
                // gives [B,C], then [B,C,A], then [B,A], then [C,B,A]. Adjacent indexes work too:
                // [A,B] gives [B,A].
                var list = new List<TVideoCell>(cells);
                list.Remove(cell1);
                list.Insert(index2, cell1);
                list.Remove(cell2);
                list.Insert(index1, cell2);
                using (WriteLock.Lock(CellsLock))
                    cells = list.AsReadOnly();

                int cellNo = cell1.CellNo;
                cell1.CellNo = cell2.CellNo;
                cell2.CellNo = cellNo;

                // The selection follows the cell. Example: selected 0, cell1 numbered 0 and cell2
                // numbered 2. After the swap cell2 is 0 and cell1 is 2, so the selection moves to
                // 2.
                if (SelectedCellNo == cell2.CellNo)
                    SelectedCellNo = cell1.CellNo;
                else if (SelectedCellNo == cell1.CellNo)
                    SelectedCellNo = cell2.CellNo;

                // Re-lays out both positions on screen, and on the export surface when one exists.
                CalculateBounds();

                using (var tlock = TimedLock.Lock(VirtualSurface_SyncRoot))
                {
                    if (VirtualSurface != null)
                        ChangeCellsSize(Bounds, true);
                }
            }

            // Called after every lock is released, so the two cells are redrawn by the next pass.
            cell1.Invalidate();
            cell2.Invalidate();
        }

        /// <summary>
        /// The point is turned into the same frame as cell BoundsRect by subtracting ScreenBounds'
        /// origin. When a cell is expanded it is returned whatever the point, because it covers the
        /// whole panel.
        /// </summary>
        public IVideoCell GetCellByCoords(AbsoluteCoords coords)
        {
            int x = coords.X - ScreenBounds.Location.X;
            int y = coords.Y - ScreenBounds.Location.Y;

            TVideoCell result = null;

            int count = cells.Count;
            if (count > 0)
            {
                if (ExpandedCellNo != -1)
                    return cells[ExpandedCellNo];

                for (int i = 0; i < count; i++)
                {
                    var bounds = cells[i].BoundsRect;
                    // Edges are inclusive, so a point on an edge shared by two cells goes to the
                    // one with the lower index.
                    if (bounds.Bottom >= y && bounds.Top <= y && bounds.Left <= x && bounds.Right >= x)
                    {
                        result = cells[i];
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes cells from the pool first and creates new ones only when the pool is empty. New
        /// cells get the current text colour key and freshly drawn title surfaces; UpdateCells then
        /// calls Init on every cell.
        /// </summary>
        private ReadOnlyCollection<TVideoCell> AddCells(IEnumerable<TVideoCell> cells, int numCells)
        {
            var result = new List<TVideoCell>(cells);

            for (int i = 0; i < numCells; i++)
            {
                if (poolOfCells.Count > 0)
                {
                    var cell = poolOfCells[0];
                    poolOfCells.RemoveAt(0);
                    result.Add(cell);
                }
                else
                {
                    var cell = new TVideoCell(this, DirectDraw, logSystem);
                    cell.setCaptionColorKey(TitlesLogicContext.TextColorKey);
                    cell.RedrawIconsSurface();
                    cell.RedrawCaptionSurface();
                    cell.RedrawTimeSurface();
                    cell.RedrawDateSurface();
                    result.Add(cell);
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Pooled cells keep their surfaces for reuse. A cell is pooled only if it has video-memory
        /// surfaces and the pool has room; otherwise its surfaces are freed.
        /// </summary>
        private void RemoveCells(IEnumerable<TVideoCell> cells)
        {
            foreach (TVideoCell cell in cells)
            {
                cell.FreeImg();
                cell.DestroyToolBar();

                if (poolOfCells.Count < poolOfCells.Capacity && cell.IsVideoMemory)
                    poolOfCells.Add(cell);
                else
                    cell.FreeSurfaces();
            }
        }

        /// <summary>
        /// Assigning any value, even the current one, rebuilds the cell list through UpdateCells.
        /// </summary>
        public PanelConfiguration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                UpdateCells(configuration);
            }
        }

        /// <summary>
        /// Rebuilds the cell list for the requested layout, resets cell numbers, selection and
        /// expansion, resizes the export layout and recalculates screen bounds.
        /// </summary>
        private void UpdateCells(PanelConfiguration panelConfiguration)
        {
            var gridType = panelConfiguration.Type;
            int cols = panelConfiguration.Columns;
            int rows = panelConfiguration.Rows;

            // Non-positive sizes are clamped to 1, so a Gird configuration always yields at least
            // one cell.
            if (cols <= 0)
                cols = 1;
            if (rows <= 0)
                rows = 1;

            int cellsCount;
            // Example: Gird with 3 rows and 4 columns gives 12 cells and 3 caption rows. OnePlus5,
            // 7, 6, 9 and 12 give one big cell plus 5, 7, 6, 9 and 12 small ones, and unknown
            // types give one cell.
            switch (gridType)
            {
                case GridType.Gird:
                    cellsCount = rows * cols;
                    числоСтрокВВиде = rows;
                    break;
                case GridType.OnePlus5:
                    cellsCount = 6;
                    числоСтрокВВиде = 2;
                    break;
                case GridType.OnePlus7:
                    cellsCount = 8;
                    числоСтрокВВиде = 2;
                    break;
                case GridType.OnePlus6:
                    cellsCount = 7;
                    числоСтрокВВиде = 2;
                    break;
                case GridType.OnePlus9:
                    cellsCount = 10;
                    числоСтрокВВиде = 3;
                    break;
                case GridType.OnePlus12:
                    cellsCount = 13;
                    числоСтрокВВиде = 3;
                    break;
                default:
                    cellsCount = 1;
                    числоСтрокВВиде = 1;
                    break;
            }

            using (var drawLock = TimedLock.Lock(lockForDrawThread))
            {
                using (var queueLock = TimedLock.Lock(outputQueue_SyncRoot))
                {
                    // Emptying the queue under the draw lock makes sure no removed or renumbered
                    // cell is blitted with old bounds.
                    outputQueue.Clear();
                }

                GridType = gridType;
                Rows = rows;
                Cols = cols;

                if (cells.Count < cellsCount)
                {
                    var added = AddCells(cells, cellsCount - cells.Count);
                    using (WriteLock.Lock(CellsLock))
                        cells = added;
                }
                else if (cells.Count > cellsCount)
                {
                    // Removed cells are taken out of the published list before RemoveCells frees
                    // or pools them, so readers holding CellsLock never see a cell whose surfaces
                    // are being released.
                    var removedCells = cells.Skip(cellsCount).ToList();
                    using (WriteLock.Lock(CellsLock))
                        cells = cells.Take(cellsCount).ToList().AsReadOnly();
                    RemoveCells(removedCells);
                }

                // Every cell, pooled or new, is reinitialized and numbered by its position in the
                // list, with its image freed.
                for (int i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    cell.Init();
                    cell.CellNo = i;
                    cell.FreeImg();
                }

                SelectedCellNo = -1;
                ExpandedCellNo = -1;
            }

            // The export layout is updated after the draw lock is released, and the black cell
            // outlines on it are redrawn by a call posted to the synchronizeInvoke thread.
            bool virtualSurfaceResized = false;
            using (var tlock = TimedLock.Lock(VirtualSurface_SyncRoot))
            {
                if (VirtualSurface != null)
                {
                    ChangeCellsSize(Bounds, true);
                    virtualSurfaceResized = true;
                }
            }

            if (virtualSurfaceResized)
                beginInvokeFromDrawThread(new отрисоватьРамкиНаVirtualSurfaceHandler(отрисоватьРамкиНаVirtualSurface), new object[0]);

            выводилиСообщениеОбОшибкеСозданияПоверхности.Clear();

            CalculateBounds();

            // Starts a fresh recreate budget, because a new layout may fit into memory where the
            // old one did not.
            recreateCounter = 0;
        }

        private delegate void отрисоватьРамкиНаVirtualSurfaceHandler();

        private delegate void отрисоватьРамкуHandler(TVideoCell cell);

        /// <summary>
        /// Asks for video memory unless safeVideo is set. A success resets the failure counter, and
        /// the counter is post-incremented before the compare, so only the eleventh failure in a
        /// row (old value 10) is logged.
        /// </summary>
        private DirectDrawUtils.Surface CreatePrimarySurface(out int rgbBitCount, out bool videoMemory)
        {
            videoMemory = !safeVideo;
            rgbBitCount = 0;

            try
            {
                PrimarySurface = DirectDrawUtils.Surface.createPrimarySurface(DirectDraw, ref videoMemory, out red, out green, out blue, out rgbBitCount);
                statistic.CreatePrimarySurfaceErrorCounter = 0;
                return PrimarySurface;
            }

            catch (Exception ex)
            {
                string message = "Ошибка создания главной поверхности : " + ex.Message;
                if (statistic.CreatePrimarySurfaceErrorCounter++ == 10)
                {
                    logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                }
            }

            return null;
        }

        const int validRGBBitCount = 32;
        private bool supportYV12;

        const string wrongVideoModeMessage1 = "Используемый видеорежим";
        const string wrongVideoModeMessage2 = "должен быть 32-х битным.";
        const string wrongVideoModeMessage3 = "Вывод изображений отключён.";

        /// <summary>
        /// Requests video memory unless safeVideo is set, and falls back to system memory when
        /// either dimension exceeds MaxTextureSize. A failure returns null and records the surface
        /// name, while a success is filled black.
        /// </summary>
        public DirectDrawUtils.Surface CreateSurface(int width, int height, string name, bool YUV)
        {
            DirectDrawUtils.Surface result = null;

            try
            {
                var videoMemory = !this.safeVideo;
                if (videoMemory)
                {
                    if (width > hardwareSettings.MaxTextureSize.Width || height > hardwareSettings.MaxTextureSize.Height)
                        videoMemory = false;
                }
                result = new DirectDrawUtils.Surface(DirectDraw, width, height, ref videoMemory, YUV);
            }
            catch (Exception ex)
            {
                string message = "Ошибка создания поверхности \"" + name + "\" ( " + width + " x " + height + " ): " + ex.Message;

                if (!выводилиСообщениеОбОшибкеСозданияПоверхности.ContainsKey(name))
                {
                    выводилиСообщениеОбОшибкеСозданияПоверхности.Add(name, true);
                }

                return null;
            }

            ClearSurface(result, YUV);

            return result;
        }

        /// <summary>
        /// Passes false for the flag CreateSurface passes as videoMemory, so the export surface is
        /// not requested in video memory. Every failure is logged both as an exception and as a
        /// system event.
        /// </summary>
        private DirectDrawUtils.Surface CreateVirtualSurface(int width, int height)
        {
            DirectDrawUtils.Surface result = null;

            try
            {
                bool safeVideo = false;
                result = new DirectDrawUtils.Surface(DirectDraw, width, height, ref safeVideo, false);
            }
            catch (Exception ex)
            {
                string surfaceInfo = " поверхности для экспорта ( " + width + " x " + height + " )";
                logSystem.logException(ex, "Создание" + surfaceInfo);
                string message = "Ошибка создания" + surfaceInfo + " : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                return null;
            }

            ClearSurface(result, false);

            return result;
        }

        private List<Rectangle> fillingRectangles = new List<Rectangle>();

        /// <summary>
        /// The Graphics is created only on first use through the Lazy, so a pass that draws nothing
        /// does not create one. Any drawing exception is swallowed, so one bad rectangle does not
        /// stop the pass.
        /// </summary>
        public void DrawRect(ref Rectangle rect, Color color, Lazy<Graphics> graphics)
        {
            try
            {
                var g = graphics.Value;

                using (Pen pen = new Pen(color, LINE_WIDTH))
                {
                    if (hardwareSettings.UseSafeDrawRectangle)
                    {
                        DrawRectVista(g, pen, ref rect);
                    }
                    else
                    {
                        DrawRectXp(g, pen, ref rect);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Miter joins make a wide pen close the corners of the rectangle squarely.
        /// </summary>
        private static void DrawRectXp(Graphics g, Pen pen, ref Rectangle rect)
        {
            pen.LineJoin = LineJoin.Miter;
            g.DrawRectangle(pen, rect);
        }

        /// <summary>
        /// The horizontal lines are extended one pixel past each side so the 2-pixel pen covers the
        /// corners. Example: for a rectangle from (10,10) to (110,60), the top line runs from x 9
        /// to 111 at y 10.
        /// </summary>
        private void DrawRectVista(Graphics g, Pen pen, ref Rectangle rect)
        {
            var correction = 1;

            g.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
            g.DrawLine(pen, rect.Left - correction, rect.Top, rect.Right + correction, rect.Top);
            g.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
            g.DrawLine(pen, rect.Left - correction, rect.Bottom, rect.Right + correction, rect.Bottom);
        }

        Point[] pointsForRect = new Point[5];

        /// <summary>
        /// Reused on every dashed rectangle so no array is allocated per call.
        /// </summary>
        Point[] pointsForDashedRect = new Point[3];

        /// <summary>
        /// Draws the outline in two colours on alternating corners: color1 covers the top-right and
        /// bottom-left corners, and color2 covers the top-left and bottom-right corners. Each
        /// colour takes half of every edge.
        /// </summary>
        public void DrawDashedRect(ref Rectangle rect, Color color1, Color color2, Lazy<Graphics> graphics)
        {
            int vertHalf = rect.Top + rect.Height / 2;
            int horizHalf = rect.Left + rect.Width / 2;

            try
            {
                var g = graphics.Value;

                using (Pen pen = new Pen(color1, LINE_WIDTH))
                {
                    if (hardwareSettings.UseSafeDrawRectangle)
                    {
                        DrawDashedRectVista(g, pen, color2, ref rect, vertHalf, horizHalf);
                    }
                    else
                    {
                        DrawDashedRectXp(g, pen, color2, ref rect, vertHalf, horizHalf);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each DrawLines call follows one corner: a half edge, the corner, then the half of the
        /// next edge. The array is refilled between calls.
        /// </summary>
        private void DrawDashedRectXp(Graphics g, Pen pen, Color color2, ref Rectangle rect, 
            int vertHalf, int horizHalf)
        {
            pen.LineJoin = LineJoin.Miter;

            pointsForDashedRect[0].X = horizHalf;
            pointsForDashedRect[0].Y = rect.Top;

            pointsForDashedRect[1].X = rect.Right;
            pointsForDashedRect[1].Y = rect.Top;

            pointsForDashedRect[2].X = rect.Right;
            pointsForDashedRect[2].Y = vertHalf;

            g.DrawLines(pen, pointsForDashedRect);

            pointsForDashedRect[0].X = rect.Left;
            pointsForDashedRect[0].Y = vertHalf;

            pointsForDashedRect[1].X = rect.Left;
            pointsForDashedRect[1].Y = rect.Bottom;

            pointsForDashedRect[2].X = horizHalf;
            pointsForDashedRect[2].Y = rect.Bottom;

            g.DrawLines(pen, pointsForDashedRect);
            
            pen.Color = color2;
            pointsForDashedRect[0].X = rect.Left;
            pointsForDashedRect[0].Y = vertHalf;

            pointsForDashedRect[1].X = rect.Left;
            pointsForDashedRect[1].Y = rect.Top;

            pointsForDashedRect[2].X = horizHalf;
            pointsForDashedRect[2].Y = rect.Top;

            g.DrawLines(pen, pointsForDashedRect);

            pointsForDashedRect[0].X = rect.Right;
            pointsForDashedRect[0].Y = vertHalf;

            pointsForDashedRect[1].X = rect.Right;
            pointsForDashedRect[1].Y = rect.Bottom;

            pointsForDashedRect[2].X = horizHalf;
            pointsForDashedRect[2].Y = rect.Bottom;

            g.DrawLines(pen, pointsForDashedRect);
        }

        private void DrawDashedRectVista(Graphics g, Pen pen, Color color2, ref Rectangle rect,
            int vertHalf, int horizHalf)
        {
            g.DrawLine(pen, rect.Left, vertHalf, rect.Left, rect.Bottom);
            g.DrawLine(pen, rect.Right, rect.Top, rect.Right, vertHalf);
            g.DrawLine(pen, horizHalf, rect.Top, rect.Right, rect.Top);
            g.DrawLine(pen, rect.Left, rect.Bottom, horizHalf, rect.Bottom);

            pen.Color = color2;
            g.DrawLine(pen, rect.Left, rect.Top, rect.Left, vertHalf);
            g.DrawLine(pen, rect.Right, vertHalf, rect.Right, rect.Bottom);
            g.DrawLine(pen, rect.Left, rect.Top, horizHalf, rect.Top);
            g.DrawLine(pen, horizHalf, rect.Bottom, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Fills with black whatever YUV says.
        /// </summary>
        public void ClearSurface(DirectDrawUtils.Surface dds, bool YUV)
        {
            dds.ColorFill(Color.Black);
        }

        /// <summary>
        /// Fills with KeyColor and sets it as the colour key, so the untouched parts of the surface
        /// stay transparent when it is blitted.
        /// </summary>
        internal void ClearTransparentSurface(DirectDrawUtils.Surface surface, bool YUV)
        {
            surface.ColorFill(KeyColor);
            surface.SetColorKey(KeyColor);
        }

        /// <summary>
        /// Clears to the key colour and then writes the text in red with the overlay titles font at
        /// the origin. Any exception is swallowed and leaves the surface cleared.
        /// </summary>
        private void drawText(Surface surface,  string text)
        {
            try
            {
                ClearTransparentSurface(surface, false);
                surface.ForeColor = red;
                surface.FillColor = red;
                surface.Font = OverlayTitlesFont;
                surface.DrawText(0, 0, text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The rectangle always matches the 384x288 size InitializeDirectX creates the surface
        /// with. The surface is filled blue and shown for cells without a source or after a failed
        /// blit.
        /// </summary>
        private void fillEmptySurface()
        {
            EmptySurfaceRect = new Rectangle();
            EmptySurfaceRect.Height = 288;
            EmptySurfaceRect.Width = 384;

            EmptySurface.ColorFill(blue);
        }

        public const int LINE_WIDTH = 2;

        /// <summary>
        /// Conditional("DEBUG") removes every call to this method from builds where DEBUG is not
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void нарисоватьОтладочныйКрест(Surface surface, Rectangle surfaceRect)
        {
            var r = new Rectangle(surfaceRect.Left, surfaceRect.Top, surfaceRect.Right - surfaceRect.Left, surfaceRect.Bottom - surfaceRect.Top);
            surface.ForeColor = ЦВЕТ_ДРУГОЙ_ЗОНЫ;
            surface.DrawWidth = LINE_WIDTH;
            surface.DrawLine(r.Width/2, 0, r.Width/2, r.Height);
            surface.DrawLine(0, r.Height/2, r.Width, r.Height/2);
        }

        /// <summary>
        /// Frees the cell surfaces, including pooled cells, then detaches the clipper. Every
        /// DirectDraw and GDI+ object is gathered into one list and its field set to null before
        /// any is disposed, with the device last. A failing Dispose only counts an error, so one
        /// bad object does not keep the others alive.
        /// </summary>
        public void UnInitializeDirectX()
        {
            if (Environment.Is64BitProcess)
                return;

            foreach (var cell in cells.Concat(poolOfCells))
            {
                cell.FreeImg();
                try
                {
                    cell.FreeSurfaces();
                }
                catch (Exception)
                {
                    statistic.Cell_FreeSurfaceErrors++;
                }
            }

            try 
            { 
                PrimarySurface.Clipper = null; 
            }
            catch (Exception)
            { 
            }
            var surfaceDdsDisposeList = new List<Tuple<IDisposable, string>>();

            surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(Clipper, "Clipper"));
            Clipper = null;

            surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(PrimarySurface, "PrimarySurface"));
            PrimarySurface = null;
            if (this.SurfaceForMaskOverlay != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(this.SurfaceForMaskOverlay, "SurfaceForMaskOverlay"));
                this.SurfaceForMaskOverlay = null;
            }
            if (surfaceForHardwareStretch != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(surfaceForHardwareStretch, "surfaceForHardwareStretch"));
                surfaceForHardwareStretch = null;
            }
            if(MaskSurface != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(MaskSurface, "MaskSurface"));
                MaskSurface = null;
            }
            surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(EmptySurface, "EmptySurface"));
            EmptySurface = null;
            surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(NoSignalSurface, "NoSignalSurface"));
            NoSignalSurface = null;
            // The YUV banner is disposed only if the Lazy ever built it. Otherwise the unused Lazy
            // stays and is replaced by the next InitializeDirectX.
            if(NoSignalSurfaceYUV?.IsValueCreated ?? false)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(NoSignalSurfaceYUV.Value, "NoSignalSurfaceYUV"));
                NoSignalSurfaceYUV = null;
            }
            if (recSurface != null) 
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(recSurface, "recSurface"));
                recSurface = null;
            }
            if(rigthButtonMessageYUVSurface != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(rigthButtonMessageYUVSurface, "rigthButtonMessageYUVSurface"));
                rigthButtonMessageYUVSurface = null;
            }
            if (VirtualSurface != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(VirtualSurface, "VirtualSurface"));
                VirtualSurface = null;
            }
            if (videoOnRequestFont != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(videoOnRequestFont, "videoOnRequestFont"));
                videoOnRequestFont = null;
            }
            if (TitlesLogicContext.SelfContainedTitlesFont != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(TitlesLogicContext.SelfContainedTitlesFont, "titlesFont"));
                TitlesLogicContext.SelfContainedTitlesFont = null;
            }
            if (TitlesLogicContext.OverlayTitlesFont != null)
            {
                surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(TitlesLogicContext.OverlayTitlesFont, "drawingFont"));
                TitlesLogicContext.OverlayTitlesFont = null;
            }
            surfaceDdsDisposeList.Add(new Tuple<IDisposable, string>(DirectDraw, "DirectDraw"));
            DirectDraw = null;

            foreach (var obj in surfaceDdsDisposeList)
            {
                try
                {
                    obj.Item1.Dispose();
                }
                catch (Exception)
                {
                    statistic.DisposeErrors++;
                }
            }
        }

        /// <summary>
        /// Packs four ASCII characters little-endian, the first in the lowest byte. Example:
        /// 'Y','V','1','2' gives 0x32315659.
        /// </summary>
        internal static int MakeFourCC(char ch0, char ch1, char ch2, char ch3)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(new char[] { ch0, ch1, ch2, ch3 });
            return (int)(((byte)bytes[0]) | ((byte)bytes[1] << 8) | ((byte)bytes[2] << 16) | ((byte)bytes[3] << 24));
        }

        /// <summary>
        /// The reverse of MakeFourCC: BitConverter.GetBytes on a little-endian machine turns
        /// 0x32315659 back into "YV12".
        /// </summary>
        internal static string getFourCC(int fourCCCode)
        {
            return Encoding.ASCII.GetString(BitConverter.GetBytes(fourCCCode));
        }

        public bool SupportYV12 { get { return supportYV12; } }

        /// <summary>
        /// YUV output needs YV12 support, surfaces in video memory and UseSystemMemory switched
        /// off. Caption height and caption strip placement depend on it.
        /// </summary>
        public bool UseYUV
        {
            get { return SupportYV12 && hardwareSettings.SurfacesAllocation == SurfacesAllocation.VideoMemory && !hardwareSettings.UseSystemMemory; }
        }

        public DeviceIdentifier DeviceIdentifier { get; private set; }        

        /// <summary>
        /// Builds only the objects that are missing, so it can be called again after a partial
        /// failure. Order matters: device, then the primary surface and clipper, then fonts
        /// measured on the primary surface, then service surfaces. Returns false at the first
        /// failure.
        /// </summary>
        public bool InitializeDirectX()
        {
            if (Environment.Is64BitProcess)
                return false;

            if (DirectDraw == null)
            {
                DDDEVICEIDENTIFIER2 deviceIdentifier;
                try
                {
                    DirectDraw = new DirectDrawUtils.Device(guid, selfHandle, out supportYV12, out deviceIdentifier);
                    statistic.CreateDirectDrawErrorsCounter = 0;
                }
                catch (Exception)
                {
                    statistic.CreateDirectDrawErrorsCounter++;
                    return false;
                }

                // The device identifier is captured only when the device is created, and kept for
                // stretch matching and DiagnosticInfo.
                DeviceIdentifier = new DeviceIdentifier()
                {
                    Description = new string(deviceIdentifier.szDescription),
                    DeviceId = deviceIdentifier.dwDeviceId,
                    Driver = new string(deviceIdentifier.szDriver),
                    DriverVersion = deviceIdentifier.liDriverVersion,
                    Guid = deviceIdentifier.guidDeviceIdentifier,
                    VendorId = deviceIdentifier.dwVendorId
                };
            }

            var deviceInfo = new VideoDeviceInfo(DeviceIdentifier.VendorId, DeviceIdentifier.DeviceId);

            // An adapter whose vendor and device IDs match any ForcedStrechDevices pattern gets
            // the two-step stretch of BlitWithForceStretch.
            forceHardwareStretch = hardwareSettings.ForcedStrechDevices != null &&
                                        hardwareSettings.ForcedStrechDevices.FirstOrDefault((VideoDeviceInfoPattern pattern) => {
                                            return pattern.Match(deviceInfo); 
                                        }) != null;

            if (PrimarySurface == null)
            {
                int rgbBitCount;
                bool videoMemory;
                PrimarySurface = CreatePrimarySurface(out rgbBitCount, out videoMemory);
                if (PrimarySurface == null)
                    return false;

                // Any depth other than 32 bits per pixel disposes the primary surface and fails.
                // This keeps the panel in TryInit with the wrong-mode message on screen.
                wrongVideoMode = rgbBitCount != validRGBBitCount;
                if (wrongVideoMode)
                {
                    PrimarySurface.Dispose();
                    PrimarySurface = null;
                    return false;
                }

                checkSurfaceAllocation(videoMemory);

                // The clipper is bound to this control's window, so primary blits are clipped to
                // the visible part of the control.
                Clipper = new DirectDrawUtils.Clipper(DirectDraw) { WindowHandle = selfHandle };
                PrimarySurface.Clipper = Clipper;
            }

            TitlesLogicContext.OverlayTitlesFont = new Font("Arial", 28, FontStyle.Bold);

            CreateSelfContainedTitlesFont(titlesSettings.UserScaleFactor);

            // Title sizes are measured on PrimarySurface, so this step must come after the primary
            // surface exists.
            TitlesLogicContext.MeasureTitlesSizesAndDpi(PrimarySurface);

            поправитьРазмерТитровВУжеСозданыхЯчейках();

            // Incremented before the service surfaces and reset only after all of them succeed, so
            // it counts consecutive initializations that failed at this stage.
            statistic.CreateServiceSurfacesErrorCounter++;

            if (EmptySurface == null)
            {
                EmptySurface = CreateSurface(384, 288, "EmptySurface", false);
                if (EmptySurface == null)
                    return false;

                fillEmptySurface();
            }

            if (NoSignalSurface == null)
            {
                NoSignalSurface = CreateSurface(374, 40, "NoSignalSurface", false);
                if (NoSignalSurface == null)
                    return false;

                NoSignalSurfaceRect.Height = 40;
                NoSignalSurfaceRect.Width = 374;

                drawText(NoSignalSurface, NoSignal);
            }

            // Built on first use by converting the RGB banner into a YV12 surface. Lazy<T> with a
            // factory caches a thrown exception, so after a failure every read rethrows until the
            // next InitializeDirectX assigns a new Lazy.
            NoSignalSurfaceYUV = new Lazy<Surface>(() =>
            {
                if (NoSignalSurface == null)
                    throw new Exception();

                var result = this.CreateSurface(374, 40, "NoSignalSurfaceYUV", true);
                if (result == null)
                    throw new Exception();

                NoSignalSurface.BlitRGBToYUV12(result, KeyColor);
                return result;
            });

            if (recSurface == null)
            {
                recSurface = CreateSurface(80, 40, "RecSurface", false);
                if (recSurface == null)
                    return false;

                drawText(recSurface, TVideoPanel.Rec);
                RecSurfaceRect.Height = 40;
                RecSurfaceRect.Width = 80;
            }

            // The titles logic reads these surfaces and rectangles from the context, so they must
            // be reassigned after every reinitialization.
            TitlesLogicContext.RecSurface = recSurface;
            TitlesLogicContext.RecSurfaceRect = RecSurfaceRect;
            TitlesLogicContext.NoSignalSurface = NoSignalSurface;
            TitlesLogicContext.NoSignalSurfaceYUV = NoSignalSurfaceYUV;
            TitlesLogicContext.NoSignalSurfaceRect = NoSignalSurfaceRect;

            // Rebuilds an existing export surface on the new device. After UnInit the surface is
            // null, and Process's TryInit recreates it from virtualSurfaceSize instead.
            using (var tlock = TimedLock.Lock(VirtualSurface_SyncRoot))
            {
                if (VirtualSurface != null)
                {
                    createVirtualSurface(createdForServer, VirtualSurfaceSize);
                }
            }

            statistic.CreateServiceSurfacesErrorCounter = 0;

            return true;
        }

        /// <summary>
        /// Disposes the previous font before replacing it, so repeated scale changes do not
        /// accumulate fonts.
        /// </summary>
        private void CreateSelfContainedTitlesFont(float userScaleFactor)
        {
            if (TitlesLogicContext.SelfContainedTitlesFont != null)
                TitlesLogicContext.SelfContainedTitlesFont.Dispose();

            TitlesLogicContext.SelfContainedTitlesFont = new Font("Arial", 10 * userScaleFactor);
        }

        /// <summary>
        /// Height taken from the panel by YUV caption strips: the caption height times the number
        /// of caption rows, or times 1 when a cell is expanded. Example: OnePlus9 with 20-pixel
        /// captions gives 60, and 0 when captions are off, YUV is unused or there are no cells.
        /// </summary>
        public int ВысотаТитровИРамокОтнимаемаяОтВысотыПанели
        {
            get
            {
                if (!this.NeedCaptionsOutput || !this.UseYUV || this.cells.Count == 0)
                    return 0;

                int oneHeight = cells[0].SelfContainedTitlesLogic.CaptionSurfaceRect_Height;
                return (this.ExpandedCellNo < 0 ? числоСтрокВВиде : 1) * oneHeight;
            }
        }

        /// <summary>
        /// Copies the caption height measured for YUV into the cells that already exist, since
        /// cells created earlier were built before the fonts were measured.
        /// </summary>
        private void поправитьРазмерТитровВУжеСозданыхЯчейках()
        {
            foreach (var cell in cells)
            {
                cell.SelfContainedTitlesLogic.CaptionSurfaceRect_Height = TitlesLogicContext.TitleCaptionHeightForYUV;
            }
        }

        /// <summary>
        /// Runs on the synchronizeInvoke thread. Any existing surface is destroyed first, then the
        /// size and server flag are recorded before creation is attempted, so a failed creation
        /// still leaves a size for Process to retry after the next reinitialization. On success the
        /// cells are laid out for the export surface and marked for redraw.
        /// </summary>
        public void createVirtualSurface(bool forServer, Size resolution)
        {
            if (DrawThreadNeedInvoke)
            {
                beginInvokeFromDrawThread(new createVirtualSurfaceCall(createVirtualSurface), new object[] { forServer, resolution });
                
                return;
            }

            destroyVirtualSurface();

            this.virtualSurfaceSize = resolution;
            createdForServer = forServer;

            using (TimedLock.Lock(VirtualSurface_SyncRoot))
            {
                VirtualSurface = CreateVirtualSurface(virtualSurfaceSize.Width, virtualSurfaceSize.Height);
                if (VirtualSurface == null)
                    return;

                ChangeCellsSize(Bounds, true);

                foreach (var cell in cells)
                {
                    cell.NeedInvalidate = true;
                }
            }
        }

        private delegate void createVirtualSurfaceCall(bool forServer, Size resolution);

        private void отрисоватьРамкиНаVirtualSurface()
        {
            if (VirtualSurface == null)
                return;

            using (TimedLock.Lock(lockForDrawThread))
            {
                foreach (TVideoCell cell in this.cells)
                {
                    отрисоватьРамкуНаVirtualSurface(cell);
                }
            }
        }

        /// <summary>
        /// Outlines the cell's export rectangle in black. DrawCellOnVirtualSurface later draws the
        /// frame one pixel inside that rectangle, so the outline stays visible.
        /// </summary>
        private void отрисоватьРамкуНаVirtualSurface(TVideoCell cell)
        {
            var boundsRectInSource = cell.VirtualBoundsRect;
            VirtualSurface.ForeColor = Color.Black;
            VirtualSurface.DrawBox(boundsRectInSource);
        }


        /// <summary>
        /// Clears the size even when no surface exists, so Process will not recreate the export
        /// surface after a reinitialization.
        /// </summary>
        public void destroyVirtualSurface()
        {
            if (DrawThreadNeedInvoke)
            {
                beginInvokeFromDrawThread(new destroyVirtualSurfaceCall(destroyVirtualSurface), null);
                
                return;
            }
            using (TimedLock.Lock(this.VirtualSurface_SyncRoot))
            {
                this.virtualSurfaceSize = Size.Empty;

                if (this.VirtualSurface == null)
                    return;

                this.VirtualSurface.Dispose();
                this.VirtualSurface = null;
            }
        }

        private delegate void destroyVirtualSurfaceCall();

        /// <summary>
        /// A null surface counts as not lost, so callers can pass surfaces that were never created.
        /// </summary>
        public static bool Surface_IsLost(DirectDrawUtils.Surface surface)
        {
            return surface != null ? surface.IsLost : false;
        }

        /// <summary>
        /// Restores each lost service surface and redraws its content, because Restore does not
        /// bring pixels back. Any exception returns false, which Process records as
        /// RestoreServiceSurfacesFailed and turns into a reinitialization. The REC and right-button
        /// surfaces are restored by their own getters instead.
        /// </summary>
        private bool RestoreServiceSurfaces()
        {
            try
            {
                if (Surface_IsLost(PrimarySurface))
                {
                    PrimarySurface.Restore();
                    needInvalidateBorders = true;
                    needInvalidateCuttings = true;
                }

                if (Surface_IsLost(EmptySurface))
                {
                    EmptySurface.Restore();
                    fillEmptySurface();
                }

                if (Surface_IsLost(NoSignalSurface))
                {
                    NoSignalSurface.Restore();
                    drawText(NoSignalSurface, NoSignal);
                }

                if (NoSignalSurfaceYUV.IsValueCreated && Surface_IsLost(NoSignalSurfaceYUV.Value))
                {
                    NoSignalSurfaceYUV.Value.Restore();

                    NoSignalSurface.BlitRGBToYUV12(NoSignalSurfaceYUV.Value);
                }

                using (TimedLock.Lock(VirtualSurface_SyncRoot))
                {
                    if (VirtualSurface != null && Surface_IsLost(VirtualSurface))
                    {
                        VirtualSurface.Restore();
                        отрисоватьРамкиНаVirtualSurface();
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool UseSystemMemory
        {
            get { return hardwareSettings.UseSystemMemory; }
            set
            {
                if (hardwareSettings.UseSystemMemory == value)
                    return;

                if (!DrawThreadNeedInvoke)
                    return;

                hardwareSettings.UseSystemMemory = value;

                // The cell surfaces are freed on the synchronizeInvoke thread. DrawCellSurface
                // then recreates each one on its next draw with the new memory setting.
                beginInvokeFromDrawThread((Action)(
                () =>
                {
                    foreach (var cell in cells)
                    {
                        cell.FreeSurfaces();
                    }
                }), null);                

            }
        }

        /// <summary>
        /// True when allocation is set to system memory or UseSystemMemory is on. New surfaces then
        /// skip video memory.
        /// </summary>
        internal bool safeVideo 
        { 
            get { return hardwareSettings.SurfacesAllocation == SurfacesAllocation.SystemMemory || hardwareSettings.UseSystemMemory; } 
        }

        public IVideoPanelHardwareSettings HardwareSettings
        {
            get { return hardwareSettings; }
        }

        /// <summary>
        /// Reports at most once for the panel's lifetime, since nothing in this class sets the flag
        /// back to true. The report is made only when the primary surface did not land in video
        /// memory and UseSystemMemory is off. The message is a warning when system memory was
        /// configured and an error otherwise.
        /// </summary>
        internal void checkSurfaceAllocation(bool allocationInVideoMemory)
        {
            if (hardwareSettings.UseSystemMemory || !needCheckSurfaceAllocation || allocationInVideoMemory )
                return;

            needCheckSurfaceAllocation = false;

            var message = string.Empty;
            if (hardwareSettings.SurfacesAllocation == SurfacesAllocation.SystemMemory)
            {
                message += "Включен режим использования системной памяти вместо памяти видеокарты.";
            }
            else
            {
                message += "Недостаточно видеопамяти!";
            }

            message += " Качество изображения может значительно ухудшиться.";
            logSystem.log_добавитьСобытие(new Событие(message, (hardwareSettings.SurfacesAllocation == SurfacesAllocation.SystemMemory) ? ТипСобытияEnum.ПредупреждениеВСистеме : ТипСобытияEnum.ОшибкаВСистеме));
        }

        private bool needCheckSurfaceAllocation = true;

        /// <summary>
        /// Computes each cell's rectangle for the current GridType, either on screen (Virtual
        /// false, inside VisibleRect) or on the export surface (Virtual true, from the origin at
        /// virtualSurfaceSize), and passes Virtual through to SetBoundsRect. A layout is applied
        /// only when the cell count matches it. Integer division remainders go to the last column
        /// and row.
        /// </summary>
        private void ChangeCellsSize(Rectangle VisibleRect, bool Virtual)
        {
            int x;
            int y;

            Rectangle rect;

            int width;
            int height;
            if (!Virtual)
            {
                x = VisibleRect.X;
                y = VisibleRect.Y;
                BoundsRect.X = x;
                BoundsRect.Width = VisibleRect.Width;
                BoundsRect.Y = y;
                BoundsRect.Height = VisibleRect.Height;

                rect = BoundsRect;
                width = VisibleRect.Width;
                height = VisibleRect.Height;
            }
            else
            {
                x = 0;
                y = 0;
                rect = new Rectangle(new Point(0,0), virtualSurfaceSize);
                width = virtualSurfaceSize.Width;
                height = virtualSurfaceSize.Height;
            }


            switch (GridType)
            {
                case GridType.Gird:
                    if (cells.Count == Cols * Rows)
                    {
                        if (Cols > 0 && Rows > 0)
                        {
                            int cellWidth = (width ) / Cols;
                            int cellHeight = (height ) / Rows;

                            // Gird renumbers every cell by its list position, so CellNo always
                            // matches the index in this layout.
                            for (int row = 0; row < Rows; row++)
                                for (int col = 0; col < Cols; col++)
                                    cells[col + row * Cols].CellNo = col + row * Cols;                                

                            // Inner cells get the plain quotient size. Example: 1000 pixels over 3
                            // columns gives 333 each.
                            for (int row = 0; row < Rows - 1; row++)
                            {
                                for (int col = 0; col < Cols - 1; col++)
                                {
                                    cells[col + row * Cols].SetBoundsRect(x + col * cellWidth, y + row * cellHeight, cellWidth, cellHeight, Virtual);
                                }
                            }

                            // The last row takes whatever height is left. Example: 601 pixels over
                            // 3 rows gives rows of 200, 200 and 201.
                            int newY = y + (Rows - 1) * cellHeight;
                            int newHeight = rect.Bottom - newY;
                            int row2 = Rows - 1;
                            for (int col = 0; col < Cols - 1; col++)
                                cells[col + row2 * Cols].SetBoundsRect(x + col * cellWidth, newY, cellWidth, newHeight, Virtual);

                            // The last column takes the remaining width. Example: 1000 over 3
                            // gives a last column starting at 666 and 334 wide.
                            int newX = x + (Cols - 1) * cellWidth;
                            int newWidth = rect.Right - newX;
                            int col2 = Cols - 1;
                            for (int row = 0; row < Rows - 1; row++)
                                cells[col2 + row * Cols].SetBoundsRect(newX, y + row * cellHeight, newWidth, cellHeight, Virtual);

                            int lastIndex = Rows * Cols - 1;
                            cells[lastIndex].SetBoundsRect(newX, newY, newWidth, newHeight, Virtual);
                        }
                    }
                    break;
                case GridType.OnePlus5:
                    if (cells.Count == 6)
                    {
                        // Define cell size  
                        int fullcellWidth = (width ) / 3;
                        int fullcellHeight = (height ) / 3;

                        int cellWidth = fullcellWidth * 2;
                        int cellHeight = fullcellHeight * 2;

                        int Y2 = rect.Bottom - y - cellHeight;
                        int X2 = rect.Right - x - cellWidth;

                        cells[0].SetBoundsRect(x, y, cellWidth, cellHeight, Virtual);
                        cells[1].SetBoundsRect(x + cellWidth, y, X2, fullcellHeight, Virtual);
                        cells[2].SetBoundsRect(x + cellWidth, y + fullcellHeight, X2, cellHeight - fullcellHeight, Virtual);
                        cells[3].SetBoundsRect(x, y + cellHeight, fullcellWidth, Y2, Virtual);
                        cells[4].SetBoundsRect(x + fullcellWidth, y + cellHeight, fullcellWidth, Y2, Virtual);
                        cells[5].SetBoundsRect(x + fullcellWidth * 2, y + cellHeight, X2, Y2, Virtual);
                    }
                    break;
                case GridType.OnePlus7:
                    if (cells.Count == 8)
                    {
                        // Define cell size  
                        int fullcellWidth = (width ) / 4;
                        int fullcellHeight = (height ) / 4;

                        int cellWidth = fullcellWidth * 3;
                        int cellHeight = fullcellHeight * 3;

                        int Y2 = rect.Bottom - y - cellHeight;
                        int X2 = rect.Right - x - cellWidth;

                        cells[0].SetBoundsRect(x, y, cellWidth, cellHeight, Virtual);
                        cells[1].SetBoundsRect(x + cellWidth, y, X2, fullcellHeight, Virtual);
                        cells[2].SetBoundsRect(x + cellWidth, y + fullcellHeight, X2, fullcellHeight, Virtual);
                        cells[3].SetBoundsRect(x + cellWidth, y + fullcellHeight * 2, X2, fullcellHeight, Virtual);
                        cells[4].SetBoundsRect(x, y + cellHeight, fullcellWidth, Y2, Virtual);
                        cells[5].SetBoundsRect(x + fullcellWidth, y + cellHeight, fullcellWidth, Y2, Virtual);
                        cells[6].SetBoundsRect(x + fullcellWidth * 2, y + cellHeight, fullcellWidth, Y2, Virtual);
                        cells[7].SetBoundsRect(x + fullcellWidth * 3, y + cellHeight, X2, Y2, Virtual);
                    }
                    break;
                case GridType.OnePlus6:
                    if (cells.Count == 7)
                    {
                        // Define cell size  
                        int fullcellWidth = (width ) / 4;
                        int fullcellHeight = (height ) / 4;

                        int cellWidth = fullcellWidth * 2;
                        int cellHeight = fullcellHeight * 2;

                        int Y2 = rect.Bottom - y - fullcellHeight * 3;
                        int X2 = rect.Right - x - fullcellWidth * 3;

                        cells[0].SetBoundsRect(x, y, cellWidth, cellHeight, Virtual);
                        cells[1].SetBoundsRect(x + cellWidth, y, rect.Right - x - cellWidth, cellHeight, Virtual);
                        cells[2].SetBoundsRect(x, y + cellHeight, cellWidth, rect.Bottom - y - cellHeight, Virtual);
                        cells[3].SetBoundsRect(x + cellWidth, y + cellHeight, fullcellWidth, fullcellHeight, Virtual);
                        cells[4].SetBoundsRect(x + fullcellWidth * 3, y + cellHeight, X2, fullcellHeight, Virtual);
                        cells[5].SetBoundsRect(x + cellWidth, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[6].SetBoundsRect(x + fullcellWidth * 3, y + fullcellHeight * 3, X2, Y2, Virtual);
                    }
                    break;
                case GridType.OnePlus9:
                    if (cells.Count == 10)
                    {
                        // Define cell size  
                        int fullcellWidth = (width ) / 4;
                        int fullcellHeight = (height ) / 4;

                        int cellWidth = fullcellWidth * 2;
                        int cellHeight = fullcellHeight * 2;

                        int Y2 = rect.Bottom - y - fullcellHeight * 3;
                        int X2 = rect.Right - x - fullcellWidth * 3;

                        cells[0].SetBoundsRect(x, y, fullcellWidth, fullcellHeight, Virtual);
                        cells[1].SetBoundsRect(x + fullcellWidth, y, fullcellWidth, fullcellHeight, Virtual);
                        cells[2].SetBoundsRect(x + cellWidth, y, fullcellWidth, fullcellHeight, Virtual);
                        cells[3].SetBoundsRect(x + fullcellWidth * 3, y, X2, fullcellHeight, Virtual);
                        cells[4].SetBoundsRect(x, y + fullcellHeight, cellWidth, cellHeight, Virtual);
                        cells[5].SetBoundsRect(x + cellWidth, y + fullcellHeight, rect.Right - x - cellWidth, cellHeight, Virtual);
                        cells[6].SetBoundsRect(x, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[7].SetBoundsRect(x + fullcellWidth, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[8].SetBoundsRect(x + cellWidth, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[9].SetBoundsRect(x + fullcellWidth * 3, y + fullcellHeight * 3, X2, Y2, Virtual);
                    }
                    break;
                case GridType.OnePlus12:
                    if (cells.Count == 13)
                    {
                        // Define cell size  
                        int fullcellWidth = (width ) / 4;
                        int fullcellHeight = (height ) / 4;

                        int cellWidth = fullcellWidth * 2;
                        int cellHeight = fullcellHeight * 2;

                        int Y2 = rect.Bottom - y - fullcellHeight * 3;
                        int X2 = rect.Right - x - fullcellWidth * 3;

                        cells[0].SetBoundsRect(x, y, fullcellWidth, fullcellHeight, Virtual);
                        cells[1].SetBoundsRect(x + fullcellWidth, y, fullcellWidth, fullcellHeight, Virtual);
                        cells[2].SetBoundsRect(x + cellWidth, y, fullcellWidth, fullcellHeight, Virtual);
                        cells[3].SetBoundsRect(x + fullcellWidth * 3, y, X2, fullcellHeight, Virtual);
                        cells[4].SetBoundsRect(x, y + fullcellHeight, fullcellWidth, fullcellHeight, Virtual);
                        cells[5].SetBoundsRect(x + fullcellWidth, y + fullcellHeight, cellWidth, cellHeight, Virtual);
                        cells[6].SetBoundsRect(x + fullcellWidth * 3, y + fullcellHeight, X2, fullcellHeight, Virtual);
                        cells[7].SetBoundsRect(x, y + cellHeight, fullcellWidth, fullcellHeight, Virtual);
                        cells[8].SetBoundsRect(x + fullcellWidth * 3, y + cellHeight, X2, fullcellHeight, Virtual);
                        cells[9].SetBoundsRect(x, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[10].SetBoundsRect(x + fullcellWidth, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[11].SetBoundsRect(x + cellWidth, y + fullcellHeight * 3, fullcellWidth, Y2, Virtual);
                        cells[12].SetBoundsRect(x + fullcellWidth * 3, y + fullcellHeight * 3, X2, Y2, Virtual);
                    }
                    break;
            }
        }

        /// <summary>
        /// Skipped while layout is suspended or before the handle exists, and marshalled to the UI
        /// thread when needed. The control's absolute location is refreshed first, because
        /// RectangleToClient and RectangleToScreen use it.
        /// </summary>
        public void CalculateBounds()
        {
            if (layoutSuspensed || !this.Created)
                return;

            if (InvokeRequired)
            {
                BeginInvoke((Action)(CalculateBounds));
                return;
            }

            locationInAbsoluteCoords = new AbsoluteCoords(this.PointToScreen(new Point(0, 0)));

            if (UseYUV)
            {
                //иначе остановка потока происходит дольше, даже если запущен первый кадр в полноэкранном режиме
                using (TimedLock.Lock(lockForDrawThread))
                {
                    CalcBoundsInternal();
                }
            }
            else
            {
                CalcBoundsInternal();
            }

            Invalidate();
        }

        /// <summary>
        /// In full-screen mode the control is first resized to cover its screen. The cell rectangle
        /// is then built from ScreenBounds' origin and the control's absolute location, in the same
        /// frame GetCellByCoords uses.
        /// </summary>
        private void CalcBoundsInternal()
        {
            if (fullScreenMode)
            {
                Rectangle bounds = Screen.FromControl(this).Bounds;
                Bounds = new Rectangle(0, 0, bounds.Width, bounds.Height);
            }

            LocalScreenCoords offset = LocalScreenCoords.CreateFrom(ScreenBounds.Location, locationInAbsoluteCoords);
            var rect = new Rectangle(offset.ToPoint(),
                                     Bounds.Size);

            ChangeCellsSize(rect, false);
        }

        /// <summary>
        /// An empty client size, as when minimized, is skipped so cells are not laid out into a
        /// zero rectangle.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
                        
            if (ClientSize.IsEmpty) 
                return;

            CalculateBounds();
        }

        const string RecreateErrorMessage1 = "Недостаточно видеопамяти.";
        const string RecreateErrorMessage2 = "Уменьшите число ячеек в виде,";
        const string RecreateErrorMessage3 = "либо обновите драйверы или видеокарту.";

        /// <summary>
        /// Error screens take precedence: too many recreations first, then a wrong video mode.
        /// Otherwise every border, title and padding is flagged and the cells under the clip
        /// rectangle are invalidated. The actual video drawing happens in the next DoEvents pass,
        /// not here.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (ManyRecreateErrors)
            {
                this.drawMessage(e.Graphics, new string[] { RecreateErrorMessage1, RecreateErrorMessage2, RecreateErrorMessage3 } );
                return;
            }

            if (wrongVideoMode)
            {
                this.drawMessage(e.Graphics, new string[] { wrongVideoModeMessage1, wrongVideoModeMessage2, wrongVideoModeMessage3 });
                return;
            }

            if (selfHandle == IntPtr.Zero)
            {
                if (DrawEnabled)
                {
                    this.drawMessage(e.Graphics, new string[] { "Контрол не создан." });
                }
            }
            else
            {
                needInvalidateBorders = true;
                needInvalidateTitles = true;
                needInvalidateCuttings = true;

                DrawCellsInRect(e.ClipRectangle);
            }
        }

        /// <summary>
        /// Paints the control blue and writes each line in red. The font size grows with height
        /// (640 pixels gives 24 points), while line spacing uses three times the control's own Font
        /// height.
        /// </summary>
        private void drawMessage(Graphics g, params string[] strings)
        {
            g.FillRectangle(Brushes.Blue, 0, 0, this.Width, this.Height);
            using (Font font1 = new Font(FontFamily.GenericMonospace, 14 + Height / 64, FontStyle.Bold))
            {
                int i = 0;
                foreach (var s in strings)
                {
                    g.DrawString(s, font1, Brushes.Red, Width / 8, Height / 4 + (i++) * Font.Height * 3);
                }
            }
        }

        private AbsoluteCoords locationInAbsoluteCoords;

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            this.CalculateBounds();
            Invalidate();
        }
        /// <summary>
        /// Converts between absolute screen coordinates and client coordinates using the location
        /// cached by CalculateBounds, so the results can lag until the next move or resize.
        /// </summary>
        public Rectangle RectangleToClient(Rectangle rect)
        {
            rect.Offset(-locationInAbsoluteCoords.X, -locationInAbsoluteCoords.Y);
            return rect;
        }

        public Rectangle RectangleToScreen(Rectangle rect)
        {
            rect.Offset(locationInAbsoluteCoords.X, locationInAbsoluteCoords.Y);
            return rect;
        }

        /// <summary>
        /// Converts the clip rectangle from client coordinates to absolute ones, then into the
        /// frame of cell BoundsRect. Only the intersecting cells, or only the expanded cell, are
        /// invalidated.
        /// </summary>
        private void DrawCellsInRect(Rectangle clipRect)
        {
            clipRect = RectangleToScreen(clipRect);
            clipRect.Location = new Point(clipRect.Location.X - ScreenBounds.Location.X, clipRect.Location.Y - ScreenBounds.Location.Y);

            try
            {
                if (ExpandedCellNo < 0)
                {
                    foreach (TVideoCell cell in cells)
                    {
                        if (clipRect.IntersectsWith(cell.BoundsRect))
                            cell.Invalidate();
                    }
                }
                else
                {
                    var cell = GetCellByNo(ExpandedCellNo);
                    if (cell != null)
                        cell.Invalidate();
                }
            }
            catch (TimeoutException)
            {
            }
        }

        /// <summary>
        /// Conditional("VIDEOLOG") removes every call to this method unless that symbol is defined.
        /// </summary>
        [Conditional("VIDEOLOG")]
        internal void log_Debug(string msg)
        {
            log.Debug("{" + (this.Handle.ToString("X")) + "} " + msg);
        }

        public const string Для_получения_нового_кадра = "Для получения нового кадра";
        public const string щёлкните_правой_кнопкой_мыши = "щёлкните правой кнопкой мыши.";

        DirectDrawUtils.Surface rigthButtonMessageYUVSurface;

        /// <summary>
        /// Restores and refills a lost surface. If restoring throws, the surface is dropped and
        /// rebuilt. A new surface is sized from the second message line with its height doubled for
        /// two lines, clamped to the 384x288 empty surface size.
        /// </summary>
        internal DirectDrawUtils.Surface RButtonMessageYUVSurface
        {
            get
            {
                try
                {
                    if(rigthButtonMessageYUVSurface != null && Surface_IsLost(rigthButtonMessageYUVSurface))
                    {
                        rigthButtonMessageYUVSurface.Restore();
                        fillRigthButtonMessageYUVSurface(rigthButtonMessageYUVSurface);
                    }
                }
                catch
                {
                    rigthButtonMessageYUVSurface.Dispose();
                    rigthButtonMessageYUVSurface = null;
                }

                if (rigthButtonMessageYUVSurface == null)
                {
                    var sizes = MeasureString(щёлкните_правой_кнопкой_мыши, VideoOnRequestFont);
                    sizes.Height *= 2;
                    rigthButtonMessageYUVSurface = this.CreateSurface(Math.Min(EmptySurfaceRect.Width, sizes.Width), Math.Min(EmptySurfaceRect.Height, sizes.Height), "rigthButtonMessageYUVSurface", true);
                    fillRigthButtonMessageYUVSurface(rigthButtonMessageYUVSurface);
                }

                return rigthButtonMessageYUVSurface;
            }
        }

        /// <summary>
        /// Measures through a DC borrowed from EmptySurface, so it can only be called after
        /// InitializeDirectX has created that surface. The size is truncated to whole pixels.
        /// </summary>
        private Rectangle MeasureString(string s, Font font)
        {
            IntPtr dc = EmptySurface.GetDc();
            Graphics g = Graphics.FromHdc(dc);
            SizeF size = g.MeasureString(s, font);
            g.Dispose();
            EmptySurface.ReleaseDc(dc);
            return new Rectangle(0, 0, (int)size.Width, (int)size.Height);
        }

        /// <summary>
        /// The text is drawn on a temporary RGB surface of the same size, converted into the YUV
        /// surface, and the temporary surface is then disposed.
        /// </summary>
        private void fillRigthButtonMessageYUVSurface(Surface rigthButtonMessageYUVSurface)
        {
            var surface = this.CreateSurface(rigthButtonMessageYUVSurface.Width, rigthButtonMessageYUVSurface.Height, "rigthButtonMessageYUVSurface", false);

            surface.ColorFill(blue);
            surface.Font = VideoOnRequestFont;
            surface.ForeColor = TVideoPanel.ЦВЕТ_ДРУГОЙ_ЗОНЫ;
            surface.DrawText(24, 0, Для_получения_нового_кадра);
            surface.DrawText(0, rigthButtonMessageYUVSurface.Height/2, щёлкните_правой_кнопкой_мыши);
            BlitRGBToYUV12(surface, rigthButtonMessageYUVSurface);

            surface.Dispose();
        }

        /// <summary>
        /// Converts a 32-bit RGB surface into YV12: one luma byte per pixel and one chroma pair per
        /// 2x2 block. Returns false on any exception, and unlocks only the surfaces that were
        /// actually locked.
        /// </summary>
        internal static bool BlitRGBToYUV12(DirectDrawUtils.Surface rgbSurface, DirectDrawUtils.Surface yuvSurface, Color? colorKey = null)
        {
            bool rgbSurfaceMustBeUnlocked = false;
            bool yuvSurfaceMustBeUnlocked = false;
            try
            {
                var rgbData = rgbSurface.Lock();
                rgbSurfaceMustBeUnlocked = true;
                var yuvData = yuvSurface.Lock();
                yuvSurfaceMustBeUnlocked = true;

                for (int y = 0; y < rgbSurface.Height; y += 2)
                {
                    // The chroma planes follow the luma plane and each is a quarter of its size.
                    // Example: pitch 384 and height 40 put the first chroma plane at 15360 and the
                    // second at 19200, and the row pair starting at y = 2 begins at 15360 + 192.
                    int rgbOffset = y * rgbData.Pitch, yuvOffset = y * yuvData.Pitch;
                    int uOffset = yuvData.Pitch * yuvSurface.Height + y * yuvData.Pitch / 4;
                    int vOffset = uOffset + yuvData.Pitch * yuvSurface.Height / 4;
                    for (int x = 0; x < rgbSurface.Width; x += 2)
                    {
                        // Reads four bytes per pixel: the current pixel, its right neighbour and
                        // the two pixels below them.
                        var c1 = Color.FromArgb(Marshal.ReadInt32(rgbData.Data, rgbOffset));
                        var c2 = Color.FromArgb(Marshal.ReadInt32(rgbData.Data, rgbOffset + 4));
                        var c3 = Color.FromArgb(Marshal.ReadInt32(rgbData.Data, rgbOffset + rgbData.Pitch));
                        var c4 = Color.FromArgb(Marshal.ReadInt32(rgbData.Data, rgbOffset + rgbData.Pitch + 4));

                        // A block made only of the key colour becomes black, so transparent areas
                        // do not produce coloured chroma.
                        if (colorKey != null && c1 == colorKey && c2 == colorKey && c3 == colorKey && c4 == colorKey)
                            c1 = c2 = c3 = c4 = Color.Black;

                        // Integer coefficients scaled by 1000 with an offset of 16. Example: white
                        // gives 859*255/1000 + 16 = 235, and black gives 16.
                        byte yValue1 = (byte)Math.Min(((257 * c1.R + 504 * c1.G + 098 * c1.B) / 1000) + 16, 255);
                        byte yValue2 = (byte)Math.Min(((257 * c2.R + 504 * c2.G + 098 * c2.B) / 1000) + 16, 255);
                        byte yValue3 = (byte)Math.Min(((257 * c3.R + 504 * c3.G + 098 * c3.B) / 1000) + 16, 255);
                        byte yValue4 = (byte)Math.Min(((257 * c4.R + 504 * c4.G + 098 * c4.B) / 1000) + 16, 255);
                        // The first chroma plane gets the red-difference value (weighted +439 on
                        // red) and the second gets the blue-difference value, matching YV12's
                        // plane order. Each value is averaged over the block and clamped to 0–255.
                        int u1 = (439 * c1.R - 368 * c1.G - 071 * c1.B) / 1000 + 128;
                        int u2 = (439 * c2.R - 368 * c2.G - 071 * c2.B) / 1000 + 128;
                        int u3 = (439 * c3.R - 368 * c3.G - 071 * c3.B) / 1000 + 128;
                        int u4 = (439 * c4.R - 368 * c4.G - 071 * c4.B) / 1000 + 128;
                        byte uValue = (byte)Math.Min(Math.Max(((u1 + u2 + u3 + u4) / 4), 0), 255);
                        int v1 = (-148 * c1.R - 291 * c1.G + 439 * c1.B) / 1000 + 128;
                        int v2 = (-148 * c2.R - 291 * c2.G + 439 * c2.B) / 1000 + 128;
                        int v3 = (-148 * c3.R - 291 * c3.G + 439 * c3.B) / 1000 + 128;
                        int v4 = (-148 * c4.R - 291 * c4.G + 439 * c4.B) / 1000 + 128;
                        byte vValue = (byte)Math.Min(Math.Max(((v1 + v2 + v3 + v4) / 4), 0), 255);

                        Marshal.WriteByte(yuvData.Data, yuvOffset, yValue1);
                        Marshal.WriteByte(yuvData.Data, yuvOffset + 1, yValue2);
                        Marshal.WriteByte(yuvData.Data, yuvOffset + yuvData.Pitch, yValue3);
                        Marshal.WriteByte(yuvData.Data, yuvOffset + yuvData.Pitch + 1, yValue4);

                        Marshal.WriteByte(yuvData.Data, uOffset, uValue);
                        Marshal.WriteByte(yuvData.Data, vOffset, vValue);

                        rgbOffset += 4 * 2;
                        yuvOffset += 2;
                        uOffset += 1;
                        vOffset += 1;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (rgbSurfaceMustBeUnlocked)
                    rgbSurface.Unlock();
                if (yuvSurfaceMustBeUnlocked)
                    yuvSurface.Unlock();
            }

            return true;
        }

        /// <summary>
        /// Returns true when the cell's surface holds something new to show. A missing surface is
        /// created on demand, and more than MaxSurfaceErrors failed creations request
        /// reinitialization. A lost surface is restored and flagged for clearing, an empty cell
        /// frees its image, and otherwise the frame is grabbed and the overlays are drawn on top.
        /// </summary>
        private bool DrawCellSurface(TVideoCell cell)
        {
            if (cell.DDS == null)
            {
                cell.CreateCellSurface(DirectDraw, safeVideo, hardwareSettings.MaxTextureSize);

                if (cell.DDS == null)
                {
                    if (cell.createMainCellSurfaceErrorCounter > MaxSurfaceErrors)
                    {
                        statistic.CreateMainCellSurfaceErrorCounter++;
                        reinitializeRequired = true;
                    }

                    return false;
                }
            }

            try
            {
                if (Surface_IsLost(cell.DDS))
                {
                    cell.DDS.Restore();
                    cell.setCaptionColorKey(TitlesLogicContext.TextColorKey);
                    cell.NeedClear = true;
                }
            }
            catch
            {
                cell.FreeSurfaces();
                return false;
            }
            // A clear alone counts as a change, so an empty cell that was just cleared is still
            // output once.
            var result = false;
            if(cell.NeedClear)
            {
                cell.ClearSurface();
                result = true;
            }

            if (cell.IsEmpty)
            {
                cell.FreeImg();
                return result;
            }

            result |= cell.GrabImage();

            // With no new frame and no pending invalidation there is nothing to redraw, so the
            // overlays are skipped.
            if (!result && !cell.NeedInvalidate)
                return false;

            // The no-signal banner can make an invalidated cell with no new frame count as
            // changed.
            result |= cell.OverlayTitlesLogic.Draw_NoSignal();

            if (!result)
                return false;

            cell.OverlayTitlesLogic.Draw_Rec();

            // The frame-on-demand hint is hidden while the right mouse button is held down.
            if (cell.ПолучаемКадрыПоЗапросу && (MouseButtons & MouseButtons.Right) == 0)
            {
                cell.OverlayTitlesLogic.Draw_FrameOnDemand();
            }

            cell.OverlayTitlesLogic.Draw_Titles_Time_Date();

            return result;
        }

        /// <summary>
        /// Draws one dot per detector zone at the zone's centre on a transparent mask. The radius
        /// is a quarter of the smaller zone side and at least 1: a 320x240 mask with 16x12 zones
        /// has 20x20 zones and dots of radius 5. Zone flags are read row by row using
        /// DetectorZonesPitch as the row stride.
        /// </summary>
        private bool DrawMaskSurface(TVideoCell cell)
        {

            Color foreColor = Color.Empty;

            ClearTransparentSurface(MaskSurface, false);

            int columnIndex;
            int rowIndex;
            int centerX;
            int centerY;
            int side;

            var columnWidth = (float)MaskSurface.Width / (float)cell.DetectorZonesX;
            var rowHeight = (float)MaskSurface.Height / (float)cell.DetectorZonesY;
            float cellCenterX;
            float cellCenterY = rowHeight / 2;
            if (columnWidth > rowHeight)
                side = (int)rowHeight;
            else
                side = (int)columnWidth;

            side /= 4;
            if (side < 1)
            {
                side = 1;
            }

            byte mask;

            var dc = MaskSurface.GetDc();
            try
            {
                using (var graphics = Graphics.FromHdc(dc))
                {
                    using (var movementBrush = new SolidBrush(red))
                    using (var alarmBrush = new SolidBrush(blue))
                    using (var otherZoneBrush = new SolidBrush(ЦВЕТ_ДРУГОЙ_ЗОНЫ))
                    {
                        for (rowIndex = 0; rowIndex < cell.DetectorZonesY; rowIndex++)
                        {
                            cellCenterX = columnWidth / 2;
                            centerY = (int)cellCenterY;
                            cellCenterY += rowHeight;

                            for (columnIndex = 0; columnIndex < cell.DetectorZonesX; columnIndex++)
                            {
                                centerX = (int)cellCenterX;
                                cellCenterX += columnWidth;

                                Brush brush = null;
                                // In mode 128, an AlarmMask hit is drawn with the red brush, and
                                // otherwise a MotionMask hit with the blue brush.
                                if (cell.ShowMaskZone == 128)
                                {
                                    if (cell.AlarmMask[rowIndex * vi.VideoPanel.VideoCellSettings.DetectorZonesPitch + columnIndex])
                                        brush = movementBrush;
                                    else if (cell.MotionMask[rowIndex * vi.VideoPanel.VideoCellSettings.DetectorZonesPitch + columnIndex])
                                        brush = alarmBrush;
                                }
                                else
                                {
                                    // The low four bits hold the zone number. A zone of another
                                    // number is drawn orange if either of its top two bits is set;
                                    // a zone of the shown number is drawn red for bit 0x80 or blue
                                    // for bit 0x40.
                                    mask = cell.DetectorMask[rowIndex * vi.VideoPanel.VideoCellSettings.DetectorZonesPitch + columnIndex];
                                    if ((mask & 0xF) != cell.ShowMaskZone)
                                    {
                                        if ((mask & 0xC0) != 0)
                                        {
                                            brush = otherZoneBrush;
                                        }
                                    }
                                    else if ((mask & 0x80) != 0)
                                    {
                                        brush = movementBrush;
                                    }
                                    else if ((mask & 0x40) != 0)
                                    {
                                        brush = alarmBrush;
                                    }
                                }

                                if (brush != null)
                                {
                                    graphics.FillEllipse(brush, new Rectangle(centerX - side, centerY - side, side * 2, side * 2));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The DC is released in finally, so a drawing exception cannot leave the surface
                // locked.
                MaskSurface.ReleaseDc(dc);
            }

            return true;
        }

        public void ClearSelectionRect()
        {
            if (drawSelectionRect)
            {
                clearCellSelectionRectangle();
            }
        }

        /// <summary>
        /// Clears both selection and zoom modes and invalidates the image of the cell that held the
        /// rectangle, which erases it.
        /// </summary>
        private void clearCellSelectionRectangle()
        {
            drawZoomRect = drawSelectionRect = false;

            var cell = GetCellByNo(cellWithSelectionIndex);
            if (cell != null)
                cell.InvalidateImage();
        }

        /// <summary>
        /// Colour precedence: the cell's EvaluateBorderColor callback, then Detector 1 or 2 in red,
        /// 3 in blue, otherwise black. The selected cell is outlined solid green when black, and
        /// dashed in its colour and green otherwise.
        /// </summary>
        private void отрисоватьРамку(TVideoCell cell, Rectangle boundsRect, Lazy<Graphics> g)
        {
            Color color = Color.Black;

            var evaluator = cell.EvaluateBorderColor;
            if (evaluator != null)
            {
                color = evaluator(cell);
            }
            else 
            if (cell.Detector == 1 || cell.Detector == 2)
            {
                color = red;
            }
            else if (cell.Detector == 3)
            {
                color = blue;
            }

            if (SelectedCellNo == cell.CellNo)
                if (color == Color.Black)
                {
                    DrawRect(ref boundsRect, green, g);
                }
                else
                {
                    DrawDashedRect(ref boundsRect, color, green, g);
                }
            else
                DrawRect(ref boundsRect, color, g);
        }

        /// <summary>
        /// Blacks out the side and top/bottom bands left by ratio fitting. Example: HorizontCutting
        /// 20 on a cell inset to 398 pixels gives two 20-pixel bars, one at each edge. The
        /// rectangle list is reused and cleared after each call.
        /// </summary>
        private void отрисоватьЗаполнения(TVideoCell cell, Rectangle boundsRect, Lazy<Graphics> g)
        {
            Color color = Color.Black;

            int horizontCutting = cell.HorizontCutting;
            int verticalCutting = cell.VerticalCutting;

            if (horizontCutting <= 0 && verticalCutting <= 0)
                return;

            boundsRect.Inflate(-LINE_WIDTH / 2, -LINE_WIDTH / 2);

            if (horizontCutting > 0)
            {
                Rectangle bigRect = boundsRect;
                Rectangle smallRect = boundsRect;
                bigRect.Width = horizontCutting;
                smallRect.X = smallRect.Right - horizontCutting;
                smallRect.Width = horizontCutting;
                fillingRectangles.Add(bigRect);
                fillingRectangles.Add(smallRect);
            }

            if (verticalCutting > 0)
            {
                Rectangle bigRect = boundsRect;
                Rectangle smallRect = boundsRect;
                bigRect.Height = verticalCutting;
                smallRect.Y = smallRect.Bottom - verticalCutting;
                smallRect.Height = verticalCutting;
                fillingRectangles.Add(bigRect);
                fillingRectangles.Add(smallRect);
            }

            try
            {
                g.Value.FillRectangles(Brushes.Black, fillingRectangles.ToArray());
            }
            catch
            { }

            fillingRectangles.Clear();
        }

        /// <summary>
        /// Runs only when the cell asks for it. The shared mask surface is recreated when its size
        /// differs from the cell's optimal mask rectangle, and restored if lost, before the mask is
        /// drawn.
        /// </summary>
        private void отрисоватьМаскуДетекторов(TVideoCell cell)
        {
            if (cell.MaskInvalidateNeeded)
            {
                cell.MaskInvalidateNeeded = false;

                var mask = cell.OptimalRectForMaskSurface;
                if (MaskSurface == null || MaskSurface.Width != mask.Width || MaskSurface.Height != mask.Height)
                {
                    if (MaskSurface != null)
                    {
                        MaskSurface.Dispose();
                        MaskSurface = null;
                    }
                    MaskSurface = CreateSurface(mask.Width, mask.Height, "MaskSurface", false);
                }
                if (MaskSurface == null)
                    return;

                if(Surface_IsLost(MaskSurface))
                {
                    MaskSurface.Restore();
                }
                DrawMaskSurface(cell);
            }
        }

        /// <summary>
        /// Copies the cell's frame into the overlay work surface and then draws the given overlay
        /// over it with true as the last Draw flag, which the frame blit does not use. A blit
        /// failure is only counted.
        /// </summary>
        private void отрисоватьSurfaceForMaskOverlay(TVideoCell cell, Surface surface)
        {
            if (surface == null)
                return;

            var width = surface.Width;
            var height = surface.Height;

            prepareWorkSurface(ref SurfaceForMaskOverlay, width, height);

            if (SurfaceForMaskOverlay == null)
                return;

            Rectangle rect = new Rectangle(0, 0, SurfaceForMaskOverlay.Width, SurfaceForMaskOverlay.Height);
            Rectangle maskRect = new Rectangle(0, 0, width, height);
            maskRect.Inflate(-LINE_WIDTH / 2, -LINE_WIDTH / 2);

            try
            {
                SurfaceForMaskOverlay.Draw(rect, cell.DDS, cell.DDSFrameRect, false);
                SurfaceForMaskOverlay.Draw(rect, surface, maskRect, true);
            }
            catch (Exception)
            {
                statistic.OnBlitError_SurfaceForMaskOverlay();
            }
        }

        /// <summary>
        /// Reuses the surface when it is at least as large as requested, recreates it otherwise,
        /// and restores it if lost. The surface can stay null when creation fails.
        /// </summary>
        private void prepareWorkSurface(ref Surface surface, int width, int height)
        {
            if (surface == null || surface.Width < width || surface.Height < height)
            {
                if (surface != null)
                {
                    surface.Dispose();
                    surface = null;
                }
                surface = CreateSurface(width, height, "ForceStretchSurface", false);
            }
            if (surface == null)
                return;

            if (Surface_IsLost(surface))
                surface.Restore();
        }

        /// <summary>
        /// Chooses what to blit. A cell without a source gets the empty surface. A cell with an
        /// overlay gets the overlay work surface, with the mask first, then match points or
        /// validity zone, then centre, then privacy zone. Otherwise the cell surface is used, cut
        /// to the zoom rectangle when zoomed.
        /// </summary>
        private void отрисоватьПоверхностьЯчейкиНаОсновнойПоверхности(TVideoCell cell, bool Zoomed)
        {
            if (cell.CurrentSourceNo < 0)
            {
                отрисоватьПоверхностьЯчейкиНаОсновнойПоверхностиInternal(cell, EmptySurface, EmptySurfaceRect, Zoomed, false, true, false);
            }
            else
            {
                if (cell.ShowMask || cell.показыватьТочкиСоответствия || cell.показыватьЗонуВалидности 
                    || cell.показыватьЦентр || cell.показыватьPrivacyZone )
                {
                    if (cell.ShowMask)
                    {
                        отрисоватьМаскуДетекторов(cell);
                        if (MaskSurface != null)
                            отрисоватьSurfaceForMaskOverlay(cell, MaskSurface);
                    }
                    else if (cell.показыватьТочкиСоответствия || cell.показыватьЗонуВалидности)
                    {
                        var surface = cell.отрисоватьТочкиСоответствияИЗонуВалидности();
                        if (surface != null)
                            отрисоватьSurfaceForMaskOverlay(cell, surface);
                    }
                    else if (cell.показыватьЦентр)
                    {
                        var surface = cell.отрисоватьЦентр();
                        if (surface != null)
                            отрисоватьSurfaceForMaskOverlay(cell, surface);
                    }
                    else if (cell.показыватьPrivacyZone)
                    {
                        var surface = cell.отрисоватьPrivacyZone();
                        if (surface != null)
                            отрисоватьSurfaceForMaskOverlay(cell, surface);
                    }

                    if (SurfaceForMaskOverlay != null)
                    {
                        var boundsRect = new Rectangle(0, 0, SurfaceForMaskOverlay.Width, SurfaceForMaskOverlay.Height);

                        отрисоватьПоверхностьЯчейкиНаОсновнойПоверхностиInternal(cell, SurfaceForMaskOverlay, boundsRect, Zoomed, true, false, false);
                    }
                }
                else
                {
                    var boundsRect = cell.Zoomed ? cell.ScaledZoomRect : cell.DDSFrameRect;

                    отрисоватьПоверхностьЯчейкиНаОсновнойПоверхностиInternal(cell, cell.DDS, boundsRect, Zoomed, true, false, true);
                }
            }
        }

        private void отрисоватьПоверхностьЯчейкиНаОсновнойПоверхностиInternal(TVideoCell cell, DirectDrawUtils.Surface surface, Rectangle cellRect, bool Zoomed, bool keepRatio, bool isEmpty, bool halfFrameCorrection)
        {
            // A missing surface falls back to the empty surface with its fixed rectangle, with no
            // ratio fitting.
            if (surface == null)
            {
                surface = EmptySurface;
                cellRect = EmptySurfaceRect;
                isEmpty = true;
                halfFrameCorrection = false;
            }

            // Inset by LINE_WIDTH so the frame does not cover the border drawn one pixel in with a
            // 2-pixel pen. Example: a 400x300 cell at the origin is blitted into (2,2,396,296).
            var boundsRect = deflateRect(Zoomed ? BoundsRect : cell.BoundsRect, LINE_WIDTH);

            // In YUV mode, a strip of caption height is reserved at the top of the cell for
            // self-contained titles.
            if (NeedCaptionsOutput && UseYUV && cell.Caption != null)
            {
                int hCaption = cell.SelfContainedTitlesLogic.CaptionSurfaceRect_Height;
                boundsRect = new Rectangle(boundsRect.X, boundsRect.Y + hCaption, boundsRect.Width, boundsRect.Height - hCaption);
            }

            if (boundsRect.Height <= 0 || boundsRect.Width <= 0)
                return;

            if (!isEmpty)
            {
                if (!cell.Cleared)
                {
                    bool trueSizeModeApplyed = false;
                    // Scales source heights by RatioX/RatioY for frames that need it; 1 means no
                    // correction.
                    float frameCorrection = halfFrameCorrection ? (float)cell.RatioX / (float)cell.RatioY : 1f;

                    if (DrawTrueImageSize && !cell.Zoomed)
                    {
                        int surfaceRectHeight;
                        int newWidth;
                        float ratio4to3Correction;

                        calcFrameCorrection(cellRect, cell, frameCorrection, out surfaceRectHeight, out ratio4to3Correction, out newWidth);

                        // True size is used only when the cell is larger than the corrected
                        // source. Otherwise the ratio rule chosen by
                        // СохраненияОтношенияСторонКадра applies.
                        if (boundsRect.Width > newWidth && boundsRect.Height > surfaceRectHeight)
                        {
                            calcTrueSizeModeBounds(ref boundsRect, ref cellRect, cell, frameCorrection);
                            trueSizeModeApplyed = true;
                        }

                    }
                    if (!trueSizeModeApplyed)
                    {
                        if (keepRatio)
                        {
                            this.сохранитьОтношениеСторон(cell, ref boundsRect, ref cellRect, frameCorrection);
                        }
                        else
                        {
                            cell.ResetCutting();
                        }
                    }                    
                }
                
                // Это неизбежный рантайм, потому что из-за растяжения до 2000x2000 старые карты на всех не будут работать
                var stretch = boundsRect.Width > cellRect.Width || boundsRect.Height > cellRect.Height;
                if (forceHardwareStretch && stretch)
                {
                    if (BlitWithForceStretch(surface, cellRect, boundsRect))
                        return;
                }
            }

            // If the primary blit fails, the empty surface is drawn instead. A cell larger than
            // the maximum texture size is reported once, while other failures only count toward
            // BlitErrors.
            try
            {
                PrimarySurface.Draw(boundsRect, surface, cellRect, false);
            }
            catch (Exception)
            {
                if (cell.LargerOverMaxSupportedVideoMem)
                {
                    if (!cell.выводилиСообщениеОбОшибкеВыводаПоверхностиЯчейки)
                    {
                        cell.выводилиСообщениеОбОшибкеВыводаПоверхностиЯчейки = true;
                        var message = "Видеокарта не может выводить изображения более " + hardwareSettings.MaxTextureSize.Width + "x" + hardwareSettings.MaxTextureSize.Height;
                        logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                }
                else
                {
                    statistic.OnBlitError_CellSurface();
                }

                try
                {
                    PrimarySurface.Draw(boundsRect, EmptySurface, EmptySurfaceRect, false);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Example: a 704x288 source with correction 2 gives a height of 576. With Ratio4to3Always,
        /// 704/576/(4/3) ≈ 0.917 widens it to 768.
        /// </summary>
        private static void calcFrameCorrection(Rectangle surfaceRect, TVideoCell cell, float halfFrameCorrection, out int surfaceRect_Height, out float aspectRatioCorrection, out int surfaceRect_Width)
        {
            surfaceRect_Height = (int)(surfaceRect.Height * halfFrameCorrection);
            aspectRatioCorrection = cell.Ratio4to3Always ? (float)surfaceRect.Width / (float)surfaceRect_Height / (4f / 3f) : 1f;
            surfaceRect_Width = (int)(surfaceRect.Width / aspectRatioCorrection);
        }

        /// <summary>
        /// Centres the corrected source in the cell at 1:1 size. Example (no correction): a 640x480
        /// source in 800x600 gives cutting 80 and 60, bounds moved by (80,60) and sized 640x480.
        /// With an odd gap such as 801, the cutting is 81 while the offset is 80.
        /// </summary>
        private static void calcTrueSizeModeBounds(ref Rectangle cellRect, ref Rectangle surfaceRect, TVideoCell cell, float halfFrameCorrection)
        {
            var surfaceRect_Height = (int)(surfaceRect.Height * halfFrameCorrection);
            var aspectRatioCorrection = cell.Ratio4to3Always ? (float)surfaceRect.Width / (float)surfaceRect_Height / (4f / 3f) : 1f;
            var surfaceRect_Width = (int)(surfaceRect.Width / aspectRatioCorrection);

            var spaceWidth = Math.Min(cellRect.Width, surfaceRect_Width);
            var spaceHeight = Math.Min(cellRect.Height, surfaceRect_Height);

            var p = surfaceRect.Location;
            p.Offset((int)((surfaceRect_Width - spaceWidth) / 2 * aspectRatioCorrection), (int)((surfaceRect_Height - spaceHeight) / 2 / halfFrameCorrection));
            surfaceRect.Location = p;
            surfaceRect.Width = (int)(spaceWidth * aspectRatioCorrection);
            surfaceRect.Height = (int)(spaceHeight / halfFrameCorrection);

            var c1 = (cellRect.Width - spaceWidth) / 2;
            var c2 = (cellRect.Width - spaceWidth) % 2;

            cell.HorizontCutting = c1 + c2;

            var v1 = (cellRect.Height - spaceHeight) / 2;
            c2 = (cellRect.Height - spaceHeight) % 2;

            cell.VerticalCutting = v1 + c2;

            var point = cellRect.Location;
            point.Offset(c1, v1);
            cellRect.Location = point;
            cellRect.Width = spaceWidth;
            cellRect.Height = spaceHeight;
        }

        /// <summary>
        /// Stretches the source into a work surface the size of the target, then copies it 1:1 onto
        /// the primary surface. Returns false, so the caller does a plain blit, when the target
        /// exceeds MaxTextureSize, the work surface is missing or either blit throws.
        /// </summary>
        private bool BlitWithForceStretch(Surface surface, Rectangle cellRect, Rectangle bounds)
        {
            if (bounds.Width > hardwareSettings.MaxTextureSize.Width || bounds.Height > hardwareSettings.MaxTextureSize.Height)
                return false;

            prepareWorkSurface(ref surfaceForHardwareStretch, bounds.Width, bounds.Height);

            if (surfaceForHardwareStretch == null)
                return false;

            var workRect = new Rectangle(0, 0, bounds.Width, bounds.Height);

            try
            {
                surfaceForHardwareStretch.Draw(workRect, surface, cellRect, false);

                PrimarySurface.Draw(bounds, surfaceForHardwareStretch, workRect, false);
            }
            catch (Exception)
            {
                statistic.OnBlitError_SurfaceForHardwareStretch();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cut shrinks the source rectangle to the target's ratio and leaves no bars. Insert
        /// shrinks the target rectangle to the source's ratio and records the bar widths as
        /// cutting. Any other method stretches and clears cutting.
        /// </summary>
        private void сохранитьОтношениеСторон(TVideoCell cell, ref Rectangle bounds, ref Rectangle cellRect, float frameRatio)
        {
            bool cut = false;
            bool insert = false;

            switch (сохраненияОтношенияСторонКадра)
            {
                case KeepFrameRatioMethod.Cut:
                    cut = true;
                    break;
                case KeepFrameRatioMethod.Insert:
                    insert = true;
                    break;
                default:
                    cell.ResetCutting();
                    return;
            }

            if (cut)
            {
                float ratio = calcRatioForCut(bounds, cellRect, frameRatio, cell.Ratio4to3Always);

                выполнитьГоризонтальноеСмещение(ratio, ref cellRect, frameRatio, 0);
                выполнитьВертикальноеСмещение(ratio, ref cellRect, frameRatio, 0);

                cell.VerticalCutting = cell.HorizontCutting = 0;
            }
            else if (insert)
            {
                float ratio = calcRatioForInsert(cellRect, 1f / frameRatio, cell.Ratio4to3Always);

                int horizMove = выполнитьГоризонтальноеСмещение(ratio, ref bounds, 1f / frameRatio, -2);
                cell.HorizontCutting = horizMove < 0 ? -horizMove : 0;
                int vertMove = выполнитьВертикальноеСмещение(ratio, ref bounds, 1f / frameRatio, -2);
                cell.VerticalCutting = vertMove < 0 ? -vertMove : 0;
            }
        }

        /// <summary>
        /// Uses the target's width-to-height ratio. With Ratio4to3Always, it is divided by (4/3)
        /// over the source's own corrected ratio.
        /// </summary>
        private static float calcRatioForCut(Rectangle bounds, Rectangle cellRect, float frameRatio, bool ratio4to3Always)
        {
            float ratio = (float)bounds.Width/(float)bounds.Height;
            if (ratio4to3Always)
            {
                var correction = (float)(4.0f / 3.0f) / ((float)cellRect.Width / (float)cellRect.Height / frameRatio);
                ratio /= correction;
            }
            return ratio;
        }

        /// <summary>
        /// Without Ratio4to3Always this is the source's ratio. With it, it is 4/3 times the frame
        /// ratio, because the caller passes the inverse of that ratio.
        /// </summary>
        private static float calcRatioForInsert(Rectangle rect, float frameRatio, bool ratio4to3Always)
        {
            if (!ratio4to3Always)
                return (float)rect.Width / (float)rect.Height;
            else
                return (4.0f / 3.0f) / frameRatio;
        }

        /// <summary>
        /// x is half the width surplus or shortfall against ratioDest. A shortfall smaller than
        /// ignoreMinimum shrinks both sides, and a smaller shortfall becomes 0. Example (Insert):
        /// 1000x600 bounds at ratio 4/3 gives x = (800 - 1000)/2 = -100, so the bounds become 800
        /// wide with cutting 100.
        /// </summary>
        private static int выполнитьГоризонтальноеСмещение(float ratioDest, ref Rectangle distortionRect, float frameRatio, int ignoreMinimum)
        {
            float viWidth = (float)distortionRect.Width;
            float ratioHeight = (float)distortionRect.Height * frameRatio;

            int x = (int)((ratioDest * ratioHeight - viWidth) / 2);

            if (x < 0)
            {
                if (x < ignoreMinimum)
                    distortionRect.Inflate(x, 0);
                else
                    x = 0;
            }
            return x;
        }

        

        /// <summary>
        /// The same idea vertically. Example (Cut): a 640x480 source against a 5:3 target gives y =
        /// (384 - 480)/2 = -48, so the source is cropped to 640x384 and stays centred.
        /// </summary>
        private static int выполнитьВертикальноеСмещение(float ratioDest, ref Rectangle distortionRect, float frameRatio, int ignoreMinimum)
        {
            float viWidth = (float)distortionRect.Width;
            float viHeight = (float)distortionRect.Height * frameRatio;

            int y = (int)(((viWidth / ratioDest) - viHeight) / (2f * frameRatio));

            if (y < 0)
            {
                if (y < ignoreMinimum)
                    distortionRect.Inflate(0, y);
                else
                    y = 0;
            }
            return y;
        }

        internal static Rectangle deflateRect(Rectangle rect, int width)
        {
            rect.Inflate(-width, -width);
            return rect;
        }

        public void ResetVirtualSurfaceTime()
        {
            virtualSurfaceTime = 0;
            foreach (TVideoCell item in cells)            
                item.TimeStampMs = 0;            
        }

        /// <summary>
        /// The frame is drawn one pixel inside the cell's export rectangle, leaving the black
        /// outline. A cell without a source gets the empty surface across its whole rectangle.
        /// Failures are only counted.
        /// </summary>
        private void DrawCellOnVirtualSurface(TVideoCell cell)
        {
            virtualSurfaceTime = Math.Max(cell.TimeStampMs, VirtualSurfaceTime);

            if (cell.CurrentSourceNo != -1)
            {
                try
                {
                    VirtualSurface.Draw(deflateRect(cell.VirtualBoundsRect, LINE_WIDTH/2), cell.DDS, cell.DDSFrameRect, false);
                }
                catch (Exception)
                {
                    statistic.OnBlitError_CellSurfaceOnVirtual();
                }
            }
            else
            {
                try
                {
                    VirtualSurface.Draw(cell.VirtualBoundsRect, EmptySurface, EmptySurfaceRect, false);
                }
                catch (Exception)
                {
                    statistic.OnBlitError_EmptySurfaceOnVirtual();
                }
            }
        }

        /// <summary>
        /// Only a real change recalculates bounds. CalcBoundsInternal then resizes the control to
        /// its screen in full-screen mode.
        /// </summary>
        public void ChangeScreenMode(bool fullMode)
        {
            if (this.fullScreenMode != fullMode)
            {
                this.fullScreenMode = fullMode;
                this.CalculateBounds();
            }
        }

        bool layoutSuspensed;

        /// <summary>
        /// These methods hide Control.SuspendLayout and Control.ResumeLayout, and only toggle the
        /// flag CalculateBounds checks. ResumeLayout does not recalculate, and calls made through a
        /// Control reference reach the base versions instead.
        /// </summary>
        public void SuspendLayout()
        {
            layoutSuspensed = true;
        }

        public void ResumeLayout()
        {
            layoutSuspensed = false;
        }

        public const int RECREATE_LIMIT = 8;

        int recreateCounter = 0;

        DateTime recreateTime = DateTime.MinValue;

        /// <summary>
        /// The counter is reset when more than 20 seconds have passed since the last TryInit
        /// attempt. More than RECREATE_LIMIT (9 reinitializations within that window) blocks
        /// TryInit and shows the video-memory message.
        /// </summary>
        private bool ManyRecreateErrors
        {
            get
            {
                if (DateTime.Now.Subtract(recreateTime).TotalSeconds > 20)
                {
                    recreateCounter = 0;
                }

                return recreateCounter > RECREATE_LIMIT;
            }
        }

        public VideoPanelState State { get; private set; }

        /// <summary>
        /// Origin tick count for tickCountForWait, and the time budget processVirtualSurface spends
        /// on server repaints.
        /// </summary>
        int времяСинхронизации;
        int накопительныйСчётчикВремениДляПрорисовки;

        float скоростьТеченияВремени = 1;

        /// <summary>
        /// A changed speed resets the time origin, so playback time restarts from 0 at the new
        /// rate.
        /// </summary>
        public float СкоростьТеченияВремени
        {
            get { return скоростьТеченияВремени; }
            set
            {
                if (скоростьТеченияВремени == value)
                    return;

                скоростьТеченияВремени = value;
                времяСинхронизации = 0;
            }
        }

        /// <summary>
        /// Runs one step of the state machine. It returns 0 after a state change, 1 when more work
        /// is queued, and 20, 40, 100 or 1000 when idle, blocked or stopped. A 64-bit process
        /// always returns 1000 and never initializes.
        /// </summary>
        public int Process()
        {
            if (Environment.Is64BitProcess)
                return 1000;

            switch (State)
            {
                // Waits for the handle and for the recreate window. The error counters are checked
                // whether or not initialization succeeded.
                case VideoPanelState.TryInit:
                    if (!Created)
                        return 100;

                    if (ManyRecreateErrors)
                        return 100;

                    recreateTime = DateTime.Now;
                    
                    bool success = InitializeDirectX();

                    // Example: a 33rd failure to create the primary surface (more than 32)
                    // switches allocation to system memory for later attempts.
                    if (statistic.CreatePrimarySurfaceErrorCounter > MaxSurfaceErrors / 2 ||
                        statistic.CreateServiceSurfacesErrorCounter > MaxSurfaceErrors / 2)
                    {
                        hardwareSettings.SurfacesAllocation = SurfacesAllocation.SystemMemory;
                    }

                    if (IsNVR)
                    {
                        if (statistic.CreatePrimarySurfaceErrorCounter > MaxSurfaceErrors ||
                            statistic.CreateServiceSurfacesErrorCounter > MaxSurfaceErrors)
                        {
                            logSystem.log_добавитьСобытие(new Событие("Не удаётся инициализировать систему вывода изображений. Вывод изображений отключён.",
                                ТипСобытияEnum.ОшибкаВСистеме));
                            State = VideoPanelState.Stop;

                            return 1000;
                        }
                    }

                    if (!success)
                        return 1000;

                    State = VideoPanelState.Run;

                    // Recreates the export surface when UnInit dropped it but its size is still
                    // recorded.
                    if (!virtualSurfaceSize.IsEmpty)
                        createVirtualSurface(createdForServer, virtualSurfaceSize);

                    // Every cell is redrawn and its no-signal banner drawn again on the new
                    // surfaces.
                    перерисоватьСтарыеЯчейки();

                    reinitializeRequired = false;
                    recreateCounter = 0;

                    break;
                case VideoPanelState.Run:
                    if (!DrawEnabled)
                        return 40;

                    statistic.RestoreServiceSurfacesFailed = !RestoreServiceSurfaces();

                    // More than MaxSurfaceErrors blit errors or a failed restore requests UnInit,
                    // as does any earlier request through reinitializeRequired.
                    var requestReinitialize = statistic.BlitErrors > MaxSurfaceErrors || statistic.RestoreServiceSurfacesFailed;
                    reinitializeRequired |= requestReinitialize;

                    if (reinitializeRequired)
                    {
                        State = VideoPanelState.UnInit;
                        return 1;
                    }

                    DoEvents();

                    // Returns 1 when frames are still held back by pacing, so the next step comes
                    // soon.
                    if (outputQueue.Count > 0)
                        return 1;

                    return 20;
                case VideoPanelState.UnInit:
                    // Teardown counts toward the recreate limit. Statistics are published and
                    // reset before returning to TryInit.
                    UnInitializeDirectX();

                    recreateCounter++;

                    if (ManyRecreateErrors)
                    {
                        Invalidate();
                    }

                    if (DebugStatistic != null)
                        DebugStatistic(statistic.ToString());

                    statistic.Reset();

                    State = VideoPanelState.TryInit;
                    break;
                case VideoPanelState.Stop:
                    return 1000;
                default:
                    break;
            }

            return 0;
        }

        private void перерисоватьСтарыеЯчейки()
        {
            foreach (TVideoCell cell in cells)
            {
                cell.NeedInvalidate = true;
                cell.NoSignalShown = false;
            }
        }

        /// <summary>
        /// Sets the state before enabling drawing, since DrawEnabled also needs the Run state that
        /// TryInit reaches.
        /// </summary>
        public void Start()
        {
            State = VideoPanelState.TryInit;
            DrawEnabled = true;
        }

        /// <summary>
        /// Runs one UnInit step synchronously to release every DirectDraw object. That step sets
        /// TryInit, which is then overwritten with Stop.
        /// </summary>
        public void Stop()
        {
            State = VideoPanelState.UnInit;
            Process();
            State = VideoPanelState.Stop;
            DebugStatistic = null;
        }

        /// <summary>
        /// First, under the draw lock, grabs frames into the cell surfaces and queues the changed
        /// cells. Then the queue is paced and blitted, the borders, titles, paddings and glyphs are
        /// drawn, the selection is drawn, and finally the export surface is fed.
        /// </summary>
        public void DoEvents()
        {
            using (var sync = TimedLock.Lock(lockForDrawThread))
            {
                foreach (TVideoCell cell in cells)
                {
                    // A queued cell is still waiting for its time slot, so grabbing a new frame
                    // now would overwrite it.
                    if (outputQueue.Contains(cell))
                        continue;

                    // Hidden cells behind an expanded one are still grabbed when an export surface
                    // exists. Otherwise their images are freed.
                    var isSelectedCell = this.ExpandedCellNo < 0 || cell.CellNo == ExpandedCellNo;
                    if (isSelectedCell || VirtualSurfaceExist)
                    {
                        using (var tlock = TimedLock.Lock(cell.SyncRoot))
                        {
                            var result = false;
                            try
                            {
                                result = this.DrawCellSurface(cell);
                            }
                            catch (Exception)
                            {
                                cell.FreeImg();
                                continue;
                            }

                            // The screen needs the cell when it is visible and either changed or
                            // invalidated. The export surface needs it only for real changes.
                            var drawOnCurrentScreen = isSelectedCell && (cell.NeedInvalidate || result);
                            var drawOnVirtualScreen = VirtualSurfaceExist && result;
                            if (drawOnCurrentScreen || drawOnVirtualScreen)
                            {
                                outputQueue.Add(cell);
                                cell.NeedInvalidate = false;
                                cell.NeedInvalidateOnVirtual = drawOnVirtualScreen;
                            }
                        }
                    }
                    else
                    {
                        cell.FreeImg();
                    }
                    cell.checkSaveAndPrintPicture(false);
                }
            }

            using (var sync = TimedLock.Lock(outputQueue_SyncRoot))
            {
                processOutputQueue();
            }

            if (!FormMinimize)
            {
                // The Graphics is created only if some overlay actually draws, and disposed at the
                // end of the pass.
                var g = new Lazy<Graphics>(CreateGraphics);
                try
                {
                    using (var sync = TimedLock.Lock(lockForDrawThread))
                    {
                        DrawBorders(g);

                        DrawTitles();

                        DrawPaddings(g);

                        DrawUserGlyphs(g);
                    }

                    DrawSelectionRect(g);
                }
                finally
                {
                    if (g.IsValueCreated)
                        g.Value.Dispose();
                }
            }

            processVirtualSurface(cellsToDrawingOnVirtualSurface);
        }

        /// <summary>
        /// A cell that wait holds back stays queued for the next pass. Shown cells are blitted only
        /// if visible, and are flagged for the export surface when it needs them. Blit exceptions
        /// are swallowed per cell.
        /// </summary>
        private void processOutputQueue()
        {
            outputQueue_Processed.Clear();
            foreach (TVideoCell cell in outputQueue)
            {
                if (EnableWaiting && !wait(cell))
                {
                    continue;
                }

                if (!FormMinimize)
                {
                    using (var tlock = TimedLock.Lock(cell.SyncRoot))
                    {
                        try
                        {
                            var expandedCellExists = this.ExpandedCellNo >= 0;
                            var isExpanded = this.ExpandedCellNo == cell.CellNo;
                            if (!expandedCellExists || isExpanded)
                            {
                                отрисоватьПоверхностьЯчейкиНаОсновнойПоверхности(cell, isExpanded);
                            }
                        }
                        catch
                        { }
                    }
                }

                outputQueue_Processed.Add(cell);

                if (VirtualSurfaceExist && cell.NeedInvalidateOnVirtual)
                {
                    cellsToDrawingOnVirtualSurface.Add(cell);
                    cell.NeedInvalidateOnVirtual = false;
                }
            }

            foreach (TVideoCell cell in outputQueue_Processed)
                outputQueue.Remove(cell);
        }

        /// <summary>
        /// Recomputes title positions for every cell when a panel-wide request is pending, but
        /// draws titles only for visible cells. The first failure logs once and requests
        /// reinitialization.
        /// </summary>
        private void DrawTitles()
        {
            var needRecalcTitlesCoordinates = this.needInvalidateTitles;
            this.needInvalidateTitles = false;

            foreach (var cell in cells)
            {
                if (needRecalcTitlesCoordinates)
                    cell.SelfContainedTitlesLogic.ПересчитатьКоординатыТитровИВремени();

                if (ExpandedCellNo < 0 || cell.Expanded)
                {
                    try
                    {
                        cell.SelfContainedTitlesLogic.Draw(PrimarySurface);
                    }
                    catch (Exception ex)
                    {
                        if (!reinitializeRequired)
                        {
                            var message = ex.Message + " Система вывода изображений перезапущена.";
                            logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                            reinitializeRequired = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Borders are drawn in client coordinates, one pixel inside the cell, so the 2-pixel pen
        /// stays within it. A cell's own request is cleared only after a non-empty rectangle has
        /// been drawn.
        /// </summary>
        private void DrawBorders(Lazy<Graphics> g)
        {
            bool needInvalidateBorders = this.needInvalidateBorders;
            this.needInvalidateBorders = false;
            
            var ticks = Environment.TickCount;
            foreach (TVideoCell cell in cells)
            {
                if (this.ExpandedCellNo < 0 || cell.Expanded)
                {
                    if (needInvalidateBorders || (cell.needInvalidateBorder && (!прореживатьОтрисовкуРамки || cell.ПораОтрисоватьРамку(ticks))))
                    {
                        var boundsInClientCoordinates = RectangleToClient(cell.GetCellBoundsInScreenCoords(true));
                        boundsInClientCoordinates.Inflate(-LINE_WIDTH / 2, -LINE_WIDTH / 2);

                        if (boundsInClientCoordinates.Height > 0 && boundsInClientCoordinates.Width > 0)
                        {
                            this.отрисоватьРамку(cell, boundsInClientCoordinates, g);
                            cell.needInvalidateBorder = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the black bars for visible cells when a panel-wide or per-cell request is
        /// pending. Cells that are too small keep their request.
        /// </summary>
        private void DrawPaddings(Lazy<Graphics> g)
        {
            bool needInvalidateCuttings = this.needInvalidateCuttings;
            this.needInvalidateCuttings = false;

            foreach (TVideoCell cell in cells)
            {
                if (this.ExpandedCellNo < 0 || cell.Expanded)
                {
                    if (needInvalidateCuttings || cell.needInvalidateCutting)
                    {
                        var boundsInClientCoordinates = RectangleToClient(cell.GetCellBoundsInScreenCoords(false));
                        boundsInClientCoordinates.Inflate(-LINE_WIDTH / 2, -LINE_WIDTH / 2);

                        if (boundsInClientCoordinates.Height > 0 && boundsInClientCoordinates.Width > 0)
                        {
                            this.отрисоватьЗаполнения(cell, boundsInClientCoordinates, g);
                            cell.needInvalidateCutting = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drawn every pass for visible cells with ShowUserGlyphs, inside the area left after
        /// removing the cutting bars.
        /// </summary>
        private void DrawUserGlyphs(Lazy<Graphics> g)
        {
            foreach (var cell in cells)
            {
                if (this.ExpandedCellNo < 0 || cell.Expanded)
                {
                    if (cell.ShowUserGlyphs)
                    {
                        var boundsInClientCoordinates = RectangleToClient(cell.GetCellBoundsInScreenCoords(false));
                        boundsInClientCoordinates.Inflate(-LINE_WIDTH / 2, -LINE_WIDTH / 2);

                        if (boundsInClientCoordinates.Height > 0 && boundsInClientCoordinates.Width > 0)
                        {
                            boundsInClientCoordinates = cell.ExcludeCutting(boundsInClientCoordinates);
                            cell.OnDrawUserGlyphs(g, boundsInClientCoordinates);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a cell's frame is due. A zero decoder stamp shows it at once. A frame
        /// too late, or more than twice ПорогСинхронизации early, resynchronizes the cell clock and
        /// shows it. Example: threshold 100, tick 5000, clock 1000 and stamp 4100 give a delay of
        /// 100, so it waits until tick 5100.
        /// </summary>
        private bool wait(TVideoCell cell)
        {
            int tickCount = tickCountForWait;

            if (cell.DecoderTimeStamp == 0)
            {
                cell.prevOutputTime = tickCount;
                return true;
            }

            int frameTimeMark = cell.ВремяСинхронизации + cell.DecoderTimeStamp;
            int frameDelayMs = 0;

            if (скоростьТеченияВремени != 0)
            {
                frameDelayMs = frameTimeMark - tickCount;                

                // Delays are converted from playback time to real time. At speed 2, a delay of 100
                // playback ms is 50 real ms.
                frameDelayMs = скоростьТеченияВремени == 1 ? frameDelayMs : (int)(frameDelayMs / скоростьТеченияВремени);
            }

            int увеличитьСкоростьМаксимум = -frameDelayMs;

            if ((frameDelayMs > cell.ПорогСинхронизации * 2) ||
                (увеличитьСкоростьМаксимум > (cell.SyncFlag ? 0 : cell.ПорогСинхронизации)) )
            {
                cell.ВремяСинхронизации = tickCount - cell.DecoderTimeStamp;
                cell.TimeCompressionCounter = 0;
                cell.prevOutputTime = tickCount;
                cell.DecoderTimeStamp = 0;
                cell.SyncFlag = false;
                return true;
            }

            if (frameDelayMs > 0)
                return false;

            // Shows at most one frame per cell per tick, except when paused. At speed 0 the delay
            // stays 0, so frames pass as soon as they arrive.
            if (tickCount - cell.prevOutputTime == 0 && скоростьТеченияВремени != 0)
                return false;

            cell.prevOutputTime = tickCount;
            cell.DecoderTimeStamp = 0;
            return true;
        }

        /// <summary>
        /// Playback clock in milliseconds since the first read after a reset, scaled by the speed.
        /// Speed 0 freezes it at 0. Example: speed 0.5 and 2000 ms elapsed give 1000.
        /// </summary>
        private int tickCountForWait
        {
            get
            {
                if (скоростьТеченияВремени == 0)
                {
                    времяСинхронизации = 0;
                    return 0;
                }

                var currentTime = Environment.TickCount;

                if (времяСинхронизации == 0)
                {
                    времяСинхронизации = currentTime;
                    return 0;
                }

                var дельта = currentTime - времяСинхронизации;
                if (скоростьТеченияВремени != 1)
                    return (int)(дельта * скоростьТеченияВремени);
                else
                    return дельта;
            }
        }

        int интервалПерерисовкиVirtualSurface = 1000;

        public int ИнтервалПерерисовкиVirtualSurface
        {
            get { return интервалПерерисовкиVirtualSurface; }
            // Values below 38 ms are raised to 38.
            set { интервалПерерисовкиVirtualSurface = Math.Max(value, 38); }
        }

        DateTime времяПредыдущейПопыткиПрорисовки = DateTime.MinValue;

        /// <summary>
        /// Copies the pending cells onto the export surface, hands the pixels to
        /// VirtualSurfaceInvalidated and to the compression manager. For a server surface, time
        /// accumulates between calls and each paint spends one interval. Example: interval 1000
        /// gives a first paint at once, then the counter reaches 0 again after 1000 ms. Time keeps
        /// accumulating while nothing is pending, so paints can follow back to back afterwards.
        /// </summary>
        private void processVirtualSurface(List<TVideoCell> cellsToDrawingOnVirtualSurface)
        {
            using (TimedLock.Lock(VirtualSurface_SyncRoot))
            {
                if (VirtualSurface == null)
                    return;

                var now = DateTime.Now;
                bool shouldPaint = true;
                int elapsed = 0;
                if (createdForServer)
                {
                    if (времяПредыдущейПопыткиПрорисовки != DateTime.MinValue)
                    {
                        elapsed = (int)now.Subtract(времяПредыдущейПопыткиПрорисовки).TotalMilliseconds;
                    }
                    накопительныйСчётчикВремениДляПрорисовки += elapsed;
                    времяПредыдущейПопыткиПрорисовки = now;

                    shouldPaint = накопительныйСчётчикВремениДляПрорисовки >= 0;
                }

                if (shouldPaint && cellsToDrawingOnVirtualSurface.Count > 0)
                {
                    накопительныйСчётчикВремениДляПрорисовки -= ИнтервалПерерисовкиVirtualSurface;

                    foreach (var toDrawOnVirtualSurface in cellsToDrawingOnVirtualSurface)
                    {
                        using (TimedLock.Lock(toDrawOnVirtualSurface.SyncRoot))
                        {
                            DrawCellOnVirtualSurface(toDrawOnVirtualSurface);
                        }
                    }

                    cellsToDrawingOnVirtualSurface.Clear();

                    if (VirtualSurfaceInvalidated != null)
                    {
                        try
                        {
                            var locked = VirtualSurface.Lock();
                            VirtualSurfaceInvalidated(locked.Data, locked.Pitch);
                            VirtualSurface.Unlock();
                        }
                        catch
                        {
                        }
                    }
                    if (compressionManager != null)
                        compressionManager.AddFrame(VirtualSurface, VirtualSurfaceSize);
                }
            }
        }

        int jpegQuality = 75;

        /// <summary>
        /// A change is forwarded to the compression manager on the synchronizeInvoke thread.
        /// Without a manager the value is only kept and used when one is created.
        /// </summary>
        public int JpegQuality
        {
            get { return jpegQuality; }
            set
            {
                if (jpegQuality == value)
                    return;

                jpegQuality = value;

                compressionManager_JpegQuality(value);
            }
        }

        private delegate void setJpegQualityCall(int value);

        private void compressionManager_JpegQuality (int value)
        {
            if (DrawThreadNeedInvoke)
            {
                beginInvokeFromDrawThread(new setJpegQualityCall(compressionManager_JpegQuality), new object[] {value});

                return;
            }

            if (compressionManager != null)
                compressionManager.JpegQuality = value;
        }

        /// <summary>
        /// Creates the manager once, on the synchronizeInvoke thread, with the current JPEG
        /// quality. The argument must actually be a ServerClientCommonList or the cast throws.
        /// </summary>
        public void createCompressionManager(ServerClientListBase serverClientCommonList)
        {
            if (DrawThreadNeedInvoke)
            {
                beginInvokeFromDrawThread(new createCompressionManagerCall(createCompressionManager), new object[] { serverClientCommonList });

                return;
            }
            if (compressionManager != null)
                return;

            compressionManager = new CompressionManager((ServerClientCommonList)serverClientCommonList, jpegQuality, logSystem);
        }

        private delegate void createCompressionManagerCall(ServerClientListBase serverClientCommonList);

        /// <summary>
        /// Disposes the manager on the synchronizeInvoke thread. Calling it without a manager does
        /// nothing.
        /// </summary>
        public void destroyCompressionManager()
        {
            if (DrawThreadNeedInvoke)
            {
                beginInvokeFromDrawThread(new destroyCompressionManagerCall(destroyCompressionManager), null);

                return;
            }

            if (compressionManager == null)
                return;

            compressionManager.Dispose();
            compressionManager = null;
        }

        private delegate void destroyCompressionManagerCall();

        /// <summary>
        /// A new snapshot is built on every read.
        /// </summary>
        public IVideoPanelDiagnosticInfo DiagnosticInfo
        {
            get 
            { 
                return new VideoPanelDiagnosticInfo
                {
                    DeviceIdentifier = DeviceIdentifier,
                    HardwareSettings = HardwareSettings,
                    SupportYV12 = SupportYV12
                };
            }
        }

        /// <summary>
        /// Suspend and Resume only toggle the flag; Process still runs and returns 40 while drawing
        /// is off.
        /// </summary>
        public void Suspend()
        {
            DrawEnabled = false;
        }

        public void Resume()
        {
            DrawEnabled = true;
        }        

        public static ICollection<DeviceDescription> Devices
        {
            get
            {
                return DirectDrawUtils.Device.Devices;
            }
        }

        /// <summary>
        /// Copies layout, selection, titles and display options from another panel. An existing
        /// export surface is rebuilt here at the same size and mode, and this panel shares the
        /// source panel's compression manager object and event handlers.
        /// </summary>
        public void CopyState(TVideoPanel src)
        {
            Configuration = src.configuration;
            SelectedCellNo = src.SelectedCellNo;
            ExpandedCellNo = src.ExpandedCellNo;
            TitlesSettings = src.titlesSettings;
            Cursor = src.Cursor;
            DrawTrueImageSize = src.DrawTrueImageSize;
            EnableWaiting = src.EnableWaiting;
            if (src.VirtualSurface != null)
            {
                createVirtualSurface(src.createdForServer, src.VirtualSurfaceSize);
                compressionManager = src.compressionManager;
                VirtualSurfaceInvalidated = src.VirtualSurfaceInvalidated;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return cells.GetEnumerator();
        }

        IEnumerator<IVideoCell> IEnumerable<IVideoCell>.GetEnumerator()
        {
            return cells.GetEnumerator();
        }

        /// <summary>
        /// Both rectangles are stored as fractions of the selected cell's size, so they follow the
        /// cell through resizes. SelectionRect returns those fractions and ZoomRect converts them
        /// into client pixels.
        /// </summary>
        public RectangleF SelectionRect
        {
            get { return drawSelectionRect ? selectionRect : Rectangle.Empty; }
        }

        public ClientRectangle ZoomRect
        {
            get
            {
                var rect = drawZoomRect ? calcAbsoluteClientCoords(this.selectionRect): Rectangle.Empty;
                return new ClientRectangle(rect.X, rect.Y, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Starts a red selection rectangle in the given cell, turning zoom mode off. The point is
        /// stored as a fraction of the cell's size.
        /// </summary>
        public void SetSelectionFirstPoint(TVideoCell cellWithSelection, ClientCoords point)
        {
            cellWithSelectionIndex = cellWithSelection.CellNo;
            var relativeCoordsInsideCell = calcRelativeCoordsInsideCell(cellWithSelection, point);
            using (TimedLock.Lock(drawSelection_SyncRoot))
            {
                drawSelectionRect = true;
                drawZoomRect = false;
                setFirstPoint(relativeCoordsInsideCell);
            }
        }

        /// <summary>
        /// Clamps the point inside the cell minus its cutting bars, the border and one pixel, then
        /// scales it to 0–1. Example: a 400-pixel cell at x 100 with cutting 20 clamps x to
        /// 123–477, and a point at 150 gives 0.125.
        /// </summary>
        private PointF calcRelativeCoordsInsideCell(TVideoCell cellWithSelection, ClientCoords point)
        {
            var absolute = this.PointToScreen(point.ToPoint());
            var cellRect = cellWithSelection.GetCellBoundsInScreenCoords(false);
            var correctingAX = cellWithSelection.HorizontCutting + LINE_WIDTH + 1;
            var correctingAY = cellWithSelection.VerticalCutting + LINE_WIDTH + 1;

            var ax = Math.Min(Math.Max(absolute.X, cellRect.Left + correctingAX), cellRect.Right - correctingAX);
            var ay = Math.Min(Math.Max(absolute.Y, cellRect.Top + correctingAY), cellRect.Bottom - correctingAY);

            var x = (float)(ax - cellRect.X) / (float)cellRect.Width;
            var y = (float)(ay - cellRect.Y) / (float)cellRect.Height;
            return new PointF(x, y);
        }

        /// <summary>
        /// Turns a fractional rectangle back into pixels of the selected cell and then into client
        /// coordinates. Returns empty when that cell no longer exists.
        /// </summary>
        private Rectangle calcAbsoluteClientCoords(RectangleF rect)
        {
            var cell = GetCellByNo(cellWithSelectionIndex);
            if (cell == null)
                return Rectangle.Empty;

            var cellInAbsoluteCoords = cell.GetCellBoundsInScreenCoords(false);
            var rectInAbsoluteCoords = new Rectangle(
                x: (int) (cellInAbsoluteCoords.X + rect.X*cellInAbsoluteCoords.Width),
                y: (int) (cellInAbsoluteCoords.Y + rect.Y*cellInAbsoluteCoords.Height),
                width: (int) (rect.Width*cellInAbsoluteCoords.Width),
                height: (int) (rect.Height*cellInAbsoluteCoords.Height));
            return RectangleToClient(rectInAbsoluteCoords);
        }

        private void setFirstPoint(PointF point)
        {
            this.selectionFirstPoint = point;
            this.selectionRect.Location = point;
            this.selectionRect.Size = SizeF.Empty;
        }

        /// <summary>
        /// Orders the two points into left, top, right and bottom, so dragging in any direction
        /// gives a rectangle of positive size. Example: first (0.6,0.5) and second (0.2,0.1) give
        /// 0.2,0.1 to 0.6,0.5. The cell image is then invalidated to redraw the rectangle.
        /// </summary>
        public void SetSelectionSecondPoint(ClientCoords point)
        {
            var cell = GetCellByNo(cellWithSelectionIndex) as TVideoCell;

            if (cell == null)
                return;

            var relativeCoordsInsideCell = calcRelativeCoordsInsideCell(cell, point);

            float leftX = 0,
                rightX = 0,
                topY = 0,
                bottomY = 0;

            if (relativeCoordsInsideCell.X > selectionFirstPoint.X)
            {
                leftX = selectionFirstPoint.X;
                rightX = relativeCoordsInsideCell.X;
            }
            else
            {
                leftX = relativeCoordsInsideCell.X;
                rightX = selectionFirstPoint.X;
            }

            if (relativeCoordsInsideCell.Y > selectionFirstPoint.Y)
            {
                topY = selectionFirstPoint.Y;
                bottomY = relativeCoordsInsideCell.Y;
            }
            else
            {
                topY = relativeCoordsInsideCell.Y;
                bottomY = selectionFirstPoint.Y;
            }

            using (TimedLock.Lock(drawSelection_SyncRoot))
            {
                selectionRect = RectangleF.FromLTRB(leftX, topY, rightX, bottomY);
                cell.InvalidateImage();
            }
        }

        private PointF selectionFirstPoint = (PointF)Point.Empty;

        private RectangleF selectionRect = (RectangleF)Rectangle.Empty;

        private int cellWithSelectionIndex = -1;

        /// <summary>
        /// Like SetSelectionFirstPoint, but finds the cell under the point itself and starts a
        /// white zoom rectangle. A point outside every cell is ignored.
        /// </summary>
        public void SetZoomFirstPoint(ClientCoords point)
        {
            var cellWithSelection = (TVideoCell)GetCellByCoords(point.ToScreen(this.PointToScreen));
            if (cellWithSelection == null)
                return;
            cellWithSelectionIndex = cellWithSelection.CellNo;

            var relativeCoordsInsideCell = calcRelativeCoordsInsideCell(cellWithSelection, point);
            using (TimedLock.Lock(drawSelection_SyncRoot))
            {
                drawZoomRect = true;
                drawSelectionRect = false;
                setFirstPoint(relativeCoordsInsideCell);
            }
        }

        public void SetZoomSecondPoint(ClientCoords point)
        {
            this.SetSelectionSecondPoint(point);
        }

        public void ClearZoomRect()
        {
            if (drawZoomRect)
                clearCellSelectionRectangle();
        }

        NamedObject drawSelection_SyncRoot = new NamedObject("drawSelection_SyncRoot");

        /// <summary>
        /// Drawn with four lines, red for selection and white for zoom. A rectangle of zero width
        /// or height, or one whose cell is gone, is skipped.
        /// </summary>
        private void DrawSelectionRect(Lazy<Graphics> graphics)
        {
            if (!drawZoomRect && !drawSelectionRect)
                return;

            if (selectionRect.Width == 0 || selectionRect.Height == 0)
                return;

            var rectInClientCoords = calcAbsoluteClientCoords(selectionRect);

            if (rectInClientCoords.IsEmpty)
                return;

            var g = graphics.Value;
            var pen = this.drawSelectionRect ? Pens.Red : Pens.White;
            g.DrawLine(pen, rectInClientCoords.Left, rectInClientCoords.Top, rectInClientCoords.Left, rectInClientCoords.Bottom);
            g.DrawLine(pen, rectInClientCoords.Left, rectInClientCoords.Top, rectInClientCoords.Right, rectInClientCoords.Top);
            g.DrawLine(pen, rectInClientCoords.Right, rectInClientCoords.Top, rectInClientCoords.Right, rectInClientCoords.Bottom);
            g.DrawLine(pen, rectInClientCoords.Left, rectInClientCoords.Bottom, rectInClientCoords.Right, rectInClientCoords.Bottom);
        }

        public void вывестиСообщениеОбОшибкеLockVideoMemory(int cellNo, Exception ex)
        {

        }

        /// <summary>
        /// While drawing is enabled the background is never painted, so it does not flash over the
        /// video.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (!this.DrawEnabled)
                base.OnPaintBackground(pevent);
        }

        /// <summary>
        /// While drawing is enabled, WM_ERASEBKGND is answered as handled without erasing.
        /// Exceptions from the base handler are logged and not rethrown.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (DrawEnabled && m.HWnd == this.Handle && m.Msg == WM_ERASEBKGND)
            {
                m.Result = new IntPtr(-1);
                return;
            }

            try
            {
                base.WndProc(ref m);
            }
            catch (Exception ex)
            {
                logSystem.logException(ex, "VideoPanel.WndProc(m.Msg = " + m.Msg + ")");
            }
        }

        /// <summary>
        /// Arrow keys are not treated as command keys and are reported as input keys, so they reach
        /// the control's key events.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData.HasFlag(Keys.Left)
                || keyData.HasFlag(Keys.Right)
                || keyData.HasFlag(Keys.Up)
                || keyData.HasFlag(Keys.Down))
            {
                return false;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData.HasFlag(Keys.Left)
                || keyData.HasFlag(Keys.Right)
                || keyData.HasFlag(Keys.Up)
                || keyData.HasFlag(Keys.Down))
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        [Conditional("VIDEOCHAIN")]
        private void log_videoChain(string msg)
        {
        }
    }
}
