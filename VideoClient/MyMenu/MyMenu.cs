/*
 * Draws the visible top-level items of the assigned MainMenu as a horizontal strip and opens an
 * item's children as a popup ContextMenu beneath it. Painting, position lookup and hit testing
 * each walk the visible items left to right, sizing them with measureItem. A click sets
 * менюРаскрыто and calls показатьПодМеню, which moves the item's children into a temporary
 * ContextMenu, shows it while a thread mouse hook runs, then moves them back. While the popup is
 * up, the hook closes it when the pointer reaches another strip item, and MyMenu_MouseMove then
 * opens that item because менюРаскрыто is still set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace MyMenu
{
    public class MyMenu : UserControl
    {                                             
        #region Operations
     
        #region Draw functions
        /// <summary>
        /// The box is the text size plus 8 pixels each way, 4 per side, matching the ОТСТУП_С_КРАЮ
        /// and ОТСТУП_С_ВЕРХУ offsets in drawItem; text measuring 30 by 15 gives a 38 by 23 box.
        /// </summary>
        private Size measureItem(MenuItem item, Graphics g)
        {
            Size  result = g.MeasureString(item.Text, Font).ToSize();

            result.Width += 8;
            result.Height += 8;
                        
            return result;
        }

        /// <summary>
        /// A null item is ignored, which MyMenu_MouseMove relies on when nothing was or is hovered.
        /// The fill erases any earlier frame; a selected item is then framed one pixel inside,
        /// outline in topPen and top and left edges redrawn in bottomPen, and pressed swaps the
        /// pens so the bevel turns from raised to sunken.
        /// </summary>
        private void drawItem(MenuItem item, Graphics g, Rectangle PaintArea, bool selected, bool pressed) 
        {
            if (item == null)
                return;

            g.FillRectangle(SystemBrushes.Control, PaintArea);
            PaintArea.Inflate(-1, -1);
            
            SolidBrush textBrush = new SolidBrush(ForeColor);
            Pen topPen = SystemPens.ControlDark;
            Pen bottomPen = SystemPens.ControlLightLight;

            if (!item.Enabled)
                textBrush = new SolidBrush(SystemColors.GrayText);

            if (pressed)
            { topPen = bottomPen; bottomPen = SystemPens.ControlDark; }

            if (selected)
            {
                g.DrawRectangle(topPen, PaintArea);
                g.DrawLine(bottomPen, PaintArea.Location, new Point(PaintArea.Location.X + PaintArea.Width, PaintArea.Location.Y));
                g.DrawLine(bottomPen, PaintArea.Location, new Point(PaintArea.Location.X, PaintArea.Location.Y + PaintArea.Height));
            }

            g.DrawString(item.Text, Font, textBrush, PaintArea.X + ОТСТУП_С_КРАЮ, PaintArea.Y + ОТСТУП_С_ВЕРХУ);
        }
        #endregion

        #region MenuItem's actions

        /// <summary>
        /// Paints nothing until both Меню and Хозяин are set. Boxes are as tall as the text plus
        /// padding, not the control; the item in выбранныйЭлементВСтроке is framed, and pressed
        /// while менюРаскрыто is set.
        /// </summary>
        private void MyMenu_Paint(object sender, PaintEventArgs e)
        {
            if (меню == null || хозяин == null)
                return;


            Rectangle PaintArea = ClientRectangle;            
            foreach (MenuItem item in меню.MenuItems)
                if (item.Visible)
                {   
                    PaintArea.Size = measureItem(item, e.Graphics);
                    drawItem(item, e.Graphics, PaintArea, item == выбранныйЭлементВСтроке, менюРаскрыто);
                    PaintArea.X += PaintArea.Size.Width;
                }
        }


        /// <summary>
        /// Adding a MenuItem to another menu detaches it from its old parent, so index 0 always
        /// holds the next remaining child and the loop ends when the item is empty, keeping the
        /// order.
        /// </summary>
        private static ContextMenu изъятьПодМеню(MenuItem item)
        {
            ContextMenu result = new ContextMenu();

            while (item.MenuItems.Count != 0)
                result.MenuItems.Add(item.MenuItems[0]);

            return result;
        }


        /// <summary>
        /// An item with no children, or only hidden ones, opens nothing.
        /// </summary>
        private bool подМенюСодержитВидимыеЭлементы(ContextMenu menu)
        {
            foreach (MenuItem mi in menu.MenuItems)
                if (mi.Visible)
                    return true;

            return false;
        }


        /// <summary>
        /// Runs after the popup closes so the MainMenu gets its children back in their original
        /// order.
        /// </summary>
        private static void вернутьПодМеню(ContextMenu menu, MenuItem item)
        {
            while (menu.MenuItems.Count != 0)
                item.MenuItems.Add(menu.MenuItems[0]);
        }


        /// <summary>
        /// WM_CANCELMODE sent to this control ends the popup's modal tracking, so the pending Show
        /// in показатьПодМеню returns.
        /// </summary>
        private void закрытьПодМеню()
        {
            SendMessage(Handle, WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
        }


        /// <summary>
        /// менюРаскрыто is set even for disabled items, so hovering still moves the open state
        /// along the strip. Show does not return until the popup closes, so the hook lives exactly
        /// as long as the popup, and подменю is non-null only then, which Hook_MouseMove tests.
        /// </summary>
        private void показатьПодМеню(MenuItem item, Rectangle PaintArea)
        {            
            if (!Visible)
                return;
                        
            менюРаскрыто = true;            
            
            if (!item.Enabled)
                return;
                        
            подменю = изъятьПодМеню(item);
            
            if (подМенюСодержитВидимыеЭлементы(подменю))
            {
                PaintArea.Y += PaintArea.Size.Height;
                // The hook covers only the current thread; its delegate is held in the hook field
                // so it is not collected while unmanaged code can call it.
                IntPtr handle = SetWindowsHookEx(WH_MOUSE, hook, IntPtr.Zero, GetCurrentThreadId());
                // Exceptions from Show are swallowed so the hook is still removed and the children
                // still returned.
                try
                {
                    подменю.Show(this, PaintArea.Location);
                }
                catch (Exception) { }
                UnhookWindowsHookEx(handle);
            }

            вернутьПодМеню(подменю, item);
            подменю = null;
        }

        /// <summary>
        /// Returns Rectangle.Empty for a null item, a missing Меню or Хозяин, or an item that is
        /// hidden or not top-level.
        /// </summary>
        private Rectangle вычислитьПоложение(MenuItem item)
        {
            if (item == null || меню == null || хозяин == null)
                return Rectangle.Empty;


            Rectangle PaintArea = ClientRectangle;
            using (Graphics g = CreateGraphics())
            {
                foreach (MenuItem mi in меню.MenuItems)
                    if (mi.Visible)
                    {
                        PaintArea.Size = measureItem(mi, g);
                        if (mi == item)
                            return PaintArea;

                        PaintArea.X += PaintArea.Size.Width;
                    }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// The point is a zero-size rectangle, which IntersectsWith counts only when strictly
        /// inside: a 40-pixel first item at X 0 matches X 1 to 39, and the next box starts at X 41.
        /// </summary>
        private MenuItem найтиЭлементПоКоординатам(int x, int y)
        {
            Rectangle bounds = this.ClientRectangle;
            if (!bounds.IntersectsWith(new Rectangle(x, y, 0, 0)))
                return null;

            if (меню == null)
                return null;

            Rectangle PaintArea = new Rectangle(0, 0, 0, 0);
            using (Graphics g = CreateGraphics())
            {
                foreach (MenuItem item in меню.MenuItems)
                    if (item.Visible)
                    {
                        PaintArea.Size = measureItem(item, g);
                        if (PaintArea.IntersectsWith(new Rectangle(x, y, 0, 0)))
                            return item;
                        PaintArea.X += PaintArea.Size.Width + 1;
                    }
            }
            return null;
        }
        #endregion

        #region WindowsHook & user event handlers

        /// <summary>
        /// Acts only while a popup is showing; moving over the open item or off the strip leaves it
        /// open.
        /// </summary>
        private void Hook_MouseMove(Point point)
        {
            if (подменю == null)
                return;
                        
            MenuItem item = найтиЭлементПоКоординатам(point.X, point.Y);

            if (item == null)
                return;

            if (выбранныйЭлементВСтроке != item)
                закрытьПодМеню();
        }

        /// <summary>
        /// Only a change of hovered item does work: the old box is redrawn unframed and the new one
        /// framed. While менюРаскрыто is set the new item's popup opens at once, which is how the
        /// strip follows the pointer after Hook_MouseMove closed the previous popup.
        /// </summary>
        private void MyMenu_MouseMove(object sender, MouseEventArgs e)
        {
            MenuItem item = найтиЭлементПоКоординатам(e.X, e.Y);
            if (выбранныйЭлементВСтроке != item)
            {

                drawItem(выбранныйЭлементВСтроке, CreateGraphics(), вычислитьПоложение(выбранныйЭлементВСтроке), false, менюРаскрыто);
                выбранныйЭлементВСтроке = item;

                drawItem(выбранныйЭлементВСтроке, CreateGraphics(), вычислитьПоложение(выбранныйЭлементВСтроке), true, менюРаскрыто);
                
                if (менюРаскрыто && выбранныйЭлементВСтроке != null)
                    показатьПодМеню(выбранныйЭлементВСтроке, вычислитьПоложение(выбранныйЭлементВСтроке));
            }
        }
        
        /// <summary>
        /// Also called from the hook on a click away from the strip items.
        /// </summary>
        private void MyMenu_Leave(object sender, EventArgs e)
        {   
            выбранныйЭлементВСтроке = null;            
            менюРаскрыто = false;
            Invalidate();
        }

        /// <summary>
        /// A click while менюРаскрыто is set only leaves the open state; otherwise a click on an
        /// item selects it, schedules a repaint and opens its popup.
        /// </summary>
        private void MyMenu_MouseDown(object sender, MouseEventArgs e)
        {
            if (менюРаскрыто)
            {
                менюРаскрыто = false;
                Invalidate();
            }
            else
            {
                MenuItem item = найтиЭлементПоКоординатам(e.X, e.Y);
                if (item != null)
                {
                    выбранныйЭлементВСтроке = item;
                    Invalidate();
                    показатьПодМеню(выбранныйЭлементВСтроке, вычислитьПоложение(выбранныйЭлементВСтроке));
                }
            }
        }

        /// <summary>
        /// The highlight stays while the menu is open; otherwise the box is redrawn unframed and
        /// the selection cleared.
        /// </summary>
        private void MyMenu_MouseLeave(object sender, EventArgs e)
        {
            if (менюРаскрыто || выбранныйЭлементВСтроке == null)
                return;

            drawItem(выбранныйЭлементВСтроке, CreateGraphics(), вычислитьПоложение(выбранныйЭлементВСтроке), false, false);
            выбранныйЭлементВСтроке = null;
        }

        #endregion

        #endregion

        #region Windows API Functions & hooks
        ///@private
        public delegate long MouseHookCallback(int nCode, IntPtr wResult, IntPtr lResult);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern IntPtr SetWindowsHookEx(int idHook, MouseHookCallback callback, IntPtr hInstance, int threadID);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool UnhookWindowsHookEx(IntPtr hook_handle);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern long CallNextHookEx(MouseHookCallback hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport(@"kernel32.dll")]
        private static extern int GetCurrentThreadId();

        const int HC_ACTION = 0;

        const int WH_MOUSE = 7;

        const int WM_MOUSEMOVE = 0x0200;
        const int WM_LBUTTONUP = 0x0202;
        const int WM_LBUTTONDOWN = 0x0201;
        const int MK_LBUTTON = 0x0001;
        const int MK_RBUTTON = 0x0002;

        public const int WM_CANCELMODE = 31; //0x001F

        private MouseHookCallback hook;

        /// <summary>
        /// Only HC_ACTION calls are handled, with the message id in wResult. Positions come from
        /// the current cursor in client coordinates, not from the hook data. Every call is passed
        /// on with CallNextHookEx.
        /// </summary>
        private long MouseHook(int nCode, IntPtr wResult, IntPtr lResult)
        {
            if (nCode == HC_ACTION)
            { 
                switch (wResult.ToInt32())
                {
                    case WM_MOUSEMOVE:                        
                        Hook_MouseMove(PointToClient(Control.MousePosition));
                        break;
                    case WM_LBUTTONDOWN:
                        Point point = PointToClient(Control.MousePosition);
                        if (найтиЭлементПоКоординатам(point.X, point.Y) == null)
                            MyMenu_Leave(this, EventArgs.Empty);
                        break;
                }
            }

            return CallNextHookEx(hook, nCode, wResult, lResult);
        }
        #endregion

        #region Runtime replaced methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// Sets the 360 by 24 default size and attaches the handlers that drive the strip.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "MyMenu";
            this.Size = new System.Drawing.Size(360, 24);

            this.Paint += new PaintEventHandler (MyMenu_Paint);
            this.Leave += new EventHandler      (MyMenu_Leave);
            this.MouseMove += new MouseEventHandler (MyMenu_MouseMove);
            this.MouseDown += new MouseEventHandler (MyMenu_MouseDown);
            this.MouseLeave += new EventHandler (MyMenu_MouseLeave);
        }
        #endregion

        #region Local Variables
        private const int ОТСТУП_С_КРАЮ = 4;
        private const int ОТСТУП_С_ВЕРХУ = 4;
        //Required by the Windows Form Designer
        private System.ComponentModel.Container components;
        
        //Состояние меню        
        private bool менюРаскрыто;
        /// <summary>
        /// Holds the open item's children only while показатьПодМеню shows them.
        /// </summary>
        private ContextMenu подменю;
        //последний пункт, над которым был курсор мыши
        private MenuItem выбранныйЭлементВСтроке;

        private MainMenu меню;
        public MainMenu Меню
        {
            get { return меню; }
            set { меню = value; }
        }

        private Control хозяин;
        /// <summary>
        /// In the shown code Хозяин is only checked for null; painting and position lookup need it
        /// set.
        /// </summary>
        public Control Хозяин
        {
            get { return хозяин; }
            set { хозяин = value; }
        }
        #endregion

        public MyMenu()
        {
            InitializeComponent();

            // Created once and kept for the control's lifetime, since показатьПодМеню passes it to
            // SetWindowsHookEx.
            hook = new MouseHookCallback (MouseHook);
        }         
    }
}
