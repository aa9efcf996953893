/*
 * Turns mouse position, mouse buttons, wheel and keyboard input into pan-tilt, zoom and focus
 * commands for a camera shown in a video cell. Mouse steering begins in
 * перейтиКУправлениюPTZСМыши, which records the camera, its cell and the cell bounds. While
 * timerPTZ runs, each tick reads the cursor and управлениеPTZСМыши turns its offset from the cell
 * centre into a direction sector and a speed; закончитьУправлениеPTZСМыши stops the camera and
 * clears that state. Zoom repeats through timerMouseZoom while a button is held, and focus repeats
 * through a WinForms timer for keys or a delayed stop action for the wheel. The pan, zoom, focus
 * and key paths share one lazily created ptzBehavior, so speeds and intervals come from whichever
 * path created it first until a stop path clears it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Cells;
using Domination.VideoOutput;
using commonUtils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.UI
{
	public class PTZLogic
	{
		/// <summary>
		/// Callbacks from the owner: clear the drawn rectangle on a panel, list the video panels
		/// whose cursor is changed, and end cell editing before mouse steering starts.
		/// </summary>
		private readonly Action<Control> clearVideoPanelRectangle;
		private readonly Func<IEnumerable<IVideoPanel>> videoPanelsManagerPanels;
		private readonly Action закончитьРедактированиеЯчейки;

		/// <summary>
		/// Repeating pan-tilt timer, 200 ms until a camera interval replaces it; Elapsed is
		/// marshalled through parent, so handlers can touch controls.
		/// </summary>
		private readonly System.Timers.Timer timerPTZ;
		/// <summary>
		/// One-shot zoom timer (AutoReset off); управлениеЗумом restarts it on each tick while a
		/// button stays held.
		/// </summary>
		private readonly System.Timers.Timer timerMouseZoom;
		/// <summary>
		/// Wraps PTZFocusStopAction with a 100 ms delay; the wheel focus path hands it the camera
		/// after each focus command.
		/// </summary>
		private readonly DelayedAction<IВидеовход> ptzFocusStop;
		/// <summary>
		/// A non-null value means mouse steering is active; set in перейтиКУправлениюPTZСМыши and
		/// reset to null in закончитьУправлениеPTZСМыши.
		/// </summary>
		public IВидеовход PTZКамераУправляемаяСМыши;
		public TVideoCell ЯчейкаPTZКамерыУправляемойСМыши;
		/// <summary>
		/// Cell rectangle captured at start; each mouse position is tested against it and measured
		/// from its centre.
		/// </summary>
		private ГраницыЯчейкиType границыЯчейки;
		/// <summary>
		/// Keeps a stop from being sent again on every tick while the cursor stays in the
		/// zero-speed zone.
		/// </summary>
		private bool prevCommandWasStop;

		[DllImport("User32.dll")]
		public static extern bool SetCursorPos(int x, int y);

		/// <summary>
		/// Maps a sector index to the direction code for command_pantilt. Sector 0 is east and the
		/// sectors go counter-clockwise in 45° steps, matching the cursor switch below, so east
		/// gives 6, north 8 and west 4, the same digits the numpad key path passes.
		/// </summary>
		readonly int[] _направление = new int[] 
		{ 
			/* 0:*/
			6,
			/* 1:*/
			9,
			/* 2:*/
			8, 
			/* 3:*/
			7, 
			/* 4:*/
			4, 
			/* 5:*/
			1, 
			/* 6:*/
			2, 
			/* 7:*/
			3
		};

		/// <summary>
		/// Used by CheckNumpadKeysPressed to find a direction key that is still held when Ctrl or
		/// Alt is released.
		/// </summary>
		static readonly Dictionary<System.Windows.Input.Key, global::System.Windows.Forms.Keys> KeysTraslation = new Dictionary<System.Windows.Input.Key, Keys>
		{
			{System.Windows.Input.Key.NumPad1, Keys.NumPad1},
			{System.Windows.Input.Key.NumPad2, Keys.NumPad2},
			{System.Windows.Input.Key.NumPad3, Keys.NumPad3},
			{System.Windows.Input.Key.NumPad4, Keys.NumPad4},
			{System.Windows.Input.Key.NumPad5, Keys.NumPad5},
			{System.Windows.Input.Key.NumPad6, Keys.NumPad6},
			{System.Windows.Input.Key.NumPad7, Keys.NumPad7},
			{System.Windows.Input.Key.NumPad8, Keys.NumPad8},
			{System.Windows.Input.Key.NumPad9, Keys.NumPad9},
			{System.Windows.Input.Key.Left, Keys.Left},
			{System.Windows.Input.Key.Right, Keys.Right},
			{System.Windows.Input.Key.Up, Keys.Up},
			{System.Windows.Input.Key.Down, Keys.Down}
		};

		public PTZLogic(ISynchronizeInvoke parent, Action<Control> clearVideoPanelRectangle, Func<IEnumerable<IVideoPanel>> videoPanelsManagerPanels, Action закончитьРедактированиеЯчейки)
		{
			this.clearVideoPanelRectangle = clearVideoPanelRectangle;
			this.videoPanelsManagerPanels = videoPanelsManagerPanels;
			this.закончитьРедактированиеЯчейки = закончитьРедактированиеЯчейки;
			timerPTZ = new System.Timers.Timer();
			timerMouseZoom = new System.Timers.Timer();
			timerPTZ.Interval = 200;
			timerPTZ.SynchronizingObject = parent;
			timerPTZ.Elapsed += timerPTZ_Elapsed;
			timerMouseZoom.AutoReset = false;
			timerMouseZoom.Interval = 200;
			timerMouseZoom.SynchronizingObject = parent;
			timerMouseZoom.Elapsed += timerMouseZoom_Elapsed;
			ptzFocusStop = new DelayedAction<IВидеовход>(TimeSpan.FromMilliseconds(100), PTZFocusStopAction, parent);
		}

		/// <summary>
		/// Ends steering when there is no camera or the cursor has left the cell. It returns
		/// without a command when the half-diagonal is zero, which happens only for an empty
		/// rectangle.
		/// </summary>
		private void управлениеPTZСМыши(int x, int y, bool использоватьПрограмный)
		{
			if (PTZКамераУправляемаяСМыши == null)
			{
				закончитьУправлениеPTZСМыши();
				return;
			}
			if (!границыЯчейки.rect.Contains(x, y))
			{
				закончитьУправлениеPTZСМыши();
				return;
			}
			if (границыЯчейки.полДиагонали == 0)
			{
				return;
			}
			// координаты относительно центра ячейки
			var pantilt_x = границыЯчейки.центрЯчейки.X - x;
			// Both offsets are centre minus cursor, so they are positive when the cursor is left
			// of or above the centre.
			var pantilt_y = границыЯчейки.центрЯчейки.Y - y;
			// расстояние от центра ячейки
			float dist = Math.Max((float) Math.Abs(pantilt_x)/(float) границыЯчейки.полШирины,
				(float) Math.Abs(pantilt_y)/(float) границыЯчейки.полВысоты);
			// выбрать скорость в зависимости от расстояния до центра
			if (ptzBehavior == null)
			{
				ptzBehavior = PTZBehavior.CreateFor(PTZКамераУправляемаяСМыши, использоватьПрограмный);
			}
			// A zero speed is the dead zone near the centre: it sends one stop, shows the no-move
			// cursor and halts the timer.
			int pan_speed = ptzBehavior.CalcSpeed(dist, false);
			if (pan_speed == 0)
			{
				if (!prevCommandWasStop)
				{
					PTZКамераУправляемаяСМыши.command_pantilt(0, 0, использоватьПрограмный);
				}

				foreach (var _videoPanel in videoPanelsManagerPanels.Invoke())
				{
					_videoPanel.Cursor = MyCursors.NoMove2D;
				}
				timerPTZ.Stop();
				prevCommandWasStop = true;
				return;
			}
			prevCommandWasStop = false;
			// timerPTZ_Start calls the tick handler immediately, and that re-enters this method;
			// the timer is already enabled by then, so the nested call returns without recursing
			// further.
			timerPTZ_Start(использоватьПрограмный ? 200 : PTZКамераУправляемаяСМыши.PanTiltTimeInterval);

			// частичное перекрытие защиты от дрожания - при установленной клавише Ctrl/Alt принудительно задавать минимальную/максимальную скорость
			if ((Control.ModifierKeys & Keys.Control) != 0)
				pan_speed = ptzBehavior.CalcSpeed(0.5f, false);
			else if ((Control.ModifierKeys & Keys.Alt) != 0)
				pan_speed = ptzBehavior.CalcSpeed(1.0f, false);
			// Trace: cursor right of centre gives atan2(0, negative)=π, so the value is 360+22.5,
			// wrapped to 22.5, sector 0 (east). Cursor above gives -π/2, so 90+22.5=112.5, sector
			// 2 (north). The 22.5° shift centres each 45° sector on its direction.
			var angle = Math.Atan2(-pantilt_y, pantilt_x);
			var degree = 180 + angle * 360 / (2 * Math.PI);
			degree += 22.5;
			if (degree > 360)
				degree -= 360;
			var сектор = (int)(degree * 8 / 360);
			PTZКамераУправляемаяСМыши.command_pantilt(_направление[сектор], pan_speed, использоватьПрограмный);

			// курсор должен указывать направление движения камер
			// в зависимости того, в какой сектор попал курсор мыши
			foreach (var _videoPanel in videoPanelsManagerPanels.Invoke())
			{
				switch (сектор)
				{
					case 0:
						_videoPanel.Cursor = MyCursors.PanEast;
						break;
					case 1:
						_videoPanel.Cursor = MyCursors.PanNE;
						break;
					case 2:
						_videoPanel.Cursor = MyCursors.PanNorth;
						break;
					case 3:
						_videoPanel.Cursor = MyCursors.PanNW;
						break;
					case 4:
						_videoPanel.Cursor = MyCursors.PanWest;
						break;
					case 5:
						_videoPanel.Cursor = MyCursors.PanSW;
						break;
					case 6:
						_videoPanel.Cursor = MyCursors.PanSouth;
						break;
					case 7:
						_videoPanel.Cursor = MyCursors.PanSE;
						break;
				}
			}
		}

		/// <summary>
		/// A call while steering is already active ends steering and starts nothing new, so
		/// repeated calls toggle it. It returns without effect for a null camera or a cell that is
		/// not a TVideoCell.
		/// </summary>
		public void перейтиКУправлениюPTZСМыши(IВидеовход камера, IVideoCell ячейка, Rectangle zoomRect)
		{
			if (PTZКамераУправляемаяСМыши != null)
			{
				// PTZ камера уже двигается, и приходит новая команда
				закончитьУправлениеPTZСМыши();
				return;
			}
			if (камера == null)
			{
				return;
			}
			var tVideoCell = ячейка as TVideoCell;
			if (tVideoCell == null)
			{
				return;
			}
			закончитьРедактированиеЯчейки();
			if (камера is IPКамера)
			{
				(камера as IPКамера).УстановитьМаксимальноеРазрешениеПросмотра();
			}
			PTZКамераУправляемаяСМыши = камера;
			ptzBehavior = null;
			ЯчейкаPTZКамерыУправляемойСМыши = tVideoCell;

			// The screen bounds are used only to centre the cursor; they are then converted to
			// client coordinates with the cut area excluded.
			var r = tVideoCell.GetCellBoundsInScreenCoords(false);
			SetCursorPos(r.X + r.Width/2, r.Y + r.Height/2); // это нужно, чтобы успешно прошла самая первая команда pan-tilt-зума
			r = tVideoCell.RectangleToClient(tVideoCell.ExcludeCutting(r));
			// A drawn rectangle larger than 4 px each way becomes fractions of the cell. For a
			// cell at (0,0) of 400×300 and zoomRect (100,75,200,150), the zoomed rectangle is
			// (0.25,0.25,0.5,0.5).
			if ((zoomRect.Width > 4) && (zoomRect.Height > 4))
			{
				// если есть область, в которой нужно отобразить изображение
				tVideoCell.setZoomedRect(new RectangleF(((float)(zoomRect.X - r.X)) / ((float)r.Width), ((float)(zoomRect.Y - r.Y)) / ((float)r.Height),
												((float)zoomRect.Width) / ((float)r.Width), ((float)zoomRect.Height) / ((float)r.Height)));
			}
			else if (!камера.IsPTZ) // это ПТЗ камера? Если нет, то приблизить и перейти к управлению программным поворотом
			{
				// Zoomed also selects programmatic mode later: the timer and key paths pass the
				// cell's Zoomed flag as использоватьПрограмный.
				tVideoCell.Zoomed = true;
			}
			foreach (var _videoPanel in videoPanelsManagerPanels.Invoke())
			{
				_videoPanel.Cursor = MyCursors.NoMove2D;
			}
			границыЯчейки = new ГраницыЯчейкиType(r);
		}

		/// <summary>
		/// Converts the live cursor to the parent panel's client coordinates. When steering has
		/// already ended, it stops the timer instead.
		/// </summary>
		private void timerPTZ_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (PTZКамераУправляемаяСМыши != null)
			{
				var currentMousePosition = ((Control)ЯчейкаPTZКамерыУправляемойСМыши.ParentPanel).PointToClient(Control.MousePosition);
				управлениеPTZСМыши(currentMousePosition.X, currentMousePosition.Y, ЯчейкаPTZКамерыУправляемойСМыши != null && ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
			}
			else
			{
				timerPTZ.Stop();
			}
		}

		/// <summary>
		/// The rectangle clearing and the resolution restore run before the camera null check, so
		/// they run whenever a cell is recorded, even without a camera. The resolution restore
		/// resizes viewing to the cell's current bounds, undoing the maximum set at start.
		/// </summary>
		public void закончитьУправлениеPTZСМыши()
		{
			ptzBehavior = null;
			if (ЯчейкаPTZКамерыУправляемойСМыши == null)
			{
				return;
			}
			clearVideoPanelRectangle((Control)ЯчейкаPTZКамерыУправляемойСМыши.ParentPanel);
			if (PTZКамераУправляемаяСМыши is IPКамера)
			{
				(PTZКамераУправляемаяСМыши as IPКамера).УстановитьРазрешениеПросмотра(ЯчейкаPTZКамерыУправляемойСМыши.GetCurrentBounds().Size);
			}
			if (PTZКамераУправляемаяСМыши == null)
			{
				return;
			}
			timerPTZ.Stop();
			timerMouseZoom.Stop();
			// An explicit stop is sent before the camera reference is dropped so the camera does
			// not keep moving.
			PTZКамераУправляемаяСМыши.command_pantilt(0, 0, false);
			PTZКамераУправляемаяСМыши = null;
			if (ЯчейкаPTZКамерыУправляемойСМыши.Zoomed)
			{
				ЯчейкаPTZКамерыУправляемойСМыши.Zoomed = false;
			}
			ЯчейкаPTZКамерыУправляемойСМыши = null;

			foreach (var _videoPanel in videoPanelsManagerPanels.Invoke())
			{
				_videoPanel.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// An interval of zero or less keeps the current one. If the timer is already running it
		/// only updates the interval; otherwise it starts and fires the first tick at once.
		/// </summary>
		public void timerPTZ_Start(int ptzTimeInterval)
		{
			if ((ptzTimeInterval > 0) && ((int)timerPTZ.Interval != ptzTimeInterval))
			{
				timerPTZ.Interval = ptzTimeInterval;
			}
			if (timerPTZ.Enabled)
			{
				return;
			}
			timerPTZ.Start();
			timerPTZ_Elapsed(null, null);
		}

		Timer focusTimer;
		IВидеовход focusingCam;
		PTZBehavior ptzBehavior;

		/// <summary>
		/// Sends the first focus command now, then repeats it every FocusTimeInterval until
		/// StopFocusTimer. The lambda captures behavior locally, so clearing ptzBehavior elsewhere
		/// does not affect the running repeats.
		/// </summary>
		private void StartFocusTimer(IВидеовход камера, bool direction)
		{
			focusingCam = камера;
			if (ptzBehavior == null)
			{
				ptzBehavior = PTZBehavior.CreateFor(камера, false);
			}
			камера.command_focus(direction ? 1 : 0, ptzBehavior.FocusSpeed);
			focusTimer?.Dispose();
			focusTimer = new Timer { Interval = ptzBehavior.FocusTimeInterval };
			var behavior = ptzBehavior;
			focusTimer.Tick += (sender, args) =>
			{
				камера.command_focus(direction ? 1 : 0, behavior.FocusSpeed);
			};
			focusTimer.Start();
		}

		/// <summary>
		/// Sends focus stop to the last camera focused by the timer, then drops the timer and the
		/// shared behavior.
		/// </summary>
		private void StopFocusTimer()
		{
			focusingCam?.command_focus(0, 0);
			focusTimer?.Dispose();
			focusTimer = null;
			ptzBehavior = null;
		}

		DateTime prevFocusCmdTimeStamp = DateTime.MinValue;

		/// <summary>
		/// Throttles wheel focus: a command within FocusTimeInterval of the previous one is
		/// ignored, and each accepted command also schedules the delayed stop.
		/// </summary>
		public void управлениеФокусом(IВидеовход камера, bool direction, PTZBehavior behavior)
		{
			var now = DateTime.Now;
			if (now.Subtract(prevFocusCmdTimeStamp).TotalMilliseconds < behavior.FocusTimeInterval)
			{
				return;
			}
			prevFocusCmdTimeStamp = now;
			камера.command_focus(direction ? 1 : 0, behavior.FocusSpeed);
			ptzFocusStop.DoAction(камера);
		}

		private void PTZFocusStopAction(IВидеовход cam)
		{
			cam.command_focus(0, 0);
		}

		/// <summary>
		/// Reads the live mouse buttons, so releasing them reaches the default branch and stops
		/// zoom.
		/// </summary>
		private void timerMouseZoom_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			управлениеЗумом(PTZКамераУправляемаяСМыши, Control.MouseButtons, ЯчейкаPTZКамерыУправляемойСМыши != null && ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
		}

		/// <summary>
		/// Left zooms with direction 1 and Right with 0; None or any combination stops zoom and
		/// clears ptzBehavior. When the interval has to change, the branch breaks before Start, so
		/// the timer starts only on a call where the interval is already current.
		/// </summary>
		public void управлениеЗумом(IВидеовход cam, MouseButtons buttons, bool использоватьПрограмный)
		{
			if (cam == null)
			{
				return;
			}
			switch (buttons)
			{
				case MouseButtons.Left:
				case MouseButtons.Right:
					if (ptzBehavior == null)
					{
						ptzBehavior = PTZBehavior.CreateFor(cam, использоватьПрограмный);
					}
					var zoom_speed = ptzBehavior.ZoomSpeed;
					cam.command_zoom(buttons == MouseButtons.Left ? 1 : 0, zoom_speed, использоватьПрограмный);
					var zoomTimeInterval = ptzBehavior.ZoomTimeInterval;
					if ((zoomTimeInterval > 0) && ((int)timerMouseZoom.Interval != zoomTimeInterval))
					{
						timerMouseZoom.Interval = zoomTimeInterval;
						break;
					}
					timerMouseZoom.Start();
					break;
				default:
					timerMouseZoom.Stop();
					cam.command_zoom(0, 0, использоватьПрограмный);
					ptzBehavior = null;
					break;
			}
		}

		/// <summary>Колесико мыши</summary>
		public void VideoPanel_MouseWheel(object sender, MouseEventArgs e)
		{
			if (PTZКамераУправляемаяСМыши != null)
			{
				управлениеФокусом(PTZКамераУправляемаяСМыши, e.Delta > 0, PTZBehavior.CreateFor(PTZКамераУправляемаяСМыши, false));
			}
		}

		public void VideoPanel_MouseLeave(object sender, EventArgs e)
		{
			закончитьУправлениеPTZСМыши();
		}

		/// <summary>
		/// Keys 96 to 111 are NumPad0 through Divide, giving array index 0 to 15; any other key
		/// returns false. Handled is set before the throttle, so a throttled repeat is still
		/// swallowed, but the method returns false.
		/// </summary>
		public bool главнаяФорма_KeyDown(KeyEventArgs e, Func<IВидеовход> getCam)
		{
			var keyData = TranslateArrowsKeys(e);

			var i = (int) keyData;

			if ((i < 96) || (i > 96 + 15))
			{
				return false;
			}
			var indexOfKeyPressed = i - 96;

			e.Handled = true;
			var tickCount = Environment.TickCount;
			bool isZoom = keyData == Keys.Add || keyData == Keys.Subtract;
			// The repeat gap comes from the shared behavior, zoom or pan-tilt, or 300 ms when none
			// exists.
			var FocusOrInterval = ptzBehavior != null ? isZoom ? ptzBehavior.ZoomTimeInterval : ptzBehavior.PanTiltInterval : 300;
			if ((времяДляКлавиш[indexOfKeyPressed] != 0) && ((tickCount - времяДляКлавиш[indexOfKeyPressed]) < FocusOrInterval))
			{
				return false;
			}
			var cam = getCam();
			if (cam == null)
			{
				return false;
			}
			// Each accepted repeat raises the key's counter, which GetSpeed turns into a rising
			// speed.
			счётчикДляКлавиш[indexOfKeyPressed]++;
			времяДляКлавиш[indexOfKeyPressed] = tickCount;
			var pan_speed = GetSpeed(e, cam, indexOfKeyPressed);
			switch (keyData)
			{
				case Keys.NumPad1:
				case Keys.NumPad2:
				case Keys.NumPad3:
				case Keys.NumPad4:
				case Keys.NumPad6:
				case Keys.NumPad7:
				case Keys.NumPad8:
				case Keys.NumPad9:
					cam.command_pantilt(indexOfKeyPressed, pan_speed, ЯчейкаPTZКамерыУправляемойСМыши != null && ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
					break;
				case Keys.NumPad5:
					// NumPad5 stops motion, then sends the camera home.
					cam.command_pantilt(1, 0, false);
					cam.command_home();
					break;
				case Keys.Add:
					управлениеЗумом(cam, MouseButtons.Left, ЯчейкаPTZКамерыУправляемойСМыши != null
															&& ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
					break;
				case Keys.Subtract:
					управлениеЗумом(cam, MouseButtons.Right, ЯчейкаPTZКамерыУправляемойСМыши != null && ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
					break;
				case Keys.Multiply: // ×
					StartFocusTimer(cam, true);
					break;
				case Keys.Divide: // /
					StartFocusTimer(cam, false);
					break;
				case Keys.NumPad0:
					cam.command_autopan(true);
					break;
				case Keys.Decimal:
					cam.command_autopan(false);
					break;
			}
			return true;
		}

		/// <summary>
		/// Arrows act as NumPad4, 6, 8 and 2; with Shift they act as NumPad0, Decimal, Add and
		/// Subtract.
		/// </summary>
		Keys TranslateArrowsKeys(global::System.Windows.Forms.KeyEventArgs args)
		{
			switch (args.KeyCode)
			{
				case Keys.Left: return args.Shift ? Keys.NumPad0 : Keys.NumPad4;
				case Keys.Right: return args.Shift ? Keys.Decimal : Keys.NumPad6;
				case Keys.Up: return args.Shift ? Keys.Add : Keys.NumPad8;
				case Keys.Down: return args.Shift ? Keys.Subtract : Keys.NumPad2;
				default: return args.KeyCode;
			}
		}

		Keys CheckNumpadKeysPressed()
		{
			// If no listed key is down, FirstOrDefault yields Keys.None, which KeyDown rejects as
			// out of range.
			return KeysTraslation.FirstOrDefault(pair => System.Windows.Input.Keyboard.IsKeyDown(pair.Key)).Value;
		}

		private readonly int[] счётчикДляКлавиш = new int[16];
		private readonly int[] времяДляКлавиш = new int[16];

		/// <summary>
		/// Ctrl forces 0.5 and Alt forces 1.0; continuous cameras get 0, and others ramp with the
		/// repeat count, so the 20th accepted repeat gives 0.2.
		/// </summary>
		private int GetSpeed(KeyEventArgs e, IВидеовход камера, int клавиша)
		{
			if (ptzBehavior == null)
			{
				ptzBehavior = PTZBehavior.CreateFor(камера, false);
			}
			if ((e.Modifiers & Keys.Control) != 0)
			{
				return ptzBehavior.CalcSpeed(0.5f, false);
			}
			if ((e.Modifiers & Keys.Alt) != 0)
			{
				return ptzBehavior.CalcSpeed(1.0f, false);
			}
			if (камера.IsContinuesPTZ == true)
			{
				return ptzBehavior.CalcSpeed(0f, true);
			}
			return ptzBehavior.CalcSpeed(счётчикДляКлавиш[клавиша] / 100.0f, true);
		}

		/// <summary>
		/// Return is swallowed. Releasing Ctrl or Alt resends KeyDown for a still-held direction
		/// key with no modifiers, so its speed falls back to the ramp.
		/// </summary>
		public void главнаяФорма_KeyUp(ВидеоКлиент.Imp.IВидеовход камера, KeyEventArgs e)
		{
			if (камера == null)
			{
				return;
			}
			if (e.KeyData == Keys.Return)
			{
				e.Handled = true;
				return;
			}
			if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.Menu)
			{
				главнаяФорма_KeyDown(new KeyEventArgs(CheckNumpadKeysPressed()), () => камера);
				return;
			}
			var keyData = TranslateArrowsKeys(e);
			var keyIndex = (int)keyData;
			if ((keyIndex < 96) || (keyIndex > 96 + 15))
			{
				return;
			}
			var indexOfKeyPressed = keyIndex - 96;
			// Clearing the counter and timestamp restarts the ramp and removes the throttle for
			// the next press.
			счётчикДляКлавиш[indexOfKeyPressed] = 0;
			времяДляКлавиш[indexOfKeyPressed] = 0;
			e.Handled = true;
			switch (keyData)
			{
				case Keys.NumPad1:
				case Keys.NumPad2:
				case Keys.NumPad3:
				case Keys.NumPad4:
				case Keys.NumPad6:
				case Keys.NumPad7:
				case Keys.NumPad8:
				case Keys.NumPad9:
					камера.command_pantilt(indexOfKeyPressed, 0, ЯчейкаPTZКамерыУправляемойСМыши != null && ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
					break;
				case Keys.Add:
				case Keys.Subtract:
					управлениеЗумом(камера, MouseButtons.None, ЯчейкаPTZКамерыУправляемойСМыши != null
																&& ЯчейкаPTZКамерыУправляемойСМыши.Zoomed);
					break;
				case Keys.Multiply:// ×
				case Keys.Divide:// /
					StopFocusTimer();
					break;
			}
		}

		/// <summary>
		/// Integer halves: a 201×101 rectangle gives 100 and 50 and a centre at (X+100, Y+50). The
		/// half-diagonal is √(201²+101²)/2 ≈ 112.47, truncated to 112, and the shown code uses it
		/// only to detect an empty cell.
		/// </summary>
		private struct ГраницыЯчейкиType
		{
			public Rectangle rect;
			public readonly int полШирины;
			public readonly int полВысоты;
			public Point центрЯчейки;
			public readonly int полДиагонали;

			public ГраницыЯчейкиType(Rectangle rect)
			{
				this.rect = rect;
				полШирины = rect.Width / 2;
				полВысоты = rect.Height / 2;
				полДиагонали = (int)(Math.Sqrt((rect.Width * rect.Width) + (rect.Height * rect.Height)) / 2);
				центрЯчейки = new Point(rect.X + полШирины, rect.Y + полВысоты);
			}
		}
	}
}
