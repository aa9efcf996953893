/*
 * Shows camera frames for one video cell through DirectX surfaces and lets derived classes draw
 * recognition overlays on them. Frames come in through AddImage into an ImageBuffer. RealDraw runs
 * under the draw lock and does the rest in order: it resizes an off-screen virtual surface to the
 * frame size, converts the frame into it, draws recognition results and the user's rectangle on
 * top, then copies it into the cell's area of the primary surface. InitializeDirectX must supply
 * the device and primary surface before anything can be drawn, and DirectX failures end in
 * DirectXNeedInitException after a short pause. Mouse coordinates are scaled from screen to image
 * pixels by the ratios OnResize computes. Border colors, including an alert blink, are chosen on
 * each pass and painted separately by DrawBordersReal on a GDI+ Graphics.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using Domination;
using System.Drawing;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Common.Video.DirectX;
using Alrelin.Extentions.Loging;
using Alrelin.Common.Core.Exeptions;
using System.Drawing.Drawing2D;
using Alrelin.AppFramework.Core;

namespace Alrelin.Common.Video
{
    public abstract class CellBase
    {
        #region Дополнительные переменные

        /// <summary>
        /// A quarter of this width, 200, is used for both sides of the placeholder surface that
        /// CellVoidInitialization creates before any frame has arrived.
        /// </summary>
        private const int _c_constSizeSurfaceW = 800;
        private const int _c_constSizeSurfaceH = 600;

        //Параметры ячейки (не меняются при изменении размера прямоугольника объекта)
        private readonly int _cellID;
        
        /// <summary>
        /// Supplied by InitializeDirectX rather than created here; FreeSurfaces disposes only the
        /// virtual surface, never these two.
        /// </summary>
        private Device _displayDevice;
        private Surface _primarySurface;
        /// <summary>
        /// Off-screen surface sized to the current frame; frames are converted into it and overlays
        /// drawn on it before RealDraw copies it into the cell's area of the primary surface.
        /// </summary>
        private Surface _myVirtualSurface;

        //Параметры ячейки (зависимы от размера)
        private Rectangle _primarySurfaceRectangle;
        /// <summary>
        /// Size of the current virtual surface in image pixels; zero means no surface exists, which
        /// also switches on the one-second retry throttle in ResizeMyVirtualSurface.
        /// </summary>
        private int _width;
        private int _height;
        /// <summary>
        /// Image pixels per screen pixel, set by OnResize: a 1600-wide frame in an 800-wide cell
        /// gives 2.0. Mouse coordinates are multiplied by these to reach image coordinates.
        /// </summary>
        private double _xMnos;
        private double _yMnos;
        /// <summary>
        /// Rounded-up copies of the ratios above, used to thicken horizontal and vertical lines so
        /// they survive the scale-down to the screen; 1.5 becomes 2.
        /// </summary>
        private int _xMnosInt;
        private int _yMnosInt;

        /// <summary>
        /// Rectangle being dragged by the user, in image pixels; Empty when no drag is in progress,
        /// which makes UserRectPaint ignore mouse moves.
        /// </summary>
        private Rectangle _userRect;
        private bool _inFocus;
        /// <summary>
        /// True once a virtual surface of the current size exists; FreeSurfaces and
        /// SetCellInitializationNeeded clear it so a later draw rebuilds the surface.
        /// </summary>
        private volatile bool _cellInic;

        private volatile bool _stopVideoRendering = false;


        //Синхронизация и запирание параметров ячейки
        private NamedObject _primarySurfaceRectangleSync;
        //Класс с Image
        private ImageBuffer _imageBuffer;
        //Рассчитать и отрисовать
        private volatile bool _needDraw;
        //Выводить ли данные с этой камеры
        private volatile bool _needOutput;

        //Размер рамки для отрисовки объектов
        private int _borderSizeRecogResult;


        //***********Попытки пересоздания DirectX***************


        #region Recreate & Errors
        //*************объявление нужных переменных***************//
        public const int RECREATE_LIMIT = 10;       //ограничение количества неудачных попыток пересоздания
        private int _recreateCounter = 0;             //счетчик попыток пересоздания

        private const int RecreateErrorLostTimeSec = 20;        //через какое время после последней неудачной попытки, стирается счетчик ошибок
        private const int RecreateTimeMinDeltaMsec = 1000;      //минимальный интервал между попытками пересоздания
        private DateTime _recreateTime = DateTime.MinValue;

        #endregion

        //Переменнае для перерисовки
        private NamedObject _syncDrawResult;

        /// <summary>
        /// Set after the first frame has been converted onto the virtual surface; until then the
        /// user-rectangle methods do nothing. Reset clears it.
        /// </summary>
        bool _imagesReceivedAlready = false;

        /// <summary>
        /// One-shot request set by SaveScreenshot and consumed by the next AddImage call.
        /// </summary>
        bool _needSaveScreenShot = false;

        #endregion
        /// <summary>
        /// No DirectX objects exist after construction, so InitializeDirectX has to be called
        /// before the cell can draw. The ref parameter is only read.
        /// </summary>
        public CellBase(ref CellParam param)
        {
            _primarySurfaceRectangleSync = new NamedObject("синхронизация границ ячейки " + param.cellID);
            _syncDrawResult = new NamedObject("синхронизация прорисовки границ ячейки " + param.cellID);
            _imageBuffer = new ImageBuffer();
            // Stored before the bounds below are computed, because they are shifted by it.
            _additionalPanelHeight = param.additionalPanelHeight;
            _cellID = param.cellID;
            _displayDevice = null;
            _primarySurface = null;
            // The drawing area starts below the additional panel: bounds (0, 0, 640, 480) with a
            // 30-pixel panel give (0, 30, 640, 450).
            _primarySurfaceRectangle = new Rectangle(param.primarySurfaceRect.X, param.primarySurfaceRect.Y + _additionalPanelHeight, param.primarySurfaceRect.Width, param.primarySurfaceRect.Height - _additionalPanelHeight);
            Reset();
        }


        #region Расположение и внешний вид
        private int _additionalPanelHeight;     //Дополнительная панель, которая автоматически меняет размер при и 
                                                //  перемещении нижней границы для рисования.

        public int AdditionalPanelHeight
        {
            get { return _additionalPanelHeight; }
            // Takes effect only the next time CellsBounds is set; the current drawing rectangle is
            // not recomputed here.
            set
            {
                _additionalPanelHeight = value;
            }
        }
        #endregion


        public int ID
        {
            get
            {
                return _cellID;
            }
        }

        /// <summary>
        /// Cell area on the primary surface with the panel already removed. The setter works under
        /// the bounds lock, the same lock RealDraw holds while copying to the screen, and
        /// recomputes the scale ratios.
        /// </summary>
        public Rectangle CellsBounds
        {
            get
            {
                return _primarySurfaceRectangle;
            }
            set
            {
                using (TimedLock.Lock(_primarySurfaceRectangleSync))
                {
                    // Callers pass the full cell rectangle including the panel; passing the
                    // getter's value back would shift it down by the panel height a second time.
                    Rectangle rectangle = new Rectangle(value.X, value.Y + _additionalPanelHeight, value.Width, value.Height - _additionalPanelHeight);
                    _primarySurfaceRectangle = rectangle;
                    OnResize();

                }
            }
        }

        protected int BorderSizeRecogResult
        {
            get
            {
                return _borderSizeRecogResult;
            }
        }

        public int ImageWidth
        {
            get
            {
                return _width;
            }
        }

        public int ImageHeight
        {
            get
            {
                return _height;
            }
        }

        /// <summary>
        /// Ячейка - сейчас в фокусе
        /// </summary>
        
        public bool Focus
        {
            get { return _inFocus; }
            set { 
                _inFocus = value;
                OnFocusChanged();
                // A redraw is requested so SetBordersColor picks up the focus color on the next
                // pass.
                SetDrawNeeded(); }
        }

        protected virtual void OnFocusChanged()
        {
        }

        public virtual bool Focusable
        {
            get { return true; }
        }

        
        #region Инициализация
        /// <summary>
        /// Forgets the frame size and drops the image buffers, so the next frame reallocates them
        /// and the next draw rebuilds the virtual surface; the existing surface is not disposed
        /// here.
        /// </summary>
        protected void SetCellInitializationNeeded()
        {
            _width = 0;
            _height = 0;
            _cellInic = false;

            _imageBuffer.FreeMem();
        }

        /// <summary>
        /// Used when no frame has arrived: makes a 200 by 200 placeholder surface filled blue so
        /// the cell still has something to copy to the screen. Returns whether a surface now
        /// exists.
        /// </summary>
        private bool CellVoidInitialization()
        {
            _width = 0;
            _height = 0;
            ResizeMyVirtualSurface(_c_constSizeSurfaceW / 4, _c_constSizeSurfaceW / 4);

            return _cellInic;
        }

        /// <summary>
        /// Forgets the failure count once more than 20 seconds have passed since _recreateTime;
        /// once more than RECREATE_LIMIT attempts have piled up (11 or more), escalates to a full
        /// DirectX rebuild, which throws.
        /// </summary>
        private void CheckRecreateErrors()
        {
            var timeSpanFromLastRecreateError= DateTime.Now.Subtract(_recreateTime);
            if (timeSpanFromLastRecreateError.TotalSeconds > RecreateErrorLostTimeSec) 
                _recreateCounter = 0;

            if (_recreateCounter > RECREATE_LIMIT)
                StartReinicializeDirectX();
        }
        protected virtual void OnInicialize()
        {
        }

        /// <summary>
        /// Makes the virtual surface match the requested size. Returns true when a matching surface
        /// exists; false means it could not be made now, and RealDraw then skips the frame and
        /// tries again on a later pass.
        /// </summary>
        private bool ResizeMyVirtualSurface(int width, int height)
        {
            if (_primarySurface == null)
                return false;

            if (_cellInic)
                if (_width == width && _height == height)
                    return true;
            
            // The throttle applies only while no surface exists: if the previous attempt was less
            // than a second ago, give up for this pass.
            if (_width == 0)    //Защитные интервалы создаются только при инициализации ячейки
            {
                DateTime timeNow = DateTime.Now;
                TimeSpan timeSpanFromLastRecreateError = timeNow.Subtract(_recreateTime);
                if (timeSpanFromLastRecreateError.TotalMilliseconds < RecreateTimeMinDeltaMsec)
                    return false;
            }
            // Every attempt counts toward the retry limit, whether or not it succeeds.
            _recreateTime = DateTime.Now;
            _recreateCounter++;

            // The old surface goes first; FreeSurfaces also clears _cellInic and the size, so a
            // failure below leaves the cell uninitialized.
            FreeSurfaces();

            // Overlay line thickness grows with frame width: 640 gives 1, 800 gives 2, 1280 gives
            // 3, 1920 gives 4.
            if (width < 700)
                _borderSizeRecogResult = 1;
            else if (width < 1000)
                _borderSizeRecogResult = 2;
            else if (width < 1600)
                _borderSizeRecogResult = 3;
            else
                _borderSizeRecogResult = 4;

            bool fF = false;

            bool tmpQ = true;

            try
            {
                _myVirtualSurface = new Surface(_displayDevice, width, height, ref tmpQ, fF);
                // Filled blue so a surface that has no frame yet shows a solid color.
                _myVirtualSurface.ColorFill(Color.Blue);
            }
            catch (COMException)
            {
                // Creation failures count against the limit; enough of them turn into
                // DirectXNeedInitException here.
                CheckRecreateErrors();
                return false;
            }

            _width = width;
            _height = height;

            _cellInic = true;

            // The scale ratios depend on the new image size, so they are recomputed under the
            // bounds lock.
            using (TimedLock.Lock(_primarySurfaceRectangleSync))
            {
                OnResize();
            }
            // Derived classes are told of the new surface only after the size and ratios are in
            // place.
            OnInicialize();
            return true;
        }

        /// <summary>
        /// Disposes the virtual surface while ignoring errors from Dispose, then marks the cell
        /// uninitialized with zero size.
        /// </summary>
        internal void FreeSurfaces()
        {
            if (_myVirtualSurface != null)
            {
                try
                {
                    _myVirtualSurface.Dispose();
                }
                catch { }
                _myVirtualSurface = null;
            }

            _cellInic = false;
            _width = _height = 0;
        }
        #endregion


        //Добавление кадра к ячейке
        public void AddImage(ref ImageInfo2 imageInfo)
        {
            try
            {
                // If saving throws, the request stays set and is tried again with the next frame.
                if (_needSaveScreenShot)
                {
                    SaveScreenshotInternal(ref imageInfo);
                    _needSaveScreenShot = false;
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex, "Не могу сохранить скриншот");
            }
            


            // While output is off or rendering is paused, frames are dropped and the previous one
            // stays in the buffer; a redraw is requested either way.
            if(_needOutput && !_stopVideoRendering)
                _imageBuffer.AddImage(ref imageInfo);

            SetDrawNeeded();
        }

        protected abstract void SaveScreenshotInternal(ref ImageInfo2 image);

        /// <summary>
        /// Lock objects handed to derived classes. The first guards the frame being converted; the
        /// second is held by RealDraw for its whole pass, including ProcessRecogResult and
        /// DrawRecogResult1.
        /// </summary>
        protected NamedObject GetLockImageBuffer()
        {
            return _imageBuffer.WorkingLock();
        }

        protected NamedObject GetLockDrawingResult()
        {
            return _syncDrawResult;
        }
        /// <summary>
        /// Must be called before the cell can draw. Without a primary surface, RealDraw escalates
        /// to DirectXNeedInitException and ResizeMyVirtualSurface refuses to create anything.
        /// </summary>
        internal void InitializeDirectX(Device displayDevice, Surface primarySurface)
        {
            _displayDevice = displayDevice;
            _primarySurface = primarySurface;
        }


        internal delegate void DrawNeededHandler();


        /// <summary>
        /// Raised synchronously by every SetDrawNeeded call, so subscribers run on whichever thread
        /// asked for the redraw.
        /// </summary>
        internal event DrawNeededHandler DrawNeeded;

        //Пересоздание DirectX
        private void StartReinicializeDirectX()
        {
            // Waits half a second and then always throws, so no caller continues past this call.
            Thread.Sleep(500);
            throw new DirectXNeedInitException();
        }

        /// <summary>
        /// Restores whichever of the primary and virtual surfaces were lost, refilling the virtual
        /// one blue, and returns true if either was restored; any failure escalates to a DirectX
        /// rebuild.
        /// </summary>
        private bool RestoreSurfaces()
        {
            bool surfacesRestored = false;
            try
            {
                if (_primarySurface.IsLost)
                {
                    _primarySurface.Restore();
                    surfacesRestored = true;
                }
                if (_myVirtualSurface.IsLost)
                {
                    _myVirtualSurface.Restore();
                    _myVirtualSurface.ColorFill(Color.Blue);
                    surfacesRestored = true;
                }
                return surfacesRestored;
            }
            catch (COMException)
            {
                StartReinicializeDirectX();
                return false;
            }
            catch (Exception ex)
            {
                Log.AddLog(ex, "Неожидаемое исключение при RestoreSurfaces");
                StartReinicializeDirectX();
                return false;
            }
        }

        /// <summary>
        /// Only sets a flag; the screenshot is taken from the next frame passed to AddImage, so
        /// nothing is saved while no frames arrive.
        /// </summary>
        public void SaveScreenshot()
        {
            _needSaveScreenShot = true;
        }

        /// <summary>
        /// Sets the flag and notifies subscribers; RealDraw returns early unless this flag is set.
        /// </summary>
        public void SetDrawNeeded()
        {
            _needDraw = true;
            if (DrawNeeded != null)
                DrawNeeded();
        }

        #region Рисование и уничтожение
        //Нужно ли рисовать выделенную пользователем область. Только если она существует.
        private bool IsNeedDrawAdditionalRes()
        {
            // True if either the rectangle being dragged or the last accepted rectangle has
            // positive width and height.
            return (_userRect.Width > 0 && _userRect.Height > 0 || _tempUserRect.Width > 0 && _tempUserRect.Height > 0);
        }

        /// <summary>
        /// Runs while the virtual surface is still locked, so overrides can work on the converted
        /// pixels in data before the surface is unlocked.
        /// </summary>
        protected virtual void ProcessImageBeforeDXDraw(LockedData data)
        {
        }


        internal void RealDraw()
        {
            RealDraw(0);
        }

        /// <summary>
        /// ProcessRecogResult runs on every pass unless rendering is paused, even when nothing will
        /// be redrawn; DrawRecogResult1 runs only when IsNeedDrawDrawRecogResult or a user
        /// rectangle calls for overlays, between CreateContext and FreeContext.
        /// </summary>
        protected abstract void ProcessRecogResult();
        protected abstract void DrawRecogResult1();
        
        protected abstract bool IsNeedDrawDrawRecogResult();







        /// <summary>
        /// One drawing pass. Everything runs under the draw lock; the image lock is held only while
        /// the frame is converted, and the bounds lock only while the result is copied to the
        /// screen.
        /// </summary>
        private void RealDraw(int iterationNumber)
        {
            //1. Лочим буффер для отрисовки данных об объектах.
            //2. Очищаем буффер
            //3. Если выводим видео и сегментация нужна, то делаем её
            //4. Вывод видео
            //5. Рисуем пользовательский прямоуголник
            //6. Расширяем DirectX-поверхность до нужных размеров
            //7. Вывод на экран

            using (TimedLock.Lock(_syncDrawResult))
            {
                // Recognition results and border colors are updated even when the frame itself
                // will not be redrawn, but not while rendering is paused.
                if (!_stopVideoRendering)
                {
                    ProcessRecogResult();
                    SetBordersColor();
                }


                if (!_needDraw || !_needOutput)
                    return;

                // Without a primary surface there is nothing to draw on; this call throws
                // DirectXNeedInitException.
                if (_primarySurface == null)
                    StartReinicializeDirectX();

                try
                {
                    //
                    //1
                    //
                    using(TimedLock imageLock = TimedLock.Lock(_imageBuffer.WorkingLock()))
                    {

                        var buffParam = _imageBuffer.GetInicParam();
                        // A frame has arrived, so the buffer knows the image size.
                        if (buffParam.BuffIsInic())
                        {
                            // The surface could not be made at this size yet; skip this pass and
                            // try again later.
                            if (!ResizeMyVirtualSurface(buffParam.Width, buffParam.Height))
                                return;


                            try
                            {
                                // Converts the newest frame onto the virtual surface and leaves
                                // the surface locked; the finally below unlocks it.
                                LockedData data = _imageBuffer.DrawImageInfo(_myVirtualSurface);
                                _imagesReceivedAlready = true;
                                try
                                {
                                    //
                                    //2
                                    //
                                 
                                    {

                                        //
                                        //3
                                        //
                                        ProcessImageBeforeDXDraw(data);
                                 
                                        //
                                        //4
                                        //



                                    }
                                }
                                finally
                                {
                                    try
                                    {
                                        _myVirtualSurface.Unlock();
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Add(ex);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // A failed conversion calls FreeContext on the surface, throws
                                // away the frame buffers so the next frame reallocates them, and
                                // forces a full collection; the pass then carries on with overlays
                                // and the copy.
                                _myVirtualSurface.FreeContext();
                                _imageBuffer.FreeMem();
                                GC.Collect(2, GCCollectionMode.Forced);
                            }
                        }
                        else
                        {

                            // No frame yet: create the placeholder surface once, and skip the pass
                            // if even that fails.
                            if (!_cellInic)
                            {
                                if (!CellVoidInitialization())
                                    return;
                            }
                        }
                    }
                    //
                    //5
                    //
                    if (IsNeedDrawDrawRecogResult()|| IsNeedDrawAdditionalRes())
                    {
                        // Overlays are drawn between CreateContext and FreeContext; FreeContext
                        // runs even if an overlay throws.
                        _myVirtualSurface.CreateContext();
                        try
                        {

                            DrawRecogResult1();

                            // The rectangle being dragged is drawn in Firebrick and the last
                            // accepted one in Orange, both at the width chosen from the frame
                            // width.
                            if (_userRect.Height > 0 && _userRect.Width > 0)
                                DrawRectangle(_myVirtualSurface, _userRect, Color.Firebrick, _borderSizeRecogResult);

                            if (_tempUserRect.Height > 0 && _tempUserRect.Width > 0)
                                DrawRectangle(_myVirtualSurface, _tempUserRect, Color.Orange, _borderSizeRecogResult);
                        }
                        finally
                        {
                            _myVirtualSurface.FreeContext();
                        }
                    }
                    using (TimedLock sizeLock = TimedLock.Lock(_primarySurfaceRectangleSync))
                    {
                        // A cell with zero width or height gets no copy.
                        if (_primarySurfaceRectangle.Height < 1 || _primarySurfaceRectangle.Width < 1)
                            return;
                        //
                        //6
                        //
	                     _primarySurface.Draw(_primarySurfaceRectangle, _myVirtualSurface);
                    }
                }
                catch (COMException error)
                {
                    // A DirectX error anywhere in the pass ends in DirectXNeedInitException.
                    StartReinicializeDirectX();
                }
            }
        }
        #endregion

        //Выполняется при изменении размера ячейки.
        //  Вычислить значения mnos.
        protected virtual void OnResize()
        {
            // Both callers in this class hold the bounds lock while this runs.
            try
            {
                // Example: a 1280 by 720 frame in a 640 by 360 cell gives 2.0 on both axes; with
                // no surface yet the image size is 0, and so are the ratios.
                _xMnos = (double)_width / (double)_primarySurfaceRectangle.Width;
                _yMnos = (double)_height / (double)_primarySurfaceRectangle.Height;

                _xMnosInt = (int)Math.Ceiling(_xMnos);
                _yMnosInt = (int)Math.Ceiling(_yMnos);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Неожиданное исключение " + ex);
                Debugger.Break();
            }
        }





        /// <summary>
        /// The alert blink in SetBordersColor runs only while IsWorkingMode is true.
        /// </summary>
        public abstract int ChannelIndex { get; }

        public abstract bool IsWorkingMode { get; set; }

        /// <summary>
        /// Нужен ли вывод с этой камеры
        /// </summary>
        public bool NeedOutput
        {
            // When false, AddImage drops frames and RealDraw stops after updating recognition
            // results and border colors. Reset turns it back on.
            get { return _needOutput; }
            set { _needOutput = value; }
        }

        /// <summary>
        /// Color.Empty means no color of its own, so SetBordersColor falls back to black, or to
        /// green when focused.
        /// </summary>
        protected Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }



        private Color _borderColor = Color.Empty;


        #region Цвета рамки и их сохранения в памяти
        /// <summary>
        /// Blink state is static, so all cells share one phase, and Reset in any cell changes it
        /// for all of them.
        /// </summary>
        private static DateTime _prevRedTime;
        private static DateTime _prevBlueTime;
        private static bool _prevBlue;
        private static bool _prevRed;
        /// <summary>
        /// Each blink phase lasts about one second.
        /// </summary>
        private TimeSpan _alertTimeSpan = new TimeSpan(0, 0, 0, 1);
        private const int BorderSizeMnos = 100;

        /// <summary>
        /// Chooses the two border colors for this pass. During an alert in working mode the border
        /// blinks between black and yellow; otherwise BorderColor is used. Focus then adds green,
        /// and a missing color falls back to green or black.
        /// </summary>
        private void SetBordersColor()
        {
            Color firstColor;
            Color secondColor;

            if (_alert && IsWorkingMode)
            {
                var timeNow = DateTime.Now;

                // The black phase applies when yellow has lasted longer than a second, or when
                // black has not yet lasted a second. Each switch records the start time of the new
                // phase.
                if ((!_prevRed && (timeNow - _prevBlueTime) > _alertTimeSpan) || ((_prevRed && ((timeNow - _prevRedTime) < _alertTimeSpan))))
                {
                    if (_prevBlue)
                    {
                        _prevBlue = false;
                        _prevRedTime = timeNow;
                    }
                    _prevRed = true;
                    firstColor = Color.Black;
                }
                else
                {
                    if (_prevRed)
                    {
                        _prevRed = false;
                        _prevBlueTime = timeNow;
                    }
                    _prevBlue = true;
                    firstColor = Color.Yellow;
                }

            }
            else
            {
                firstColor = _borderColor;
            }

            // A focused cell gets green as the second color, or green on both halves when nothing
            // else was chosen; an unfocused cell uses one color on both halves, black by default.
            if (_inFocus)
            {
                if (firstColor != Color.Empty)
                {
                    secondColor = _s_focusColor;
                }
                else
                {
                    firstColor = _s_focusColor;
                    secondColor = _s_focusColor;
                }
            }
            else
            {
                if (firstColor != Color.Empty)
                {
                    secondColor = firstColor;
                }
                else
                {
                    firstColor = _s_defaultColor;
                    secondColor = _s_defaultColor;
                }
            }

            // The arguments are passed in swapped order, so green ends up in _currFirstColor:
            // focused during the yellow phase gives first green and second yellow.
            SetBordersColorEx(secondColor, firstColor);
        }

        /// <summary>
        /// Colors last painted by DrawBordersReal and those wanted next; comparing them decides
        /// whether the borders need repainting.
        /// </summary>
        private Color _prevFirstColor = Color.Empty;
        private Color _prevSecondColor = Color.Empty;
        private Color _currFirstColor = Color.Empty;
        private Color _currSecondColor = Color.Empty;
        private bool _needDrawBorders = true;
        private static readonly Color _s_focusColor = System.Drawing.Color.FromArgb(0, 255, 0);
        private static readonly Color _s_defaultColor = System.Drawing.Color.Black;

        protected static readonly Color _s_undefCarColor = System.Drawing.Color.FromArgb(255, 128, 0);


        private void SetBordersColorEx(Color first, Color second)
        {
            // The comparison is with what was last painted, not last requested, so a change that
            // reverts before painting still leaves the flag set.
            if (_prevFirstColor == first && _prevSecondColor == second)
                return;

            _currFirstColor = first;
            _currSecondColor = second;
            _needDrawBorders = true;
        }

        /// <summary>
        /// Polled by whatever paints the borders; DrawBordersReal clears it.
        /// </summary>
        internal bool IsNeedDrawBorders
        {
            get
            {
                return _needDrawBorders;
            }
        }
        /// <summary>
        /// Paints the border as eight segments with each side split at its midpoint.
        /// _currFirstColor goes on the left half of the top, the upper half of the left side, the
        /// lower half of the right side and the right half of the bottom; _currSecondColor covers
        /// the other halves.
        /// </summary>
        internal void DrawBordersReal(Graphics gr, Rectangle rect, int bordetWidth)
        {
            int halfBorderWidth = bordetWidth / 2;

            int topLeftX = rect.X + halfBorderWidth;
            int topLeftY = rect.Y + halfBorderWidth;

            int topCentreX = topLeftX + rect.Width / 2;
            int topCentreY = topLeftY;

            // Lines are inset by half the pen width so each stroke stays inside rect. For rect (0,
            // 0, 100, 60) and width 4: half is 2, top-left is (2, 2), top centre x is 52, right
            // line x is 98 and bottom line y is 58.
            int rightMarginX = topLeftX + rect.Width - bordetWidth;

            int leftCentreX = topLeftX;
            int leftCentreY = topLeftY + rect.Height / 2;

            int bottomMarginY = topLeftY + rect.Height - bordetWidth;

            int rightCentreX = rightMarginX;
            int rightCentreY = leftCentreY;

            int bottomCentreX = topCentreX;
            int bottomCentreY = bottomMarginY;

            using (var p = new Pen(_currFirstColor, bordetWidth))
            {
                // Segment ends are pushed out by half the width so the corners are filled.
                gr.DrawLine(p, topLeftX - halfBorderWidth, topLeftY, topCentreX, topCentreY);
                gr.DrawLine(p, topLeftX, topLeftY - halfBorderWidth, leftCentreX, leftCentreY);
                gr.DrawLine(p, rightMarginX, rightCentreY, rightMarginX, bottomMarginY + halfBorderWidth);
                gr.DrawLine(p, topCentreX, bottomCentreY, rightMarginX + halfBorderWidth, bottomMarginY);

                p.Color = _currSecondColor;

                gr.DrawLine(p, topCentreX, topLeftY, rightMarginX + halfBorderWidth, topLeftY);
                gr.DrawLine(p, topLeftX, rightCentreY, topLeftX, bottomMarginY + halfBorderWidth);
                gr.DrawLine(p, rightMarginX, topLeftY - halfBorderWidth, rightMarginX, rightCentreY);
                gr.DrawLine(p, topLeftX - halfBorderWidth, bottomMarginY, topCentreX, bottomMarginY);

            }

            // Records what was painted, so SetBordersColorEx can skip colors that have not
            // changed.
            _prevFirstColor = _currFirstColor;
            _prevSecondColor = _currSecondColor;
            _needDrawBorders = false;
        }
        #endregion

        #region Пользовательские события

        #region Выделение пользовательской области

        private NamedObject _clientSyncRoot = new NamedObject("блокировка действий пользователя");
        Rectangle _tempUserRect = Rectangle.Empty;
        /// <summary>
        /// Last accepted user rectangle in image pixels, drawn in orange until Reset or a derived
        /// class clears it.
        /// </summary>
        protected Rectangle TempUserRect
        {
            get
            {
                return _tempUserRect;
            }
            set
            {
                _tempUserRect = value;
            }
        }

        /// <summary>
        /// Receives a finished rectangle in image pixels; it is called while _clientSyncRoot is
        /// held.
        /// </summary>
        public abstract void SetNewUserRectangle(Rectangle rect);
        /// <summary>
        /// Derived classes return true to ignore all mouse selection; the base setter throws, so
        /// only an override can be assigned.
        /// </summary>
        protected virtual bool BlockPaint
        {
            get
            {
                return false;
            }
            set
            {
                throw new Exception("Не реализовано");
            }
        }
        /// <summary>
        /// Accepted rectangles must be larger than this on both sides, in image pixels, so 4 by 4
        /// is the smallest.
        /// </summary>
        protected const int MinUserRectSize = 3;
        /// <summary>
        /// Normalizes a drag against the start point in _startX and _startY, whatever the
        /// direction: start (50, 40) and pointer (20, 70) give (20, 40, 30, 30).
        /// </summary>
        protected virtual Rectangle GetUserRect(int x, int y, int startX, int startY)
        {
            return new Rectangle(Math.Min(x, _startX), Math.Min(y, _startY), Math.Abs(x - _startX), Math.Abs(y - _startY));
        }

        int _startX;
        int _startY;
        /// <summary>
        /// Starts a drag at a screen point. Nothing happens until a frame has been drawn, because
        /// the scale ratios mean nothing before that.
        /// </summary>
        public void UserRectBeginPaint(int x, int y)
        {
            if (BlockPaint)
                return;

            if (!_imagesReceivedAlready)
                return;

            // Screen to image pixels: with a ratio of 2.0, the point (100, 50) becomes (200, 100).
            x = (int)(x * _xMnos);
            y = (int)(y * _yMnos);

            _startX = x;
            _startY = y;

            using (TimedLock.Lock(_clientSyncRoot))
            {
                _userRect.X = x;
                _userRect.Y = y;
                _userRect.Width = 0;
                _userRect.Height = 0;
            }

            SetDrawNeeded();
        }

        /// <summary>
        /// Ends a drag. A big enough rectangle is handed to SetNewUserRectangle and kept as the
        /// accepted one; a smaller drag leaves the previous accepted rectangle in place.
        /// </summary>
        public void UserRectEndPaint(int x, int y)
        {
            if (BlockPaint)
                return;

            if (!_imagesReceivedAlready)
                return;


            x = (int)(x * _xMnos);
            y = (int)(y * _yMnos);

            using (TimedLock.Lock(_clientSyncRoot))
            {
                _userRect = GetUserRect(x, y, _startX, _startY);

                if (_userRect.Width > MinUserRectSize && _userRect.Height > MinUserRectSize)
                {
                    SetNewUserRectangle(_userRect);
                    _tempUserRect = _userRect;
                }

                // The drag rectangle is cleared in either case, so later moves are ignored until a
                // new drag starts.
                _userRect = Rectangle.Empty;
            }

            SetDrawNeeded();
        }

        /// <summary>
        /// Follows the mouse between UserRectBeginPaint and UserRectEndPaint, updating the drag
        /// rectangle in image pixels.
        /// </summary>
        public void UserRectPaint(int x, int y)
        {
            if (BlockPaint)
                return;

            if (!_imagesReceivedAlready)
                return;

            if (_userRect.IsEmpty)
                return;

            x = (int)(x * _xMnos);
            y = (int)(y * _yMnos);

            using (TimedLock.Lock(_clientSyncRoot))
            {
                _userRect = GetUserRect(x, y, _startX, _startY);
            }

            SetDrawNeeded();
        }

        #endregion

        #endregion

        #region Reset
        /// <summary>
        /// Puts user, alert, output and pause state back to their starting values and clears the
        /// retry counter; DirectX surfaces and the image buffer are left alone.
        /// </summary>
        protected void Reset()
        {
            _imagesReceivedAlready = false;

            _userRect = Rectangle.Empty;
            _tempUserRect = Rectangle.Empty;
            _borderColor = Color.Empty;
            _prevBlue = false;
            // Resets the blink state shared by every cell.
            _prevRed = true;
            // Clearing Alert also detaches the timer handler.
            Alert = false;
            SetDrawNeeded();

            _needOutput = true;
            _recreateCounter = 0;
            _recreateTime = DateTime.MinValue;

            // Rendering is resumed through the normal toggle so OnResumeVideoRendering runs.
            if (_stopVideoRendering)
                PauseResumeVideoRendering();
        }
        #endregion

        #region Рисование
        /// <summary>
        /// Pen settings are written each time, because all helpers share the surface's drawing
        /// state.
        /// </summary>
        private static void DrawRectangle(Surface surface, Rectangle rect, Color color, int width)
        {
            surface.DrawStyle = DashStyle.Solid;
            surface.ForeColor = color;
            surface.DrawWidth = width;
            surface.DrawBox(ref rect);

        }
        private static void DrawCross(Surface surface, int x, int y, int lineLength, Color color, int drawWidth)
        {
            // Arms are at least 4 pixels long; each one reaches lineLength on both sides of the
            // centre, so the cross spans twice that.
            if (lineLength < 4)
                lineLength = 4;

            surface.ForeColor = color;
            surface.DrawStyle = DashStyle.Solid;
            surface.DrawWidth = drawWidth;

            surface.DrawLine(x - lineLength, y, x + lineLength, y);
            surface.DrawLine(x, y - lineLength, x, y + lineLength);
        }


        /// <summary>
        /// Helpers for derived classes that draw on the virtual surface in image pixels.
        /// </summary>
        protected void DrawCross(int x, int y, int lineLength, Color color, int drawWidth)
        {
            DrawCross(_myVirtualSurface, x, y, lineLength, color, drawWidth);
        }

        protected void DrawRectangle(Rectangle rect, Color color, int width)
        {
            DrawRectangle(_myVirtualSurface, rect, color, width);
        }

        protected void DrawLine(Color color, int drawWidth, Point p1, Point p2)
        {
            _myVirtualSurface.ForeColor = color;
            _myVirtualSurface.DrawStyle = DashStyle.Solid;
            _myVirtualSurface.DrawWidth = drawWidth;

            _myVirtualSurface.DrawLine(p1.X, p1.Y, p2.X, p2.Y);
        }
        protected void DrawLines(Color color, int drawWidth, Point[] points)
        {
            _myVirtualSurface.ForeColor = color;
            _myVirtualSurface.DrawStyle = DashStyle.Solid;
            _myVirtualSurface.DrawWidth = drawWidth;
            _myVirtualSurface.DrawLines(points);
        }
        protected void DrawPolygone(Color color, int drawWidth, Point[] points)
        {
            _myVirtualSurface.ForeColor = color;
            _myVirtualSurface.DrawStyle = DashStyle.Solid;
            _myVirtualSurface.DrawWidth = drawWidth;
            _myVirtualSurface.DrawPolygon(points);
        }
        protected void DrawHorisontalLine(int x1, int x2, int y, int width, Color color)
        {
            // Before the first resize the ratios are 0 and nothing is drawn.
            if (_yMnosInt <= 0) return;

            _myVirtualSurface.ForeColor = color;
            _myVirtualSurface.DrawStyle = DashStyle.Solid;
            // Thickness is scaled by the rounded-up ratio: width 1 in a 1920-wide frame shown 640
            // wide becomes 3 image pixels, about one on screen.
            _myVirtualSurface.DrawWidth = width * _yMnosInt;
            _myVirtualSurface.DrawLine(x1, y, x2, y);
        }
        protected void DrawVerticalLine(int x, int y1, int y2, int width, Color color)
        {
            if (_xMnosInt <= 0) return;


            _myVirtualSurface.ForeColor = color;
            _myVirtualSurface.DrawStyle = DashStyle.Solid;
            _myVirtualSurface.DrawWidth = width * _xMnosInt;
            _myVirtualSurface.DrawLine(x, y1, x, y2);
        }
        #endregion


        /// <summary>
        /// While set, a redraw is requested on every timer tick, so the blink keeps moving even
        /// when no frames arrive.
        /// </summary>
        bool _alert = false;
        bool _timerEnabled;
        public bool Alert
        {
            get
            {
                return _alert;
            }
            set
            {
                _alert = value;
                if (value)
                    SetTimer();
                else
                    ClearTimer();
            }
        }
        /// <summary>
        /// _timerEnabled stops the handler from being attached twice, so repeated Alert = true
        /// calls still add only one subscription.
        /// </summary>
        void SetTimer()
        {
            if (!_timerEnabled)
            {
                Timer1000.Instance.Tick += Instance_Tick;
                _timerEnabled = true;
            }
        }
        void ClearTimer()
        {
            if (_timerEnabled)
            {
                Timer1000.Instance.Tick -= Instance_Tick;
                _timerEnabled = false;
            }
        }
        void Instance_Tick(object sender, EventArgs e)
        {
            SetDrawNeeded();
        }


        /// <summary>
        /// Toggles pause. The hook runs before the flag flips, so OnPauseVideoRendering still sees
        /// rendering active and OnResumeVideoRendering still sees it paused.
        /// </summary>
        public void PauseResumeVideoRendering()
        {
            if (_stopVideoRendering)
                OnResumeVideoRendering();
            else
                OnPauseVideoRendering();

            _stopVideoRendering = !_stopVideoRendering;
        }
        /// <summary>
        /// Moves to the requested state and does nothing when already there, so the hooks run only
        /// on real changes.
        /// </summary>
        public void PauseVideoRendering(bool pause)
        {
            if (pause == _stopVideoRendering)
                return;

            if (_stopVideoRendering)
                OnResumeVideoRendering();
            else
                OnPauseVideoRendering();

            _stopVideoRendering = !_stopVideoRendering;
        }
        /// <summary>
        /// While paused, AddImage drops frames and RealDraw skips recognition results and border
        /// colors but still redraws the last frame.
        /// </summary>
        public bool IsVideoRenderingOnPause
        {
            get
            {
                return _stopVideoRendering;
            }
        }

        protected virtual void OnResumeVideoRendering()
        {

        }
        protected virtual void OnPauseVideoRendering()
        {
        }
    }

    /// <summary>
    /// Construction data for a cell: its ID, its full rectangle on the primary surface and the
    /// height of the panel taken off its top.
    /// </summary>
    public struct CellParam
    {
        public int cellID;
        public Rectangle primarySurfaceRect;


        public int additionalPanelHeight;

        public CellParam(int cellID, Rectangle primarySurfaceRect, int additionalPanelHeight)
        {
            this.additionalPanelHeight = additionalPanelHeight;
            this.cellID = cellID;

            this.primarySurfaceRect = primarySurfaceRect;
        }
    }
}
