/*
 * A Details-only ListView that paints every row itself: CreateParams turns on the native fixed
 * owner-draw style, and WndProc catches the reflected OCM_DRAWITEM message and hands the item to
 * DrawItemInternal. That method walks the columns in their on-screen order from GetColumnOrder.
 * For each cell it fills the colour from выбратьЦветФона, then draws a checkbox or state image,
 * the small icon and the text in the colour from выбратьЦветТекста. Mouse-down hit-tests the
 * checkbox square and flips Checked. While the list is empty, a centred EmptyMessage is painted
 * after each background erase, and emptyMessageFlag lets one repaint wipe it once items appear.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Alrelin.AutoClient.Controls.ClientListView
{
	/// <summary>
	/// Can do only "Details" View
	/// </summary>
	public class ListViewRealtime : ListView
	{
		#region Win32
		[StructLayout(LayoutKind.Sequential)]
		struct DRAWITEMSTRUCT
		{
			public uint CtlType;
			public uint CtlID;
			public int itemID;
			public uint itemAction;
			public uint itemState;
			public IntPtr hwndItem;
			public IntPtr hDC;
			/// <summary>
			/// A native RECT laid into a Rectangle, so X, Y, Width and Height actually hold left,
			/// top, right and bottom; WndProc converts the bottom into a height.
			/// </summary>
			public Rectangle rcItem;
			public UIntPtr ItemInfo;
		}
		[StructLayout(LayoutKind.Sequential)]
		protected struct HDHITTESTINFO
		{
			public Point pt;
			public int flags;
			public int iItem;
		}
		[StructLayout(LayoutKind.Sequential)]
		protected struct NMHDR
		{
			public IntPtr hwndFrom;
			public int idFrom;
			public int code;
		}
		[DllImport("user32.dll")]
		protected static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wPar, IntPtr lPar);

		[DllImport("user32.dll")]
		protected static extern IntPtr SendMessage(IntPtr hWnd, int msg, int len, ref int[] order);

		[DllImport("user32.dll")]
		protected static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wPar, IntPtr lPar);

		[DllImport("user32.dll")]
		protected static extern bool IsChild(IntPtr parent, IntPtr tested);

		[DllImport("user32.dll")]
		protected static extern bool GetWindowRect(IntPtr hWnd, ref Rectangle lpRect);

		/// <summary>
		/// Pixels added after an icon before the next content in the same cell.
		/// </summary>
		protected const int ОТСТУП = 2;//отступ от левого края

		protected const uint TME_LEAVE = 0x2;
		protected const uint TME_CANCEL = 0x80000000;

		[StructLayout(LayoutKind.Sequential)]
		protected struct TRACKMOUSEEVENT
		{
			public int cbSize;
			public uint dwFlags;
			public IntPtr hwndTrack;
			public int dwHoverTime;
		}

		[DllImport("user32.dll")]
		protected static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

		protected const int LVM_FIRST = 0x1000;
		protected const int LVM_GETCOLUMNORDERARRAY = LVM_FIRST + 59;
		protected const int LVM_GETCOLUMNWIDTH = LVM_FIRST + 29;
		protected const int LVM_GETHEADER = LVM_FIRST + 31;
		protected const int HDM_FIRST = 0x1200;
		protected const int HDM_HITTEST = HDM_FIRST + 6;

		protected const int GWL_WNDPROC = (-4);
		protected const int HHT_ONDIVIDER = 0x4;

		protected const int LVS_OWNERDRAWFIXED = 0x0400;
		protected const int LVS_REPORT = 0x0001;
		protected const int WM_ERASEBKGND = 0x0014;
		protected const int WM_MOUSEMOVE = 0x0200;
		protected const int WM_MOUSEWHEEL = 0x20A;
		protected const int WM_LBUTTONDOWN = 0x0201;
		protected const int WM_LBUTTONUP = 0x0202;
		protected const int WM_MOUSELEAVE = 0x02A3;
		protected const int WM_QUIT = 0x0012;
		protected const int WM_CLOSE = 0x10;
		protected const int WM_LBUTTONDBLCLK = 0x0203;
		protected const int WM_HSCROLL = 0x0114;
		protected const int WM_VSCROLL = 0x0115;
		protected const int WM_SIZE = 0x5;
		protected const int WM_PAINT = 0xF;
		protected const int WM_NOTIFY = 0x004E;
		protected const int WM_SETCURSOR = 0x0020;
		protected const int WM_USER = 0x0400;
		protected const int OCM__BASE = (WM_USER + 0x1c00);//8192
		protected const int WM_COMMAND = 0x111;
		protected const int OCM_COMMAND = (OCM__BASE + WM_COMMAND); //8465
		protected const int OCM_NOTIFY = (OCM__BASE + WM_NOTIFY); //8270
		protected const int WM_DRAWITEM = 0x002B;
		protected const int WM_MEASUREITEM = 0x002C;
		protected const int OCM_DRAWITEM = (OCM__BASE + WM_DRAWITEM); //8235
		protected const int OCM_MEASUREITEM = (OCM__BASE + WM_MEASUREITEM);  //8236

		protected const int HDN_FIRST = (0-300);
		protected const int HDN_BEGINDRAG = HDN_FIRST - 10;

		protected const int HDN_ITEMCHANGINGA = HDN_FIRST - 0;
		protected const int HDN_ITEMCHANGINGW = HDN_FIRST - 20;

		/// <summary>
		/// Выбор цвета текста от режимов отображения
		/// </summary>
		/// <param name="lvi">Отображаемый элемент</param>
		/// <param name="columnIndex">Отображаемый усбэлемент/номер столбца.</param>
		private Color выбратьЦветТекста(ListViewItem lvi, int columnIndex)
		{
			// Starts from the item or subitem colour; only a selected, focused row switches to the
			// caption text colour, and only in column 0 or with FullRowSelect.
			// DoNotHighlightFocusElement keeps the plain colour even then.
			var cl = цветТекста(lvi, columnIndex);
			if (lvi.Selected)
			{
				if (_doNotHighlightFocusElement)
				{
					return cl;
				}
				if (Focused)
				{
					if (columnIndex == 0 || FullRowSelect)
						return SystemColors.ActiveCaptionText;
					return cl;
				}
				return cl;
			}
			return cl;
		}

		/// <summary>
		/// With UseItemStyleForSubItems every cell takes the item colour; otherwise the subitem's
		/// own colour, falling back to the item colour for a column the item has no subitem for.
		/// </summary>
		private Color цветТекста(ListViewItem lvi, int columnIndex)
		{
			if (lvi.UseItemStyleForSubItems)
			{
				return lvi.ForeColor;
			}
			if (columnIndex >= 0 && columnIndex < lvi.SubItems.Count)
			{
				return lvi.SubItems[columnIndex].ForeColor;
			}
			return lvi.ForeColor;
		}

		/// <summary>
		/// Same pattern as the text colour, plus the unfocused case: a selected cell in column 0,
		/// or any cell with FullRowSelect, gets SystemColors.Control unless HideSelection is on.
		/// </summary>
		private Color выбратьЦветФона(ListViewItem lvi, int columnIndex)
		{
			var cl = цветФона(lvi, columnIndex);
			if (lvi.Selected)
			{
				if (_doNotHighlightFocusElement)
				{
					return cl;
				}
				if (Focused)
				{
					if (columnIndex == 0 || FullRowSelect)
						return SystemColors.ActiveCaption;
					return cl;
				}
				if (HideSelection)
					return cl;
				if (columnIndex == 0 || FullRowSelect)
					return SystemColors.Control;
			}
			return cl;
		}

		private Color цветФона(ListViewItem lvi, int columnIndex)
		{
			if (lvi.UseItemStyleForSubItems)
			{
				return lvi.BackColor;
			}
			if (columnIndex >= 0 && columnIndex < lvi.SubItems.Count)
			{
				return lvi.SubItems[columnIndex].BackColor;
			}
			return lvi.BackColor;
		}

		[DefaultValue("")]
		public String EmptyMessage
		{
			get { return emptyMessage; }
			set
			{
				emptyMessage = value;
				// Repaints so the message appears or disappears without waiting for another erase.
				Invalidate();
			}
		}

		private bool _doNotHighlightFocusElement;

		public bool DoNotHighlightFocusElement
		{
			get { return _doNotHighlightFocusElement; }
			// Read only while painting, so a change shows from the next repaint; when on, selected
			// cells keep normal colours and drawSubItem outlines them instead.
			set { _doNotHighlightFocusElement = value; }
		}


		

		protected int[] GetColumnOrder()
		{
			// Fills one int per column with column indexes in left-to-right display order, which
			// can differ from the Columns order. The unmanaged buffer is freed on both paths, and
			// a zero reply gives null, which leaves the row unpainted.
			IntPtr lPar = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * Columns.Count);
			IntPtr ret = SendMessage(Handle, LVM_GETCOLUMNORDERARRAY, new IntPtr(Columns.Count), lPar);
			if (ret.ToInt32() == 0)
			{
				Marshal.FreeHGlobal(lPar);
				return null;
			}
			int[] order = new int[Columns.Count];
			Marshal.Copy(lPar, order, 0, Columns.Count);
			Marshal.FreeHGlobal(lPar);
			return order;
		}
		/// <summary>
		/// True while the empty message may be on screen; lets drawEmptyString invalidate once
		/// after items appear instead of on every erase.
		/// </summary>
		bool emptyMessageFlag = true;
		string emptyMessage = String.Empty;
		private void drawEmptyString()
		{
			// Runs after the base erase, so the text lands on the freshly cleared background.
			if (emptyMessage.Length == 0) return;

			if (Items.Count == 0)
			{
				emptyMessageFlag = true;
				var g = CreateGraphics();
				int shirenaFormy = 0;
				// Centres horizontally: with Width 300 and text 100 pixels wide, x = (300 - 100) /
				// 2 = 100; the top is fixed at 30.
				shirenaFormy = Width;
				Size s = g.MeasureString(emptyMessage, Font).ToSize();
				shirenaFormy -= s.Width;
				shirenaFormy /= 2;
				Point p = new Point(shirenaFormy, 30);
				Rectangle r = new Rectangle(p, s);
				// The box filled with BackColor reaches 20 pixels left and right and 10 up and
				// down beyond the text.
				r.Inflate(20, 10);
				g.FillRectangle(new SolidBrush(BackColor), r);
				g.DrawString(emptyMessage, Font, SystemBrushes.ControlText, (float)shirenaFormy, 30 );
				g.Dispose();
			}
			else
			{
				// First erase after items arrive: one full repaint removes the old message, and
				// clearing the flag stops repeats until the list is empty again.
				if (emptyMessageFlag)
				{
					Invalidate();
					emptyMessageFlag = false;
				}
			}
		}

		/// <summary>
		/// Переключение галочки при щелчке по ней
		/// </summary>
		private void проверитьЩелчокПоГалке(int x, int y)
		{
			if (!CheckBoxes) return;
			// Takes a square as wide as it is tall, just left of the item's icon bounds and shrunk
			// by one pixel; only a click inside it toggles Checked.
			ListViewItem lvi = GetItemAt(x, y);
			if (lvi == null) return;
			Rectangle r = lvi.GetBounds(ItemBoundsPortion.Icon);
			r.Width = r.Height;
			r.X -= r.Width;
			r.Inflate(-1, -1);
			if (r.Contains(x, y))
				lvi.Checked = !lvi.Checked;
		}

		/// <summary>
		/// Фактически Отображение дисплейных типов полей.
		/// </summary>
		private void DrawItemInternal(Graphics g, ListViewItem lvi, Rectangle rcCel)
		{
			int[] order = GetColumnOrder();
			if (order == null) return;
			// Zero-width columns are skipped without advancing X. Example: order [1, 0] with
			// column 1 at width 50 and column 0 at width 80 puts column 1 at X..X+50 and column 0
			// at X+50..X+130.
			foreach (int columnIndex in order)
			{
				int w = Columns[columnIndex].Width;
				if (w > 0)
				{
					rcCel.Width = w;
					// Background first, so text, icons and outline land on top of it.
					eraseSubItem(lvi, columnIndex, g, rcCel);
					drawSubItem(lvi, columnIndex, g, rcCel);
					rcCel.X += w;
				}
			}
		}

		/// <summary>
		/// Вывод индивидуального дисплейного поля.
		/// </summary>
		private void drawSubItem(ListViewItem lvi, int columnIndex, Graphics g, Rectangle rcCel)
		{
			// A column beyond the item's subitems keeps only its erased background.
			if (columnIndex < 0 || columnIndex >= lvi.SubItems.Count) return;
			ListViewItem.ListViewSubItem lvsi = lvi.SubItems[columnIndex];
			// Two pixels of padding on each side of the text.
			rcCel.Inflate(-2, 0);
			Color color = выбратьЦветТекста(lvi, columnIndex);
			using (SolidBrush ForeBrush = new SolidBrush(color))
			{
				// Only the first column carries the checkbox or state image and then the small
				// icon, each shifting rcCel right so the text follows them.
				if (columnIndex == 0)
				{
					drawState(lvi, g, ref rcCel);
					drawIcon(SmallImageList, lvi.ImageIndex, g, ref rcCel);
				}
				g.DrawString(lvsi.Text, Font, ForeBrush, rcCel, new StringFormat(StringFormatFlags.NoWrap));
				// In this mode the colour choosers return unhighlighted colours, so selection
				// shows as a one-pixel outline in the text colour, inset vertically and raised by
				// one pixel.
				if (lvi.Selected && _doNotHighlightFocusElement)
				{
					using (SolidBrush borderBrush = new SolidBrush(color))
					{
						using (Pen borderPen = new Pen(borderBrush, 1f))
						{
							Rectangle rect = rcCel;
							rect.Inflate(0, -2);
							rect.Offset(0, -1);
							g.DrawRectangle(borderPen, rect);
						}
					}
					
				}
			}
		}

		/// <summary>
		/// Рисование чекбоксов (галочек)
		/// </summary>
		private static void drawCheckBoxes(bool _checked, Graphics g, ref Rectangle rcCel)
		{
			// The box is a square with side equal to the row height, inset by one pixel; the cell
			// is then narrowed by that height, so a 17-pixel row moves the text 17 pixels right.
			Rectangle r = new Rectangle(rcCel.Location, new Size(rcCel.Height, rcCel.Height));
			r.Inflate(-1, -1);
			ControlPaint.DrawCheckBox(g, r, _checked ? ButtonState.Checked : ButtonState.Normal);
			rcCel.X += rcCel.Height;
			rcCel.Width -= rcCel.Height;
		}

		/// <summary>
		/// Рисование иконки
		/// </summary>
		private static void drawIcon(ImageList imageList, int imageIndex, Graphics g, ref Rectangle rcCel)
		{
			// A missing list or out-of-range index draws nothing and leaves rcCel unchanged.
			if (imageList == null) return;
			if (imageIndex < 0) return;
			if (imageIndex >= imageList.Images.Count) return;
			Image img = imageList.Images[imageIndex];
			g.DrawImage(img, rcCel.Location);
			// A 16-pixel image moves the content start by 16 + ОТСТУП = 18 pixels.
			rcCel.X += img.Width + ОТСТУП;
			rcCel.Width -= img.Width + ОТСТУП;
		}

		/// <summary>
		/// Вставить галочки
		/// </summary>
		private void drawState(ListViewItem lvi, Graphics g, ref Rectangle rcCel)
		{
			if (!CheckBoxes) return;
			// A StateImageList replaces the drawn checkbox with the image at StateImageIndex.
			if (StateImageList != null)
			{
				drawIcon(StateImageList, lvi.StateImageIndex, g, ref rcCel);
				return;
			}
			drawCheckBoxes(lvi.Checked, g, ref rcCel);
		}

		/// <summary>
		/// Реакция на выбор фона.
		/// </summary>
		private void eraseSubItem(ListViewItem lvi, int columnIndex, Graphics g, Rectangle rcCel)
		{
			using (SolidBrush backBrush = new SolidBrush(выбратьЦветФона(lvi, columnIndex)))
			{
				g.FillRectangle(backBrush, rcCel);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			проверитьЩелчокПоГалке(e.X, e.Y);
			base.OnMouseDown(e);
		}

		#region Overriden Methods
		public ListViewRealtime()
		{
			View = View.Details;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Centring depends on Width, so a visible empty message is repainted after each
			// resize.
			if (emptyMessageFlag)
			{
				if (emptyMessage.Length > 0)
				{
					Invalidate();
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cr = base.CreateParams;
				// Owner draw is requested only with the report style; without it the native
				// control paints the rows.
				if ((cr.Style & LVS_REPORT) != 0)
				{
					cr.Style = cr.Style | LVS_OWNERDRAWFIXED;
				}
				return cr;
			}
		}

		protected override void WndProc(ref Message msg)
		{
			try
			{
				int m = msg.Msg;
				if (m == OCM_DRAWITEM)
				{
					// WinForms reflects the parent's WM_DRAWITEM back as OCM_DRAWITEM; it is
					// handled here entirely and never reaches the base handler.
					DRAWITEMSTRUCT s = (DRAWITEMSTRUCT) Marshal.PtrToStructure(msg.LParam, typeof (DRAWITEMSTRUCT));
					using (Graphics g = Graphics.FromHdc(s.hDC))
					{
						Rectangle rcCel = s.rcItem;
						// Turns the bottom edge into a height, e.g. top 40 and bottom 57 give 17;
						// Width still holds the right edge, but DrawItemInternal sets each cell
						// width itself.
						rcCel.Height -= rcCel.Y;
						ListViewItem item;
						try
						{
							// An itemID outside Items ends the message without drawing, and this
							// return also skips the switch below.
							item = Items[s.itemID];
						}
						catch (Exception)
						{
							return;
						}
						if (item != null)
						{
							DrawItemInternal(g, item, rcCel);
						}
					}
					return;
				}

				base.WndProc(ref msg);
			}
			catch (Exception e)
			{
				// Exceptions from drawing or the base handler are logged and swallowed, and the
				// switch below still runs.
				Alrelin.Extentions.Loging.Log.Add(e);
			}

			switch (msg.Msg)
			{
				case WM_ERASEBKGND:
					drawEmptyString();
					break;

				case LVM_GETHEADER:
					// Each time this message passes through while an empty message is set, the
					// whole control is invalidated.
					if (emptyMessage.Length != 0)
					{
						Invalidate();
					}
					break;
			}
		}
		#endregion
		#endregion
	}
}
