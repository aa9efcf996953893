/*
 * Lets each sub-item cell of a ListView be edited in place through UI type editors. The control
 * acts as both the IServiceProvider and the IWindowsFormsEditorService handed to a sub-item's
 * processUITypeEditor, so an editor's DropDownControl call places its control over the cell via
 * StartEditing and then pumps messages until EndEditing clears the edited row. Clicks and double
 * clicks reach OnSubItemClicked through EditSubitemAt, while window messages, focus loss,
 * Enter/Escape and outside clicks caught in PreFilterMessage end the edit. Navigation from a
 * ListViewExControl stores the next cell (or a new-item request) in shared fields, which
 * OnSubItemClicked replays with BeginInvoke after the editor returns.
 */
using Alrelin.AppFramework.BaseControls.BaseForms;
using Alrelin.AppFramework.BaseControls.ListViews.ItemTypes;
using Alrelin.AppFramework.Configuration.Customize;
using Alrelin.AppFramework.Configuration.Enums;
using Alrelin.AppFramework.Core.Exeptions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx
{
    /// <summary>
    /// Passes itself as the service provider when a sub-item runs its type editor; GetService
    /// returns this instance for IWindowsFormsEditorService and hands every other type to the
    /// services container.
    /// </summary>
    public class ListViewEx : ListViewBase, IServiceProvider, IWindowsFormsEditorService
    {
        /// <summary>
        /// When true and more than one row is selected, a click on a cell runs that column's editor
        /// on every selected row in turn (see EditSubitemAt).
        /// </summary>
        [DefaultValue(false)]
        public bool MultiEdit { get; set; }

        /// <summary>
        /// Returns the Tag of the first selected row, or, while nothing is selected, the Tag of the
        /// row being edited, else null. Setting selects exactly the rows whose Tag is the same
        /// reference as value, since == on object compares references; setting null selects rows
        /// with a null Tag.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedObject
        {
            get
            {
                if ((this.SelectedItems.Count > 0))
                {
                    return this.SelectedItems[0].Tag;
                }
                if ((_editItem != null))
                {
                    return _editItem.Tag;
                }
                return null;
            }
            set
            {
                foreach (ListViewItem item in base.Items)
                {
                    item.Selected = item.Tag == value;
                }
            }
        }

        /// <summary>
        /// Stored in иконкаПоУмолчанию, which starts at -1.
        /// </summary>
        [DefaultValue(-1)]
        public int ИконкаПоУмолчанию
        {
            get { return иконкаПоУмолчанию; }
            set { иконкаПоУмолчанию = value; }
        }

        /// <summary>
        /// Typed collection built in the constructor over base.Items; it hides the base Items
        /// property, so ListViewItems is the way to reach the raw list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IListViewExItemCollection Items { get; set; }

        /// <summary>
        /// Raw WinForms collection behind Items, used here for index-based removal and for adding
        /// temporary rows.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListView.ListViewItemCollection ListViewItems
        {
            get { return base.Items; }
        }

        /// <summary>
        /// Wraps base.Columns with ColumnHeaderEx typing; Content serialization lets the designer
        /// persist the columns through this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColumnHeaderCollectionEx Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Chooses the activation gesture: false starts editing from a plain left click in
        /// OnMouseDown, true only from OnDoubleClick.
        /// </summary>
        [DefaultValue(false)]
        public bool DoubleClickActivation
        {
            get { return _doubleClickActivation; }
            set { _doubleClickActivation = value; }
        }

        /// <summary>
        /// The parameterless form allows the user to resize columns.
        /// </summary>
        public ListViewEx()
            : this(true)
        {
        }
        /// <summary>
        /// Answers GetService for every service type other than IWindowsFormsEditorService.
        /// </summary>
        readonly ServiceContainer services = new ServiceContainer();
        private int иконкаПоУмолчанию = -1;

        /// <summary>
        /// The Items and Columns wrappers are built here over the base collections, so they exist
        /// before any row or column is added; allowColumnWidthChange is read later in
        /// OnHandleCreated.
        /// </summary>
        public ListViewEx(bool allowColumnWidthChange)
        {
            _allowColumnWidthChange = allowColumnWidthChange;
            Items = new ListViewExItemCollection(this, base.Items);
            _columns = new ColumnHeaderCollectionEx(base.Columns);
        }

        /// <summary>
        /// Starts at the row's left edge and adds the widths of columns in the order returned by
        /// GetColumnOrder until it reaches the column whose Index equals SubItem. Example: order
        /// [2,0,1] with widths 50, 80, 60 and SubItem 1 gives X = left + 130 and width 60. Returns
        /// Rectangle.Empty when Item is null or SubItem is not below the column count.
        /// </summary>
        public Rectangle GetSubItemBounds(ListViewItem Item, int SubItem)
        {
            int[] ColumnOrder = GetColumnOrder();

            Rectangle subItemRect = Rectangle.Empty;
            if (SubItem >= ColumnOrder.Length)
            {
                return subItemRect;
            }

            if ((Item == null))
            {
                return subItemRect;
            }
            Rectangle lviBounds = Item.GetBounds(ItemBoundsPortion.Entire);
            int subItemX = lviBounds.Left;

            ColumnHeader col;
            int i;
            for (i = 0; i < ColumnOrder.Length; i++)
            {
                col = Columns[ColumnOrder[i]];
                if (col.Index == SubItem)
                {
                    break;
                }
                subItemX += col.Width;
            }

            subItemRect = new Rectangle(subItemX, lviBounds.Top, Columns[ColumnOrder[i]].Width, lviBounds.Height);
            // Shifts the rectangle right by the border thickness: 2 pixels for Fixed3D, 1 for
            // FixedSingle, none otherwise.
            if ((BorderStyle == BorderStyle.Fixed3D))
            {
                subItemRect.Offset(2, 0);
            }
            else if ((BorderStyle == BorderStyle.FixedSingle))
            {
                subItemRect.Offset(1, 0);
            }
            return subItemRect;
        }

        protected override void WndProc(ref Message msg)
        {
            switch ((msg.Msg))
            {
                // Each of these message codes cancels the open edit without accepting changes;
                // EndEditing does nothing when no editor is open.
                case 0x10:
                case 0x12:
                case 0x5:
                case 0x114:
                case 0x115:
                case 0x20A:
                    EndEditing(false);
                    break;

                case 0x4E: //wm_notify
                    // The LParam of a WM_NOTIFY points to an NMHDR, which is marshalled to read
                    // its code; the header codes tested here cancel the edit so the editor is not
                    // left over a column that is being dragged or changed.
                    NMHDR nm = (NMHDR)Marshal.PtrToStructure(msg.LParam, typeof(NMHDR));
                    if (nm.code == HDN_BEGINDRAG || nm.code == -300 || nm.code == HDN_ITEMCHANGINGW)
                    {
                        EndEditing(false);
                    }
                    break;
            }

            // The base handler always runs, so none of these messages is swallowed.
            base.WndProc(ref msg);
        }
        /// <summary>
        /// When the sub-item paints a value glyph, the cell is narrowed from the left by its height
        /// plus 2 pixels, so the text drawn afterwards starts past a square area. Example: a cell
        /// at X=10, width 100, height 20 becomes X=32, width 78.
        /// </summary>
        protected override void drawValue(ListViewItem.ListViewSubItem subItem, Graphics g, ref Rectangle rcCel)
        {
            if (((ListViewExItem.ListViewExSubItem)subItem).PaintValue(g, rcCel))
            {
                rcCel.X += rcCel.Height + 2;
                rcCel.Width -= (rcCel.Height + 2);
            }
        }

        /// <summary>
        /// A click while editing only commits the current edit and returns, so neither base
        /// handling nor a new edit start runs for that click.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if ((Editing))
            {
                EndEditing(true);
                return;
            }

            base.OnMouseDown(e);

            //если нажата ЛКМ без Ctrl и Shift и двухкнопочного активирования то вешаем сообщение о необходимости начать редактировать вложенный элемент
            if ((e.Button == MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == Keys.None && !DoubleClickActivation))
            {
                // BeginInvoke runs EditSubitemAt later on the UI thread, after this mouse-down
                // handling, including the base processing above, has returned.
                this.BeginInvoke(new EditSubitemAtInvoke(EditSubitemAt), new Point(e.X, e.Y));
            }
        }


        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (!DoubleClickActivation)
            {
                return;
            }

            // The cursor position is converted to client coordinates because EventArgs carries no
            // location.
            var p = PointToClient(Cursor.Position);
            EditSubitemAt(p);
        }

        /// <summary>
        /// GetSubItemAt returns the column index hit at p plus the row; a negative result means no
        /// cell, so nothing happens. With MultiEdit and several selected rows each one is edited in
        /// turn; otherwise only the hit row is edited and then updated through RefreshItem.
        /// </summary>
        private void EditSubitemAt(Point p)
        {
            ListViewExItem Item;
            int SubItem = GetSubItemAt(p.X, p.Y, out Item);
            if (SubItem >= 0)
            {
                if ((SelectedItems.Count > 1 && MultiEdit))
                {
                    foreach (ListViewExItem itm in SelectedItems)
                    {
                        OnSubItemClicked(itm, SubItem);
                    }
                }
                else
                {
                    OnSubItemClicked(Item, SubItem);
                    RefreshItem(Item);
                }
            }
        }

        public delegate void EditSubitemAtInvoke(Point point);

        /// <summary>
        /// The sub-item's editor calls back into DropDownControl, which blocks until the edit ends;
        /// if processUITypeEditor returns true, Items.OnItemChanged receives the instance and
        /// property name. After the editor returns, a pending new-item request is queued first,
        /// otherwise the next cell chosen by c_DirectionChoose.
        /// </summary>
        public void OnSubItemClicked(ListViewExItem Item, int SubItem)
        {
            // Columns with an empty PropertyName and SubItem values outside the row's sub-items
            // are ignored.
            if (Columns[SubItem].PropertyName == string.Empty || SubItem < 0 || SubItem >= Item.SubItems.Count)
            {
                return;
            }

            // Stored for DropDownControl, which receives only the control from the editor and
            // needs to know which cell to cover.
            будемРедактироватьItem = Item;
            будемРедактироватьSubItem = SubItem;

            // Reset to true before each edit; EndEditing overwrites it, and getAcceptChanges
            // reports the result back to the sub-item.
            _acceptChanges = true;

            try
            {
                ListViewExItem.ListViewExSubItem subItem = Item.SubItems[SubItem];

                // The sub-item calls this handler to learn whether the last edit was accepted or
                // cancelled.
                ListViewExItem.ListViewExSubItem.acceptChangesHandler ach = getAcceptChanges;

                //<подитем внесет изменения в реальный обьект>
                if (subItem.processUITypeEditor(this, ach))
                {
                    Items.OnItemChanged(subItem.Instance, subItem.PropertyName);
                }
            }
            catch (EntryCorryptException)
            {
                // When the editor reports a corrupt entry, its row is removed from the list and
                // any pending navigation is left untouched.
                ListViewItems.RemoveAt(Item.Index);
                return;
            }

            if (_newItemNeeded)
            {
                _newItemNeeded = false;
                OnNewItemHandler innerDelegate = OnNewItem;
                // Queued with BeginInvoke so the next step starts after this call stack has
                // returned, not recursively inside it.
                BeginInvoke(innerDelegate);
            }
            else if (_nextItem != null)
            {
                // Copied and cleared before queueing so a later navigation can set _nextItem
                // again; _nextSubItem is passed by value at this point.
                ListViewExItem tmpNextItem = _nextItem;
                _nextItem = null;
                OnSubItemClickedHandler innerDelegate = new OnSubItemClickedHandler(OnSubItemClicked);
                BeginInvoke(innerDelegate, tmpNextItem, _nextSubItem);
            }
        }

        private bool getAcceptChanges(ListViewExItem.ListViewExSubItem subItem)
        {
            return _acceptChanges;
        }

        /// <summary>
        /// Null-tolerant wrapper around the row's Update.
        /// </summary>
        private void RefreshItem(ListViewExItem item)
        {
            if ((item == null))
            {
                return;
            }

            item.Update();
        }

        /// <summary>
        /// Converts a cell rectangle into the coordinates of c's parent: it clips to the list's
        /// left and right edges, lifts the rectangle when c would extend below the list, offsets by
        /// the list's Location, then by the screen-origin difference between this list's Parent and
        /// c's Parent. Example: X=-15, width 60 becomes X=0, width 45.
        /// </summary>
        private Rectangle calcRectangle(Control c, ListViewItem Item, int SubItem)
        {
            Rectangle lvItemRec = GetSubItemBounds(Item, SubItem);

            //кон-ие выходит за лево
            if ((lvItemRec.X < 0))
            {
                lvItemRec.Width = (int)(lvItemRec.Width + lvItemRec.X);
                lvItemRec.X = 0;
            }

            //кон-ие выходит за право
            if ((lvItemRec.X + lvItemRec.Width > this.Width))
            {
                lvItemRec.Width = this.Width - lvItemRec.Left;
            }

            //кон-ие выходит за низ
            if ((lvItemRec.Y + c.Height > this.Height))
            {
                // Moves by the cell height minus the control height minus 2, so a taller control
                // ends 2 pixels above the cell's bottom edge instead of past the list.
                lvItemRec.Offset(0, lvItemRec.Height - c.Height - 2);
            }

            // Left and Top are relative to this list's Parent, so this moves the rectangle into
            // that Parent's coordinates.
            lvItemRec.Offset(Left, Top);

            Point pt = new Point(0, 0);
            // Adding the screen-origin difference rebases the rectangle from this list's Parent
            // into c.Parent's coordinates.
            Point p1 = Parent.PointToScreen(pt);
            Point p2 = c.Parent.PointToScreen(pt);

            lvItemRec.Offset((int)(p1.X - p2.X), (int)(p1.Y - p2.Y));

            return lvItemRec;
        }

        /// <summary>
        /// Reparents c onto the list and keeps it hidden while it is moved over the cell, then
        /// shows and focuses it and hooks Leave, KeyPress and, for a ListViewExControl,
        /// DirectionChoose; EndEditing unhooks the same handlers. Setting _editItem here is what
        /// keeps DropDownControl's wait loop running.
        /// </summary>
        public void StartEditing(Control c, ListViewItem Item, int SubItem)
        {
            c.Visible = false;
            c.Parent = this;

            Rectangle lvItemRec = calcRectangle(c, Item, SubItem);

            c.Location = lvItemRec.Location;
            // Only the width comes from the cell; the control keeps its own height.
            c.Width = lvItemRec.Width;

            c.Visible = true;
            c.BringToFront();
            c.Focus();

            _editingControl = c;
            _editingControl.Leave += new EventHandler(_editControl_Leave);
            _editingControl.KeyPress += new KeyPressEventHandler(_editControl_KeyPress);

            var lEditingControl = c as ListViewExControl;
            if (lEditingControl != null)
            {
                lEditingControl.DirectionChoose += c_DirectionChoose;
            }

            _editItem = Item;
            _editSubItem = SubItem;
        }

        /// <summary>
        /// Losing focus commits the edit.
        /// </summary>
        private void _editControl_Leave(object sender, EventArgs e)
        {
            EndEditing(true);
        }

        private void _editControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits and Escape cancels; other keys are left to the control.
            switch ((e.KeyChar))
            {
                case (char)Keys.Return:
                    EndEditing(true);
                    break;

                case (char)Keys.Escape:
                    EndEditing(false);
                    break;
            }
        }

        /// <summary>
        /// True only while DropDownControl is waiting in its loop.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Editing
        {
            get { return editing; }
        }

        /// <summary>
        /// Does nothing when no control is active, so repeated calls from WndProc, Leave and key
        /// handlers have no effect. Otherwise it records AcceptChanges for getAcceptChanges,
        /// detaches the handlers, hides the control and clears _editItem, which releases the loop
        /// in DropDownControl.
        /// </summary>
        public void EndEditing(bool AcceptChanges)
        {
            if ((_editingControl == null))
            {
                return;
            }

            _acceptChanges = AcceptChanges;

            // Handlers are detached before hiding, because hiding a focused control can raise
            // Leave, which would call EndEditing again while _editingControl is still set.
            _editingControl.Leave -= new EventHandler(_editControl_Leave);
            _editingControl.KeyPress -= new KeyPressEventHandler(_editControl_KeyPress);
            _editingControl.Visible = false;

            var lEditingControl = _editingControl as ListViewExControl;
            if (lEditingControl != null)
            {
                lEditingControl.DirectionChoose -= c_DirectionChoose;
            }

            _editingControl = null;

            // Kept so EditingIndex can still report the row after editing ends.
            _lastEditingItem = _editItem.Index;
            _editItem = null;
            _editSubItem = -1;
        }

        /// <summary>
        /// Called by a UI type editor with its drop-down control. It places the control over the
        /// cell stored by OnSubItemClicked, then pumps messages every 10 ms until EndEditing clears
        /// _editItem, so the call blocks like a modal drop-down.
        /// </summary>
        void IWindowsFormsEditorService.DropDownControl(Control control)
        {
            StartEditing(control, будемРедактироватьItem, будемРедактироватьSubItem);
            editing = true;
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            } while ((_editItem != null));
            editing = false;
            // The click that ended editing was swallowed by PreFilterMessage; posting it again
            // after the loop lets it reach its target window.
            if ((послатьСообщение))
            {
                послатьСообщение = false;
                PostMessage(послаемоеСообщение.HWnd, послаемоеСообщение.Msg, послаемоеСообщение.WParam, послаемоеСообщение.LParam);
                PostMessage(послаемоеСообщение.HWnd, послаемоеСообщение.Msg, послаемоеСообщение.WParam, послаемоеСообщение.LParam);
            }
        }

        /// <summary>
        /// Used in OnHandleCreated to obtain the header control handle.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, Messages uMsg, int wParam, IntPtr lParam);

        /// <summary>
        /// Typed message IDs for SendMessage; LVM_GETHEADER asks the list for its header control.
        /// </summary>
        private enum Messages
        {
            LVM_FIRST = 0x1000,
            LVM_GETHEADER = LVM_FIRST + 31,
            HDM_FIRST = 0x1200,
            HDM_HITTEST = (HDM_FIRST + 6),
            WM_SETCURSOR = 0x20,
            WM_LBUTTONDOWN = 0x201,
            WM_LBUTTONDBLCLK = 0x203
        }

        private delegate void OnMouseDownInvoke(MouseEventArgs e);

        /// <summary>
        /// An editor closing its drop-down commits the edit and ends DropDownControl's wait.
        /// </summary>
        void IWindowsFormsEditorService.CloseDropDown()
        {
            EndEditing(true);
        }

        /// <summary>
        /// Editor dialogs are shown modally with this list as owner.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog(this);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService))
            {
                return this;
            }

            return services.GetService(serviceType);
        }

        /// <summary>
        /// Registers extra services that editors can request through GetService.
        /// </summary>
        public void AddService(Type serviceType, object instance)
        {
            services.AddService(serviceType, instance);
        }

        public void RemoveService(Type serviceType)
        {
            services.RemoveService(serviceType);
        }

        /// <summary>
        /// True while получитьИмяНовогоЭлемента waits for a label edit to end.
        /// </summary>
        private bool labelEditing;

        /// <summary>
        /// Adds a temporary row built from объектЗаглушка, starts label editing on it, pumps
        /// messages until AfterLabelEdit fires, then removes the row and returns its text. Returns
        /// an empty string while another call is already waiting, since the flag is shared.
        /// </summary>
        public string получитьИмяНовогоЭлемента(object объектЗаглушка)
        {
            if (labelEditing)
            {
                return string.Empty;
            }

            AfterLabelEdit += ListViewEx_AfterLabelEdit;
            ListViewExItem item = ListViewExItemCollection.new_ListViewItem(объектЗаглушка, this);

            ListViewItems.Add(item);
            // LabelEdit is turned on only for this call and restored afterwards.
            bool oldLabelEdit = LabelEdit;
            LabelEdit = true;
            item.BeginEdit();

            labelEditing = true;

            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            } while (labelEditing);

            AfterLabelEdit -= ListViewEx_AfterLabelEdit;
            LabelEdit = oldLabelEdit;
            string txt = item.Text;
            ListViewItems.Remove(item);

            return txt;
        }

        private void ListViewEx_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            labelEditing = false;
        }

        /// <summary>
        /// Only left-button-down messages are examined, and only while an editor is open. Clicks on
        /// the editor or its children, on windows whose rectangle overlaps the list, or where
        /// GetWindowRect fails pass through; a click on the list itself or on any other window is
        /// stored, swallowed by returning true, and commits the edit so DropDownControl can post it
        /// again.
        /// </summary>
        public override bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                if (!Editing || _editingControl == null)
                {
                    return false;
                }

                if (m.HWnd != Handle)
                {
                    if (m.HWnd == _editingControl.Handle || IsChild(_editingControl.Handle, m.HWnd))
                    {
                        return false;
                    }

                    Rectangle hwndRect = new Rectangle(0, 0, 0, 0);
                    if (!GetWindowRect(m.HWnd, ref hwndRect))
                    {
                        return false;
                    }
                    // Width and Height are reduced by X and Y, turning the filled right and bottom
                    // edges into sizes before the overlap test.
                    hwndRect.Width -= hwndRect.X;
                    hwndRect.Height -= hwndRect.Y;

                    Rectangle thisHwndRect = new Rectangle(0, 0, 0, 0);
                    if (!GetWindowRect(Handle, ref thisHwndRect))
                    {
                        return false;
                    }

                    thisHwndRect.Width -= thisHwndRect.X;
                    thisHwndRect.Height -= thisHwndRect.Y;

                    //не отлавливаем клики на самом эдиторе
                    if (thisHwndRect.IntersectsWith(hwndRect))
                    {
                        return false;
                    }
                }

                послатьСообщение = true;
                послаемоеСообщение = m;
                EndEditing(true);
                return true;
            }

            // Other messages go to the base filter but are never blocked here, whatever the base
            // returns.
            base.PreFilterMessage(ref m);
            return false;
        }

        /// <summary>
        /// Calls Update on every row, and each row must be a ListViewExItem or the cast throws.
        /// This hides Control.Update, so a call through a Control reference runs the base method
        /// instead.
        /// </summary>
        public void Update()
        {
            foreach (ListViewItem item in base.Items)
            {
                ((ListViewExItem)(item)).Update();
            }
        }

        /// <summary>
        /// Calls Refresh on every row, with the same cast requirement as Update.
        /// </summary>
        public void RefreshItems()
        {
            foreach (ListViewItem item in base.Items)
            {
                ((ListViewExItem)(item)).Refresh();
            }
        }

        /// <summary>
        /// Looks up the row by position in the raw list.
        /// </summary>
        public void RefreshItem(int index)
        {
            RefreshItem((ListViewExItem)ListViewItems[index]);
        }

        /// <summary>
        /// Updates the first row whose Tag is the same reference as obj; null or no match does
        /// nothing.
        /// </summary>
        public void RefreshItem(object obj)
        {
            if (obj == null)
            {
                return;
            }

            ListViewExItem lviex = null;
            foreach (ListViewExItem item in base.Items)
            {
                if (item.Tag == obj)
                {
                    lviex = item;
                    break;
                }
            }

            if (lviex != null)
            {
                lviex.Update();
            }
        }

        /// <summary>
        /// Index of the row being edited, or after editing the row edited last; it is 0 before any
        /// edit, the default of the int field.
        /// </summary>
        protected int EditingIndex
        {
            get
            {
                if ((_editItem == null))
                {
                    return _lastEditingItem;
                }
                return _editItem.Index;
            }
        }

        /// <summary>
        /// Commits the current edit and records which cell OnSubItemClicked opens next. Up stops at
        /// the first row; Down on the last row sets _newItemNeeded instead. Right and Left wrap
        /// within the row: with 4 sub-items, Right from 3 gives 0 and Left from 0 gives 3. Stop
        /// leaves nothing pending.
        /// </summary>
        private void c_DirectionChoose(Direction direction)
        {
            var item = (ListViewExItem)_editItem;
            int subItem = _editSubItem;
            int inx = item.Index;
            // EndEditing clears _editItem and _editSubItem, so the row, column and index are read
            // first.
            EndEditing(true);

            switch (direction)
            {
                case Direction.Up:
                    if (inx - 1 == -1)
                    {
                        return;
                    }
                    item = (ListViewExItem)ListViewItems[inx - 1];
                    break;

                case Direction.Down:
                    if (inx + 1 == Items.Count)
                    {
                        _newItemNeeded = true;
                        return;
                    }
                    item = (ListViewExItem)ListViewItems[inx + 1];
                    break;

                case Direction.Right:
                    if (subItem + 1 == item.SubItems.Count)
                    {
                        subItem = 0;
                    }
                    else
                    {
                        subItem++;
                    }
                    break;

                case Direction.Left:
                    if (subItem - 1 == -1)
                    {
                        subItem = item.SubItems.Count - 1;
                    }
                    else
                    {
                        subItem--;
                    }
                    break;

                case Direction.Stop:
                    return;
                default:
                    throw new Exception("неизвестное направление");
            }
            _nextItem = item;
            _nextSubItem = subItem;
        }

        /// <summary>
        /// Flag stored for outside or derived code; this class never reads it.
        /// </summary>
        public bool IsOnNewItem
        {
            get { return _onNewItem; }
            set { _onNewItem = value; }
        }

        /// <summary>
        /// Queued by OnSubItemClicked after Down is chosen on the last row; the body is empty, so
        /// overrides supply the behavior.
        /// </summary>
        protected virtual void OnNewItem()
        {
        }

        /// <summary>
        /// Only when column resizing is disallowed, and only once the list's own handle exists, the
        /// header handle is fetched with LVM_GETHEADER and wrapped in a HeaderNativeWindow.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!_allowColumnWidthChange)
            {
                IntPtr headerHandle = new IntPtr(SendMessage(Handle, Messages.LVM_GETHEADER, 0, IntPtr.Zero));
                nativeWindow = new HeaderNativeWindow(headerHandle);
            }
        }

        private delegate void OnSubItemClickedHandler(ListViewExItem Item, int SubItem);
        private delegate void OnNewItemHandler();

        /// <summary>
        /// Typed facade over the base column list in which every member forwards to the wrapped
        /// IList. The explicit IList members cast values to ColumnHeaderEx, so passing another type
        /// through IList, or reading a column that is not a ColumnHeaderEx with the typed indexer,
        /// throws InvalidCastException.
        /// </summary>
        public class ColumnHeaderCollectionEx : System.Collections.IList
        {
            private System.Collections.IList columns;

            public ColumnHeaderCollectionEx(System.Collections.IList columns)
            {
                this.columns = columns;
            }

            public bool IsReadOnly
            {
                get { return columns.IsReadOnly; }
            }

            /// <summary>
            /// Adds the columns one by one in array order; a null array throws.
            /// </summary>
            public virtual void AddRange(ColumnHeaderEx[] values)
            {
                foreach (ColumnHeaderEx item in values)
                {
                    Add(item);
                }
            }

            public ColumnHeaderEx this[int index]
            {
                get { return (ColumnHeaderEx)(((System.Collections.IList)(this))[index]); }
                set { ((System.Collections.IList)(this))[index] = value; }
            }

            object System.Collections.IList.this[int index]
            {
                get { return columns[index]; }
                set { columns[index] = value; }
            }

            public void RemoveAt(int index)
            {
                columns.RemoveAt(index);
            }

            public void Insert(int index, ColumnHeaderEx value)
            {
                ((System.Collections.IList)(this)).Insert(index, value);
            }

            void System.Collections.IList.Insert(int index, object value)
            {
                columns.Insert(index, (ColumnHeaderEx)value);
            }

            public void Remove(ColumnHeaderEx value)
            {
                ((System.Collections.IList)(this)).Remove(value);
            }

            void System.Collections.IList.Remove(object value)
            {
                columns.Remove((ColumnHeaderEx)value);
            }

            public bool Contains(ColumnHeaderEx value)
            {
                return ((System.Collections.IList)(this)).Contains(value);
            }

            bool System.Collections.IList.Contains(object value)
            {
                return columns.Contains((ColumnHeaderEx)value);
            }

            public void Clear()
            {
                columns.Clear();
            }

            public int IndexOf(ColumnHeaderEx value)
            {
                return ((System.Collections.IList)(this)).IndexOf(value);
            }

            int System.Collections.IList.IndexOf(object value)
            {
                return columns.IndexOf((ColumnHeaderEx)value);
            }

            public int Add(ColumnHeaderEx value)
            {
                return columns.Add(value);
            }

            int System.Collections.IList.Add(object value)
            {
                return columns.Add((ColumnHeaderEx)value);
            }

            bool System.Collections.IList.IsFixedSize
            {
                get { return columns.IsFixedSize; }
            }

            bool System.Collections.ICollection.IsSynchronized
            {
                get { return columns.IsSynchronized; }
            }

            public int Count
            {
                get { return columns.Count; }
            }

            void System.Collections.ICollection.CopyTo(Array array, int index)
            {
                columns.CopyTo(array, index);
            }

            object System.Collections.ICollection.SyncRoot
            {
                get { return columns.SyncRoot; }
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return columns.GetEnumerator();
            }
        }

        private ColumnHeaderCollectionEx _columns;
        private bool _doubleClickActivation;
        readonly private bool _allowColumnWidthChange;
        /// <summary>
        /// Non-null exactly between StartEditing and EndEditing.
        /// </summary>
        private Control _editingControl;
        /// <summary>
        /// DropDownControl keeps waiting as long as this is non-null.
        /// </summary>
        private ListViewItem _editItem;
        private int _editSubItem;
        private bool _acceptChanges;
        /// <summary>
        /// Target cell stored by OnSubItemClicked for the later DropDownControl call.
        /// </summary>
        private ListViewItem будемРедактироватьItem;
        private int будемРедактироватьSubItem;
        private bool editing;
        /// <summary>
        /// Set by PreFilterMessage when it swallows a click, and used and cleared by
        /// DropDownControl.
        /// </summary>
        private bool послатьСообщение;
        private Message послаемоеСообщение;
        private int _lastEditingItem;
        /// <summary>
        /// Next cell chosen by c_DirectionChoose, used once by OnSubItemClicked.
        /// </summary>
        private ListViewExItem _nextItem;
        private int _nextSubItem;
        private bool _newItemNeeded;
        private bool _onNewItem;
        private HeaderNativeWindow nativeWindow;
    }
}
