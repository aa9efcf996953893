/*
 * Extends the WinForms list view in Details mode so that it paints its rows itself, shows balloon
 * tooltips for column headers and cells, and displays a message when the list is empty.
 * CreateParams adds the owner-draw style, and WndProc catches the reflected draw message to paint
 * each cell in on-screen column order. Derived classes take part through drawValue. After the
 * handle is created, the header handle is fetched and a message filter is installed, so mouse
 * moves over the header can drive the header balloon. A per-cell tooltip follows OnMouseMove.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;


namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx
{
	public abstract class ListViewBase:ListView, IMessageFilter
	{
		/// <summary>
		/// Managed copy of the Win32 draw-item record. rcItem is read into a Rectangle, so its four
		/// ints land as X=left, Y=top, Width=right and Height=bottom.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct DRAWITEMSTRUCT
		{
			public uint CtlType;
			public uint CtlID;
			public int itemID;
			public uint itemAction;
			public uint itemState;
			public IntPtr hwndItem;
			public IntPtr hDC;
			public Rectangle rcItem;
			public UIntPtr ItemInfo;
		}

		/// <summary>
		/// Point in, hit flags and header item index out, for HDM_HITTEST.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected struct HDHITTESTINFO
		{
			public Point pt;
			public int flags;
			public int iItem;
		}
		[StructLayout(LayoutKind.Sequential)]
		protected struct TRACKMOUSEEVENT
		{
			public int cbSize;
			public uint dwFlags;
			public IntPtr hwndTrack;
			public int dwHoverTime;
		}

		[StructLayout(LayoutKind.Sequential)]
		protected struct NMHDR
		{
			public IntPtr hwndFrom;
			public int idFrom;
			public int code;
		}

		protected const uint TME_LEAVE = 0x00000002;
		protected const uint TME_CANCEL = 0x80000000;
		
		protected const int LVM_FIRST = 0x1000;
		protected const int LVM_GETCOLUMNORDERARRAY = LVM_FIRST + 27;
		protected const int LVM_GETCOLUMNWIDTH = LVM_FIRST + 29;
		protected const int LVM_GETHEADER = LVM_FIRST + 31;
		protected const int HDM_FIRST = 0x1200;
		protected const int HDM_HITTEST = HDM_FIRST + 6;
		
		protected const int GWL_WNDPROC = -4;
		
		protected const int HHT_ONDIVIDER = 0x0004; 
		
		protected const int LVS_OWNERDRAWFIXED = 0x0400;
		protected const int LVS_REPORT = 0x0001;
		protected const int WM_ERASEBKGND = 0x14;
		protected const int WM_MOUSEMOVE = 0x200;
		protected const int WM_MOUSEWHEEL = 0x20A;
		protected const int WM_LBUTTONDOWN = 0x201;
		protected const int WM_LBUTTONUP = 0x202;
		protected const int WM_MOUSELEAVE = 0x2A3;
		protected const int WM_QUIT = 0x12;
		protected const int WM_CLOSE = 0x10;
		protected const int WM_LBUTTONDBLCLK = 0x203;
		protected const int WM_HSCROLL = 0x0114;
		protected const int WM_VSCROLL = 0x0115;
		
		protected const int WM_SIZE = 0x0005;
		protected const int WM_PAINT = 0x000F;
		protected const int WM_NOTIFY = 0x004E;
		protected const int WM_SETCURSOR = 0x0020;
		protected const int WM_USER = 0x0400;
		/// <summary>
		/// Reflected messages sit at WM_USER + 0x1C00 = 0x2000 above the original, so OCM_DRAWITEM
		/// is 0x2000 + 0x2B = 0x202B.
		/// </summary>
		protected const int OCM__BASE = (WM_USER+0x1c00);
		protected const int WM_COMMAND = 0x111;
		protected const int OCM_COMMAND = (OCM__BASE + WM_COMMAND);
		protected const int OCM_NOTIFY = (OCM__BASE + WM_NOTIFY);
		
		protected const int WM_DRAWITEM = 0x2B;
		protected const int WM_MEASUREITEM = 0x2C;
		protected const int OCM_DRAWITEM = (OCM__BASE + WM_DRAWITEM);
		protected const int OCM_MEASUREITEM = (OCM__BASE + WM_MEASUREITEM);
		
		protected const int HDN_FIRST = (0-300);
		protected const int HDN_BEGINDRAG = (HDN_FIRST-10);
		protected const int HDN_ITEMCHANGINGA = (HDN_FIRST-0);
		protected const int HDN_ITEMCHANGINGW = (HDN_FIRST-20);

		/// <summary>
		/// Hides the base Columns and hands out a typed wrapper over the same underlying
		/// collection. The designer serializes its contents.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ColumnHeaderWToolTipCollection Columns
		{
			get { return columns; }
		}
		private ColumnHeaderWToolTipCollection columns;
		
     	[DllImport("user32.dll")]
		protected static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wPar, IntPtr lPar);
		[DllImport("user32.dll")]
		protected static extern IntPtr SendMessage(IntPtr hWnd, int msg, Int32 len, ref int[] order);
		[DllImport("user32.dll")]
		protected static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wPar, IntPtr lPar);
		[DllImport("user32.dll")]
		protected static extern bool IsChild(IntPtr parent, IntPtr tested);
		[DllImport("user32.dll")]
		protected static extern bool GetWindowRect(IntPtr hWnd, ref Rectangle lpRect);
		[DllImport("user32.dll")]
		protected static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

		private Alrelin.AppFramework.BalloonCS.HoverBalloon подсказкаЗаголовка = new BalloonCS.HoverBalloon();
		private Alrelin.AppFramework.BalloonCS.HoverBalloon подсказкаЭлемента = new BalloonCS.HoverBalloon();

		protected const int ОТСТУП = 2;

		private bool 	emptyMessageFlag = true;
		private string 	emptyMessage = String.Empty;
		[System.ComponentModel.DefaultValue("")]
		public string EmptyMessage
		{
			get { return emptyMessage; }
			set 
			{
				emptyMessage = value;
				this.Invalidate();
			}
		}

		private int _текущийЗаголовокСПодсказкой = -1;

		public ListViewBase()
		{
			// The wrapper only forwards to base.Columns, so both views always show the same column
			// objects.
			columns = new ColumnHeaderWToolTipCollection(base.Columns);
			View = System.Windows.Forms.View.Details;
		}

		protected override void Dispose(bool disposing)
		{
			// Both balloons are disposed whatever the value of disposing.
			подсказкаЗаголовка.Dispose();
			подсказкаЭлемента.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Asks the control, through LVM_GETCOLUMNORDERARRAY, for column indexes in display order
		/// and copies them out of an unmanaged buffer. For example, after the user drags the third
		/// column to the front, three columns give {2,0,1}. Returns null if the message reports
		/// failure.
		/// </summary>
		protected int[] GetColumnOrder()
		{
			unsafe
			{
				IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * Columns.Count);
				IntPtr err = SendMessage(Handle, LVM_GETCOLUMNORDERARRAY, new IntPtr(Columns.Count), ptr);
				if (err.ToInt32() == 0)
				{
					Marshal.FreeHGlobal(ptr);
					return null;
				}
				int[] retVal = new int[Columns.Count];
				Marshal.Copy(ptr, retVal, 0, Columns.Count);
				Marshal.FreeHGlobal(ptr);

				return retVal;
			}
		}

		/// <summary>
		/// Finds the column under x by walking columns in display order from the item's left edge
		/// and adding up widths. With Left 0, order {2,0,1} and widths 50, 80 and 60 for columns 2,
		/// 0 and 1, x=100 skips column 2 (0+50) and falls inside column 0 (50+80=130), so it
		/// returns 0. Returns -1 when no item is hit or x is past the last column.
		/// </summary>
		protected int GetSubItemAt(int x, int y, out ListViewExItem item)
		{
			item = (ListViewExItem)this.GetItemAt(x, y);
			if (item != null)
			{
				int[] columnOrder = GetColumnOrder();
				Rectangle bounds = item.GetBounds(ItemBoundsPortion.Entire);
				int subItemX = bounds.Left;
				for (int i = 0; i < columnOrder.Length; i++)
				{
					ColumnHeader column = Columns[columnOrder[i]];
					if (x < subItemX + column.Width)
						return column.Index;

					subItemX += column.Width;
				}
			}
			return -1;
		}

		/// <summary>
		/// Runs after the base handles WM_ERASEBKGND. With no items, it draws the message centred
		/// horizontally at y=30 over a background box enlarged by 20×10 px; a 300 px control and
		/// 100 px text give x=100. When items appear, it invalidates once and clears the flag, so
		/// the old message is wiped exactly one time.
		/// </summary>
		private void drawEmptyString()
		{
			if (this.emptyMessage.Length == 0)
				return;
			if (Items.Count == 0)
			{
				emptyMessageFlag = true;
				Graphics gr = this.CreateGraphics();
				int x = 0;
				x = this.Width;
				Size sz = gr.MeasureString(emptyMessage,Font).ToSize();
				x -= sz.Width;
				x /= 2;
				Point pt = new Point(x , 30);
				Rectangle rect = new Rectangle(pt,sz);
				rect.Inflate(20,10);
				gr.FillRectangle(new SolidBrush(BackColor),rect);
				gr.DrawString(emptyMessage, Font, SystemBrushes.ControlText, x , 30 );
				gr.Dispose();
			}
			else
			{
				if (emptyMessageFlag)
				{
					Invalidate();
					emptyMessageFlag = false;
				}
			}
		}

		/// <summary>
		/// Toggles the check state when a click lands in the square just left of the icon. The
		/// square is as wide as the icon's height, shrunk 1 px on each side. An icon at X=20 with
		/// height 16 gives the square 4..20, which becomes 5..19.
		/// </summary>
		private void проверитьЩелчокПоГалке(int x, int y)
		{
			if (CheckBoxes == false)
				return;
			ListViewItem lvi = GetItemAt(x, y);
			if (lvi == null)
				return;
			Rectangle rect = lvi.GetBounds(ItemBoundsPortion.Icon);
			rect.Width = rect.Height;
			rect.X -= rect.Width;
			rect.Inflate(-1, -1);
			if (rect.Contains(x, y))
				lvi.Checked = !lvi.Checked;
		}

		

		/// <summary>
		/// Paints one row cell by cell in display order, moving right by each column's width.
		/// Zero-width columns are skipped and do not move the position.
		/// </summary>
		private void DrawItemInternal(Graphics g, ListViewItem lvi, Rectangle rcCel)
		{

			int[] columnOrder = GetColumnOrder();
			if (columnOrder == null)
				return;
			foreach (int i in columnOrder)
			{
				int width = Columns[i].Width;
				if (width > 0)
				{
					rcCel.Width = width;
					eraseSubItem(lvi, i, g, rcCel);
					drawSubItem(lvi, i, g, rcCel);
					rcCel.X += width;
				}
			}
		}


		/// <summary>
		/// Leaves ОТСТУП px of padding on both sides. Column 0 first draws the check box or state
		/// image, then the small icon, each moving the rect right. drawValue may then take more
		/// space before the text is drawn on a single line.
		/// </summary>
		private void drawSubItem(ListViewItem lvi, int columnIndex, Graphics g, Rectangle rcCel)
		{

			if (columnIndex < 0 || columnIndex >= lvi.SubItems.Count)
				return;

			ListViewItem.ListViewSubItem subItem = lvi.SubItems[columnIndex];

			rcCel.Inflate(-ОТСТУП, 00);

			using (SolidBrush brush = new SolidBrush(выбратьЦветТекста(lvi, columnIndex)))
			{

				if (columnIndex == 0)
				{

					drawState(lvi, g, ref rcCel);
					drawIcon(this.SmallImageList, lvi.ImageIndex, g, ref rcCel);
				}
				drawValue(subItem, g, ref rcCel);
				g.DrawString(subItem.Text, this.Font, brush, rcCel, new StringFormat(StringFormatFlags.NoWrap));

			}

		}

		/// <summary>
		/// Derived hook for drawing extra content in a cell before its text. It may shrink or shift
		/// rcCel to reserve that space.
		/// </summary>
		protected abstract void drawValue(ListViewItem.ListViewSubItem subItem, Graphics g, ref Rectangle rcCel);


		/// <summary>
		/// Draws a square as tall as the row, inset by ОТСТУП-1 px, then moves the remaining rect
		/// right by the row height.
		/// </summary>
		private static void drawCheckBoxes(bool _checked, Graphics g, ref Rectangle rcCel)
		{
			Rectangle rectCheckBoxes = new Rectangle(rcCel.Location, new Size(rcCel.Height, rcCel.Height));
			rectCheckBoxes.Inflate(-ОТСТУП + 1, -ОТСТУП + 1);
			ControlPaint.DrawCheckBox(g, rectCheckBoxes, _checked ? ButtonState.Checked : ButtonState.Normal);
			rcCel.X += rcCel.Height;
			rcCel.Width -= rcCel.Height;
		}



		/// <summary>
		/// Does nothing for a missing list or an index out of range. Otherwise it draws the image
		/// at the top-left corner and moves the rect right by the image width plus ОТСТУП.
		/// </summary>
		private static void drawIcon(ImageList imageList, int imageIndex, Graphics g, ref Rectangle rcCel)
		{
			if (imageList == null || imageIndex < 0 || imageIndex >= imageList.Images.Count)
				return;
			Image img = imageList.Images[imageIndex];
			g.DrawImage(img, rcCel.Location);
			rcCel.X += img.Width + ОТСТУП;
			rcCel.Width -= img.Width + ОТСТУП;
		}

		/// <summary>
		/// The state image list takes priority over the drawn check box, but only when CheckBoxes
		/// is on.
		/// </summary>
		private void drawState(ListViewItem lvi, Graphics g, ref Rectangle rcCel)
		{
			if (CheckBoxes == false)
				return;
			if (this.StateImageList != null)
			{
				drawIcon(this.StateImageList, lvi.StateImageIndex, g, ref rcCel);
				return;
			}
			drawCheckBoxes(lvi.Checked, g, ref rcCel);
		}

		private void eraseSubItem(ListViewItem lvi, int columnIndex, Graphics g, Rectangle rcCel)
		{
			using (SolidBrush brush = new SolidBrush(выбратьЦветФона(lvi, columnIndex)))
				g.FillRectangle(brush, rcCel);
		}

		/// <summary>
		/// Selection colours apply only while the control is focused, and only to column 0 unless
		/// FullRowSelect is set. In every other case the cell keeps its own text colour.
		/// </summary>
		private Color выбратьЦветТекста(ListViewItem lvi, int columnIndex)
		{
			Color foreColor = цветТекста(lvi, columnIndex);
			if (lvi.Selected)
			{
				if (this.Focused)
				{
					if (columnIndex == 0 || FullRowSelect)
						return SystemColors.ActiveCaptionText;
					else
						return foreColor;
				}
				else
				{
					if (HideSelection == false)
						return foreColor;
					else
						return foreColor;
				}
			}
			else
			{
				return foreColor;
			}
		}

		/// <summary>
		/// Subitem colours count only when the item does not impose its own style and the index is
		/// valid.
		/// </summary>
		private Color цветТекста(ListViewItem lvi, int columnIndex)
		{
			if (lvi.UseItemStyleForSubItems)
				return lvi.ForeColor;
			if (columnIndex >= 0 && columnIndex < lvi.SubItems.Count)
				return lvi.SubItems[columnIndex].ForeColor;
			return lvi.ForeColor;
		}

		/// <summary>
		/// A focused selection uses ActiveCaption. An unfocused selection uses Control only when
		/// HideSelection is off, and only on column 0 unless FullRowSelect is set.
		/// </summary>
		private Color выбратьЦветФона(ListViewItem lvi, int columnIndex)
		{
			Color backColor = цветФона(lvi, columnIndex);
			if (lvi.Selected)
			{
				if (this.Focused)
				{
					if (columnIndex == 0 || FullRowSelect)
						return SystemColors.ActiveCaption;
					else
						return backColor;
				}
				else
				{
					if (HideSelection)
						return backColor;
					else
					{
						if (columnIndex == 0 || FullRowSelect)
							return SystemColors.Control;
					}
				}
			}
			return backColor;
		}

		private Color цветФона(ListViewItem lvi, int columnIndex)
		{
			if (lvi.UseItemStyleForSubItems)
				return lvi.BackColor;
			if (columnIndex >= 0 && columnIndex < lvi.SubItems.Count)
				return lvi.SubItems[columnIndex].BackColor;
			return lvi.BackColor;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			проверитьЩелчокПоГалке(e.X, e.Y);
			base.OnMouseDown (e);
		}

		protected override void OnResize(EventArgs e)
		{
			// The header balloon can only be resized once OnHandleCreated has stored the header
			// handle.
			if (this.Created && this.hWndHeader != IntPtr.Zero)
			{
				подсказкаЗаголовка.Resize(this.hWndHeader);
				подсказкаЭлемента.Resize(this.Handle);
			}
			base.OnResize(e);
			// Repaints so the centred empty message moves to the new width.
			if (this.emptyMessageFlag && this.emptyMessage.Length > 0)
				this.Invalidate();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams lcp = base.CreateParams;
				// Owner drawing is added only in report (Details) style; other views keep native
				// painting.
				if ((lcp.Style & LVS_REPORT) != 0)
					lcp.Style |= LVS_OWNERDRAWFIXED;
				return lcp;
			}
		}

		protected override void WndProc(ref Message msg)
		{
			if (msg.Msg == OCM_DRAWITEM)
			{
				DRAWITEMSTRUCT dip = (DRAWITEMSTRUCT)Marshal.PtrToStructure(msg.LParam, typeof(DRAWITEMSTRUCT));
				if (dip.itemID >= Items.Count)
					return;
				using (Graphics g = Graphics.FromHdc(dip.hDC))
				{
					Rectangle rcCel = dip.rcItem;
					// In the raw struct the Height slot holds bottom, so subtracting top gives the
					// real height (top 40, bottom 57 gives 17). The Width slot still holds right,
					// but DrawItemInternal sets Width for each column.
					rcCel.Height -= rcCel.Y;
					ListViewItem lvi = Items[dip.itemID];
					if (lvi != null)
						DrawItemInternal(g, lvi, rcCel);
				}
				return;
			}
			else
			{
				try
				{
					// Any exception from default handling is caught and dropped here.
					base.WndProc(ref msg);
				}
				catch {}
			}

			switch (msg.Msg)
			{
				case WM_ERASEBKGND:
			
					drawEmptyString();
					break;

				// After the base handles it, a request for the header handle causes a repaint
				// while an empty message is set.
				case LVM_GETHEADER:
					if(this.emptyMessage.Length != 0)
						this.Invalidate();
					break;
			}

		}


		protected override void OnHandleCreated(EventArgs e)
		{
			try
			{
				base.OnHandleCreated(e);									
			}
			catch(Exception) {}
			
			// Header mouse messages go to the header window, not this control. The
			// application-wide filter installed below is what lets PreFilterMessage see them.
			this.hWndHeader = (IntPtr)SendMessage(this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
			подсказкаЗаголовка.SetToolTip(this.hWndHeader, false);
			подсказкаЭлемента.SetToolTip(this.Handle, false);
			Application.AddMessageFilter(this);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.RemoveMessageFilter(this);
			try
			{
				// Items are cleared only on a real destroy, not when the handle is being
				// recreated.
				if (!RecreatingHandle)
					Items.Clear();
				base.OnHandleDestroyed(e);
			}
			catch
			{}
		}

		private IntPtr hWndHeader = IntPtr.Zero;
		private bool подписаныНаMouseLeave = false;
		/// <summary>
		/// TrackMouseEvent delivers one WM_MOUSELEAVE per request. The flag stops repeat requests
		/// on every move and is reset when the leave arrives, so the next move asks again.
		/// </summary>
		private void подписатьсяНаMouseLeave()
		{
			if (подписаныНаMouseLeave)
				return;
			TRACKMOUSEEVENT lpEventTrack = new TRACKMOUSEEVENT();
			lpEventTrack.cbSize = Marshal.SizeOf(lpEventTrack);
			lpEventTrack.hwndTrack = hWndHeader;
			lpEventTrack.dwFlags = TME_LEAVE;
			TrackMouseEvent(ref lpEventTrack);
			подписаныНаMouseLeave = true;
		}


		/// <summary>
		/// Changes the header balloon text only when the hovered column changes. It falls back to
		/// the column text when ToolTipText is empty, and uses empty text for -1 or an out-of-range
		/// index.
		/// </summary>
		private int текущийЗаголовокСПодсказкой
		{
			get { return this._текущийЗаголовокСПодсказкой; }
			set
			{
				if (_текущийЗаголовокСПодсказкой == value)
					return;
				_текущийЗаголовокСПодсказкой = value;
				string text = string.Empty;
				if (текущийЗаголовокСПодсказкой >= 0 && текущийЗаголовокСПодсказкой < Columns.Count)
				{
					text = Columns[текущийЗаголовокСПодсказкой].ToolTipText;
					if (text == null || text == string.Empty)
						text = Columns[текущийЗаголовокСПодсказкой].Text;
				}
				подсказкаЗаголовка.Text = text;
			}
		}

		/// <summary>
		/// Hit-tests the header at a point in header coordinates. A point on a divider clears the
		/// tooltip, so it does not show while a column is being resized. Errors while marshalling
		/// are swallowed, and the buffer is always freed.
		/// </summary>
		private void проверитьПодсказкуУЗаголовка(Point point)
		{
			HDHITTESTINFO hhti = new HDHITTESTINFO();
			hhti.pt = point;
			IntPtr iptr = Marshal.AllocHGlobal(Marshal.SizeOf(hhti));
			try
			{
				Marshal.StructureToPtr(hhti, iptr, false);
				SendMessage(hWndHeader, HDM_HITTEST, IntPtr.Zero, iptr);
				hhti = (HDHITTESTINFO)Marshal.PtrToStructure(iptr, hhti.GetType());
			}
			catch (Exception){}
			finally
			{
				if (iptr != IntPtr.Zero)
					Marshal.FreeHGlobal(iptr);
			}
			if ((hhti.flags & HHT_ONDIVIDER) != 0)
			{
				this.текущийЗаголовокСПодсказкой = -1;
				return;
			}
			this.текущийЗаголовокСПодсказкой = hhti.iItem;
		}

		/// <summary>
		/// Always returns false, so every message still reaches its window; this only observes
		/// header mouse traffic.
		/// </summary>
		public virtual bool PreFilterMessage(ref Message m)
		{
			if (m.HWnd == hWndHeader)
			{
				if (m.Msg == WM_MOUSEMOVE)
				{
					int lParam = m.LParam.ToInt32();
					// The low 16 bits are x and the high 16 bits are y. WM_CLOSE equals 0x10, so
					// the shift is 16 bits. The short casts keep negative coordinates.
					проверитьПодсказкуУЗаголовка(new Point((short)lParam, (short)(lParam >> WM_CLOSE)));
					подписатьсяНаMouseLeave();
				}
				else
					if (m.Msg == WM_MOUSELEAVE)
				{
					this.текущийЗаголовокСПодсказкой = -1;
					подписаныНаMouseLeave = false;
				}
			}
			return false;
		}

		/// <summary>
		/// The last cell the item tooltip was set for, so small moves within the same cell do not
		/// reset its text.
		/// </summary>
		private ListViewExItem элементДляКоторогоВыводимПодсказку;
		private int подЭлементДляКоторогоВыводимПодсказку = -1;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			ListViewExItem item;
			int subItem = GetSubItemAt(e.X, e.Y, out item);
			if (item == элементДляКоторогоВыводимПодсказку && subItem == подЭлементДляКоторогоВыводимПодсказку)
				return;
			элементДляКоторогоВыводимПодсказку = item;
			подЭлементДляКоторогоВыводимПодсказку = subItem;
			// A non-negative subItem means GetSubItemAt found an item, so item is not null here.
			if (subItem >= 0 && subItem < item.SubItems.Count)
			{
				подсказкаЭлемента.Text = item.SubItems[subItem].ToolTip;
			}
			else
			{
				if (подсказкаЭлемента.Text != String.Empty)
				{
					подсказкаЭлемента.Text = String.Empty;
				}
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			подсказкаЭлемента.Text = String.Empty;
			base.OnLeave (e);
		}

		/// <summary>
		/// Typed IList view over the base column collection. Typed members route through the
		/// explicit IList members, which cast to ColumnHeaderWToolTip. Adding or looking up any
		/// other object type throws InvalidCastException.
		/// </summary>
		public class ColumnHeaderWToolTipCollection : IList
		{
			public bool IsReadOnly { get { return this.columns.IsReadOnly; } }
			public void AddRange(ColumnHeaderWToolTip[] values)
			{
				foreach (ColumnHeaderWToolTip value in values)
					Add(value);
			}
			IList columns;

			public ColumnHeaderWToolTipCollection(IList columns)
			{
				this.columns = columns;
			}

			public ColumnHeaderWToolTip this[int index]
			{
				get { return (ColumnHeaderWToolTip)((IList)this)[index]; }
				set { ((IList)this)[index] = value; }
			}
			object IList.this[int index]
			{
				get { return this.columns[index]; }
				set { this.columns[index] = value; }
			}

			public void RemoveAt(int index) { this.columns.RemoveAt(index); }
			public void Insert(int index, ColumnHeaderWToolTip value) { ((IList)this).Insert(index, value); }
			void IList.Insert(int index, object value) { this.columns.Insert(index, (ColumnHeaderWToolTip)value); }
			public void Remove(ColumnHeaderWToolTip value) { ((IList)this).Remove(value); }
			void IList.Remove(object value) { this.columns.Remove((ColumnHeaderWToolTip)value); }
			public bool Contains(ColumnHeaderWToolTip value) { return ((IList)this).Contains(value); }
			bool IList.Contains(object value)
			{
				return this.columns.Contains((ColumnHeaderWToolTip)value);
			}
			public void Clear() { this.columns.Clear(); }
			public int IndexOf(ColumnHeaderWToolTip value) { return ((IList)this).IndexOf(value); }
			int IList.IndexOf(object value) { return this.columns.IndexOf((ColumnHeaderWToolTip)value); }
			public int Add(ColumnHeaderWToolTip value) { return this.columns.Add(value); }
			int IList.Add(object value) { return this.columns.Add((ColumnHeaderWToolTip)value); }
			bool IList.IsFixedSize { get { return this.columns.IsFixedSize; } }
			bool ICollection.IsSynchronized { get { return this.columns.IsSynchronized; } }
			public int Count { get { return this.columns.Count; } }
			void ICollection.CopyTo(Array array, int index) { this.columns.CopyTo(array, index); }
			object ICollection.SyncRoot { get { return this.columns.SyncRoot; } }
			public IEnumerator GetEnumerator() { return this.columns.GetEnumerator(); }
		}
	}
}
