using BalloonCS;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ListViewEx{
/// <summary>
/// Базовый класс ListView с расширенным функционалом. 
/// Может использоваться как базовый класс для классов, реализующих виджет ListView.
/// </summary>
public abstract class ListViewBase : ListView, IMessageFilter
{
	#region Declarations
	/// <summary>
	/// Layouts mirror the native structures field for field; reordering fields breaks the
	/// marshalling.
	/// </summary>
	protected struct NMHDR
	{
		public IntPtr hwndFrom;
		public Int32 idFrom;
		public Int32 code;
	}

	protected struct HDHITTESTINFO
	{
		public Point pt;
		public Int32 flags;
		public Int32 iItem;
	}

	protected struct TRACKMOUSEEVENT
	{
		public Int32 cbSize;
		public UInt32 dwFlags;
		public IntPtr hwndTrack;
		public Int32 dwHoverTime;
	}

	private const Int32 WM_SETREDRAW = 0x000B;

	protected const UInt32 TME_LEAVE = 0x00000002;
	protected const UInt32 TME_CANCEL = 0x80000000;

	protected const Int32 LVM_FIRST = 0x1000;
	public const Int32 LVM_GETCOLUMNORDERARRAY = (LVM_FIRST + 59);
	public const Int32 LVM_GETSTRINGWIDTHW = (LVM_FIRST + 87);
	protected const Int32 LVM_GETCOLUMNWIDTH = (LVM_FIRST + 29);
	protected const Int32 LVM_GETHEADER = (LVM_FIRST + 31);
	protected const Int32 HDM_FIRST = 0x1200;
	protected const Int32 HDM_HITTEST = (HDM_FIRST + 6);
	protected const Int32 GWL_WNDPROC = (-4);
	protected const Int32 HHT_ONDIVIDER = 0x0004;
	protected const Int32 LVS_OWNERDRAWFIXED = 0x0400;
	protected const Int32 LVS_REPORT = 0x0001;


	protected const Int32 WM_ERASEBKGND = 0x0014;
	protected const Int32 WM_MOUSEMOVE = 0x0200;
	protected const Int32 WM_MOUSEWHEEL = 0x020A;
	protected const Int32 WM_LBUTTONDOWN = 0x0201;
	protected const Int32 WM_LBUTTONUP = 0x0202;
	protected const Int32 WM_MOUSELEAVE = 0x02A3;
	protected const Int32 WM_QUIT = 0x0012;
	protected const Int32 WM_CLOSE = 0x0010;
	protected const Int32 WM_HSCROLL = 0x0114;
	protected const Int32 WM_VSCROLL = 0x0115;
	protected const Int32 WM_SIZE = 0x0005;
	protected const Int32 WM_PAINT = 0x000F;
	protected const Int32 WM_NOTIFY = 0x004E;
	protected const Int32 WM_USER = 0x0400;

	protected const Int32 OCM__BASE = WM_USER + 0x1c00;
	protected const Int32 WM_COMMAND = 0x0111;
	protected const Int32 OCM_COMMAND = OCM__BASE + WM_COMMAND;
	protected const Int32 OCM_NOTIFY = OCM__BASE + WM_NOTIFY;
	protected const Int32 WM_DRAWITEM = 0x002b;
	protected const Int32 WM_MEASUREITEM = 0x002c;
	protected const Int32 OCM_DRAWITEM = OCM__BASE + WM_DRAWITEM;
	protected const Int32 OCM_MEASUREITEM = OCM__BASE + WM_MEASUREITEM;

	protected const Int32 HDN_FIRST = (-300);
	protected const Int32 HDN_BEGINDRAG = (HDN_FIRST - 10);
	protected const Int32 HDN_ITEMCHANGINGA = (-300);
	protected const Int32 HDN_ITEMCHANGINGW = (-320);

	public const Int32 GWL_STYLE=(-16);
	public const Int32 WS_VISIBLE = 0x10000000;
	public const Int32 WS_OVERLAPPED = 0x00000000;
	public const Int32 WS_POPUP = unchecked((Int32)0x80000000L);
	public const Int32 WS_CHILD = 0x40000000;
	protected enum WindowStyles { WS_CAPTION = 0x00C00000 }

	public const Int32 GWL_EXSTYLE=(-20);
	public const Int32 WS_EX_TOPMOST = 0x00000008;
	public const Int32 WS_EX_CONTEXTHELP = 0x00000400;

	/// <summary>
	/// Marshalled from the pointer passed with OCM_DRAWITEM, so field order and sizes must match
	/// the native structure.
	/// </summary>
	private struct DRAWITEMSTRUCT
	{
		public UInt32 CtlType;
		public UInt32 CtlID;
		public Int32 itemID;
		public UInt32 itemAction;
		public UInt32 itemState;
		public IntPtr hwndItem;
		public IntPtr hDC;
		public Rectangle rcItem;
		public UIntPtr ItemInfo;
	}
	#endregion

	#region P/Invoke APIs
	[DllImport("user32.dll")]
	protected static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wPar, IntPtr lPar);
	[DllImport("user32.dll")]	//C# не может маршалить массивы целых по ссылке
	protected static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, Int32 len, ref Int32[] order);
	[DllImport("user32.dll")]
	protected static extern Boolean PostMessage(IntPtr hWnd, Int32 Msg, IntPtr wPar, IntPtr lPar);

	[DllImport("user32.dll")]
	protected static extern Boolean IsChild(IntPtr parent, IntPtr tested);

	[DllImport("user32.dll")]
	protected static extern Boolean GetWindowRect(IntPtr hWnd, ref System.Drawing.Rectangle lpRect);

	[DllImport("user32.dll")]
	protected static extern bool InvalidateRect(IntPtr hWnd, ref Rectangle lpRect, bool bErase);

	[DllImport("user32.dll")]
	public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

	[DllImport("user32.dll")]
	private static extern Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 value);
	#endregion

	#region WinAPI
	[DllImport("user32.dll")]
	protected static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);
	#endregion

	/// <summary>
	/// Рисует значение subItem и уменьшает прямоугольник ячейки
	/// </summary>
	/// <param name="subItem"></param>
	/// <param name="g"></param>
	/// <param name="rcCel"></param>
	protected abstract void drawValue(ListViewItem.ListViewSubItem subItem, Graphics g, ref Rectangle rcCel);

	#region Properties
	[
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
	]
	public ListViewBase.ColumnHeaderWToolTipCollection Columns{
		get{return columns;}
	}

	[DefaultValue("")]
	public string EmptyMessage{
		get {return emptyMessage;}
		set {emptyMessage=value; Invalidate();}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Color WatermarkTextColor{get;set;}
	#endregion

	#region Fields
	protected const int ОТСТУП = 2;
	private bool emptyMessageFlag = true;
	private string emptyMessage = String.Empty;
	private IntPtr hWndHeader;
	private int _текущийЗаголовокСПодсказкой = -1;
	private Boolean подписаныНаMouseLeave;
	private HoverBalloon подсказкаЗаголовка = new HoverBalloon();
	private HoverBalloon подсказкаЭлемента = new HoverBalloon();
	private ListViewExItem элементДляКоторогоВыводимПодсказку;
	private int подЭлементДляКоторогоВыводимПодсказку = -1;
	private ListViewBase.ColumnHeaderWToolTipCollection columns;
	#endregion

	/// <summary>
	/// Конструктор
	/// </summary>
	public ListViewBase()
	{
		// Wraps the base column collection, so both views always hold the same headers.
		columns = new ColumnHeaderWToolTipCollection(base.Columns);
		View = View.Details;
		WatermarkTextColor = SystemColors.GrayText;
		// Mono's list draws its rows itself and sends no OCM_DRAWITEM (WndProc): its owner-draw events hand them to DrawItem
		OwnerDraw = Type.GetType("Mono.Runtime") != null;
	}

	protected override void Dispose(bool disposing)
	{
		подсказкаЗаголовка.Dispose();
		подсказкаЭлемента.Dispose();
		base.Dispose(disposing);
	}

	#region Методы
	/// <summary>
	/// Возвращает ширину указанной строки
	/// </summary>
	/// <param name="str"></param>
	/// <returns></returns>
	protected int GetStringWidth(string str)
	{
		// Before the handle exists no message can be sent; zero is returned.
		if(!Created)
			return 0;
		// The string is copied to unmanaged memory and freed right after the call.
		IntPtr ptrStr=Marshal.StringToCoTaskMemUni(str);
		IntPtr result=SendMessage(Handle, LVM_GETSTRINGWIDTHW, IntPtr.Zero, ptrStr);
		Marshal.FreeCoTaskMem(ptrStr);
		return result.ToInt32();
	}

	/// <summary>
	/// Возвращает массив целых - индексов столбцов
	/// </summary>
	/// <returns></returns>
	protected Int32[] GetColumnOrder()
	{
		// The buffer holds one Int32 per column; with zero columns the call returns zero and null
		// comes back.
		IntPtr ptrColumnOrder=Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)) * Columns.Count);
		IntPtr result=SendMessage(Handle, LVM_GETCOLUMNORDERARRAY, new IntPtr(Columns.Count), ptrColumnOrder);
		// A zero result means the call failed or there are no columns (or no Windows list control
		// answers it, as under Mono): the columns' own DisplayIndex gives the order.
		if(0==result.ToInt32()) {	//count == 0
			Marshal.FreeHGlobal(ptrColumnOrder);
			var order=new Int32[Columns.Count];
			foreach(ColumnHeader column in base.Columns)
				order[column.DisplayIndex]=column.Index;
			return order;
		}
		//Marshal a copy from the unmanaged block to the managed object.  
		Int32[]columnOrderArr=new Int32[Columns.Count];
		Marshal.Copy(ptrColumnOrder, columnOrderArr, 0, Columns.Count);
		//	@ALERT:  	It is not the responsibility of the marshaler to free allocated memory.  
		//	It is your responsibility to free the memory allocated with AllocHGlobal 
		Marshal.FreeHGlobal(ptrColumnOrder);
		return columnOrderArr;
	}

	/// <summary>
	/// Возвращает item и subItem, лежащие под координатами x и y
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="item"></param>
	/// <returns></returns>
	protected int GetSubItemAt(int x, int y, out ListViewExItem item)
	{
		// Throws if an item is not a ListViewExItem, so every item must be of that type.
		item=(ListViewExItem)GetItemAt(x, y);
		if(item != null)
		{
			// Columns are walked in display order, so the hit column follows dragged headers
			// rather than creation order.
			int[] columnOrder=GetColumnOrder();
			Rectangle rect=item.GetBounds(ItemBoundsPortion.Entire);
			int left=rect.Left;
			//Determine item
			for(int i=0; i!=columnOrder.Length; ++i)
			{
				ColumnHeader cur=Columns[columnOrder[i]];
				// Example: display widths 50 and 80 with the row starting at 0; x = 60 falls in
				// the second displayed column.
				if(x < left + cur.Width)
					return cur.Index;
				left +=cur.Width;
			}
		}
		return -1;
	}

	private void drawEmptyString()
	{
		// With no message set nothing is drawn and the flag keeps its state.
		if(emptyMessage.Length == 0)
			return;
		if(this.Items.Count == 0)
		{
			emptyMessageFlag = true;
			// Paints straight onto the control after background erase, outside the normal paint
			// cycle.
			Graphics g=CreateGraphics();
			int x=0, y=0;
			// Centres the text horizontally: for width 300 and text 100 wide, x = 100; y is fixed
			// at 30.
			x=Width;
			Size size=g.MeasureString(emptyMessage, Font).ToSize();
			x -=size.Width;
			x /=2;
			y	+=30;
			Point point=new Point(x, y);
			Rectangle rectangle=new Rectangle(point, size);
			// The padded box is filled with the back colour first so old text from a prior size is
			// covered.
			rectangle.Inflate(20, 10);
			g.FillRectangle(new SolidBrush(BackColor), rectangle);
			g.DrawString(emptyMessage, Font, SystemBrushes.ControlText, x, y);
			g.Dispose();
		}
		else
			if(emptyMessageFlag)
		{
			// When items appear, one full repaint removes the message; the flag stops it repeating
			// on each erase.
			Invalidate();
			emptyMessageFlag = false;
		}
	}

	/// <summary>
	/// Разрешает или запрещает перерисовку элемента управления
	/// </summary>
	public bool Drawing{
		set{
			if(Created==false)
				return;
			// Skips hidden windows so redraw is not toggled on a control that is not shown.
			if(0==(GetWindowLong(this.Handle, GWL_STYLE)&WS_VISIBLE))
				return;
			//wParam is nonzero to allow drawing, or zero to prevent drawing.
			SendMessage(Handle, WM_SETREDRAW, new IntPtr(value?-1:0), IntPtr.Zero);
		}
	}

	private void проверитьЩелчокПоГалке(int x, int y)
	{
		if(CheckBoxes==false)
			return;
		ListViewItem lvi=GetItemAt(x, y);
		if(lvi == null)
			return;
		// The check box lies left of the icon area and is as wide as it is tall, shrunk by one
		// pixel on each side.
		Rectangle box=lvi.GetBounds(ItemBoundsPortion.Icon);
		//CheckBox's rectangle
		box.Width=box.Height;
		box.X -=box.Width;
		box.Inflate(-1, -1);
		if(box.Contains(x, y))
		{
			lvi.Checked=!lvi.Checked;
		}
	}

	/// <summary>
	/// Виртуальный метод для рисования item'ов
	/// Нельзя удалять или изменять подпись метода, 
	/// так как ссылка на этот метод 
	/// хранится в таблице виртуальных методов.
	/// </summary>
	/// <param name="g">Graphics object to draw with</param>
	/// <param name="lvi">List view item to draw</param>
	/// <param name="rcCel">Cel rectangle</param>
	protected virtual void DrawItem(Graphics g, ListViewItem lvi, Rectangle rcCel)
	{
		DrawItemInternal(g, lvi, rcCel, 0);
	}

	protected override void OnDrawItem(DrawListViewItemEventArgs e)
	{
		DrawItem(e.Graphics, e.Item, e.Bounds);
	}

	protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
	{
		e.DrawDefault = true;
	}

	/// <summary>
	/// перерисовывает только item (не сразу)
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="rect"></param>
	internal void DrawItemInternal(ListViewItem lvi, Rectangle rect)
	{
		// InvalidateRect takes right and bottom edges, so the width and height are turned into
		// them here.
		rect.Width += rect.X;
		rect.Height += rect.Y;
		InvalidateRect(Handle, ref rect, false);
	}

	/// <summary>
	/// Метод для рисования item'ов
	/// </summary>
	/// <param name="g">Graphics object to draw with</param>
	/// <param name="lvi">List view item to draw</param>
	/// <param name="rcCel">Cel rectangle</param>
	/// <param name="indentWidth"></param>
	protected void DrawItemInternal(Graphics g, ListViewItem lvi, Rectangle rcCel, int indentWidth)
	{
		// With no columns reported nothing is drawn.
		Int32[] columnOrder=GetColumnOrder();
		if(columnOrder==null)
			return;
		foreach(int columnIndex in columnOrder)
		{
			int w=Columns[columnIndex].Width;
			// Only the first column gives up the indent width.
			if(columnIndex==0)
				w-=indentWidth;
			rcCel.Width=w;
			//Определяем, видна ли ячейка
			if(rcCel.Right <= g.ClipBounds.Left)
			{
				rcCel.X += w;
				continue;
			}
			if(rcCel.Left >= g.ClipBounds.Right)
				break;
			// The position advances for every cell, drawn or skipped.
			eraseSubItem(lvi, columnIndex, g, rcCel);
			drawSubItem(lvi, columnIndex, g, rcCel);
			rcCel.X += w;
		}
	}

	protected virtual string getSubItemText(ListViewItem.ListViewSubItem lvi)
	{
		return lvi.Text;
	}

	protected virtual string getWatermarkText(ListViewItem.ListViewSubItem lvi)
	{
		return String.Empty;
	}

	/// <summary>
	/// рисование SubItem находящегося в item и в колонке, идентифицируемой columnIndex
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="columnIndex"></param>
	/// <param name="g"></param>
	/// <param name="rcCel"></param>
	private void drawSubItem(ListViewItem lvi, int columnIndex, Graphics g, Rectangle rcCel)
	{
		if(columnIndex < 0 || columnIndex >= lvi.SubItems.Count)
			return;
		var subItem=lvi.SubItems[columnIndex];
		// A fixed margin on both sides stands in for string-format padding.
		rcCel.Inflate(-ОТСТУП , 0);	//@ALERT: because we can't use ListViewItem.StringFormat while rendering Title template
		bool useWatermarkText=false;
		string str=getSubItemText(subItem);
		// Empty text falls back to the watermark, which is drawn in italics and in
		// WatermarkTextColor.
		if(String.IsNullOrEmpty(str))
		{
			str=getWatermarkText(subItem);
			useWatermarkText=true;
		}
		if(columnIndex==0)
		{
			// Check box and icon go only in the first column, each shrinking the cell before the
			// value and text are drawn.
			drawState(lvi, g, ref rcCel);
			drawIcon(SmallImageList, lvi.ImageIndex, g, ref rcCel);
		}
		// drawValue runs even when there is no text, so a derived class can draw into an empty
		// cell.
		drawValue(subItem, g, ref rcCel);
		if(String.IsNullOrEmpty(str))
			return;
		//	если есть символ переноса - отбрасываем всё что за ним
		int n=str.IndexOf(System.Environment.NewLine);
		// Only the first line is drawn; the rest shows in the hint instead.
		if(n >= 0)
			str=str.Substring(0, n);
		// Centres the text vertically: a 20-pixel row with a 14-pixel font shifts it down by 3.
		rcCel.Offset(0, (rcCel.Height -this.Font.Height) / 2);
		using(var brush=new SolidBrush(useWatermarkText? WatermarkTextColor: выбратьЦветТекста(lvi, columnIndex)))
		{
			if(useWatermarkText)
			{
				using(var font = new Font(Font, FontStyle.Italic))
				{
					g.DrawString(str, font, brush, rcCel, new StringFormat(StringFormatFlags.NoWrap));
				}
			}
			else
				g.DrawString(str, Font, brush, rcCel, new StringFormat(StringFormatFlags.NoWrap));
		}
	}

	/// <summary>
	/// Draws checkbox inside the cel and decrements cel's rectangle width
	/// </summary>
	/// <param name="_checked">Whether the checkbox is checked</param>
	/// <param name="g">Graphics to draw with</param>
	/// <param name="rcCel">Cel rectangle</param> 
	private static void drawCheckBoxes(bool _checked, Graphics g, ref Rectangle rcCel)
	{
		Rectangle rectBox=new Rectangle(rcCel.Location, new Size(rcCel.Height, rcCel.Height));
		rectBox.Inflate(-1, -1);
		ControlPaint.DrawCheckBox(g, rectBox, _checked? ButtonState.Checked: ButtonState.Normal);
		// The cell loses a square of its own height from the left.
		rcCel.X +=rcCel.Height;
		rcCel.Width -=rcCel.Height;
	}

	/// <summary>
	/// Draws icon inside the cel and decrements cel's rectangle width
	/// </summary>
	/// <param name="imageList">ImageList containing icons</param>
	/// <param name="imageIndex">Index of the icon within the list</param>
	/// <param name="g">Graphics to draw with</param>
	/// <param name="rcCel">Cel rectangle</param> 
	private static void drawIcon(ImageList imageList, int imageIndex, Graphics g, ref Rectangle rcCel)
	{
		// A missing list or an out-of-range index draws nothing and leaves the cell unchanged.
		if(imageList==null || imageIndex < 0 || imageIndex >= imageList.Images.Count)
			return;
		Image image=imageList.Images[imageIndex];
		int y=(rcCel.Height - image.Height) / 2;
		g.DrawImage(image, rcCel.Location.X, rcCel.Location.Y + y);
		//Tweaking
		rcCel.X +=image.Width + 2;
		rcCel.Width -=image.Width + 2;
	}

	private void drawState(ListViewItem lvi, Graphics g, ref Rectangle rcCel)
	{
		if(CheckBoxes==false)
			return;
		// A state image list takes the place of the drawn check box.
		if(StateImageList != null)
		{
			drawIcon(StateImageList, lvi.StateImageIndex, g, ref rcCel);
			return;
		}
		drawCheckBoxes(lvi.Checked, g, ref rcCel);
	}

	/// <summary>
	/// Закрашивает subItem цветом фона item и subItem
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="columnIndex"></param>
	/// <param name="g"></param>
	/// <param name="rcCel"></param>
	private void eraseSubItem(ListViewItem lvi, int columnIndex, Graphics g, Rectangle rcCel)
	{
		using(SolidBrush brush=new SolidBrush(выбратьЦветФона(lvi, columnIndex)))
		{
			g.FillRectangle(brush, rcCel);
		}
	}

	/// <summary>
	/// Выбирает корректный цвет текста
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="columnIndex"></param>
	/// <returns></returns>
	private Color выбратьЦветТекста(ListViewItem lvi, int columnIndex)
	{
		Color color=цветТекста(lvi, columnIndex);
		if(lvi.Selected)
		{
			if(this.Focused)
				return (columnIndex == 0 || FullRowSelect)?SystemColors.ActiveCaptionText:color;
			if(HideSelection)
				return color;
		}
		return color;
	}

	/// <summary>
	/// Выбирает цвет текста
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="columnIndex"></param>
	/// <returns></returns>
	private Color цветТекста(ListViewItem lvi, int columnIndex)
	{
		if(lvi.UseItemStyleForSubItems)
			return lvi.ForeColor;
		return columnIndex >= 0 && columnIndex < lvi.SubItems.Count?lvi.SubItems[columnIndex].ForeColor: lvi.ForeColor;
	}

	/// <summary>
	/// Выбирает корректный цвет фона
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="columnIndex"></param>
	/// <returns></returns>
	private Color выбратьЦветФона(ListViewItem lvi, int columnIndex)
	{
		Color color=цветФона(lvi, columnIndex);
		if(lvi.Selected)
		{
			if(this.Focused)
				return (columnIndex == 0 || FullRowSelect)?SystemColors.ActiveCaption:color;
			if(HideSelection)
				return color;
			// Unfocused selection that stays visible uses the control colour for the highlighted
			// cells.
			if(columnIndex == 0 || FullRowSelect)
				return SystemColors.Control;
		}
		return color;
	}

	/// <summary>
	/// Выбирает цвет фона
	/// </summary>
	/// <param name="lvi"></param>
	/// <param name="columnIndex"></param>
	/// <returns></returns>
	private Color цветФона(ListViewItem lvi, int columnIndex)
	{
		if(lvi.UseItemStyleForSubItems)
			return lvi.BackColor;
		return columnIndex >= 0 && columnIndex < lvi.SubItems.Count? lvi.SubItems[columnIndex].BackColor: lvi.BackColor;
	}
	#endregion

	#region Messages
	/// <summary>
	/// Срабатывает при нажатии кнопки мыши
	/// </summary>
	/// <param name="e"></param>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		проверитьЩелчокПоГалке(e.X, e.Y);
		base.OnMouseDown(e);
	}

	/// <summary>
	/// Срабатывает при изменении размеров
	/// </summary>
	/// <param name="e"></param>
	protected override void OnResize(EventArgs e)
	{
		if(Created && hWndHeader != IntPtr.Zero)
		{
			подсказкаЗаголовка.Resize(hWndHeader);
			подсказкаЭлемента.Resize(Handle);
		}
		base.OnResize(e);
		if(emptyMessageFlag && emptyMessage.Length > 0)
			this.Invalidate();
	}

	/// <summary>
	/// Возвращает параметры создания окна
	/// </summary>
	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams cp=base.CreateParams;
			// Owner draw is added only in report view, since only that view gets OCM_DRAWITEM per
			// row.
			if((cp.Style & LVS_REPORT) == 0)
				return cp;
			cp.Style |= LVS_OWNERDRAWFIXED;
			return cp;
		}
	}

	/// <summary>
	/// Срабатывает при перехвате оконного сообщения
	/// </summary>
	/// <param name="msg"></param>
	protected override void WndProc(ref Message msg)
	{
		int num=msg.Msg;
		if(num == OCM_DRAWITEM)
		{
			DRAWITEMSTRUCT drawItemStruct=(DRAWITEMSTRUCT)Marshal.PtrToStructure(msg.LParam, typeof(DRAWITEMSTRUCT));
			// Draw requests for rows past the end of Items are ignored.
			if(drawItemStruct.itemID >= Items.Count)
				return;
			using (Graphics g=Graphics.FromHdc(drawItemStruct.hDC))
			{
				Rectangle rcItem=drawItemStruct.rcItem;
				// rcItem is marshalled as left/top/right/bottom; this turns bottom into a height,
				// while Width still holds the right edge.
				rcItem.Height -= rcItem.Y;
				ListViewItem lvi=this.Items[drawItemStruct.itemID];
				if(lvi!=null)
				{
					DrawItem(g, lvi, rcItem);
				}
			}//end using
			// The base window procedure never sees OCM_DRAWITEM.
			return;
		}//end if OCM_DRAWITEM
		// Any exception from the base procedure is swallowed here.
		try{
			base.WndProc(ref msg);
		}catch {}
		switch(msg.Msg)
		{
			case WM_ERASEBKGND:
				// The empty-list message is drawn after the base has erased the background.
				drawEmptyString();
				return;
			case LVM_GETHEADER:
				if(emptyMessage.Length != 0)
					Invalidate();
				return;
		}
	}

	/// <summary>
	/// Срабатывает при создании Handle
	/// </summary>
	/// <param name="e"></param>
	protected override void OnHandleCreated(EventArgs e)
	{
		try{
			// An exception from the base handler is swallowed so the header and hints below are
			// still set up.
			base.OnHandleCreated(e);
		}catch(Exception)
		{//колонки создаются здесь, но окно ещё не создано => WM_LVM_INSERTCOLUMN не будет перехвачено этим классом, 
			//поэтому ей будет послано дополнительное сообщение LVM_SETCOLUMN
			System.Diagnostics.Debug.WriteLine("parent OnHandleCreated");
		}
		//	Получение IntPtr на Header
		hWndHeader=SendMessage(Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
		//	Настройка всплывающих подсказок для Header
		подсказкаЗаголовка.SetToolTip(hWndHeader, false);
		//	Настройка всплывающих подсказок для ListView
		подсказкаЭлемента.SetToolTip(Handle, false);
		// Each created handle adds the filter, and OnHandleDestroyed removes it, so the two must
		// stay paired.
		Application.AddMessageFilter(this);
	}

	protected override void OnHandleDestroyed(EventArgs e)
	{
		Application.RemoveMessageFilter(this);
		try
		{
			// Items are cleared before the base handler runs, unless the handle is being recreated; any exception there is swallowed.
			if(!RecreatingHandle)
				Items.Clear();	//	@WORKAROUND: this prevents WinForms from making call to FastListView's WndProc	
			base.OnHandleDestroyed(e);
		}
		catch
		{
		}
	}

	private void подписатьсяНаMouseLeave()
	{
		// TME_LEAVE fires once per request, so it is asked for again only after WM_MOUSELEAVE
		// resets the flag.
		if(подписаныНаMouseLeave)
			return;
		TRACKMOUSEEVENT tme=new TRACKMOUSEEVENT();
		tme.cbSize=Marshal.SizeOf(tme);
		tme.hwndTrack=hWndHeader;
		tme.dwFlags=TME_LEAVE;
		TrackMouseEvent(ref tme);
		подписаныНаMouseLeave=true;
	}

	/// <summary>
	/// Возвращает и задаёт индекс заголовка, над которым находится курсор, и обновляет его подсказку
	/// </summary>
	private int текущийЗаголовокСПодсказкой{
		get {return _текущийЗаголовокСПодсказкой;}
		set{
			// The hint text is updated only when the hovered header changes.
			if(_текущийЗаголовокСПодсказкой==value)
				return;
			_текущийЗаголовокСПодсказкой = value;
			string str=String.Empty;
			if(текущийЗаголовокСПодсказкой >= 0 && текущийЗаголовокСПодсказкой < Columns.Count)
			{
				str=Columns[текущийЗаголовокСПодсказкой].ToolTipText;
				// A header without its own hint shows its caption.
				if(str == null || str == string.Empty)
					str=Columns[текущийЗаголовокСПодсказкой].Text;
			}
			подсказкаЗаголовка.Text=str;
		}
	}

	private void проверитьПодсказкуУЗаголовка(Point point)
	{
		HDHITTESTINFO ht=new HDHITTESTINFO();
		ht.pt=point;
		// HDM_HITTEST fills the structure in place, so it is copied to unmanaged memory and read
		// back after the call.
		IntPtr ptr=Marshal.AllocHGlobal(Marshal.SizeOf(ht));
		Marshal.StructureToPtr(ht, ptr, false);
		SendMessage(hWndHeader, HDM_HITTEST, IntPtr.Zero, ptr);
		ht=(HDHITTESTINFO)Marshal.PtrToStructure(ptr, ht.GetType());
		Marshal.FreeHGlobal(ptr);
		// Over a divider no hint is shown, so the hint does not cover resizing.
		if((ht.flags & HHT_ONDIVIDER) != 0)
		{
			текущийЗаголовокСПодсказкой=-1;
			return;
		}
		текущийЗаголовокСПодсказкой=ht.iItem;
	}

	/// <summary>
	/// См. описание метода интерфейса IMessageFilter
	/// </summary>
	/// <param name="m"></param>
	/// <returns></returns>
	public virtual bool PreFilterMessage(ref Message m)
	{
		// Every message in the application passes here; only header messages are handled, and
		// false lets them all through.
		if(m.HWnd==hWndHeader)
		{
			if(m.Msg==WM_MOUSEMOVE)
			{
				int Temp=m.LParam.ToInt32();
				// LParam packs signed 16-bit x and y; the casts to short keep negative
				// coordinates.
				проверитьПодсказкуУЗаголовка(new Point((short)Temp, (short)(Temp >> 16)));
				подписатьсяНаMouseLeave();
			}
			else
				if(m.Msg==WM_MOUSELEAVE)
			{
				текущийЗаголовокСПодсказкой=-1;
				подписаныНаMouseLeave=false;
			}
		}//end if
		return false;
	}
	#endregion

	protected virtual void OnItemEnter(ListViewExItem item, int subItemIndex)
	{
	}

	protected virtual void OnItemLeave(ListViewExItem item, int subItemIndex)
	{
	}

	protected override void OnLostFocus(EventArgs e)
	{
		if(элементДляКоторогоВыводимПодсказку!=null)
		{
			OnItemLeave(элементДляКоторогоВыводимПодсказку, подЭлементДляКоторогоВыводимПодсказку);
			элементДляКоторогоВыводимПодсказку=null;
		}
		base.OnLostFocus(e);
	}

	protected override void OnMouseLeave(EventArgs e)
	{
		if(элементДляКоторогоВыводимПодсказку!=null)
		{
			OnItemLeave(элементДляКоторогоВыводимПодсказку, подЭлементДляКоторогоВыводимПодсказку);
			элементДляКоторогоВыводимПодсказку=null;
		}
		base.OnMouseLeave(e);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		//	определяем элемент, на котором находится курсор
		ListViewExItem item;
		int subItemIndex=GetSubItemAt(e.X, e.Y, out item);
		//	проверка, находится ли курсор на том же элементе
		if(item==элементДляКоторогоВыводимПодсказку && subItemIndex==подЭлементДляКоторогоВыводимПодсказку)
			return;
		//	уведомляем об уходе с прежнего элемента и входе в новый
		if(элементДляКоторогоВыводимПодсказку!=null)
			OnItemLeave(элементДляКоторогоВыводимПодсказку, подЭлементДляКоторогоВыводимПодсказку);
		if(item!=null)
			OnItemEnter(item, subItemIndex);
		//	запоминаем новый элемент
		элементДляКоторогоВыводимПодсказку=item;
		подЭлементДляКоторогоВыводимПодсказку=subItemIndex;
		//	устанавливаем новую подсказку
		string toolTip=getToolTip(item, subItemIndex);
		if(подсказкаЭлемента.Text!=toolTip)
			подсказкаЭлемента.Text=toolTip;
		base.OnMouseMove(e);
	}

	/// <summary>
	/// Возвращает текст всплывающей подсказки для элемента item колонки subItemIndex в зависимости от длины текста subItem
	/// </summary>
	/// <param name="item"></param>
	/// <param name="subItemIndex"></param>
	/// <returns></returns>
	private string getToolTip(ListViewExItem item, int subItemIndex)
	{
		// Out-of-range columns, including -1 from a miss, give no hint.
		if(subItemIndex < 0 || subItemIndex >= item.SubItems.Count )
			return String.Empty;
		//	если ToolTip определён - использовать его
		string toolTip=item.SubItems[subItemIndex].ToolTip;
		// An explicit ToolTip always wins over the text.
		if(toolTip!=string.Empty)
			return toolTip;
		//	если ToolTip не определён - использовать текст
		string text=item.SubItems[subItemIndex].InternalText;
		if(String.IsNullOrEmpty(text))
			return String.Empty;
		//	если в тексте есть символ переноса
		if(text.IndexOf(System.Environment.NewLine) >= 0)
			return text.Trim(System.Environment.NewLine.ToCharArray());
		//	если нет
		int textWidth=GetStringWidth(text);
		int n=GetColumnTextFieldWidth(item, subItemIndex);
		//	сравнение длины текста с размерами ячейки
		if(textWidth > n)
			return text;
		return string.Empty;
	}

	/// <summary>
	/// Возвращает реальную ширину ячейки для subItem с индексом subItemIndex
	/// </summary>
	/// <param name="item"></param>
	/// <param name="subItemIndex"></param>
	/// <returns></returns>
	protected virtual int GetColumnTextFieldWidth(ListViewExItem item, int subItemIndex)
	{
		// Derived classes may subtract space taken by icons or check boxes.
		return Columns[subItemIndex].Width;
	}

	protected override void OnLeave(EventArgs e)
	{
		подсказкаЭлемента.Text=String.Empty;
		base.OnLeave(e);
	}
	#region Дополнительные типы
	#region ColumnHeaderWToolTipCollection
	/// <summary>
	/// Представляет коллекцию ColumnHeaderWToolTip объектов
	/// </summary>
	public class ColumnHeaderWToolTipCollection : System.Collections.IList
	{
		// columns - коллекция колонок базового ListView
		System.Collections.IList columns;

		public ColumnHeaderWToolTipCollection(IList columns)
		{
			this.columns=columns;
		}

		public bool IsReadOnly{get{return columns.IsReadOnly;}}

		public void AddRange(ColumnHeaderWToolTip[] values)
		{
			foreach(ColumnHeaderWToolTip columnHeader in values)
				Add(columnHeader);
		}

		public ColumnHeaderWToolTip this[int index]{
			// The cast throws if the base collection holds a plain ColumnHeader.
			get { return (ColumnHeaderWToolTip)((System.Collections.IList)this)[index]; }
			set { ((System.Collections.IList)this)[index] = value; }
		}

		System.Object System.Collections.IList.this[int index]{
			get{return columns[index];}
			set { columns[index] = value;}
		}

		public void RemoveAt(int index)
		{
			columns.RemoveAt(index);
		}
		public void Insert(int index, ColumnHeaderWToolTip value)
		{
			((System.Collections.IList)this).Insert(index, value);
		}
		void System.Collections.IList.Insert(int index, System.Object value)
		{
			// The cast rejects any object that is not a ColumnHeaderWToolTip.
			columns.Insert(index, (ColumnHeaderWToolTip)value);
		}

		public void Remove(ColumnHeaderWToolTip value)
		{
			((System.Collections.IList)this).Remove(value);
		}

		void System.Collections.IList.Remove(System.Object value)
		{
			columns.Remove((ColumnHeaderWToolTip)value);
		}

		public bool Contains(ColumnHeaderWToolTip value)
		{
			return ((System.Collections.IList)this).Contains(value);
		}
		bool System.Collections.IList.Contains(System.Object value)
		{
			return columns.Contains((ColumnHeaderWToolTip)value);
		}

		public void Clear()
		{
			columns.Clear();
		}

		public int IndexOf(ColumnHeaderWToolTip value)
		{
			return ((System.Collections.IList)this).IndexOf(value);
		}
		int System.Collections.IList.IndexOf(System.Object value)
		{
			return columns.IndexOf((ColumnHeaderWToolTip)value);
		}

		public int Add(ColumnHeaderWToolTip value)
		{
			return columns.Add(value);
		}
		int System.Collections.IList.Add(System.Object value)
		{
			return columns.Add((ColumnHeaderWToolTip)value);
		}

		bool System.Collections.IList.IsFixedSize{
			get{return columns.IsFixedSize;}
		}

		bool System.Collections.ICollection.IsSynchronized{
			get{return columns.IsSynchronized;}
		}

		public int Count{
			get{return columns.Count;}
		}

		void System.Collections.ICollection.CopyTo(System.Array array, int index)
		{
			columns.CopyTo(array, index);
		}

		object System.Collections.ICollection.SyncRoot{
			get{return columns.SyncRoot;}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return columns.GetEnumerator();
		}
	}//class ColumnHeaderWToolTipCollection
	#endregion
	#endregion
}//class ListViewBase
}//ListViewEx
