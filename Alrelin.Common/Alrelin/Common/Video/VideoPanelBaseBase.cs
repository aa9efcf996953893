/*
 * A UserControl split into one or four video cells drawn through DirectDraw on a dedicated thread.
 * The constructor builds the cells, an info panel above each and starts that thread. The thread
 * creates a device, a primary surface and a clipper bound to this window, hands them to each cell,
 * then repeatedly calls each cell's RealDraw and DrawBorders. It waits on an event that cells
 * signal through DrawNeeded. Failed initializations are counted and throttled. On the UI thread,
 * window messages choose the focused cell and forward rectangle drawing to it. Background painting
 * is clipped to the info strips.
 */
using System;
using Alrelin.Extentions.Loging;
using Alrelin.DominationWrapper;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Alrelin.Common.Core.Exeptions;
using Alrelin.Common.Video.DirectX;

namespace Alrelin.Common.Video
{
    public abstract class VideoPanelBaseBase : UserControl
    {
        /// <summary>
        /// The layout: twoxtwo means four cells and info panels, any other value means one.
        /// </summary>
        protected VideoPanelType _videoPanelType;

		private Device    _displayDevice;
        private Surface   _primarySurface;
        private Clipper   _clipper;

        /// <summary>
        /// Built once in the constructor from the layout at that moment; SetType later changes the
        /// layout but not this array's length.
        /// </summary>
        private CellBase[] _cells;

        /// <summary>
        /// Height of the info strip above each cell's video area; the one-cell layout uses twice
        /// this height.
        /// </summary>
        private readonly int _addPanelSize;

        private const int INT_ADD_PANEL_DEF_SIZE = 30;

        /// <summary>
        /// The thread running MainFuncOfDxThread; every DirectDraw object is created and released
        /// on it.
        /// </summary>
        private Thread _dxThread;

        private volatile bool _initDx;
        /// <summary>
        /// Written by Stop on the UI thread and read in the DX thread's loops, hence volatile; once
        /// false, both loops end and the thread releases DirectDraw.
        /// </summary>
        private volatile bool _isRun;

        /// <summary>
        /// Set by WM_PAINT on the UI thread and cleared by DrawBorders on the DX thread once all
        /// borders have been redrawn.
        /// </summary>
        private bool _needRedrawAllBorders;

        /// <summary>
        /// An auto-reset event created signalled, so the first pass of the draw loop runs without
        /// waiting.
        /// </summary>
        private AutoResetEvent _drawNeedeEvent;

        public VideoPanelType VideoPanelType
        {
            get { return _videoPanelType; }
        }

        public virtual void OnWorkingModeChanged(bool workingMode)
        {
        }

        public bool WorkingMode
        {
            set
            {
                // In working mode the info controls hide their focus indicator; drag rectangles
                // are ignored and double-click alert editing is enabled.
                _workingMode = value;
                foreach (IRecogResControl tmpIRecRes in _infoControls)
                    tmpIRecRes.FocusVisible = !value;
                OnWorkingModeChanged(value);
                int paramCount = Count;
                for (int i = 0; i < paramCount; i++)
                    this[i].IsWorkingMode = value;
            }
            get { return _workingMode; }
        }

        public void SetOutput(bool enabled)
        {
            int paramCount = Count;
            for (int i = 0; i < paramCount; i++)
                this[i].NeedOutput = enabled;
        }

        private bool _workingMode = true;

        /// <summary>
        /// Throttling starts when the failure count exceeds this value, i.e. on the ninth failure.
        /// </summary>
        public const int RECREATE_LIMIT = 8;
        private int _recreateCounter;
        
        /// <summary>
        /// Time of the latest initialization attempt, stamped just before each attempt.
        /// </summary>
        private DateTime _recreateTime = DateTime.MinValue;

        private const int SleepRecreateTime = 20;
        
        /// <summary>
        /// The counter resets only when more than 20 seconds have passed since the last attempt. So
        /// 9 failures in a row, each a few tens of milliseconds apart, make this return true until
        /// an attempt comes more than 20 s after the previous one.
        /// </summary>
        private bool CheckRecreateErrors()
        {
            if (DateTime.Now.Subtract(_recreateTime).TotalSeconds > SleepRecreateTime)
            {
                _recreateCounter = 0;
            }
            return _recreateCounter > RECREATE_LIMIT;
        }
            
        /// <summary>
        /// Body of the DirectDraw thread. The outer loop throttles, initializes and retries on
        /// failure; the inner loop draws until _isRun is cleared. A DirectXNeedInitException from a
        /// cell leaves the inner loop and reinitializes, and the outer loop then continues. The
        /// final UninitializeVideoPanel runs on this thread when the loop ends or the thread is
        /// aborted.
        /// </summary>
        private void MainFuncOfDxThread()
        {
            try
            {
                while (_isRun)
                {
                    {
                        int i = 0;
                        // While throttled, sleeps in 100 ms steps and gives up after 11 steps, so
                        // each throttled attempt is delayed by about 1.1 s, or less if _isRun goes
                        // false.
                        while (CheckRecreateErrors() && _isRun)
                        {
                            Thread.Sleep(100);
                            i++;
                            if (i > 10)
                                break;
                        }
                    }
                    _recreateTime = DateTime.Now;
                    _initDx = InitializeVideoPanel();
                    if (!_initDx && _isRun)
                    {
                        // A failed attempt asks the control to repaint, pauses 40 ms and counts
                        // one failure toward RECREATE_LIMIT.
                        Invalidate();
                        Thread.Sleep(40);
                        _recreateCounter++;
                    }
                    // Retry on failure; if _isRun has gone false instead, control falls through to
                    // the inner loop, which does not run, and the outer loop ends.
                    if (!_initDx && _isRun)
                        continue;

                    try
                    {
                        while (_isRun)
                        {
                            for (int i = 0; i < _cells.Length; i++)
                            {
                                _cells[i].RealDraw();
                            }

                            DrawBorders();

                            //ждем сигнала;
                            _drawNeedeEvent.WaitOne(100);
                        }
                    }
                    catch(DirectXNeedInitException)
                    {
                        _initDx = InitializeVideoPanel();
                    }
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            UninitializeVideoPanel();
        }

        /// <summary>
        /// Pauses first, which touches the info controls, then clears _isRun; the DX thread sees
        /// the flag within about one 100 ms wait and releases DirectDraw on its own. Stop does not
        /// wait for it.
        /// </summary>
        public virtual void Stop()
        {
            if (_isRun)
            {
                Pause();
                _isRun = false;
            }
        }

        /// <summary>
        /// Static, so primary surface creation is serialized across every panel in the process.
        /// </summary>
        private static object lockedObj = new object();

        private bool InitializeVideoPanel()
        {
            // Tearing down first makes repeated calls from the DX thread release the previous
            // device, surface and clipper before new ones are made.
            UninitializeVideoPanel();
            bool success;
            try
            {
                lock (lockedObj)
                {
                    CreatePrimarySurface();
                }
            }
            catch (Exception)
            {
                // A creation failure can leave part of the set built, so it is released again
                // before reporting false.
                UninitializeVideoPanel();
                return false;
            }
            int paramCount = _cells.Length;
            for (int i = 0; i < paramCount; i++)
            {
                // Cells get the device and primary surface only after creation succeeded.
                _cells[i].InitializeDirectX(_displayDevice, _primarySurface);
            }
            success = true;
            return success;
        }

        /// <summary>
        /// The order is required: the device comes first, the primary surface and the clipper are
        /// made from it, and the clipper must be bound to this window before it is attached to the
        /// surface.
        /// </summary>
        private void CreatePrimarySurface()
        {
            bool useEmulation = false;
            bool isWindowed   = true;

            _displayDevice = new Device(null, Handle, out useEmulation);

            Color redMask, greenMask, blueMask;
            int bitCount;
            _primarySurface = Surface.CreatePrimarySurface(
                    _displayDevice, ref isWindowed,
                    out redMask, out greenMask, out blueMask,
                    out bitCount);

            _clipper = new Clipper(_displayDevice);
            _clipper.WindowHandle = Handle;
            _primarySurface.Clipper = _clipper;
        }

        /// <summary>
        /// Cells free their surfaces first, then the clipper, primary surface and device go in
        /// reverse order of creation. Each Dispose exception is swallowed so the remaining objects
        /// are still released and every field ends as null. Calling this with nothing created does
        /// nothing beyond the cell calls.
        /// </summary>
        private void UninitializeVideoPanel()
        {
            int paramCount = _cells.Length;
            for (int i = 0; i < paramCount; i++)
            {
                _cells[i].FreeSurfaces();
            }

            if (_clipper != null)
            {
                try
                {
                    _clipper.Dispose();
                }
                catch
                {
                    
                }
                _clipper = null;
            }
            if (_primarySurface != null)
            {
                try
                {
                    _primarySurface.Dispose();
                }
                catch
                {
                    
                }
                _primarySurface = null;
            }
            if (_displayDevice != null)
            {
                try
                {
                    _displayDevice.Dispose();
                }
                catch
                {
                    
                }
                _displayDevice = null;
            }
        }

        /// <summary>
        /// Makes one cell per current bounds rectangle, each knowing its index, screen bounds and
        /// info strip height. It subscribes to DrawNeeded so the cell can wake the DX thread. No
        /// cell starts focused.
        /// </summary>
        private void CreateCells()
        {
            Rectangle[] cellsBounds;

            cellsBounds = GetCellsBounds();
            int paramCount = cellsBounds.Length;
            _cells = new CellBase[paramCount];
            for (int i = 0; i < paramCount; i++)
            {
                CellParam param = new CellParam(i, cellsBounds[i], _addPanelSize);
                _cells[i] = CreateCell(ref param);
                _cells[i].DrawNeeded += VideoPanelBaseBase_DrawNeeded;
            }

            _cellOnFocusNumber = -1;
        }

        private void VideoPanelBaseBase_DrawNeeded()
        {
            _drawNeedeEvent.Set(); // Команда рисовать;
        }

        /// <summary>
        /// Cells and info panels must exist before the thread starts, because the thread reads
        /// _cells at once and its loops depend on _isRun already being true.
        /// </summary>
        public VideoPanelBaseBase(VideoPanelType panelType, int addPanelSize)
        {
            Dock = DockStyle.Fill;
            _drawNeedeEvent = new AutoResetEvent(true);
            _addPanelSize = addPanelSize;
            _videoPanelType = panelType;
            CreateCells();
            CreateLabels();
            _isRun = true;
            _dxThread = new Thread(MainFuncOfDxThread) { Name = "VideoPanelDA" };
            _dxThread.Start();
        }

        public VideoPanelBaseBase(VideoPanelType panelType)
            : this(panelType, INT_ADD_PANEL_DEF_SIZE)
        { }

        /// <summary>
        /// True on any thread other than the DirectDraw thread.
        /// </summary>
        private bool IsDirectXInvokeReq
        {
            get { return Thread.CurrentThread != _dxThread; }
        }

        /// <summary>
        /// Stops each info control, assuming _infoControls is at least as long as _cells, as the
        /// constructor makes them. It runs the OnPause hook, then clears any focus and raises
        /// LostFocus.
        /// </summary>
        public void Pause()
        {
            int paramCount = _cells.Length;
            for (int i = 0; i < paramCount; i++)
            {
                _infoControls[i].Stop();
            }

            OnPause();

            if (_cellOnFocusNumber != -1)
            {
                _infoControls[_cellOnFocusNumber].inFocus = false;
                this[_cellOnFocusNumber].Focus = false;
                _cellOnFocusNumber = -1;
                if (LostFocus != null) 
                    LostFocus();
            }
        }

        protected virtual void OnPause()
        {
            
        }

        protected abstract CellBase CreateCell(ref CellParam param);

        private Panel[] _panels;

        protected IRecogResControl[] _infoControls;

        /// <summary>
        /// One panel per layout slot (four for twoxtwo, otherwise one). Each holds the subclass's
        /// info control and is added to this control, then all are positioned.
        /// </summary>
        private void CreateLabels()
        {
            int amountOfPanels;
            switch (_videoPanelType)
            {
                case VideoPanelType.onexone:
                    amountOfPanels = 1;
                    break;
                case VideoPanelType.twoxtwo:
                    amountOfPanels = 4;
                    break;
                default:
                    amountOfPanels = 1;
                    break;
            }

            _panels = new Panel[amountOfPanels];
            _infoControls = new IRecogResControl[amountOfPanels];
            for (int i = 0; i < amountOfPanels; i++)
            {
                RecogResControlBase tmpUserControl = CreateRecogResControls(i);
                _infoControls[i] = tmpUserControl;
                _panels[i] = new Panel();
                Controls.Add(_panels[i]);
                _panels[i].Controls.Add(tmpUserControl);
            }
            ResizePanels();
        }

        /// <summary>
        /// Получить панели под контролы
        /// </summary>
        protected Panel[] ResultPanels { get { return _panels;} }

        protected abstract RecogResControlBase CreateRecogResControls(int id);
        protected virtual void CorrectResizePanel(Panel panel, int index)
        {
            
        }
        
        /// <summary>
        /// Cell bounds are in screen coordinates and are converted with PointToClient. For twoxtwo,
        /// panel i sits at the top-left of cell i, cell-wide and _addPanelSize high. For onexone,
        /// the first panel is double height and any others collapse to zero size. Other layouts
        /// leave panels where they are. With leftPanel at 0 each panel spans its cell's full width.
        /// </summary>
        private void OnResizePanels(Panel[] panels, Rectangle[] cellsBounds)
        {
            int heightPanel = _addPanelSize; //добавленная высота
            int leftPanel = Math.Min(Width / 400, Height / 400);//ширина отступа
            leftPanel = 0;
            int count = panels.Length;
            Size sizeControl;
            Point locationControl;
            switch (_videoPanelType)
            {
                case VideoPanelType.twoxtwo:
                    {
                        for (int i = 0; i < count; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    sizeControl = new Size(cellsBounds[i].Width - leftPanel, heightPanel);
                                    locationControl = PointToClient(new Point(cellsBounds[i].X, cellsBounds[i].Y));
                                    break;
                                case 1:
                                    sizeControl = new Size(cellsBounds[i].Width - leftPanel, heightPanel);
                                    locationControl = PointToClient(new Point(cellsBounds[i].X + leftPanel, cellsBounds[i].Y));
                                    break;
                                case 2:
                                    sizeControl = new Size(cellsBounds[i].Width - leftPanel, heightPanel - leftPanel);
                                    locationControl = PointToClient(new Point(cellsBounds[i].X, cellsBounds[i].Y + leftPanel));
                                    break;
                                case 3:
                                    sizeControl = new Size(cellsBounds[i].Width - leftPanel, heightPanel - leftPanel);
                                    locationControl = PointToClient(new Point(cellsBounds[i].X + leftPanel, cellsBounds[i].Y + leftPanel));
                                    break;
                                default:
                                    throw new Exception("ResizePanels() : wrong index");
                            }
                            panels[i].Size = sizeControl;
                            panels[i].Location = locationControl;
                            // Lets a subclass override the placement after it is set, such as
                            // collapsing a panel whose quadrant holds a hosted control.
                            CorrectResizePanel(panels[i], i);
                        }
                    }
                    break;
                case VideoPanelType.onexone:
                    _panels[0].Size = new Size(cellsBounds[0].Width - leftPanel, heightPanel * 2);
                    _panels[0].Location = PointToClient(new Point(cellsBounds[0].X, cellsBounds[0].Y));
                    for (int i = 1; i < _panels.Length; i++)
                    {
                        _panels[i].Size = new Size(0, 0);
                        _panels[i].Location = PointToClient(new Point(0, 0));
                    }
                    break;
            }
        }

        private void ResizePanels()
        {
            // Returns until CreateLabels has made the panels.
            if (_panels == null)
                return;
            // The background clip region is rebuilt before layout so it matches the new size.
            RefreshCellBounds();

            Rectangle[] cellbounds = GetCellsBounds();
            OnResizePanels(_panels,cellbounds);
        }

        // Executed within the context of the main UI thread.
        private Rectangle[] GetCellsBounds()
        {
            // Get out of the main window on the screen;
            Rectangle clientBounds = RectangleToScreen(ClientRectangle);

            // Example for twoxtwo with an 800x600 client area at screen (100,50): w1=400, h1=300,
            // so cell 3 is (500,350,400,300). After the 2-pixel inset below it becomes
            // (502,352,396,296). With an odd width, integer division leaves the last pixel column
            // outside every cell.
            Rectangle[] cellsBounds;
            switch (_videoPanelType)
            {
                case VideoPanelType.twoxtwo:
                {
                    int x1 = clientBounds.X;
                    int y1 = clientBounds.Y;
                    int w1 = clientBounds.Width / 2;
                    int h1 = clientBounds.Height / 2;

                    cellsBounds = new Rectangle[]
                    {
                        new Rectangle(x1,       y1,         w1, h1), 
                        new Rectangle(x1 + w1,  y1,         w1, h1),
                        new Rectangle(x1,       y1 + h1,    w1, h1), 
                        new Rectangle(x1 + w1,  y1 + h1,    w1, h1)
                    };
                    break;
                }
                default:
                    cellsBounds = new Rectangle[1];
                    cellsBounds[0] = new Rectangle(clientBounds.X, clientBounds.Y, clientBounds.Width,
                                                   clientBounds.Height);
                    break;
            }

            for (int i = 0; i < cellsBounds.Length; i++)
            {
                Rectangle tmpRect = cellsBounds[i];
                // The 2-pixel gap left around each cell is where DrawBorders paints its frame.
                tmpRect.Inflate(-2, -2);
                cellsBounds[i] = tmpRect;
            }

            // Subclass hook runs last and may rewrite any rectangle, such as blanking cells that
            // hold hosted controls.
            OnGetCellBoundsCorrect(cellsBounds);

            return cellsBounds;
        }

        protected virtual void OnGetCellBoundsCorrect(Rectangle[] rect)
        {

        }

        /// <summary>
        /// Starts from a region covering Bounds and removes the video areas below the info strips,
        /// so background painting stays out of them. For twoxtwo with height 600 and _addPanelSize
        /// 30: h1 = 270, and the excluded rows are y 30..300 and y 330..600. The one-cell layout
        /// excludes everything below a strip of twice _addPanelSize.
        /// </summary>
        protected virtual void CalcExcludeDrawRegion(Region cellBoundsExclude)
        {
            // Кнопки;
            Rectangle clRectangle = Bounds;

            switch (_videoPanelType)
            {
                case VideoPanelType.twoxtwo:
                    {
                        int w1;
                        w1 = clRectangle.Width;
                        int h1 = clRectangle.Height / 2 - _addPanelSize;
                        _cellBoundsExclude.Exclude(new Rectangle(0, _addPanelSize, w1, h1));
                        _cellBoundsExclude.Exclude(new Rectangle(0, _addPanelSize * 2 + h1, w1, h1));
                    }
                    break;
                default:
                    _cellBoundsExclude.Exclude(new Rectangle(0, _addPanelSize * 2, clRectangle.Width, clRectangle.Height - _addPanelSize * 2));
                    break;
            }
        }

        /// <summary>
        /// The previous region is disposed before being replaced, since it is a GDI resource.
        /// </summary>
        private void RefreshCellBounds()
        {
            if (_cellBoundsExclude != null)
                _cellBoundsExclude.Dispose();
            _cellBoundsExclude = new Region(Bounds);
            CalcExcludeDrawRegion(_cellBoundsExclude);
        }

        // Executed within the context of the main UI thread.
        public void SetType(VideoPanelType type)
        {
            // Only the layout value and cell 0's strip height change; the number of cells stays as
            // built.
            _videoPanelType = type;
            if (type == VideoPanelType.onexone)
            {
                _cells[0].AdditionalPanelHeight = _addPanelSize * 2;
            }
            else
            {
                _cells[0].AdditionalPanelHeight = _addPanelSize;
            }
            ResizePanels();
        }

        // Executed within the context of the main UI thread.
        public void onMove()
        {
            // Cell bounds are screen-based, so moving the window changes them even without a
            // resize; each cell gets its new bounds here.
            Rectangle[] cellsBounds = GetCellsBounds();
            int paramCount = cellsBounds.Length;
            for (int i = 0; i < paramCount; i++)
            {
                _cells[i].CellsBounds = cellsBounds[i];
            }
            paramCount = _cells.Length;
            // Cells beyond the current layout's count, for example after switching from twoxtwo to
            // onexone, get empty bounds.
            for (int i = cellsBounds.Length; i < paramCount; i++)
            {
                _cells[i].CellsBounds = Rectangle.Empty;
            }

            ResizePanels();
            Invalidate();
        }

        public int Count
        {
            get
            {
                // -1 before cells exist, so loops over Count do nothing then.
                return _cells != null ? _cells.Length : -1;
            }
        }

        public CellBase this[int index]
        {
            get
            {
                // Out-of-range indexes give null rather than throwing, which the message handlers
                // rely on when they check a cell.
                if (index < 0 || index >= Count)
                    return null;
                return _cells[index];
            }
        }

        public CellBase FocusedCell
        {
            get
            {
                if (_cellOnFocusNumber == -1)
                    return null;
                return _cells[_cellOnFocusNumber];
            }
        }

        /// <summary>
        /// Maps a client point to its quadrant by halving Width and Height, turns x and y into
        /// offsets within that quadrant, then subtracts the info strip height. For 800x600 in
        /// twoxtwo with _addPanelSize 30, a point (500,400) becomes cell 3 at (100,70). In the
        /// one-cell layout the cell is always 0 and y drops by 60.
        /// </summary>
        private int SolveCellAndCorrectCoordinats(ref int x, ref int y)
        {
            int iTmpCell;
            switch (_videoPanelType)
            {
                case VideoPanelType.twoxtwo:
                    {
                        int respX;
                        if (x < Width / 2)
                        {
                            if (y < (Height / 2))
                                iTmpCell = 0;
                            else
                            {
                                y = y - (Height / 2);
                                iTmpCell = 2;
                            }
                            respX = x;
                        }
                        else
                        {
                            x = x - Width / 2;
                            if (y < (Height / 2))
                                iTmpCell = 1;
                            else
                            {
                                y = y - (Height / 2);
                                iTmpCell = 3;
                            }
                            respX = x;
                        }
                        x = respX;
                        break;
                    }
                default:
                    iTmpCell = 0;
                    break;
            }
            if (_videoPanelType == VideoPanelType.twoxtwo)
                y = y - _addPanelSize;
            else
                y = y - (_addPanelSize * 2);
            return iTmpCell;
        }

        // Executed within the context of the main UI thread.
        protected bool OnWndProc(ref Message m)
        {
            int x, y;
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    {
                        // The low 16 bits of LParam hold x and the bits above hold y.
                        int xy = m.LParam.ToInt32();
                        x = (xy & 0xFFFF);
                        y = xy >> 16;

                        int cellOnPoint = SolveCellAndCorrectCoordinats(ref x, ref y);

                        // A drag rectangle starts only inside the focused cell and only outside
                        // working mode.
                        if ((_cellOnFocusNumber != cellOnPoint) || _workingMode)
                            break;

                        _cellNoBeginPaint = cellOnPoint;
                        this[_cellNoBeginPaint].UserRectBeginPaint(x, y);

                        break;
                    }
                case WM_LBUTTONUP:
                    {
                        int xy = m.LParam.ToInt32();
                        x = (xy & 0xFFFF);
                        y = xy >> 16;

                        int cellOnPoint = SolveCellAndCorrectCoordinats(ref x, ref y);

                        // A click in a cell other than the focused one moves focus there if that
                        // cell is focusable, and otherwise leaves no cell focused. Either way the
                        // click does not end a drag.
                        if (_cellOnFocusNumber != cellOnPoint)
                        {
                            if (_cellOnFocusNumber != -1)
                            {
                                _infoControls[_cellOnFocusNumber].inFocus = false;
                                this[_cellOnFocusNumber].Focus = false;
                            }
                            if (this[cellOnPoint] != null && this[cellOnPoint].Focusable)
                            {
                                _cellOnFocusNumber = cellOnPoint;
                                this[_cellOnFocusNumber].Focus = true;
                                _infoControls[_cellOnFocusNumber].inFocus = true;
                                if (CellFocusChanged != null)
                                    CellFocusChanged(_cellOnFocusNumber);
                            }
                            else
                            {
                                _cellOnFocusNumber = -1;
                                if (LostFocus != null)
                                    LostFocus();
                            }
                            break;
                        }
                        if (_cellNoBeginPaint == -1)
                            break;
                        this[_cellNoBeginPaint].UserRectEndPaint(x, y);
                        _cellNoBeginPaint = -1;
                        break;
                    }
                case WM_MOUSEMOVE:
                    {
                        int xy = m.LParam.ToInt32();
                        x = (xy & 0xFFFF);
                        y = xy >> 16;

                        int cellOnPoint = SolveCellAndCorrectCoordinats(ref x, ref y);
                        // While a drag is open it follows the pointer inside the same cell;
                        // leaving the cell ends the drag at the last point seen inside it.
                        if (_cellNoBeginPaint == -1)
                            break;
                        if (cellOnPoint == _cellNoBeginPaint)
                        {
                            _lastMoveX = x;
                            _lastMoveY = y;
                            this[cellOnPoint].UserRectPaint(x, y);
                        }
                        else
                        {
                            this[_cellNoBeginPaint].UserRectEndPaint(_lastMoveX, _lastMoveY);
                            _cellNoBeginPaint = -1;
                        }

                        break;
                    }
                case WM_RBUTTONUP:
                    {
                        int xy = m.LParam.ToInt32();
                        x = (xy & 0xFFFF);
                        y = xy >> 16;

                        int cellOnPoint = SolveCellAndCorrectCoordinats(ref x, ref y);

                        // A right-button release over the focused cell clears focus; elsewhere it
                        // does nothing.
                        if ((_cellOnFocusNumber == -1) || (cellOnPoint != _cellOnFocusNumber))
                            break;
                        _infoControls[_cellOnFocusNumber].inFocus = false;
                        this[_cellOnFocusNumber].Focus = false;
                        _cellOnFocusNumber = -1;
                        if (LostFocus != null)
                            LostFocus();

                        break;
                    }
                case WM_LBUTTONDBLCLK:
                    {
                        int xy = m.LParam.ToInt32();
                        x = (xy & 0xFFFF);
                        y = xy >> 16;

                        int cellOnPoint = SolveCellAndCorrectCoordinats(ref x, ref y);
                        // Double-click alert editing works only in working mode, on an existing
                        // cell with an active alert and with a subscriber present.
                        if (!_workingMode || this[cellOnPoint] == null || !this[cellOnPoint].Alert || EditChannelAlert == null)
                            break;

                        EditChannelAlert(this[cellOnPoint].ChannelIndex);
                        break;
                    }
                case WM_PAINT:
                    // The base paints the background first, clipped by OnPaintBackground. Every
                    // cell is then marked for redraw and all borders are flagged, so the DX thread
                    // repaints the video areas on its next pass.
                    base.WndProc(ref m);
                    // Invalidate all cells;
                    {
                        int paramCount = _cells.Length;
                        for (int i = 0; i < paramCount; i++)
                        {
                            _cells[i].SetDrawNeeded();
                        }
                    }
                    _needRedrawAllBorders = true;
                    // True tells WndProc the message is done, so base.WndProc is not called a
                    // second time for WM_PAINT.
                    return true;
                default:
                    // Mouse cases return false after handling, so they still reach base.WndProc.
                    return false;


            }
            return false;
        }

        protected override void WndProc(ref Message m)
        {
            if (OnWndProc(ref m))
                return;

            base.WndProc(ref m);
        }

        /// <summary>
        /// Index of the cell with a drag rectangle in progress, or -1 when none is open.
        /// </summary>
        private int _cellNoBeginPaint = -1;
        public int CellOnFocusNumber 
        { 
            get { return _cellOnFocusNumber; }
        }

        public delegate void CellFocusChangedHandler(int cellNo);
        public event CellFocusChangedHandler CellFocusChanged;
        public event VoidDelegate LostFocus;

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (_cellBoundsExclude == null)
                RefreshCellBounds();
            // The clip keeps the background fill to the info strips and borders, so GDI does not
            // paint over DirectDraw video.
            pevent.Graphics.Clip = _cellBoundsExclude;

            base.OnPaintBackground(pevent);
        }

        public void SetName(string name, int channelIndex)
        {
            _infoControls[channelIndex].ChannelName = name;
        }

        public void onKeyDown(KeyEventArgs e)
        {
            CellBase cell = FocusedCell;
            if (cell == null)
                return;
            // KeyData must equal Keys.C exactly, so C with a modifier key held does not take a
            // screenshot.
            if (e.KeyData == Keys.C) //скриншот по клавише C;
            {
                cell.SaveScreenshot();
            }
        }

        public event EditChannelAlertHandler EditChannelAlert;

        /// <summary>
        /// Runs on the DX thread. After a WM_PAINT it redraws every cell's border with one
        /// Graphics. Otherwise it redraws only cells reporting IsNeedDrawBorders, stopping early
        /// once _isRun is cleared.
        /// </summary>
        private void DrawBorders()
        {
            int count = _cells.Length;
            if (_needRedrawAllBorders)
            {
                using (Graphics g = CreateGraphics())
                {
                    for (int i = 0; i < count; i++)
                    {
                        Rectangle cellBounds = _cells[i].CellsBounds;
                        cellBounds = RectangleToClient(cellBounds);
                        // Growing the screen bounds, converted to client coordinates, by 2 undoes
                        // the inset from GetCellsBounds, so the 2-pixel border fills the gap
                        // around the cell.
                        cellBounds.Inflate(2, 2);
                        _cells[i].DrawBordersReal(g, cellBounds, 2);
                        
                    }
                }
                _needRedrawAllBorders = false;
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    if (!_cells[i].IsNeedDrawBorders)
                        continue;
                    if (!_isRun)
                        break;
                    Rectangle cellBounds = _cells[i].CellsBounds;
                    cellBounds = RectangleToClient(cellBounds);
                    cellBounds.Inflate(2, 2);
                    using (Graphics g = CreateGraphics())
                    {
                        _cells[i].DrawBordersReal(g, cellBounds, 2);
                    }
                }
            }
        }

        private const int BorderWidth = 2;

        private Region _cellBoundsExclude;

        private const int WM_PAINT = 0x000F;
        private const int WM_MOUSEMOVE = 0x0200;
        protected const int WM_LBUTTONDOWN = 0x0201;
        protected const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        protected const int WM_RBUTTONUP = 0x0205;
        private const int WM_KEYDOWN = 0x0100;
        protected const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_KEYUP = 0x0101;
        /// <summary>
        /// Marks an unused index, and is also the width and height given to blanked cell bounds.
        /// </summary>
        public const int INT_EMPTY_INDEX = -1;

        /// <summary>
        /// Last drag point inside the drag cell, used to close the rectangle when the pointer
        /// leaves that cell.
        /// </summary>
        private int _lastMoveX;
        private int _lastMoveY;
        /// <summary>
        /// Index of the focused cell, or -1 when none is focused; CreateCells starts it at -1.
        /// </summary>
        private int _cellOnFocusNumber;
    }
}
