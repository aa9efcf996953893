/*
 * Represents one cell of a video panel and moves decoded frames from a producer thread onto a
 * DirectDraw surface. GrabDecodedBuffers stores the incoming frame in a single pending slot (Img,
 * guarded by Img_SyncRoot). On the drawing side, GrabImage takes that frame out, grows or
 * recreates the surface DDS when needed, copies or converts the pixels into it, and refreshes
 * frame size, CIF size, scale ratios and sync timing. The rest is view state that the panel's draw
 * loop reads: zoom rectangles, detector masks, titles (delegated to the overlay and self-contained
 * titles logic objects), toolbar, privacy zone and the shared overlay surface for points, centre
 * and validity zone. Most setters only raise flags and signal ParentPanel.DrawEvent, so the actual
 * redraw happens later on the draw loop. Screenshot requests are recorded by PrintImage or
 * GetImage and carried out by checkSaveAndPrintPicture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Codecs;
using commonUtils;
using DirectDrawUtils;
using Domination.Drawing;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using vi.VideoPanel;
using vi.VideoPanel.Titles;
using Surface = DirectDrawUtils.Surface;
using ПоложениеТитровType = Domination.VideoOutput.ПоложениеТитровType;

namespace Cells
{
	/// <summary>
	/// IServiceContainer and IServiceProvider are satisfied by forwarding every call to a private
	/// ServiceContainer instance, so services added here are reachable only through this cell's
	/// GetService.
	/// </summary>
	public class TVideoCell: IVideoCell, IServiceContainer, IServiceProvider, IVideoCellDetector
	{
		/// <summary>
		/// The constructor sets this to a stub, and CreateCellSurface replaces it with a YUV or RGB
		/// implementation, depending on the surface mode that was actually obtained.
		/// </summary>
		public IOverlayTitlesLogic OverlayTitlesLogic { get; private set; }
		/// <summary>
		/// Only a YUV surface gets a working implementation. For an RGB surface, CreateCellSurface
		/// installs a stub, so icon, caption and time redraws routed here have no effect in RGB
		/// mode.
		/// </summary>
		public ISelfContainedTitlesLogic SelfContainedTitlesLogic { get; private set; }
		public TitlesIcons TitlesIcons { get; }

		internal int CaptionSurfaceRect_Height
		{
			get => SelfContainedTitlesLogic.CaptionSurfaceRect_Height;
			set => SelfContainedTitlesLogic.CaptionSurfaceRect_Height = value;
		}

		public event Action<IVideoCell, Size> SizeChanged;

		/// <summary>
		/// A null value means no transformation. GrabImageInternal checks this field to decide
		/// whether to call Transform on each frame.
		/// </summary>
		private ImageTransformer imageTransformer = null;
		public ImageTransformationType ImageTransformation
		{
			get { return imageTransformer == null ? ImageTransformationType.NoTransformation : imageTransformer.Transformation; }
			set
			{
				// Choosing NoTransformation discards the transformer object, so the getter reports
				// NoTransformation again. Any other value creates the transformer on first use and
				// reuses it afterwards.
				if (value == ImageTransformationType.NoTransformation)
					imageTransformer = null;
				else
				{
					if (imageTransformer == null)
						imageTransformer = new ImageTransformer();
					imageTransformer.Transformation = value;					
				}
			}
		}

		/// <summary>
		/// Guards the zoom rectangle, the title time and date, the source number and the screenshot
		/// request fields. It is separate from Img_SyncRoot, which guards only the pending frame,
		/// so a producer posting a frame does not wait for zoom or title work.
		/// </summary>
		public readonly NamedObject SyncRoot = new NamedObject("Cell.SyncRoot");
		/// <summary>
		/// Clear sets SourceNo to -1, so a cleared cell reports empty even before Host is checked.
		/// </summary>
		public bool IsEmpty { get { return SourceNo < 0 || Host.IsEmpty; } }

		private ILogSystem logSystem;

		#region Tool Bar
		/// <summary>
		/// Панелька с кнопками
		/// </summary>
		private ToolBarPanel toolBar;
		/// <summary>
		/// Панель с кнопками
		/// </summary>
		public ToolBarPanel ToolBar
		{
			// The toolbar is created on first access. Creation inserts it into
			// ParentPanel.Controls, so by Windows Forms rules that first access belongs on the
			// panel's UI thread.
			get
			{
				if (toolBar == null)
				{
					toolBar = new ToolBarPanel();
					toolBar.CreateControl();
					// The field is already assigned at this point, so updateToolBarBounds does not
					// return early and positions the new toolbar before it is added to the panel.
					updateToolBarBounds();
					ParentPanel.Controls.Add(toolBar);
				}
				return toolBar;
			}
		}

		public void ToolBar_Update()
		{
			if (toolBar == null) return;
			// BeginInvoke re-runs this method asynchronously on the toolbar's UI thread, so a
			// caller on another thread returns before the update has happened.
			if (toolBar.InvokeRequired)
			{
				toolBar.BeginInvoke((Action) (() => { ToolBar_Update(); }));
				return;
			}
			toolBar.Update();
		}

		/// <summary>
		/// Уничтожение панели инструментов
		/// </summary>
		public void DestroyToolBar()
		{
			if (toolBar == null) return;
			if (toolBar.InvokeRequired)
			{
				toolBar.BeginInvoke((Action) (() => { DestroyToolBar(); }));
				return;
			}

			// Removes the clipping that updateToolBarBounds registered for each child handle
			// before the toolbar is removed and disposed. Setting the field to null afterwards
			// makes the ToolBar getter build a fresh toolbar next time.
			foreach (Control c in toolBar.Controls)
			{
				toolBar.removeClippingForControl(c.Handle);
			}

			ParentPanel.Controls.Remove(toolBar);
			toolBar.Dispose();
			toolBar = null;
		}
		#endregion

		public const ПоложениеТитровType TitlesDockDefaultValue = ПоложениеТитровType.слева_вверху;

		private int времяСинхронизации;
		public int ВремяСинхронизации { get => времяСинхронизации;
		                             set { времяСинхронизации = value; } }
		internal bool получаемКадрыПоЗапросу = false;
		public bool ПолучаемКадрыПоЗапросу { get => получаемКадрыПоЗапросу;
		                               // Switching on-request mode on sets NeedClear, so the next
		                               // ClearSurface paints the prompt shown in that mode.
		                               // Switching it off does not clear the surface, and setting
		                               // the same value does nothing.
		                               set { if (получаемКадрыПоЗапросу != value)
		                                   {
		                                       получаемКадрыПоЗапросу = value;
		                                       if (получаемКадрыПоЗапросу)
		                                           NeedClear = true;
		                                   }
		                               } }
		public bool SyncFlag { get; set; }

		/// <summary>
		/// Таймштамп для синхронизации времени начала воспроизведения ячеек (в iFrame-ах)
		/// </summary>
		private long timeStampMs;
		/// <summary>
		/// Таймштамп для синхронизации времени начала воспроизведения ячеек (в iFrame-ах)
		/// </summary>
		public long TimeStampMs
		{
			get { return timeStampMs; }
			set { timeStampMs = value; }
		}
		public int prevOutputTime;
		private int порогСинхронизации;

		public int ПорогСинхронизации { get => порогСинхронизации;
		                              set { порогСинхронизации = value; } }
		public string DebugInfo { get; set; }
		private int decoderTimeStamp = 0;
		public int DecoderTimeStamp { get => decoderTimeStamp;
		                            set { decoderTimeStamp = value; } }
		public int TimeCompressionCounter { get; set; }
		public object Tag { get; set; }

		private int detectorZonesX = 24;

		public int DetectorZonesX
		{
			get { return detectorZonesX; }
			set { detectorZonesX = value; }
		}

		private int detectorZonesY = 18;

		public int DetectorZonesY
		{
			get { return detectorZonesY; }
			set { detectorZonesY = value; }
		}

		/// <summary>
		/// Both mask arrays are replaced by new all-false arrays of dzx*dzy entries (24x18 gives
		/// 432), so earlier mask contents are lost. Each mask setter raises MaskInvalidateNeeded.
		/// DetectorMask is not reallocated here.
		/// </summary>
		public void ChangeDetectorZones(int dzx, int dzy)
		{
			DetectorZonesX = dzx;
			DetectorZonesY = dzy;
			// SetDetectorCircle takes its row pitch from this shared setting rather than from
			// detectorZonesX, so the two stay consistent only when zone counts change through this
			// method.
			VideoCellSettings.DetectorZonesPitch = dzx;
			AlarmMask = new bool[DetectorZonesX * DetectorZonesY];
			MotionMask = new bool[DetectorZonesX * DetectorZonesY];
		}

		/// <summary>
		/// DDSFrameRect holds the size of the last frame grabbed. It is 384x288 after construction
		/// or ClearSurface.
		/// </summary>
		public Size FrameSize => DDSFrameRect.Size;

		IVideoPanel IVideoCell.Parent => ParentPanel;

		/// <summary>
		/// Размер поверхности для вывода масок поверх видео
		/// </summary>
		internal Rectangle OptimalRectForMaskSurface
		{
			// Scales the CIF size by the larger integer ratio and doubles it when either side is
			// below 640x480. For example, CIF 384x288 with a 768x576 frame gives ratio 2 and
			// 768x576, which is kept. CIF 352x288 at ratio 1 gives 352x288, which is doubled to
			// 704x576.
			get
			{
				var ratio = Math.Max(RatioX, RatioY);
				var rect = new Rectangle(0, 0, CIF_Width * ratio, CIF_Height * ratio);
				if (rect.Width < 640 || rect.Height < 480)
				{
					rect.Width *= 2;
					rect.Height *= 2;
				}
				return rect;
			}
		}

		/// <summary>
		/// Реальный размер фрэйма (ширина х высота)
		/// </summary>
		internal System.Drawing.Rectangle DDSFrameRect;

		private int _CIF_Height;

		/// <summary>
		/// Реальная высота видео
		/// </summary>
		internal int CIF_Height
		{
			get { return _CIF_Height; }
			set
			{
				// Returns early on an unchanged value. Callers such as ClearSurface therefore call
				// calcRatioY themselves when only DDSFrameRect changed.
				if (_CIF_Height == value) return;
				if (Zoomed)
				{
					// While zoomed, the zoom rectangle keeps the same relative position. For
					// example, Y=72 and Height=144 with the old height 288 and the new height 576
					// become Y=144 and Height=288.
					var factor = (float) ZoomRect.Y/_CIF_Height;
					var deltafactor = (float) ZoomRect.Height/_CIF_Height;
					ZoomRect.Y = (int) (factor*value);
					ZoomRect.Height = (int) (deltafactor*value);
					// This refresh still uses the old ratio. calcRatioY below recomputes the ratio
					// and refreshes ScaledZoomRect again with the new value.
					refreshScaledZoomRect();
				}
				_CIF_Height = value;
				calcRatioY();
			}
		}

		private void calcRatioY()
		{
			// Integer division truncates the ratio: 576/288 is 2, while 480/288 is 1. A frame
			// smaller than the CIF size gives 0, which is raised to 1 so that scaled rectangles
			// never collapse.
			_ratioY = DDSFrameRect.Height/_CIF_Height;
			if (_ratioY == 0) _ratioY = 1;
			if (Zoomed)
				refreshScaledZoomRect();
		}


		private int _CIF_Width;

		/// <summary>
		/// Реальная ширина видео
		/// </summary>
		internal int CIF_Width
		{
			get { return _CIF_Width; }
			set
			{
				if (_CIF_Width == value) return;
				// Rescales ZoomRect.X and Width in the same way as the height setter.
				// ScaledZoomRect is refreshed only through calcRatioX after the new width is
				// stored.
				if (Zoomed)
				{
					var factor = (float) ZoomRect.X/_CIF_Width;
					var deltaFactor = (float) ZoomRect.Width/_CIF_Width;
					ZoomRect.X = (int) (factor*value);
					ZoomRect.Width = (int) (deltaFactor*value);
				}
				_CIF_Width = value;
				calcRatioX();
			}
		}

		private void calcRatioX()
		{
			// Same truncating rule as calcRatioY. For example, a 704-wide frame with CIF width 352
			// gives 2, and a 640-wide frame with CIF width 384 gives 1.
			_ratioX = DDSFrameRect.Width/_CIF_Width;
			if (_ratioX == 0) _ratioX = 1;
			if (Zoomed)
				refreshScaledZoomRect();
		}

		private int _ratioX = 1;

		internal int RatioX
		{
			get { return _ratioX; }
		}

		private int _ratioY = 1;

		internal int RatioY
		{
			get { return _ratioY; }
		}

		/// <summary>
		/// Индекс ячейки
		/// </summary>
		public int CellNo { get; internal set; }

		/// <summary>
		/// An expanded cell is drawn over the whole panel, so its effective bounds are the panel's
		/// bounds rather than its own slot.
		/// </summary>
		public Rectangle GetCurrentBounds() { return !Expanded ? BoundsRect : ParentPanel.BoundsRect; }

		/// <summary>
		/// Поверхность на которую выводится видеоизображение и титры для данной ячейки
		/// </summary>
		internal Surface DDS;

		/// <summary>
		/// Прямоугольник, занятый видео (отностиельно BoundsRect)
		/// </summary>
		internal Rectangle BorderRect;

		/// <summary>
		/// Прямоугольник, занятый ячейкой
		/// </summary>
		internal Rectangle BoundsRect;

		/// <summary>
		/// Виртуальный размер ячейки
		/// </summary>
		internal Rectangle VirtualBoundsRect;

		/// <summary>
		/// Размер реального пространства ячейки
		/// </summary>
		internal System.Drawing.Rectangle SurfaceBounds;

		/// <summary>
		/// Поверхность для видеопамяти
		/// </summary>
		private bool isVideoMemory = true;

		/// <summary>
		/// Records the mode of the current DDS. createSurface can switch it to false when the YUV
		/// surface cannot be created, and the titles logic chosen in CreateCellSurface follows that
		/// result.
		/// </summary>
		private bool surfaceIsYUV = false;

		internal bool SurfaceIsYUV
		{
			get { return surfaceIsYUV; }
			set { surfaceIsYUV = value; }
		}

		/// <summary>
		/// Структура драйвера
		/// </summary>
		internal Device directDrawDevice;

		/// <summary>
		/// Ссылка на родительскую панель
		/// </summary>
		public TVideoPanel ParentPanel { get; }

		/// <summary>
		/// ?? Требуется ли перерисовка поверхности
		/// </summary>
		internal volatile bool NeedInvalidate;

		internal bool NeedInvalidateOnVirtual;

		/// <summary>
		/// Требуется ли сделать прямоугольник изображения?
		/// </summary>
		internal bool needInvalidateBorder = false;

		/// <summary>
		/// Требуется ли сделать поверхности каждой ячейки (на случай масштабирования)?
		/// </summary>
		internal bool needInvalidateCutting = false;

		/// <summary>
		/// Only raises the flag. The mask overlay is redrawn whenever the panel next checks
		/// MaskInvalidateNeeded.
		/// </summary>
		public void InvalidateMask()
		{
			MaskInvalidateNeeded = true;
		}

		private bool FShowMask;

		/// <summary>
		/// Признак, показывать ли сетку детектора
		/// </summary>
		public bool ShowMask
		{
			get { return FShowMask; }
			set
			{
				FShowMask = value;
				MaskInvalidateNeeded = true;
			}
		}

		/// <summary>
		/// Признак, требуется ли заново перерисовать маску детектора
		/// </summary>
		internal bool MaskInvalidateNeeded;

		/// <summary>
		/// Младшие биты - зона, для которой показывать детектор
		/// </summary>
		private byte FShowMaskZone;

		/// <summary>
		/// Зона
		/// </summary>
		public byte ShowMaskZone
		{
			get { return FShowMaskZone; }
			set
			{
				FShowMaskZone = value;
				MaskInvalidateNeeded = true;
			}
		}

		/// <summary>
		/// Маска движения детектора
		/// </summary>
		private bool[] FMotionMask;

		/// <summary>
		/// Маска движения детектора
		/// </summary>
		public bool[] MotionMask
		{
			get { return FMotionMask; }
			set
			{
				FMotionMask = value;
				MaskInvalidateNeeded = true;
			}
		}

		/// <summary>
		/// Маска алармы детектора
		/// </summary>
		private bool[] FAlarmMask;

		/// <summary>
		/// Маска алармы детектора
		/// </summary>
		public bool[] AlarmMask
		{
			get { return FAlarmMask; }
			set
			{
				FAlarmMask = value;
				MaskInvalidateNeeded = true;
			}
		}

		/// <summary>
		/// One byte per detector zone. SetDetectorCircle sets 0x80 for alarm, 0x40 for motion and
		/// puts the low nibble of ShowMaskZone in bits 0 to 3.
		/// </summary>
		private byte[] FDetectorMask;

		/// <summary>
		/// Маска детектора
		/// </summary>
		public byte[] DetectorMask
		{
			get { return FDetectorMask; }
			set
			{
				FDetectorMask = value;
				MaskInvalidateNeeded = true;
			}
		}

		/// <summary>
		/// Установка зоны детектора
		/// </summary>
		/// <param name="circle">Номер зоны нумерованной с нуля</param>
		/// <param name="alarm">Смотреть ли детектор тревоги</param>
		/// <param name="motion">Смотреть ли детектор движения</param>
		public void SetDetectorCircle(int circle, bool alarm, bool motion)
		{
			// Indexes outside 0 to pitch*detectorZonesY-1, or a null mask, are ignored silently.
			// Only a whole new array assigned through DetectorMask raises MaskInvalidateNeeded;
			// writes made here do not.
			if ((circle >= 0) && (circle < VideoCellSettings.DetectorZonesPitch*detectorZonesY) &&
			    (FDetectorMask != null))
			{
				byte color = 0;

				if (alarm)
					color = (byte) (color | 0x80);
				if (motion)
					color = (byte) (color | 0x40);
				// For example, alarm and motion with ShowMaskZone 0x83 give 0x80|0x40|0x03 = 0xC3.
				// With the Init value 0x80 the low nibble contributes 0, so the result is 0xC0.
				if (FShowMaskZone > 0)
					color = (byte) (color | (FShowMaskZone & 0x0F));
				FDetectorMask[circle] = color;
			}
		}

		/// <summary>
		/// Признак отображения сообщения об отсутствии сигнала
		/// </summary>
		internal bool NoSignalShown;

		#region Выделение записи в ячейке "Recorded"

		private bool recorded;

		/// <summary>
		/// Get or Set the recorded flag
		/// </summary>
		public bool Recorded
		{
			get { return recorded; }
			set
			{
				recorded = value;
				RedrawCaptionSurface();
			}
		}

		#endregion

		/// <summary>
		/// GrabImage passes Detector == 2 to the no-signal blink logic, so the value 2 also
		/// controls that message.
		/// </summary>
		private byte _detector;
		#region Выделение записи детектора в ячейке "Detector"

		/// <summary>
		/// Get or Set the detector flag
		/// </summary>
		public byte Detector
		{
			get { return _detector; }
			set
			{
				// Any real change marks the border for redraw. The caption is redrawn only when
				// the value enters or leaves 2. For example, 0 to 1 only marks the border, while 1
				// to 2 or 2 to 0 also redraws the caption.
				if (_detector == value) return;
				var oldValue = _detector;
				_detector = value;
				needInvalidateBorder = true;
				if ((_detector == 2) || (oldValue == 2))
					RedrawCaptionSurface();
			}
		}

		#endregion

		public uint DetTime { get; set; }

		/// <summary>
		/// Clear resets this to null. Its result is consumed when the panel draws the border.
		/// </summary>
		public Func<TVideoCell, Color> EvaluateBorderColor { get; set; }

		private ПоложениеТитровType titlesDock = TitlesDockDefaultValue;

		/// <summary>
		/// Положение титров в ячейке
		/// </summary>
		public ПоложениеТитровType TitlesDock
		{
			get { return titlesDock; }
			// There is no equality check, so assigning the current dock still makes both titles
			// logic objects recompute their title and time coordinates.
			set
			{
				titlesDock = value;
				OverlayTitlesLogic.ПересчитатьКоординатыТитровИВремени();
				SelfContainedTitlesLogic.ПересчитатьКоординатыТитровИВремени();
			}
		}

		/// <summary>
		/// Заголовок ячейки
		/// </summary>
		public string Caption
		{
			get { return FCaption; }
			set
			{
				FCaption = value;
				RedrawCaptionSurface();
			}
		}

		internal string FCaption;

		internal string FTimeCaption;

		internal string FDateCaption;

		private TimeSpan _fTime = TimeSpan.MinValue;

		public TimeSpan TitleTime
		{
			get { return _fTime; }
			set
			{
				// Only whole seconds are compared after truncation, so a move from 10.2 s to 10.9
				// s causes no redraw, while a move to 11.0 s does. Throttling this way limits
				// time-title redraws to one per displayed second.
				if ((int) _fTime.TotalSeconds != (int) value.TotalSeconds)
				{
					using (TimedLock.Lock(SyncRoot))
					{
						_fTime = value;
						// TimeSpan.MinValue is the cleared state used by Clear and Init. It yields
						// a null caption, so no time text is produced.
						FTimeCaption = _fTime == TimeSpan.MinValue ? null : _fTime.ToString();
						RedrawTimeSurface();
					}
				}
			}
		}

		/// <summary>
		/// In .NET custom formats the '/' character is replaced by the current culture's date
		/// separator, so the exact output depends on the culture.
		/// </summary>
		public const string DateFormat = "dd/MM/yyyy";
		private DateTime _fDate = DateTime.MinValue;

		public DateTime TitleDate
		{
			get { return _fDate; }
			set
			{
				if (_fDate != value)
				{
					using (TimedLock.Lock(SyncRoot))
					{
						_fDate = value;
						// As with time, DateTime.MinValue is the cleared state and leaves
						// FDateCaption null.
						FDateCaption = _fDate == DateTime.MinValue ? null : _fDate.ToString(DateFormat);
						RedrawDateSurface();
					}
				}
			}
		}

		#region Zoom

		/// <summary>
		/// Увеличенная область в координатах видео
		/// </summary>
		internal Rectangle ZoomRect;

		/// <summary>
		/// Увеличенная область в координатах поверхности
		/// </summary>
		internal Rectangle ScaledZoomRect;

		internal bool FZoomed;

		/// <summary>
		/// Задать увеличенную область в долях от размера изображения
		/// </summary>
		public void setZoomedRect(RectangleF rect)
		{
			// Averages the requested width and height, capped at 1, and uses that value for both
			// sides in fractions of the frame. The zoom area therefore keeps the frame's aspect
			// ratio. It is then shifted so it lies inside 0 to 1.
			var size = Math.Min(1f, (rect.Width + rect.Height) / 2f);
			rect.Width = size;
			// For example, X=0.8, Y=0.1, W=0.4, H=0.2 gives size 0.3. X is then moved to 0.7. On a
			// 384x288 CIF the result is 268.8, 28.8, 115.2 and 86.4, which rounds to (269, 29,
			// 115, 86).
			if (rect.X + rect.Width > 1f)
				rect.X = 1f - rect.Width;
			if (rect.X < 0f)
				rect.X = 0f;
			rect.Height = size;
			if (rect.Y + rect.Height > 1f)
				rect.Y = 1f - rect.Height;
			if (rect.Y < 0f)
				rect.Y = 0f;
			rect.X = rect.X * CIF_Width;
			rect.Y = rect.Y * CIF_Height;
			rect.Height = rect.Height * CIF_Height;
			rect.Width = rect.Width * CIF_Width;
			// ZoomRect, ScaledZoomRect and the flag are changed together under SyncRoot.
			// Invalidation follows outside the lock, so signalling the draw thread does not happen
			// while the lock is held.
			using (TimedLock.Lock(SyncRoot))
			{
				ZoomRect = Rectangle.Round(rect);
				refreshScaledZoomRect();
				FZoomed = true;
			}
			InvalidateImage();
		}

		public bool Zoomed
		{
			get { return FZoomed; }
			set
			{
				using (TimedLock.Lock(SyncRoot))
				{
					// Only a false-to-true change resets the area to the whole frame. Setting true
					// while already zoomed keeps the current area. Turning zoom off leaves
					// ZoomRect untouched, but the next turn-on resets it anyway.
					if (!FZoomed && value)
					{
						ZoomRect.X = 0;
						ZoomRect.Width = CIF_Width;
						ZoomRect.Y = 0;
						ZoomRect.Height = CIF_Height;
						refreshScaledZoomRect();
					}
					FZoomed = value;
				}
				InvalidateImage();
			}
		}

		/// <summary>
		/// Сдвиг увеличенной области (направления как на цифровой клавиатуре)
		/// </summary>
		public void PanTilt(int direction, int speed)
		{
			int dx;
			int dy;
			using (TimedLock.Lock(SyncRoot))
			{
				// Directions follow the numeric keypad: 8 is up (negative y), 2 is down, 4 is
				// left, 6 is right, and 7, 9, 1 and 3 are the diagonals. 5 and any other value do
				// not move. Each step is clamped so the area cannot leave the CIF frame. For
				// example, with Left=10 and speed 16, direction 4 moves by -10.
				switch (direction)
				{
					case 1:
						dx = -Math.Min(ZoomRect.Left, speed);
						dy = Math.Min(speed, CIF_Height - ZoomRect.Bottom);
						break;
					case 2:
						dx = 0;
						dy = Math.Min(speed, CIF_Height - ZoomRect.Bottom);
						break;
					case 3:
						dx = Math.Min(CIF_Width - ZoomRect.Right, speed);
						dy = Math.Min(speed, CIF_Height - ZoomRect.Bottom);
						break;
					case 4:
						dx = -Math.Min(ZoomRect.Left, speed);
						dy = 0;
						break;
					case 6:
						dx = Math.Min(speed, CIF_Width - ZoomRect.Right);
						dy = 0;
						break;
					case 7:
						dx = -Math.Min(ZoomRect.Left, speed);
						dy = -Math.Min(speed, ZoomRect.Top);
						break;
					case 8:
						dx = 0;
						dy = -Math.Min(speed, ZoomRect.Top);
						break;
					case 9:
						dx = Math.Min(CIF_Width - ZoomRect.Right, speed);
						dy = -Math.Min(speed, ZoomRect.Top);
						break;
					default:
						dx = 0;
						dy = 0;
						break;
				}
				// Offsetting moves the rectangle without changing its size. The scaled copy is
				// refreshed under the same lock so that the draw thread sees both rectangles
				// agree.
				ZoomRect.Offset(dx, dy);
				refreshScaledZoomRect();
			}
			InvalidateImage();
		}

		/// <summary>
		/// Приближение (direction = true) или отдаление увеличенной области
		/// </summary>
		public void Zoom(bool direction, int speed)
		{
			// The vertical step is 3*speed and the horizontal step follows the frame aspect. For
			// example, 384x288 (aspect 1.333) with speed 2 gives dy=6 and dx=8.
			var aspect = (float) CIF_Width / CIF_Height;
			var dy = 3 * speed;
			var dx = (int) Math.Round(dy * aspect);
			using (TimedLock.Lock(SyncRoot))
			{
				if (direction)
				{
					// Zooming in shrinks every side by dx and dy, but only while the result stays
					// non-empty. A 14-pixel-wide area with dx=8 is left unchanged.
					if (ZoomRect.Width > 2 * dx && ZoomRect.Height > 2 * dy)
						ZoomRect.Inflate(-dx, -dy);
				}
				else
				{
					// Zooming out grows every side and then slides the area back inside the frame
					// when an edge passes the border. For example, on 384x288 the area
					// (4,100,200,150) with dx=8 and dy=6 first gives left=-4 and right=212.
					// Sliding gives left=0 and right=216, so the result is (0,94,216,162).
					var left = ZoomRect.Left - dx;
					var top = ZoomRect.Top - dy;
					var right = ZoomRect.Right + dx;
					var bottom = ZoomRect.Bottom + dy;
					var fullFrame = false;
					if (left < 0)
					{
						right -= left;
						left = 0;
					}
					// The area may still be too wide after sliding right. In that case left
					// becomes negative again, and fullFrame replaces the area with the whole frame
					// instead of clipping one side.
					if (right > CIF_Width)
					{
						left -= right - CIF_Width;
						if (left < 0)
							fullFrame = true;
						else
							right = CIF_Width;
					}
					if (top < 0)
					{
						bottom -= top;
						top = 0;
					}
					if (bottom > CIF_Height)
					{
						top -= bottom - CIF_Height;
						if (top < 0)
							fullFrame = true;
						else
							bottom = CIF_Height;
					}
					if (fullFrame)
					{
						ZoomRect.X = 0;
						ZoomRect.Y = 0;
						ZoomRect.Width = CIF_Width;
						ZoomRect.Height = CIF_Height;
					}
					else
					{
						ZoomRect.X = left;
						ZoomRect.Y = top;
						ZoomRect.Width = right - left;
						ZoomRect.Height = bottom - top;
					}
				}
				refreshScaledZoomRect();
			}
			InvalidateImage();
		}

		/// <summary>
		/// Converts video coordinates to surface coordinates using the integer ratios. For example,
		/// at ratio 2 the area (10,20,100,75) becomes (20,40,200,150). Every change to ZoomRect or
		/// to the ratios is followed by this call.
		/// </summary>
		private void refreshScaledZoomRect()
		{
			ScaledZoomRect.X = ZoomRect.Left * RatioX;
			ScaledZoomRect.Width = ZoomRect.Width * RatioX;
			ScaledZoomRect.Y = ZoomRect.Top * RatioY;
			ScaledZoomRect.Height = ZoomRect.Height * RatioY;
		}

		#endregion

		#region Source

		/// <summary>
		/// Номер текущего источника
		/// </summary>
		internal int CurrentSourceNo;

		public int SourceNo
		{
			get { return CurrentSourceNo; }
			set
			{
				// Work runs under SyncRoot and only on a real change. The detector state is reset
				// and any frame still pending for the old source is released, so it is never drawn
				// for the new one.
				using (TimedLock.Lock(SyncRoot))
				{
					if (CurrentSourceNo != value)
					{
						CurrentSourceNo = value;
						Detector = 0;
						FreeImg();
						if (CurrentSourceNo == -1)
						{
							// Writes the field directly rather than through the Host setter, which
							// would call FreeImg a second time. NeedClear then makes the surface
							// blank for the next draw.
							host = Host.Empty;
							NeedClear = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Очистить ячейку
		/// </summary>
		public void Clear()
		{
			// Host is cleared first, which releases the pending frame. SourceNo = -1 then empties
			// the host again and sets NeedClear. The remaining assignments go through their
			// setters and so trigger their usual redraws.
			Host = Host.Empty;
			SourceNo = -1;
			Caption = null;
			TitlesIcons.Clear();
			TitleTime = TimeSpan.MinValue;
			TitleDate = DateTime.MinValue;
			Tag = null;
			ShowMask = false;
			NoSignalShown = false;
			DestroyToolBar();
			ПолучаемКадрыПоЗапросу = false;
			VerticalCutting = 0;
			HorizontCutting = 0;
			EvaluateBorderColor = null;
			// A cleared cell stops being the panel's selected cell, but a cell selected elsewhere
			// is left alone.
			if (ParentPanel.SelectedCellNo == CellNo)
				ParentPanel.SelectedCellNo = -1;
		}

		/// <summary>
		/// Полная перерисовка ячейки
		/// </summary>
		public void Invalidate()
		{
			// Raises every redraw flag, including both titles logic objects, the border and the
			// cutting, and then wakes the panel's draw loop through DrawEvent.
			NeedInvalidate = true;
			((ITitlesLogic) OverlayTitlesLogic).Invalidate(true, true, true, true);
			((ITitlesLogic) SelfContainedTitlesLogic).Invalidate(true, true, true, true);
			needInvalidateBorder = true;
			needInvalidateCutting = true;
			ParentPanel.DrawEvent.Set();
		}

		/// <summary>
		/// Перерисовка изображения ячейки
		/// </summary>
		public void InvalidateImage()
		{
			// Cheaper than Invalidate: only the video image is marked, and the draw loop is woken.
			NeedInvalidate = true;
			ParentPanel.DrawEvent.Set();
		}

		public Host Host
		{
			get { return host; }
			set
			{
				// Every assignment releases the pending frame, even when the same host is assigned
				// again.
				host = value;
				FreeImg();
			}
		}

		/// <summary>
		/// Освободить ожидающий вывода буфер
		/// </summary>
		public void FreeImg()
		{
			// Returns the pending buffer by calling setReaded with a tag naming the caller and
			// empties the slot. Nothing happens when no frame is pending.
			using (TimedLock.Lock(Img_SyncRoot))
			{
				if (Img != null)
				{
					Img.setReaded("Cell.FreeImg");
					Img = null;
				}
			}
		}

		/// <summary>
		/// Acts only on a frame that is still pending and already marked as read, and reverts that
		/// mark.
		/// </summary>
		public void сброситьImgReadedДляТеста()
		{
			using (TimedLock.Lock(Img_SyncRoot))
			{
				if (Img != null && Img.Readed)
					Img.setUnreaded("Cell.сброситьImgReadedДляТеста", null);
			}
		}

		#endregion

		/// <summary>
		/// Метод, выводящий картинку на печать
		/// </summary>
		private Action<Bitmap> printImage;

		/// <summary>
		/// Test parameters
		/// </summary>
		internal bool NeedClear = true;

		/// <summary>
		/// Признак обнуления поверхности в очередной раз
		/// </summary>
		internal bool Cleared = false;

		/// <summary>
		/// Признак того, что при цифровом видео всегда 4 на 3
		/// </summary>
		internal bool Ratio4to3Always = false;

		/// <summary>
		/// Логика мигания сообщения об отсутствии сигнала
		/// </summary>
		private MessageBlinkLogic noSignalBlinkLogic;

		/// <summary>
		/// Construction order matters: ParentPanel is assigned before Init, because Init's setters
		/// call InvalidateImage, which uses ParentPanel.DrawEvent. No surface exists until
		/// CreateCellSurface runs, and titles go to stubs until then.
		/// </summary>
		public TVideoCell(TVideoPanel Panel, Device ADDraw, ILogSystem logSystem)
		{
			this.logSystem = logSystem;
			// The default 24x18 grid gives 432 zones per mask.
			MotionMask = new bool[detectorZonesX * detectorZonesY];
			AlarmMask = new bool[detectorZonesX * detectorZonesY];
			host = Host.Empty;
			CurrentSourceNo = -1;
			ParentPanel = Panel;
			directDrawDevice = ADDraw;
			DDS = null;
			DDSFrameRect = new Rectangle();
			SurfaceBounds = new Rectangle();
			BorderRect = new Rectangle();
			BoundsRect = new Rectangle();
			VirtualBoundsRect = new Rectangle();
			ZoomRect = new Rectangle();
			ScaledZoomRect = new Rectangle();
			Img = null;
			surfaceIsYUV = Panel.UseYUV;
			// DDSFrameRect is set before the CIF setters, so calcRatioX and calcRatioY compute
			// 384/384 and 288/288, which gives ratio 1. Zoom is still off, so the zoom rescaling
			// branch is skipped.
			DDSFrameRect.Height = 288;
			DDSFrameRect.Width = 384;
			CIF_Height = 288;
			CIF_Width = 384;
			SurfaceBounds.X = 0;
			SurfaceBounds.Y = 0;
			SurfaceBounds.Width = CIF_Width;
			SurfaceBounds.Height = CIF_Height;
			OverlayTitlesLogic = new OverlayTitlesLogicStub();
			SelfContainedTitlesLogic = new SelfContainedTitlesLogicStub();
			TitlesIcons = new TitlesIcons();
			// The lambda reads SelfContainedTitlesLogic each time it fires. Icon changes therefore
			// reach whatever logic CreateCellSurface installed later, not the stub present now.
			TitlesIcons.Changed += icons => SelfContainedTitlesLogic.RedrawIconsSurface();
			noSignalBlinkLogic = new MessageBlinkLogic(this);
			Init();
		}

		/// <summary>Initialize all cell (frame) settings.</summary>
		public void Init()
		{
			// Resets per-session state. Setters such as TitleTime and Detector return early when
			// the value is already cleared, so calling this on a fresh cell causes no redraw work
			// beyond the Zoomed and ShowMask invalidations.
			MakePicture = false;
			PrintPicture = false;
			NeedClear = true;
			ShowMask = false;
			// Written to the field directly, so MaskInvalidateNeeded is not raised a second time
			// (ShowMask above already raised it).
			FShowMaskZone = 0x80;
			Zoomed = false;
			decoderTimeStamp = 0;
			timeStampMs = 0;
			времяСинхронизации = 0;
			получаемКадрыПоЗапросу = false;
			показыватьТочкиСоответствия = false;
			зонаВалидностиОтрисована = false;
			if (_точкиСоответствия != null)
			{
				_точкиСоответствия.Clear();
				_точкиСоответствия = null;
			}

			TitleTime = TimeSpan.MinValue;
			TitleDate = DateTime.MinValue;
			Detector = 0;
			DestroyToolBar();
			выводилиСообщениеОбОшибкеСозданияПоверхностиЯчейки = false;
			выводилиСообщениеОбОшибкеВыводаПоверхностиЯчейки = false;
		}

		/// <summary>Free all frame's surfaces.</summary>
		public void FreeSurfaces()
		{
			// DDS is set to null before anything else is released, and the old surface is disposed
			// only at the end, after the dependent title and overlay surfaces have been released.
			Surface old = DDS;
			if (DDS != null)
			{
				DDS = null;
			}
			createMainCellSurfaceErrorCounter = 0;
			OverlayTitlesLogic.FreeSurfaces();
			SelfContainedTitlesLogic.FreeSurfaces();
			// These two calls may be deferred to the draw thread through beginInvokeFromDrawThread
			// when this runs elsewhere, so the overlay surfaces can outlive this method briefly.
			ПоказыватьТочкиСоответствия(false);
			ShowPrivacyZone(false);
			createServiceCellSurfaceErrorCounter = 0;
			// The fields are written directly, so needInvalidateCutting is not raised. A new
			// surface starts without cutting.
			horizontCutting = 0;
			verticalCutting = 0;
		   if (old != null) old.Dispose();
		}

		public const int CaptionSurface_bgcolor = 0x_FD00;
		internal uint createMainCellSurfaceErrorCounter = 0;
		internal uint createServiceCellSurfaceErrorCounter = 0;
		internal bool выводилиСообщениеОбОшибкеВыводаПоверхностиЯчейки = false;

		private bool выводилиСообщениеОбОшибкеСозданияПоверхностиЯчейки = false;

		/// <summary>
		/// Создает поверхность для ячейки с указанным размером (без указания типа)
		/// </summary>
		/// <param name="directDrawDevice"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		private Surface createSurface(Device directDrawDevice, int width, int height, ref bool videoMemory, ref bool YUV)
		{
			// On success the error counter and the logged flag are reset, and NeedClear is set so
			// that the new, uninitialised surface is painted before video is drawn.
			try
			{
				// The Surface constructor receives videoMemory by ref, so whatever value it leaves
				// there flows back to the caller's isVideoMemory.
				var surface = new Surface(directDrawDevice, width, height, ref videoMemory, YUV);

			   createMainCellSurfaceErrorCounter = 0;
			   выводилиСообщениеОбОшибкеСозданияПоверхностиЯчейки = false;
			   NeedClear = true;
			   return surface;
			}
			catch (Exception E)
			{
				// This one COM error code, raised while YUV was requested, leads to a single retry
				// with YUV switched off. Because YUV is passed by ref, the caller's surfaceIsYUV
				// becomes false as well. The retry has YUV false, so it cannot recurse again.
				if (YUV && (E is COMException) && ((COMException)E).ErrorCode == -2005532527)
				{
					YUV = false;

					return createSurface(directDrawDevice, width, height, ref videoMemory, ref YUV);
				}
				else
				{
					// Other failures increment the counter on every attempt, but only the first
					// failure is logged until a later success resets the flag. Returning null
					// leaves DDS null.
					createMainCellSurfaceErrorCounter = createMainCellSurfaceErrorCounter + 1;
					if (!выводилиСообщениеОбОшибкеСозданияПоверхностиЯчейки)
					{
						var title = " поверхности ( " + width + " x " + height + " " +
									(videoMemory ? "video" : "system") + (YUV ? "YUV" : "RGB") +
									") ячейки №" + CellNo;
						logSystem.logException(E, "Создание" + title);
						выводилиСообщениеОбОшибкеСозданияПоверхностиЯчейки = true;
					}

					return null;
				}
			}
		}

		public bool LargerOverMaxSupportedVideoMem { get; set; }

		public bool IsVideoMemory => isVideoMemory;

		/// <summary>
		/// Создание поверхности ячейки и соответствующих временнЫх поверхностей
		/// </summary>
		/// <param name="ADDraw"></param>
		private void CreateMainCellSurface(Device ADDraw, bool safeVideo, Size maxTexture)
		{
			if (DDS != null)
			{
				DDS.Dispose();
			}
			// For example, with a maximum texture of 2048x2048, bounds of 2560x1440 exceed it. The
			// surface then goes to system memory and the panel's allocation check is skipped.
			// safeVideo also forces system memory.
			LargerOverMaxSupportedVideoMem = SurfaceBounds.Width > maxTexture.Width || SurfaceBounds.Height > maxTexture.Height;
			isVideoMemory = !safeVideo && !LargerOverMaxSupportedVideoMem;
			DDS = createSurface(directDrawDevice, SurfaceBounds.Width, SurfaceBounds.Height, ref isVideoMemory, ref surfaceIsYUV);
			if (DDS != null)
			{
				// checkSurfaceAllocation receives the final isVideoMemory, which may have been
				// changed by the Surface constructor.
				if (!LargerOverMaxSupportedVideoMem)
					ParentPanel.checkSurfaceAllocation(isVideoMemory);
				ParentPanel.ClearSurface(DDS, SurfaceIsYUV);
			}
		}

		/// <summary>
		/// surfaceIsYUV is read again after CreateMainCellSurface, so a YUV surface that fell back
		/// to RGB inside createSurface gets the RGB titles logic. New logic objects are created on
		/// every call.
		/// </summary>
		internal void CreateCellSurface(Device ADDraw, bool safeVideo, Size maxTexture)
		{
			directDrawDevice = ADDraw;
			surfaceIsYUV = ParentPanel.UseYUV;
			CreateMainCellSurface(directDrawDevice, safeVideo, maxTexture);
			if (surfaceIsYUV)
			{
				OverlayTitlesLogic = new OverlayTitlesLogicYUV(this, ParentPanel.TitlesLogicContext, noSignalBlinkLogic);
				SelfContainedTitlesLogic = new SelfContainedTitlesLogicYUV(this, ParentPanel.TitlesLogicContext);
			}
			else
			{
				OverlayTitlesLogic = new OverlayTitlesLogicRGB(this, ParentPanel.TitlesLogicContext);
				SelfContainedTitlesLogic = new SelfContainedTitlesLogicStub();
			}
		}

		public void setCaptionColorKey(Color color)
		{
			OverlayTitlesLogic.SetCaptionColorKey(color);
			SelfContainedTitlesLogic.SetCaptionColorKey(color);
		}

		/// <summary>
		/// Получить номер детекторного кружка
		/// </summary>
		/// <param name="x">Положение мыши по x в пространстве панели</param>
		/// <param name="y">Положение мыши по y в пространстве панели</param>
		/// <returns></returns>
		public int GetDetectorZone(int x, int y, Rectangle? boundsRect = null)
		{
			// Works in panel coordinates after removing the titles strip and the cutting. For
			// example, with bounds (0,0,480,360) and a 24x18 grid, zones are 20x20. The point
			// (50,45) falls in row 2, column 2, which gives zone 2*24+2 = 50.
			Rectangle drawBounds = boundsRect.HasValue ? boundsRect.Value : BoundsRect;
			drawBounds = ExcludeCutting(ExcludeTitles(drawBounds));
			var HDetectorWidth = (float) (drawBounds.Width)/detectorZonesX;
			var VDetectorHeight = (float) (drawBounds.Height)/detectorZonesY;
			int DZone = (int) ((y - drawBounds.Top)/VDetectorHeight)*detectorZonesX +
						(int) ((x - drawBounds.Left)/HDetectorWidth);
			// Points past the bottom-right corner are pulled back to the last zone index, 431 for
			// the default grid.
			if (DZone >= detectorZonesX*detectorZonesY) DZone = detectorZonesX*detectorZonesY - 1;
			return DZone;
		}

		/// <summary>
		/// Установка детекторной маски
		/// </summary>
		/// <param name="int_mask">Маска</param>
		/// <param name="alarm">Вид маски</param>
		public void SetDetectorMask(int[] int_mask, bool alarm)
		{
			// Each int holds one row, with column 0 in the highest used bit. With 24 columns,
			// column 0 is bit 23 (0x800000) and column 23 is bit 0. An array shorter than the row
			// count is ignored.
			if (int_mask.Length < detectorZonesY) return;
			bool[] WorkMask;
			if (alarm) WorkMask = AlarmMask;
			else WorkMask = MotionMask;
			for (int i = 0; i < detectorZonesY; i++)
			{
				int TempBit = int_mask[i];
				for (int j = 0; j < detectorZonesX; j++)
				{
					int mNum = (i * detectorZonesX) + j;
					// Elements are written into the existing AlarmMask or MotionMask array, so the
					// setters do not run and MaskInvalidateNeeded is not raised by this method.
					if ((TempBit & (1 << ((DetectorZonesX - 1) - j))) != 0)
						WorkMask[mNum] = true;
					else WorkMask[mNum] = false;
				}
			}
		}

		/// <summary>
		/// Get detector mask from a video panel cell
		/// </summary>
		/// <param name="int_mask">Mask.</param>
		/// <param name="alarm">Wether or not to show alarm windows in the mask.</param>
		public void GetDetectorMask(ref int[] int_mask, bool alarm)
		{
			// The inverse of SetDetectorMask using the same bit order. Entries after the last grid
			// row keep their previous values.
			if (int_mask.Length < detectorZonesY) return;
			bool[] WorkMask;
			if (alarm) WorkMask = AlarmMask;
			else WorkMask = MotionMask;
			for (int i = 0; i < detectorZonesY; i++)
			{
				var TempBit = 0;
				for (int j = 0; j < detectorZonesX; j++)
				{
					int mNum = (i * detectorZonesX) + j;
					if (WorkMask[mNum])
						TempBit |= (1 << ((DetectorZonesX - 1) - j));
				}
				int_mask[i] = TempBit;
			}
		}

		/// <summary>
		/// Установка размеров фрэйма
		/// </summary>
		/// <param name="left">по x</param>
		/// <param name="top">по y</param>
		/// <param name="width">ширина</param>
		/// <param name="height">высота/param>
		/// <param name="Virtual">виртуально</param>
		public void SetBoundsRect(int left, int top, int width, int height, bool Virtual)
		{
			// Virtual bounds are only stored. Real bounds also reposition the toolbar and raise
			// SizeChanged, but only when the width or height differs, not for a pure move.
			if (Virtual)
			{
				VirtualBoundsRect.X = left;
				VirtualBoundsRect.Width = width;
				VirtualBoundsRect.Y = top;
				VirtualBoundsRect.Height = height;
			}
			else
			{
				var changed = BoundsRect.Width != width || BoundsRect.Height != height;
				BoundsRect.X = left;
				BoundsRect.Width = width;
				BoundsRect.Y = top;
				BoundsRect.Height = height;
				updateToolBarBounds();

				if (changed && SizeChanged != null)
					SizeChanged(this, BoundsRect.Size);
			}
		}

		private delegate void updateToolBarBoundsInvoke();

		/// <summary>
		/// Marshals to the toolbar's UI thread like the other toolbar methods. Clipping is removed
		/// for all children before the move and added again afterwards, so the clip regions match
		/// the new position.
		/// </summary>
		public void updateToolBarBounds()
		{
			if (toolBar == null)
				return;

			if (toolBar.InvokeRequired)
			{
				toolBar.BeginInvoke(new updateToolBarBoundsInvoke(updateToolBarBounds));
				return;
			}

			foreach (Control c in toolBar.Controls)
			{
				toolBar.removeClippingForControl(c.Handle);
			}

			// While another cell is expanded, this cell's toolbar is hidden. Otherwise the toolbar
			// is shown again if an earlier call hid it.
			var anotherRegionIsExpanded = ParentPanel.ExpandedCellNo >= 0;
			var myRegionIsExpanded = Expanded;
			if (anotherRegionIsExpanded && !myRegionIsExpanded)
			{
				toolBar.Visible = false;
				return;
			}
			else if (!toolBar.Visible)
				toolBar.Visible = true;

			var regionBounds = myRegionIsExpanded ? ParentPanel.BoundsRect : BoundsRect;
			// Bounds are kept relative to the panel. They are shifted by ParentPanel.ScreenBounds
			// into screen space and converted to client space. For example, a region at x=100 with
			// a screen origin of 200 becomes screen x=300 before RectangleToClient.
			toolBar.Bounds =
				ParentPanel.RectangleToClient(
					new Rectangle(regionBounds.Left + ParentPanel.ScreenBounds.X, regionBounds.Top + ParentPanel.ScreenBounds.Y,
						regionBounds.Width, regionBounds.Height));

			foreach (Control c in toolBar.Controls)
			{
				toolBar.addClippingForControl(c.Handle);
			}
		}

		/// <summary>
		/// Start tick and timeout of the pending screenshot, shared by print and save requests.
		/// </summary>
		private int началоСозданияСнимка;
		private int sceenshootTimeout;

		/// <summary>
		/// Вывести картинку на печать (задержка - максимально 5 секунд)
		/// </summary>
		public void PrintImage(Action<Bitmap> handler, int sceenshootTimeout_ms)
		{
			// The timeout is started only when no save request is pending. A print added to a
			// pending save therefore shares the save's deadline.
			using (TimedLock.Lock(SyncRoot))
			{
				printImage = handler;
				PrintPicture = true;
				if (!MakePicture)
				{
					началоСозданияСнимка = Environment.TickCount;
					sceenshootTimeout = sceenshootTimeout_ms;					
				}
			}
		}

		/// <summary>
		/// Сохраняет картинку из ячейки в указанный текстовый файл
		/// </summary>
		/// <param name="path"></param>
		public void GetImage(string path, int sceenshootTimeout_ms)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				PicturePath = path;
				MakePicture = true;

				// Mirrors PrintImage: a save added to a pending print keeps the print's start tick
				// and timeout.
				if (!PrintPicture)
				{
					началоСозданияСнимка = Environment.TickCount;
					sceenshootTimeout = sceenshootTimeout_ms;
				}
			}
		}

		/// <summary>
		/// Признак необходимости записать изображение в файл: значение, или имя файла
		/// </summary>
		internal bool MakePicture;

		/// <summary>
		/// Имя файла
		/// </summary>
		internal string PicturePath;

		/// <summary>
		/// Записать изображение, если требуется
		/// </summary>
		internal void checkSaveAndPrintPicture(bool imgGrabbed)
		{
			// Runs after each grab attempt. Until a frame has been grabbed, it waits for the
			// timeout. For example, with start 1000, timeout 5000 and now 4000, 3000 < 5000, so it
			// returns. Int subtraction keeps the elapsed time correct across a TickCount wrap.
			if (!MakePicture && !PrintPicture)
			{
				return;
			}
			if (!imgGrabbed && (Environment.TickCount - началоСозданияСнимка < sceenshootTimeout))
			{
				return;
			}
			
			try
			{
				Bitmap bitmap = null;
				using (TimedLock.Lock(SyncRoot))
				{
					// The bitmap comes from the current surface contents, so after a timeout it
					// holds whatever was last drawn, not necessarily a fresh frame.
					bitmap = grabBitmap();
				}
				try
				{
					if (PrintPicture)
					{
						printImage(bitmap);
					}
					if (MakePicture)
					{
						// Always written in JPEG format, whatever extension PicturePath has.
						bitmap.Save(PicturePath, ImageFormat.Jpeg);
					}
				}
				finally
				{
					bitmap.Dispose();
				}
			}
			catch (Exception E)
			{
				logSystem.logException(E, "Запись снимка");
				var сообщение = "Ошибка при записи снимка : " + E.Message;
				logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаВСистеме));
			}
			// Both requests are cleared after any attempt, including a failed one, so a screenshot
			// that failed is not retried.
			MakePicture = false;
			PrintPicture = false;
		}

		public void LockSurface(Action<LockedData> action)
		{
#pragma warning disable CS0168 // Variable is declared but never used
			// Starts as true, so if the lost-surface check itself throws, the surface is treated
			// as lost and this method throws instead of locking.
			bool isLost = true;
			try
			{
				isLost = TVideoPanel.Surface_IsLost(DDS);
			}
			catch (Exception exc)
			{
			}
			if (isLost)
				throw new Exception("Поверхность потеряна");

			// The action runs while the surface is locked. Unlock follows only after the action
			// returns.
			LockedData lockData = DDS.Lock();
			action(lockData);
			DDS.Unlock();
		}

		/// <summary>
		/// On failure the error is logged and reported as a system event, and null is returned, so
		/// callers must check for null.
		/// </summary>
		public Bitmap GrabBitmap()
		{
			Bitmap bitmap = null;
			try
			{
				using (TimedLock.Lock(SyncRoot))
				{
					bitmap = grabBitmap();
				}
			}
			catch (Exception E)
			{
				logSystem.logException(E, "Снятие скриншота");
				var сообщение =  "Ошибка при снятии скриншота снимка : " + E.Message;
				logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаВСистеме));
			}
			return bitmap;
		}

		private Bitmap grabBitmap()
		{
			bool isLost = true;
			try
			{
				isLost = TVideoPanel.Surface_IsLost(DDS);
			}
			catch
			{
			}
			if (isLost)
				throw new Exception("Поверхность потеряна");

			int width = DDSFrameRect.Width;
			int height = DDSFrameRect.Height;

			// A frame twice as wide as the CIF width at the same height, for example 768x288 with
			// CIF 384x288, gets a bitmap twice as tall (768x576). The factor 2 is handed to the
			// copy or conversion routine.
			var doubled = 1;
			if (width == 2 * CIF_Width && height == CIF_Height)
				doubled = 2;

			var bmp = new Bitmap(width, height * doubled, PixelFormat.Format32bppArgb);
			BitmapData pixelsBmp;
			var rect = new Rectangle(0, 0, width, height * doubled);
			pixelsBmp = bmp.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			LockedData data;
			try
			{
				// If the lock fails, the bitmap is unlocked and disposed here, because the caller
				// never receives it.
				data = DDS.Lock();
			}
			catch (Exception e)
			{
				bmp.UnlockBits(pixelsBmp);
				bmp.Dispose();
				throw new Exception("Ошибка при чтении изображения с ячейки : " + e.Message, e);
			}
			try
			{
				if (SurfaceIsYUV)
				{
					if (ParentPanel.HardwareSettings.UseSafeYUVConvertion)
					{
						// The surface height is passed separately from the frame height.
						// resizeSurface only recreates the surface when it must grow or change
						// mode, so the surface can be larger than the frame.
						YUV2ColorConverter.ConvertH2V2Safe(data.Data, width, height, SurfaceBounds.Height, data.Pitch,
							pixelsBmp.Scan0,
							pixelsBmp.Stride, doubled);						
					}
					else
					{
						YUV2ColorConverter.ConvertH2V2(data.Data, width, height, SurfaceBounds.Height, data.Pitch, pixelsBmp.Scan0,
							pixelsBmp.Stride, doubled);
					}
				}
				else
				{
					// For an RGB surface each row is 4 bytes per pixel, so 4*width bytes per row
					// are copied.
					TJpeg.j_copy(pixelsBmp.Scan0, data.Data, 4 * width, height, pixelsBmp.Stride, data.Pitch, doubled);
				}
			}
			catch (Exception e)
			{
				DDS.Unlock();
				bmp.UnlockBits(pixelsBmp);
				throw new Exception("Ошибка при копировании изображения с ячейки : " + e.Message, e);
			}
			DDS.Unlock();
			bmp.UnlockBits(pixelsBmp);
			return bmp;
		}

		/// <summary>
		/// Скопировать состояние одной ячейки в другую.
		/// </summary>
		/// <param name="cell"></param>
		public void CopyState(IVideoCell cell)
		{
			// The cast throws for an IVideoCell that is not a TVideoCell. Values go through
			// setters, so redraws and FreeImg side effects happen. The mask arrays are assigned by
			// reference, so both cells then share the same arrays.
			if (cell == null) return;
			var newCell = (TVideoCell) cell;
			Caption = newCell.Caption;
			TitlesIcons.SetList(cell.TitlesIcons.ToList());
			TitleTime = newCell.TitleTime;
			TitleDate = newCell.TitleDate;
			Tag = newCell.Tag;
			Recorded = newCell.Recorded;
			// Host is assigned before SourceNo, matching Clear and SetState.
			Host = newCell.Host;
			Detector = newCell.Detector;
			SourceNo = newCell.SourceNo;
			AlarmMask = newCell.AlarmMask;
			DetTime = newCell.DetTime;
			Zoomed = newCell.Zoomed;
			DetectorZonesX = newCell.DetectorZonesX;
			DetectorZonesY = newCell.DetectorZonesY;
			DetectorMask = newCell.DetectorMask;
			MotionMask = newCell.MotionMask;
			ShowMaskZone = newCell.ShowMaskZone;
			ShowMask = newCell.ShowMask;
			DebugInfo = newCell.DebugInfo;
			DecoderTimeStamp = newCell.DecoderTimeStamp;
			TimeStampMs = newCell.TimeStampMs;
			ВремяСинхронизации = newCell.ВремяСинхронизации;
			TitlesDock = newCell.TitlesDock;
			ImageTransformation = newCell.ImageTransformation;
			// Written to the field, so the NeedClear side effect of the ПолучаемКадрыПоЗапросу
			// setter does not run.
			получаемКадрыПоЗапросу = newCell.получаемКадрыПоЗапросу;
		}

		/// <summary>
		/// Изменяет размер временной поверхности ячейки
		/// </summary>
		/// <param name="width">Ширина</param>
		/// <param name="height">Высота</param>
		private void resizeSurface(int width, int height, bool YUV)
		{
			// YUV is kept only when the panel uses YUV. callClear marks a mode change. A switch to
			// YUV additionally requires the size to fit the maximum texture, with width <= max and
			// height strictly < max.
			YUV &= ParentPanel.UseYUV;
			bool callClear = surfaceIsYUV != YUV;
			if (callClear && YUV)
			{
				callClear &= width <= ParentPanel.HardwareSettings.MaxTextureSize.Width &&
							 height < ParentPanel.HardwareSettings.MaxTextureSize.Height;
			}

			// The surface is recreated only to grow or to change mode. Smaller frames reuse the
			// larger surface: a 768x576 surface stays when 384x288 frames of the same mode arrive.
			if ((SurfaceBounds.Width < width) || (SurfaceBounds.Height < height) || callClear)
			{
				SurfaceBounds.Width = width;
				SurfaceBounds.Height = height;
				surfaceIsYUV = YUV;
				CreateMainCellSurface(directDrawDevice, ParentPanel.safeVideo,
									ParentPanel.HardwareSettings.MaxTextureSize);

				// After a mode change the title surfaces are redrawn so they match the new pixel
				// format.
				if (callClear)
				{
					RedrawIconsSurface();
					RedrawCaptionSurface();
					RedrawTimeSurface();
					RedrawDateSurface();
				}
			}
		}

		private bool PrintPicture = false;

		/// <summary>
		/// Приватная структура буфера
		/// </summary>
		private Buffers.TDecodedBuffer Img;

		private Host host;

		/// <summary>
		/// Получает изображение (завершает получение), и готовит его для вывода на временную поверхность
		/// </summary>
		/// <returns>Получено ли изображение.</returns>
		public bool GrabImage()
		{
			// True when a frame was copied, or when the blink logic reports that it drew the
			// no-signal message. The caller uses this to decide whether to present the cell.
			var grabbed = GrabImageInternal();
			grabbed|= noSignalBlinkLogic.Process(Detector == 2, grabbed);
			return grabbed;
		}
		private bool GrabImageInternal()
		{
			Buffers.TDecodedBuffer localimg = null;
			int cell_width;
			int cell_height;
			// The pending frame is taken out and the lock released at once. The slow copy then
			// runs without holding Img_SyncRoot, and the producer can post the next frame
			// meanwhile.
			using (TimedLock.Lock(Img_SyncRoot))
			{
				localimg = Img;
				Img = null;
			}
			if (localimg == null)
				return false;

			Buffers.TBitmapBuffer tmp = localimg.BmpBuf;
			// Transform may return a different buffer. Later steps lock and read that buffer,
			// while localimg is still the one released at the end.
			if (imageTransformer != null)
				tmp = imageTransformer.Transform(tmp);
			using (ImmediatelyReadLock.Lock(tmp.Sync_Root))
			{
				cell_height = tmp.Height;
				cell_width = tmp.Width;
				// A frame with a zero width or height is released immediately, and the surface is
				// left as it was.
				if (cell_width == 0 || cell_height == 0)
				{
					var message = "GrabImage: cell_width = " + cell_width + ", cell_height = " + cell_height;
					localimg.setReaded(message);
					return false;
				}
				// The three YUV layouts and grayscale go to a YUV surface; any other colour space
				// means an RGB surface. This local variable shadows the field, which resizeSurface
				// updates.
				var surfaceIsYUV = tmp.ColorSpace == J_COLOR_SPACE.JCS_YUVH2V2
								 || tmp.ColorSpace == J_COLOR_SPACE.JCS_IYUV
								 || tmp.ColorSpace == J_COLOR_SPACE.JCS_YUVH2V1
								 || tmp.ColorSpace == J_COLOR_SPACE.JCS_GRAYSCALE;
				resizeSurface(cell_width, cell_height, surfaceIsYUV);
				LockedData surfaceData;
				try
				{
					// If the lock fails, the frame is released and the panel reports the error.
					// The caller gets false and the previous image stays on screen.
					surfaceData = DDS.Lock();
				}
				catch (Exception exc)
				{
					localimg.setReaded("Cell.GrabImage DDS.Lock exception");
					ParentPanel.вывестиСообщениеОбОшибкеLockVideoMemory( CellNo, exc);
					return false;
				}
				// The managed pixel array is pinned so the native copy routines can use its
				// address. WhenOutOfScope frees the handle when the using block ends.
				using (GCHandle.Alloc(tmp.data, GCHandleType.Pinned).WhenOutOfScope(h => h.Free()))
				{
					var data = Marshal.UnsafeAddrOfPinnedArrayElement(tmp.data, 0);
					var bmpData = new LockedData(data, tmp.Pitch, tmp.Width, tmp.Height);
					// The SurfaceIsYUV property, not the local, decides the copy path. After a
					// failed YUV creation the surface may be RGB even when the frame is YUV.
					grabImageData(bmpData, tmp.ColorSpace, surfaceData, SurfaceIsYUV);
				}
			}
			// The surface is unlocked only after the buffer's lock is left. Both stay held for the
			// whole copy.
			DDS.Unlock();
			DebugInfo = localimg.DebugInfo;
			DecoderTimeStamp = localimg.DecoderTimeStamp;
			TimeStampMs = localimg.TimeStampMs;
			// A non-positive gap gives 0, and otherwise the gap is capped at 500. For example, 750
			// gives 500 and 120 gives 120.
			ПорогСинхронизации = localimg.CalculatedTimegap <= 0 ? 0 : Math.Min(localimg.CalculatedTimegap, 500);
			SyncFlag = localimg.NeedSync;
			// The timing fields are zeroed after being copied into the cell and before the buffer
			// is released, so the buffer no longer carries them.
			localimg.DecoderTimeStamp = 0;
			localimg.CalculatedTimegap = 0;
			localimg.TimeStampMs = 0;
			var analogVideo = localimg.AnalogVideo;
			localimg.setReaded("Cell.GrabImage");
			// A change in frame size updates the scale ratio and makes the overlay titles
			// recompute their positions. Width and height are handled separately.
			if (DDSFrameRect.Height != cell_height)
			{
				DDSFrameRect.Height = cell_height;
				calcRatioY();
				OverlayTitlesLogic.ПересчитатьКоординатыТитровИВремени();
			}
			if (DDSFrameRect.Width != cell_width)
			{
				DDSFrameRect.Width = cell_width;
				calcRatioX();
				OverlayTitlesLogic.ПересчитатьКоординатыТитровИВремени();
			}
			int ciw;
			int cih;
			// CIF values are applied through the setters, which rescale an active zoom area to the
			// new frame.
			calculate_CIF(cell_width, cell_height, out ciw, out cih, analogVideo);
			CIF_Width = ciw;
			CIF_Height = cih;
			NoSignalShown = false;
			// A grabbed frame has covered the surface, so no clear is needed, and the no-signal
			// state is reset.
			NeedClear = false;
			Cleared = false;
			Ratio4to3Always = analogVideo;
			return true;
		}

		private NamedObject Img_SyncRoot = new NamedObject("Img_SyncRoot");

		/// <summary>
		/// When called from GrabImageInternal, useSafeYUVConvertion keeps its default of false.
		/// Colour spaces not handled below leave the surface unchanged.
		/// </summary>
		public static void grabImageData(LockedData bmpData,
			J_COLOR_SPACE colorSpace,
			LockedData surfaceData,
			bool surfaceIsYUV,
			bool useSafeYUVConvertion = false)
		{
			if (surfaceIsYUV)
			{
				// Copies the Y plane row by row, using the source width and the surface pitch.
				TJpeg.j_copy(surfaceData.Data, bmpData.Data, bmpData.Width, bmpData.Height, surfaceData.Pitch, bmpData.Pitch, 1);
				// The chroma planes follow the Y plane in the surface. For example, with a 288-row
				// surface and pitch 384, UV1 starts at 110592 and UV2 at 110592+27648 = 138240.
				var surfaceData_UV1 = surfaceData.Data + surfaceData.Height * surfaceData.Pitch;
				var surfaceData_UV2 = surfaceData_UV1 + surfaceData.Height * surfaceData.Pitch / 4;
				var vData1 = bmpData.Data + bmpData.Pitch * bmpData.Height;

				if (colorSpace == J_COLOR_SPACE.JCS_YUVH2V2)
				{
					var vData2 = vData1 + bmpData.Pitch * bmpData.Height / 4;
					TJpeg.j_copy(surfaceData_UV1, vData1, bmpData.Width / 2, bmpData.Height / 2, surfaceData.Pitch / 2,
						bmpData.Pitch / 2, 1);
					TJpeg.j_copy(surfaceData_UV2, vData2, bmpData.Width / 2, bmpData.Height / 2, surfaceData.Pitch / 2,
						bmpData.Pitch / 2, 1);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_IYUV)
				{
					// For IYUV, j_yuv_invert is run on the source data before the chroma copy.
					// Otherwise the steps are the same as for H2V2.
					TJpeg.j_yuv_invert(bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Pitch);
					var vData2 = vData1 + bmpData.Pitch * bmpData.Height / 4;
					TJpeg.j_copy(surfaceData_UV1, vData1, bmpData.Width / 2, bmpData.Height / 2, surfaceData.Pitch / 2,
						bmpData.Pitch / 2, 1);
					TJpeg.j_copy(surfaceData_UV2, vData2, bmpData.Width / 2, bmpData.Height / 2, surfaceData.Pitch / 2,
						bmpData.Pitch / 2, 1);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_YUVH2V1)
				{
					// For H2V1, the second source plane lies Width*Height/2 after the first, and
					// the source rows are stepped by the full pitch.
					var vData2 = vData1 + bmpData.Width * bmpData.Height / 2;
					TJpeg.j_copy(surfaceData_UV1, vData1, bmpData.Width / 2, bmpData.Height / 2, surfaceData.Pitch / 2, bmpData.Pitch, 1);
					TJpeg.j_copy(surfaceData_UV2, vData2, bmpData.Width / 2, bmpData.Height / 2, surfaceData.Pitch / 2, bmpData.Pitch, 1);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_GRAYSCALE)
				{
					// Grayscale has no chroma data, so both chroma planes (Height*Pitch/2 bytes)
					// are filled with the constant 127.
					TJpeg.j_fill(surfaceData_UV1, 0, surfaceData.Height * surfaceData.Pitch / 2, 127);
				}
			}
			else
			{
				// For an RGB surface, each colour space has its own converter. When
				// useSafeYUVConvertion is set, the variants whose names end in Safe are used.
				if (colorSpace == J_COLOR_SPACE.JCS_YUVH2V2)
				{
					if (useSafeYUVConvertion)
						YUV2ColorConverter.ConvertH2V2Safe(
							bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch, 1);
					else
						YUV2ColorConverter.ConvertH2V2(
							bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch, 1);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_IYUV)
				{
					if (useSafeYUVConvertion)
						YUV2ColorConverter.ConvertIYUVSafe(
							bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch);
					else
						YUV2ColorConverter.ConvertIYUV(bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch, 1);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_YUVH2V1)
				{
					if (useSafeYUVConvertion)
						YUV2ColorConverter.ConvertH2V1Safe(
							bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch);
					else
						YUV2ColorConverter.ConvertH2V1(
						bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_GRAYSCALE)
				{
					YUV2ColorConverter.ConvertGrayscale(bmpData.Data, bmpData.Width, bmpData.Height, bmpData.Pitch, surfaceData.Data, surfaceData.Pitch);
				}
				else if (colorSpace == J_COLOR_SPACE.JCS_RGB)
				{
					TJpeg.j_copy(surfaceData.Data, bmpData.Data, 4 * bmpData.Width, bmpData.Height, surfaceData.Pitch, bmpData.Pitch, 1);
				}
			}
		}

		/// <summary>
		/// Digital video keeps its size. Analog video maps the listed widths and heights directly.
		/// Other widths are kept up to 400, divided by 4 from 1024, and otherwise halved. For
		/// example, 1280 gives 320 and 720 gives 360.
		/// </summary>
		public static void calculate_CIF(int imageWidth, int imageHeight, out int CIF_Width, out int CIF_Height, bool analogVideo)
		{
			if (!analogVideo)
			{
				CIF_Width = imageWidth;
				CIF_Height = imageHeight;
				return;
			}
			switch (imageWidth)
			{
				case 384:
					CIF_Width = 384;
					break;
				case 352:
					CIF_Width = 352;
					break;
				case 768:
					CIF_Width = 384;
					break;
				case 704:
					CIF_Width = 352;
					break;
				case 320:
					CIF_Width = 320;
					break;
				case 640:
					CIF_Width = 320;
					break;
				default:
					CIF_Width = (imageWidth <= 400) ?
							imageWidth :
							imageWidth / ((imageWidth >= 1024) ? 4 : 2);
					break;
			}
			// Heights follow the same pattern with thresholds 296 and 768. For example, 540 gives
			// 270, 1080 gives 270 and 296 is kept.
			switch (imageHeight)
			{
				case 288:
					CIF_Height = 288;
					break;
				case 240:
					CIF_Height = 240;
					break;
				case 576:
					CIF_Height = 288;
					break;
				case 480:
					CIF_Height = 240;
					break;
				default:
					CIF_Height = (imageHeight <= 296) ?
							imageHeight :
							imageHeight / ((imageHeight >= 768) ? 4 : 2);
					break;
			}
		}

		/// <summary>
		/// Called by the producer. An empty slot takes the new frame. A pending frame is replaced
		/// and released, so only the newest frame is kept.
		/// </summary>
		public void GrabDecodedBuffers(Buffers.TDecodedBuffer img)
		{
			while (true)
			{
				using (TimedLock.Lock(Img_SyncRoot))
				{
					if (Img == null)
					{
						grabDecodedBuffers(img);
						break;
					}
					// When the panel has a virtual surface for export, no frame is dropped. The
					// producer waits in 1 ms sleeps until GrabImageInternal empties the slot.
					if (!ParentPanel.VirtualSurfaceCreatedForExport)
					{
						Img.setReaded("Cell.GrabDecodedBuffers: Img != null");
						Img = null;
						grabDecodedBuffers(img);
						break;
					}
				}
				Thread.Sleep(1);
			}
		}

		/// <summary>
		/// While the panel's drawing is disabled, the frame is released at once and never becomes
		/// pending.
		/// </summary>
		private void grabDecodedBuffers(Buffers.TDecodedBuffer img)
		{
			if (ParentPanel != null && ParentPanel.DrawEnabled)
			{
				Img = img;
			}
			else
			{
				img.setReaded("Cell.GrabDecodedBuffers: !drawEnabled");
			}
		}

		/// <summary>
		/// Swaps the toolbar references and repositions both, so each toolbar follows its new
		/// cell's bounds.
		/// </summary>
		public static void SwapToolBars(TVideoCell cell1, TVideoCell cell2)
		{
			var tmp = cell1.toolBar;
			cell1.toolBar = cell2.toolBar;
			cell2.toolBar = tmp;
			cell1.updateToolBarBounds();
			cell2.updateToolBarBounds();
		}

		/// <summary>
		/// Locks cell1 and then cell2 and exchanges their pending frames.
		/// </summary>
		public static void SwapImg(TVideoCell cell1, TVideoCell cell2)
		{
			using (TimedLock.Lock(cell1.Img_SyncRoot))
			{
				using (TimedLock.Lock(cell2.Img_SyncRoot))
				{
					var tmpImg = cell1.Img;
					cell1.Img = cell2.Img;
					cell2.Img = tmpImg;
				}
			}
		}

		/// <summary>
		/// Заменяет прямоугольник ячейки, куда попала мышь на прямоугольник пространства подсистемы
		/// </summary>
		/// <param name="value">В панели </param>
		/// <returns></returns>
		public System.Drawing.Point получитьОтносительныеКоординаты(AbsoluteCoords value, int масштабОтносительныхКоординат)
		{
			return получитьОтносительныеКоординаты(value, масштабОтносительныхКоординат, масштабОтносительныхКоординат);
		}
		/// <summary>
		/// Maps a screen point to a scaled position inside the video area (titles strip excluded).
		/// For example, with cell screen bounds (100,200,400,300), point (300,350) and scale 4095,
		/// both fractions are 0.5, which gives (2047,2047). Only values above 1 are capped.
		/// </summary>
		public System.Drawing.Point получитьОтносительныеКоординаты(AbsoluteCoords value
			, int масштабОтносительныхКоординатX, int масштабОтносительныхКоординатY)
		{
			var cellBounds = GetCellBoundsInScreenCoords(false);
			var произведениеX = (float)(value.X - cellBounds.X) / cellBounds.Width;
			var произведениеY = (float)(value.Y - cellBounds.Y) / cellBounds.Height;

			return new System.Drawing.Point((int)(Math.Min(1.0f, произведениеX) * масштабОтносительныхКоординатX),
											(int)(Math.Min(1.0f, произведениеY) * масштабОтносительныхКоординатY));
		}

		/// <summary>
		/// Converts panel-relative bounds to screen coordinates using the panel's screen origin,
		/// and optionally drops the titles strip from the top.
		/// </summary>
		public Rectangle GetCellBoundsInScreenCoords(bool includeTitles)
		{
			var cellBounds = GetCurrentBounds();
			var cellBoundsLocation = new LocalScreenCoords(cellBounds.Location);
			var absoluteCoords = cellBoundsLocation.ToScreenCoords(ParentPanel.ScreenBounds.Location);
			cellBounds.Location = absoluteCoords.ToPoint();

			if (includeTitles)
				return cellBounds;

			cellBounds = ExcludeTitles(cellBounds);
			return cellBounds;
		}

		/// <summary>
		/// The titles strip takes space only on a YUV panel that outputs captions and only while a
		/// caption is set.
		/// </summary>
		private bool IsTitlesAreaVisible { get
		{
			return ParentPanel != null && ParentPanel.NeedCaptionsOutput && ParentPanel.UseYUV && Caption != null;
		}}
		/// <summary>
		/// Removes the strip height from the top. For example, a 40-pixel strip turns (0,0,400,300)
		/// into (0,40,400,260).
		/// </summary>
		public Rectangle ExcludeTitles(Rectangle bounds)
		{
			if (IsTitlesAreaVisible)
			{
				var rectangleHeight = SelfContainedTitlesLogic.CaptionSurfaceRect_Height;
				return new Rectangle(bounds.X, bounds.Y + rectangleHeight,
					bounds.Width, bounds.Height - rectangleHeight);
			}
			return bounds;
		}

		public vi.МаркерИсточника GetTitleObjectAt(AbsoluteCoords coords)
		{
			if (!IsTitlesAreaVisible) return null;
			return SelfContainedTitlesLogic.GetTitleObjectAt(
						LocalScreenCoords.CreateFrom(ParentPanel.ScreenBounds.Location, coords))
						as vi.МаркерИсточника;
		}

		private int horizontCutting;
		private int verticalCutting;

		internal void ResetCutting()
		{
			verticalCutting = horizontCutting = 0;
		}

		/// <summary>
		/// Cutting is applied symmetrically. For example, (0,0,400,300) with horizontal cutting 10
		/// and vertical cutting 5 becomes (10,5,380,290).
		/// </summary>
		public Rectangle ExcludeCutting(Rectangle rect)
		{
			rect.X += horizontCutting;
			rect.Y += verticalCutting;
			rect.Width -= horizontCutting << 1;
			rect.Height -= verticalCutting << 1;
			return rect;
		}

		internal int HorizontCutting
		{
			get { return horizontCutting; }
			set
			{
				if (horizontCutting == value)
					return;
				horizontCutting = value;
				needInvalidateCutting = true;
			}
		}

		internal int VerticalCutting
		{
			get { return verticalCutting; }
			set
			{
				if (verticalCutting == value)
					return;
				verticalCutting = value;
				needInvalidateCutting = true;
			}
		}

		#region privacy zone
		private Rectangle privacyZone;
		/// <summary>
		/// Невидимый прямоугольник, каждая точка которого выделена
		/// </summary>
		public Rectangle PrivacyZone
		{
			get { return privacyZone; }
			// The rectangle is only stored here. It is drawn on the next отрисоватьPrivacyZone,
			// which the image invalidation prompts.
			set
			{
				privacyZone = value;
				privacyZone_needInavlidate = true;
				InvalidateImage();
			}
		}

		/// <summary>
		/// Очистить невидимый прямоугольник
		/// </summary>
		public void ClearPrivacyRectangle()
		{
			PrivacyZone = Rectangle.Empty;
		}

		/// <summary>
		/// Показывает или скрывает границы невидимого прямоугольника
		/// </summary>
		public void ShowPrivacyZone(bool show)
		{
			// When called off the draw thread, the call is re-issued there asynchronously and this
			// call returns. The overlay surface is therefore touched only on the draw thread.
			if (ParentPanel.DrawThreadNeedInvoke)
			{
				ParentPanel.beginInvokeFromDrawThread(new ПоказыватьInvoke(ShowPrivacyZone), show);
				return;
			}

			показыватьPrivacyZone = show;
			if (показыватьPrivacyZone)
			{
				// The surface is created once, sized by the panel's PrivacyZoneRect, and then
				// cleared to transparent each time it is shown.
				if (privacyZoneSurface == null)
				{
					var bounds = TVideoPanel.PrivacyZoneRect;
					privacyZoneSurface = ParentPanel.CreateSurface(bounds.Width, bounds.Height, "privacyZone [" + CellNo + "]", false);
				}
				ParentPanel.ClearTransparentSurface(privacyZoneSurface, false);
			}
			else if (privacyZoneSurface != null && !показыватьPrivacyZone)
			{
				// Hiding disposes the surface. Hiding when no surface exists returns without
				// invalidating.
				privacyZoneSurface.Dispose();
				privacyZoneSurface = null;
			}
			else
				return;
			privacyZone_needInavlidate = true;
			InvalidateImage();
		}

		/// <summary>
		/// Сохраняет состояние действия невидимого прямоугольника на случай полной перерисовки поверхности ячеек
		/// </summary>
		internal bool показыватьPrivacyZone;

		/// <summary>
		/// Невидимый прямоугольник изменился и требует перерисовки
		/// </summary>
		private bool privacyZone_needInavlidate;

		/// <summary>
		/// Поверхность, выводимая на панель при Shift-перетаскивании
		/// </summary>
		internal Surface privacyZoneSurface;

		/// <summary>
		/// Returns null when the zone is hidden, and the surface unchanged when nothing changed.
		/// Otherwise the surface is cleared to transparent and the zone outline is drawn in the
		/// privacy colour.
		/// </summary>
		internal Surface отрисоватьPrivacyZone()
		{
			if (privacyZoneSurface == null)
				return null;
			if (!privacyZone_needInavlidate)
				return privacyZoneSurface;
			privacyZone_needInavlidate = false;
			ParentPanel.ClearTransparentSurface(privacyZoneSurface, false);
			privacyZoneSurface.ForeColor = TVideoPanel.ЦВЕТ_PrivacyZone;
			privacyZoneSurface.DrawBox(privacyZone);
			return privacyZoneSurface;
		}
		#endregion privacy zone
		public event Action<IVideoCell, Rectangle, Graphics> DrawUserGlyphs;
		public bool ShowUserGlyphs => DrawUserGlyphs != null;
		/// <summary>
		/// Graphics is Lazy so that it is created only when a handler is attached.
		/// </summary>
		public void OnDrawUserGlyphs(Lazy<Graphics> graphics, Rectangle bounds)
		{
			if (DrawUserGlyphs != null)
				DrawUserGlyphs(this, bounds, graphics.Value);
		}


		#region Точки соответствия
		/// <summary>
		/// Точки соответствии в прямоугольнике от 0 до 4095
		/// </summary>
		private ArrayList _точкиСоответствия;
		/// <summary>
		/// The list is created on first use. Init and FreeSurfaces can drop it again, and
		/// отрисоватьТочкиСоответствия checks the field for null before using this property.
		/// </summary>
		private ArrayList точкиСоответствия { get
		{
			if (_точкиСоответствия == null)
				_точкиСоответствия = new ArrayList();
			return _точкиСоответствия;
		}}
		private int текущаяТочка;
		/// <summary>
		/// Координаты текущей точки
		/// </summary>
		public Point ОтносительныеКоординатыТекущейТочки
		{
			get
			{
				// Read under the list's lock. (-1,-1) means no valid current point.
				using (ReadLock.Lock(точкиСоответствия_SyncRoot))
				{
					if (текущаяТочка < 0 || текущаяТочка >= точкиСоответствия.Count)
						return new Point(-1, -1);
					return (Point)точкиСоответствия[текущаяТочка];
				}
			}
		}

		public RectangleF SelectionRect { get { return ParentPanel.SelectionRect; } }

		/// <summary>
		/// Задать координаты точки текущей точки.
		/// </summary>
		/// <param name="value"></param>
		public void задатьТекущуюТочку(Point value)
		{
			// A current index outside the list is ignored without change. Otherwise the point is
			// replaced and the overlay redrawn.
			using (ReadLock.Lock(точкиСоответствия_SyncRoot))
			{
				if (текущаяТочка < 0 || текущаяТочка >= точкиСоответствия.Count)
					return;
				точкиСоответствия[текущаяТочка] = value;
			}
			ТочкиСоответствияInvalidateNeeded = true;
			InvalidateImage();
		}

		/// <summary>
		/// Удалить точку из списка
		/// </summary>
		public void удалитьТекущуюТочку()
		{
			using (WriteLock.Lock(точкиСоответствия_SyncRoot))
			{
				_точкиСоответствия.RemoveAt(текущаяТочка);
			}
			ТочкиСоответствияInvalidateNeeded = true;
			InvalidateImage();
		}

		/// <summary>
		/// Задать все точки внутреннего списка
		/// </summary>
		/// <param name="точки">Список точек</param>
		public void установитьСвязанныеТочки(ICollection точки)
		{
			// The list is replaced under the write lock, but no redraw flag is raised. The new
			// points appear once something sets ТочкиСоответствияInvalidateNeeded, for example
			// InvalidateТочкиСоответствия.
			using (WriteLock.Lock(точкиСоответствия_SyncRoot))
			{
				точкиСоответствия.Clear();
				точкиСоответствия.AddRange(точки);
			}
		}
		/// <summary>
		/// Очистить список связанных точек.
		/// </summary>
		public void очиститьСвязанныеТочки()
		{
			using (WriteLock.Lock(точкиСоответствия_SyncRoot))
			{
				точкиСоответствия.Clear();
			}
			ТочкиСоответствияInvalidateNeeded = true;
			InvalidateImage();
		}
		/// <summary>
		/// Назначить текущей точкой точку с индексом. У цепочки тоже.
		/// </summary>
		/// <param name="index"></param>
		public void назначитьТекущейТочкойСоответствия(int index)
		{
			// The index is not validated. An out-of-range index simply highlights no point when
			// drawing and makes ОтносительныеКоординатыТекущейТочки return (-1,-1).
			текущаяТочка = index;
			ТочкиСоответствияInvalidateNeeded = true;
			InvalidateImage();
		}

		private NamedReaderWriterLock точкиСоответствия_SyncRoot = new NamedReaderWriterLock("TVideoCell.точкиСоответствия_SyncRoot", false);

		public void InvalidateТочкиСоответствия()
		{
			ТочкиСоответствияInvalidateNeeded = true;
		}

		/// <summary>
		/// Вид прицела точек соответствия требует обновления
		/// </summary>
		private bool ТочкиСоответствияInvalidateNeeded;

		/// <summary>
		/// Показывать или спрятать точки соответствия
		/// </summary>
		public void ПоказыватьТочкиСоответствия(bool показывать)
		{
			// Shares точкиСоответствияSurface with the centre and validity-zone overlays. The
			// surface is sized by OptimalRectForMaskSurface and disposed on hide only when the
			// validity zone is not shown.
			if (ParentPanel.DrawThreadNeedInvoke)
			{
				ParentPanel.beginInvokeFromDrawThread(new ПоказыватьInvoke(ПоказыватьТочкиСоответствия), показывать);
				return;
			}

			показыватьТочкиСоответствия = показывать;
			if (показыватьТочкиСоответствия)
			{
				if (точкиСоответствияSurface == null)
				{
					var bounds = OptimalRectForMaskSurface;
					точкиСоответствияSurface = ParentPanel.CreateSurface(bounds.Width, bounds.Height, "точкиСоответствия [" + CellNo + "]", false);
				}
				ParentPanel.ClearTransparentSurface(точкиСоответствияSurface, false);
			}
			else if (точкиСоответствияSurface != null && !показыватьЗонуВалидности)
			{
				точкиСоответствияSurface.Dispose();
				точкиСоответствияSurface = null;
			}
			else
				return;
			ТочкиСоответствияInvalidateNeeded = true;
			InvalidateImage();
		}

		/// <summary>
		/// Сохраняет состояние действия точки соответствия на случай полной перерисовки поверхности ячеек
		/// </summary>
		internal bool показыватьТочкиСоответствия;
		/// <summary>
		/// Поверхность, выводимая на панель в режиме выделения точки соответствия и окна настройки
		/// </summary>
		internal Surface точкиСоответствияSurface;

		/// <summary>
		/// Отрисовывает точки соответствия в точкиСоответствияSurface
		/// </summary>
		internal Surface отрисоватьТочкиСоответствияИЗонуВалидности()
		{
			// Returns null while no overlay surface exists. Without a pending invalidation, it
			// redraws only when the validity zone's drawn state differs from its shown state.
			if (точкиСоответствияSurface == null)
				return null;
			if (!ТочкиСоответствияInvalidateNeeded)
			{
				if (!(показыватьЗонуВалидности && !зонаВалидностиОтрисована
					|| !показыватьЗонуВалидности && зонаВалидностиОтрисована))
					return точкиСоответствияSurface;
			}
			ТочкиСоответствияInvalidateNeeded = false;

			try
			{
				if (точкиСоответствияSurface.IsLost)
					точкиСоответствияSurface.Restore();
				// The surface is filled with BlueViolet and that colour is set as the colour key,
				// which makes the fill transparent when blitted. Restore or fill errors return
				// null for this frame.
				точкиСоответствияSurface.ColorFill(Color.BlueViolet);
				точкиСоответствияSurface.SetColorKey(Color.BlueViolet);
			}
			catch
			{
				return null;
			}

			if (показыватьТочкиСоответствия)
				отрисоватьТочкиСоответствия();
			if (показыватьЗонуВалидности)
				отрисоватьЗонуВалидности();
			return точкиСоответствияSurface;
		}

		/// <summary>
		/// Под точками соответствия подразумеваются: "ЦЕЛИ", список "ТОЧКА", списки "ЛИНИЯ" и "СТВОЛ"
		/// </summary>
		private void отрисоватьТочкиСоответствия()
		{
			// Points use a 0 to 4095 space and negative coordinates are skipped. For example, on a
			// 704x576 surface, (2048,1024) maps to (352,144).
			if (_точкиСоответствия == null || точкиСоответствия.Count == 0)
				return;
			var bounds = GetCurrentBounds();
			// Larger cells, where height plus width exceeds 800, use the panel's bigger font.
			точкиСоответствияSurface.Font = bounds.Height + bounds.Width > 800 ? ParentPanel.VideoOnRequestFont : ParentPanel.OverlayTitlesFont;
			var surfaceBounds = new Rectangle(0, 0, точкиСоответствияSurface.Width, точкиСоответствияSurface.Height);
			using (ReadLock.Lock(точкиСоответствия_SyncRoot))
			{
				for (var i = 0; i < точкиСоответствия.Count; i++)
				{
					var x = ((Point)точкиСоответствия[i]).X;
					var y = ((Point)точкиСоответствия[i]).Y;
					if (x >= 0 && y >= 0)
					{
						x = surfaceBounds.X + surfaceBounds.Width * x / 4095;
						y = surfaceBounds.Y + surfaceBounds.Height * y / 4095;
						// The current point gets a large cross (width/16, thickness 3). The other
						// points get a 1-based number label and a small blue cross. Text errors
						// are ignored so the cross is still drawn.
						if (i == текущаяТочка)
						{
							int lineLength = surfaceBounds.Width / 16;
							нарисоватьКрестик(точкиСоответствияSurface, x, y, lineLength, TVideoPanel.ЦВЕТ_ДРУГОЙ_ЗОНЫ, 3);
						}
						else
						{
							try
							{
								точкиСоответствияSurface.ForeColor = Color.Blue;
								точкиСоответствияSurface.DrawText(x + 4, y, (i + 1).ToString());
							}

							catch { }
							нарисоватьКрестик(точкиСоответствияSurface, x, y, 8, Color.Blue, 2);

						}
					}
				}
			}
		}
		#endregion //Точки соответствия

		#region Показать центр
		/// <summary>
		/// Показывать или спрятать центр
		/// </summary>
		public void ПоказыватьЦентр(bool показывать)
		{
			// Uses the same shared surface. Hiding disposes it whenever it exists, regardless of
			// the points and validity-zone flags.
			if (ParentPanel.DrawThreadNeedInvoke)
			{
				ParentPanel.beginInvokeFromDrawThread(new ПоказыватьInvoke(ПоказыватьЦентр), показывать);
				return;
			}

			показыватьЦентр = показывать;
			if (показыватьЦентр)
			{
				if (точкиСоответствияSurface == null)
				{
					var bounds = OptimalRectForMaskSurface;
					точкиСоответствияSurface = ParentPanel.CreateSurface(bounds.Width, bounds.Height, "точкиСоответствия-Центр [" + CellNo + "]", false);
				}
				// Surface creation may have failed. The method then stops without raising the
				// invalidation flag.
				if (точкиСоответствияSurface == null)
					return;
				ParentPanel.ClearTransparentSurface(точкиСоответствияSurface, false);
			}
			else if (точкиСоответствияSurface != null)
			{
				точкиСоответствияSurface.Dispose();
				точкиСоответствияSurface = null;
			}

			ПоказыватьЦентрInvalidateNeeded = true;
			InvalidateImage();
		}

		internal bool ПоказыватьЦентрInvalidateNeeded;

		/// <summary>
		/// Сохраняет состояние действия окна центра на случай полной перерисовки поверхности ячеек
		/// </summary>
		internal bool показыватьЦентр;

		/// <summary>
		/// Отрисовывает центр в точкиСоответствияSurface
		/// </summary>
		internal Surface отрисоватьЦентр()
		{
			// Draws a cross at the surface centre with arms of width/16. For example, a 704-wide
			// surface gives 44-pixel arms. The surface is cleared first, so this output replaces
			// earlier points drawn there.
			if (точкиСоответствияSurface == null)
				return null;
			if (!ПоказыватьЦентрInvalidateNeeded)
				return точкиСоответствияSurface;
			ПоказыватьЦентрInvalidateNeeded = false;
			ParentPanel.ClearTransparentSurface(точкиСоответствияSurface, false);
			var bounds = new Rectangle(0, 0, точкиСоответствияSurface.Width, точкиСоответствияSurface.Height);
			var x = bounds.X + bounds.Width / 2;
			var y = bounds.Y + bounds.Height / 2;
			var lineLength = bounds.Width / 16;
			нарисоватьКрестик(точкиСоответствияSurface, x, y, lineLength, TVideoPanel.ЦВЕТ_ДРУГОЙ_ЗОНЫ, 3);
			return точкиСоответствияSurface;
		}

		private void нарисоватьКрестик(Surface surface, int x, int y, int lineLength, Color color, int drawWidth)
		{
			// Arms shorter than 4 pixels are raised to 4. Drawing errors are swallowed so one
			// failed cross does not stop the overlay.
			if (lineLength < 4)
				lineLength = 4;
			try
			{
				surface.ForeColor = color;
				surface.DrawWidth = drawWidth;
				surface.DrawLine(x - lineLength, y, x + lineLength, y);
				surface.DrawLine(x, y - lineLength, x, y + lineLength);
			}
			catch { }
		}
		#endregion Показать центр

		#region Зона валидности

		private const int ЧИСЛО_КАДРОВ_ОТРИСОВКИ_ЗОНЫ_ВАЛИДНОСТИ = 8;

		/// <summary>
		/// Показывать или спрятать зону
		/// </summary>
		public void ПоказыватьЗонуВалидности(bool показывать, Rectangle? зона = null)
		{
			// Without a zone argument, the previously stored zone is kept. Resetting the drawn
			// flag makes the next отрисоватьТочкиСоответствияИЗонуВалидности redraw even without
			// other changes.
			if (ParentPanel.DrawThreadNeedInvoke)
			{
				ParentPanel.beginInvokeFromDrawThread(new ПоказыватьЗонуВалидностиInvoke(ПоказыватьЗонуВалидности), показывать, зона);
				return;
			}

			if (зона.HasValue)
				зонаВалидности = зона.Value;
			зонаВалидностиОтрисована = false;

			показыватьЗонуВалидности = показывать;
			if (показыватьЗонуВалидности)
			{
				if (точкиСоответствияSurface == null)
				{
					var bounds = OptimalRectForMaskSurface;
					точкиСоответствияSurface = ParentPanel.CreateSurface(bounds.Width, bounds.Height, "точкиСоответствия-ЗонаВалидности [" + CellNo + "]", false);
				}
				if (точкиСоответствияSurface == null)
					return;
				ParentPanel.ClearTransparentSurface(точкиСоответствияSurface, false);
			}
			else if (точкиСоответствияSurface != null && !показыватьТочкиСоответствия)
			{
				точкиСоответствияSurface.Dispose();
				точкиСоответствияSurface = null;
			}
			ТочкиСоответствияInvalidateNeeded = true;
			InvalidateImage();
		}

		/// <summary>
		/// Сохраняет состояние действия окна зоны валидости на случай полной перерисовки поверхности ячеек
		/// </summary>
		internal bool показыватьЗонуВалидности;
		/// <summary>
		/// Сохраняет состояние действия окна зоны валидости на случай полной перерисовки поверхности ячеек
		/// </summary>
		private Rectangle зонаВалидности = Rectangle.Empty;
		/// <summary>
		/// Флаг, указывающий, что зона валидности была отрисована
		/// </summary>
		private bool зонаВалидностиОтрисована;

		/// <summary>
		/// Отрисовывает зону валидности в точкиСоответствияSurface
		/// </summary>
		private void отрисоватьЗонуВалидности()
		{
			// The zone uses the same 0 to 4095 space as the points. For example, Left 1024 on a
			// 704-wide surface maps to 176.
			var bounds = new Rectangle(0, 0, точкиСоответствияSurface.Width, точкиСоответствияSurface.Height);

			var left = bounds.Width * зонаВалидности.Left / 4095;
			var top = bounds.Height * зонаВалидности.Top / 4095;
			var right = bounds.Width * зонаВалидности.Right / 4095;
			var bottom = bounds.Height * зонаВалидности.Bottom / 4095;
			точкиСоответствияSurface.ForeColor = TVideoPanel.ЦВЕТ_ЗОНЫ_ВАЛИДНОСТИ;
			точкиСоответствияSurface.DrawWidth = 2;
			точкиСоответствияSurface.DrawBox(Rectangle.FromLTRB(left, top, right, bottom));
			зонаВалидностиОтрисована = true;
		}
		#endregion Отрисовать зону валидности

		#region IServiceContainer implementation
		/// <summary>
		/// All service calls below delegate to this private container.
		/// </summary>
		IServiceContainer serviceContainer = new ServiceContainer();
		public void AddService(Type serviceType, object serviceInstance) { serviceContainer.AddService(serviceType, serviceInstance); }
		public void AddService(Type serviceType, object serviceInstance, bool promote) { serviceContainer.AddService(serviceType, serviceInstance, promote); }
		public void AddService(Type serviceType, ServiceCreatorCallback callback) { serviceContainer.AddService(serviceType, callback); }
		public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote) { serviceContainer.AddService(serviceType, callback, promote); }
		public void RemoveService(Type serviceType) { serviceContainer.RemoveService(serviceType); }
		public void RemoveService(Type serviceType, bool promote) { serviceContainer.RemoveService(serviceType, promote); }
		public object GetService(Type serviceType) { return serviceContainer.GetService(serviceType); }
		#endregion //IServiceProvider implementation

		private const int интервалОтрисовкиРамки = 200;
		private int prevTicks = 0;
		/// <summary>
		///  Проверяет, пора ли отрисовывать рамку
		/// </summary>
		/// <param name="ticks"></param>
		/// <returns></returns>
		public bool ПораОтрисоватьРамку(int ticks)
		{
			// Math.Abs also makes a clock that moved backwards count as due. For example, with
			// prevTicks 1000, ticks 1150 gives false, and ticks 1250 gives true and stores 1250.
			if (Math.Abs(ticks - prevTicks) > интервалОтрисовкиРамки)
			{
				prevTicks = ticks;
				return true;
			}
			return false;
		}

		internal void ClearSurface()
		{
			// The chained assignment stores DDSFrameRect first, then the CIF setter. The CIF
			// setters return early when unchanged, so the ratios are recomputed explicitly
			// afterwards.
			CIF_Height = DDSFrameRect.Height = 288;
			CIF_Width = DDSFrameRect.Width = 384;
			calcRatioX();
			calcRatioY();
			// Fills with the panel's background colour. Cleared tells the panel that this surface
			// now holds no video.
			DDS.ColorFill(ParentPanel.blue);
			Cleared = true;
			if (ПолучаемКадрыПоЗапросу)
			{
				// In on-request mode, a YUV surface gets a pre-rendered message surface blitted at
				// (24,96). An RGB surface gets two text lines drawn directly.
				if (SurfaceIsYUV)
					DDS.DrawFast(24, 96, ParentPanel.RButtonMessageYUVSurface);
				else
				{
					DDS.Font = ParentPanel.VideoOnRequestFont;
					DDS.ForeColor = TVideoPanel.ЦВЕТ_ДРУГОЙ_ЗОНЫ;
					DDS.DrawText(48 , 96, "Для получения нового кадра");
					DDS.DrawText(24, 128, "щёлкните правой кнопкой мыши.");
				}
			}
			NeedClear = false;
		}

		#region IVideoCell Members

		/// <summary>
		/// Захватить перетаскиваемый прямоугольник и выставить первую точку границ
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SetSelectionFirstPoint(int x, int y)
		{
			// Selection state lives on the panel. These members only forward calls with client
			// coordinates, and the first point also passes this cell.
			ParentPanel.SetSelectionFirstPoint(this, new ClientCoords(x, y));
		}

		/// <summary>
		/// Выставить вторую точку границ прямоугольника с координатами относительными этой панели
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SetSelectionSecondPoint(int x, int y)
		{
			ParentPanel.SetSelectionSecondPoint(new ClientCoords(x, y));
		}

		/// <summary>
		/// Освобождение захвата выделения областей слежения и перетаскивания
		/// </summary>
		public void ClearSelectionRect()
		{
			ParentPanel.ClearSelectionRect();
		}

		public Rectangle RectangleToClient(Rectangle rectangle)
		{
			return ParentPanel.RectangleToClient(rectangle);
		}

		#endregion

		#region Expanded

		/// <summary>
		/// Expand the fragment.
		/// </summary>
		/// <param name="value"></param>
		public bool Expanded
		{
			// Expansion is stored on the panel as a single cell index. Setting false resets it
			// only when this cell is the expanded one, so other cells' expansion is never cleared
			// here.
			get { return ParentPanel.ExpandedCellNo == CellNo; }
			set
			{
				if (value)
				{
					ParentPanel.ExpandedCellNo = CellNo;
				}
				else if (Expanded)
				{
					ParentPanel.ExpandedCellNo = -1;
				}
			}
		}

		#endregion

		#region Selected

		/// <summary>
		/// Select the fragment.
		/// </summary>
		/// <param name="value"></param>
		public bool Selected
		{
			// Same rule as Expanded: deselecting this cell leaves another selected cell untouched.
			get { return ParentPanel.SelectedCellNo == CellNo; }
			set
			{
				if (value)
				{
					ParentPanel.SelectedCellNo = CellNo;
				}
				else if (Selected)
				{
					ParentPanel.SelectedCellNo = -1;
				}
			}
		}

		#endregion

		/// <summary>
		/// Используется в диагностическом сообщении, когда в распознавании есть ошибка
		/// или не показывается видео
		/// </summary>
		public string GetDebugID()
		{
			// Builds a one-line identifier from the panel, the index, the host and the source for
			// diagnostic messages.
			return new StringBuilder().Append("Parent = ").Append(ParentPanel).Append(
				", Index = ").Append(CellNo).Append(
				", host = ").Append(Host).Append(
				", Source = ").Append(SourceNo).ToString();
		}

		#region State
		/// <summary>
		/// Get cell state.
		/// </summary>
		public CellState GetState()
		{
			// A snapshot of the cell's state. The mask arrays are shared by reference with the
			// cell, not cloned.
			return new CellState{
				Caption = Caption,
				TitlesIcons = TitlesIcons.ToList(),
				TitleTime = TitleTime,
				TitleDate = TitleDate,
				Tag = Tag,
				Recorded = Recorded,
				Host = Host,
				Detector = Detector,
				SourceNo = SourceNo,
				AlarmMask = AlarmMask,
				DetTime = DetTime,
				Zoomed = Zoomed,
				DetectorZonesX = DetectorZonesX,
				DetectorZonesY = DetectorZonesY,
				DetectorMask = DetectorMask,
				MotionMask = MotionMask,
				ShowMaskZone = ShowMaskZone,
				ShowMask = ShowMask,
				DebugInfo = DebugInfo,
				DecoderTimeStamp = DecoderTimeStamp,
				TimeStampMs = TimeStampMs,
				ВремяСинхронизации = ВремяСинхронизации,
				TitlesDock = TitlesDock,
				ImageRotation = ImageTransformation,
				получаемКадрыПоЗапросу = получаемКадрыПоЗапросу,
			};
		}

		/// <summary>
		/// Set cell state.
		/// </summary>
		public void SetState(CellState cellState)
		{
			// Restores values through setters in the same order as CopyState, with Host before
			// SourceNo. The setters' redraw and frame-release side effects apply.
			Caption = cellState.Caption;
			TitlesIcons.SetList(cellState.TitlesIcons);
			TitleTime = cellState.TitleTime;
			TitleDate = cellState.TitleDate;
			Tag = cellState.Tag;
			Recorded = cellState.Recorded;
			Host = cellState.Host;
			Detector = cellState.Detector;
			SourceNo = cellState.SourceNo;
			AlarmMask = cellState.AlarmMask;
			DetTime = cellState.DetTime;
			Zoomed = cellState.Zoomed;
			DetectorZonesX = cellState.DetectorZonesX;
			DetectorZonesY = cellState.DetectorZonesY;
			DetectorMask = cellState.DetectorMask;
			MotionMask = cellState.MotionMask;
			ShowMaskZone = cellState.ShowMaskZone;
			ShowMask = cellState.ShowMask;
			DebugInfo = cellState.DebugInfo;
			DecoderTimeStamp = cellState.DecoderTimeStamp;
			TimeStampMs = cellState.TimeStampMs;
			ВремяСинхронизации = cellState.ВремяСинхронизации;
			TitlesDock = cellState.TitlesDock;
			// Written to the field, so restoring this value does not set NeedClear.
			получаемКадрыПоЗапросу = cellState.получаемКадрыПоЗапросу;
		}
		#endregion

		/// <summary>
		/// Icons exist only in the self-contained titles logic, so only that logic is asked to
		/// redraw them.
		/// </summary>
		public void RedrawIconsSurface()
		{
			SelfContainedTitlesLogic.RedrawIconsSurface();
		}

		/// <summary>
		/// Caption, time and date redraws go to both titles logic objects. The one that is a stub
		/// for the current surface mode does nothing.
		/// </summary>
		public void RedrawCaptionSurface()
		{
			OverlayTitlesLogic.RedrawCaptionSurface();
			SelfContainedTitlesLogic.RedrawCaptionSurface();
		}

		public void RedrawTimeSurface()
		{
			OverlayTitlesLogic.RedrawTimeSurface();
			SelfContainedTitlesLogic.RedrawTimeSurface();
		}

		public void RedrawDateSurface()
		{
			OverlayTitlesLogic.RedrawDateSurface();
			SelfContainedTitlesLogic.RedrawDateSurface();
		}

		/// <summary>
		/// Delegate types used to marshal the overlay toggles onto the draw thread through
		/// beginInvokeFromDrawThread.
		/// </summary>
		private delegate void ПоказыватьInvoke(bool показывать);
		private delegate void ПоказыватьЗонуВалидностиInvoke(bool показывать, Rectangle? зона = null);
	}
}
