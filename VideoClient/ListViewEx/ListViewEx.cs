/*
 * Extends ListViewBase with in-place cell editing. The list is its own IServiceProvider, and
 * asking it for IWindowsFormsEditorService or IWindowsFormsBrowserService returns the list itself.
 * A click schedules EditSubitemAt through BeginInvoke, which calls OnSubItemClicked. That method
 * records the target cell and hands this list to the sub-item's processUITypeEditor or
 * processUITypeBrowser. A drop-down shown through the services goes through
 * DropDownControlInternal: StartEditing places the control over the cell, then messages are pumped
 * until EndEditing clears _editItem. Arrow-style navigation from the editing control records the
 * next cell, which OnSubItemClicked opens once the editor returns; PreFilterMessage ends editing
 * on outside clicks and re-posts them.
 */
using System;
using BalloonCS;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Drawing;

namespace ListViewEx
{
    /// <summary>
    /// Besides editing, the list tracks which hovered cell shows its drop-down button highlighted,
    /// and exposes a typed column wrapper over the base columns.
    /// </summary>
    public class ListViewEx : ListViewBase, IServiceProvider, IWindowsFormsEditorService, IWindowsFormsBrowserService
    {
        /// <summary>
        /// Signature of EditSubitemAt, used so OnMouseDown can post the call with BeginInvoke.
        /// </summary>
        public delegate void EditSubitemAtInvoke(Point point, bool dropDownButtonPressed);
        /// <summary>
        /// The hovered cell that shows a drop-down button. OnItemEnter sets it and OnItemLeave
        /// clears it; drawValue paints it highlighted, and dropDownButton_Contains hit-tests only
        /// this cell.
        /// </summary>
        private ListViewExItem.ListViewExSubItem subItemWithDropDownButton = null;

        /// <summary>
        /// Win32 message ids; WndProc ends editing on each of them because the floating editor
        /// would otherwise stay over a cell that has moved or gone.
        /// </summary>
        private const int WM_SIZE = 0x0005;
        private const int WM_CLOSE = 0x0010;
        private const int WM_QUIT = 0x0012;
        private const int WM_VSCROLL = 0x0115;
        private const int WM_MOUSEWHEEL = 0x020A;

        /// <summary>
        /// When true and several rows are selected, EditSubitemAt calls OnSubItemClicked for the
        /// clicked column on every selected row in turn.
        /// </summary>
        [DefaultValue(false)]
        public bool MultiEdit
        {
            get { return multiEdit; }
            set { multiEdit = value; }
        }

        /// <summary>
        /// The getter returns the Tag of the first selected row, else the Tag of the row being
        /// edited, else null. The setter selects each row whose Tag is the same reference as value
        /// and deselects every other row, so null selects the rows without a Tag.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedObject
        {
            get
            {
                if (SelectedItems.Count > 0)
                {
                    return SelectedItems[0].Tag;
                }
                else if (_editItem != null)
                {
                    return _editItem.Tag;
                }
                return null;
            }
            set
            {
                foreach (ListViewItem item in base.Items)
                {
                    item.Selected = (item.Tag == value);
                }
            }
        }

        private int иконкаПоУмолчанию = -1;

        [DefaultValue(-1)]
        public int ИконкаПоУмолчанию
        {
            get { return иконкаПоУмолчанию; }
            set { иконкаПоУмолчанию = value; }
        }

        private bool multiEdit;
        /// <summary>
        /// Wrapper built by new_ItemCollection over base.Items; OnSubItemClicked reports committed
        /// edits through it, and the label-edit helper builds its temporary row with it.
        /// </summary>
        private IListViewExItemCollection items;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IListViewExItemCollection Items
        {
            get { return items; }
            set { items = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.ListView.ListViewItemCollection ListViewItems
        {
            get { return base.Items; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColumnHeaderCollectionEx Columns
        {
            get { return columns; }
        }
        private ColumnHeaderCollectionEx columns;
        /// <summary>
        /// new_ItemCollection is virtual and called here, so a subclass override runs before that
        /// subclass's own constructor body and cannot rely on its fields being set.
        /// </summary>
        public ListViewEx()
            : base()
        {
            items = new_ItemCollection(base.Items);
            columns = new ColumnHeaderCollectionEx(base.Columns);
        }

        protected virtual IListViewExItemCollection new_ItemCollection(ListView.ListViewItemCollection base_Items)
        {
            return new ListViewExItemCollection(this, base_Items);
        }

        /// <summary>
        /// Walks the columns in display order, adding the widths of those shown before the target.
        /// Example: widths 100, 50, 80 for columns 0, 1, 2 shown in order 2, 0, 1; for SubItem 1
        /// the result starts at row left + 80 + 100 = +180 and is 50 wide. It returns
        /// Rectangle.Empty when SubItem is not below the column count or Item is null.
        /// </summary>
        public Rectangle GetSubItemBounds(ListViewItem Item, int SubItem)
        {
            int[] Order = GetColumnOrder();

            Rectangle SubItemRect = Rectangle.Empty;

            if (SubItem >= Order.Length)
            {
                return SubItemRect;
            }

            if (Item == null)
            {
                return SubItemRect;
            }

            Rectangle Bounds = Item.GetBounds(ItemBoundsPortion.Entire);

            int Left = Bounds.Left;
            int i;
            ColumnHeader reordered;
            for (i = 0; i < Order.Length; i++)
            {
                reordered = Columns[Order[i]];
                if (reordered.Index == SubItem)
                    break;
                Left += reordered.Width;
            }

            SubItemRect = new Rectangle(Left, Bounds.Top, this.Columns[Order[i]].Width, Bounds.Height);

            // Shifts right by the border thickness: 2 px for a 3D border, 1 px for a single line.
            if (BorderStyle == BorderStyle.Fixed3D)
                SubItemRect.Offset(2, 0);
            else if (BorderStyle == BorderStyle.FixedSingle)
                SubItemRect.Offset(1, 0);
            return SubItemRect;
        }

        /// <summary>
        /// Size, close, quit and scroll messages end editing without accepting changes. A header
        /// drag or a header item change (such as a width change) does the same. Every message still
        /// reaches the base WndProc.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message msg)
        {
            switch (msg.Msg)
            {
                case WM_SIZE:
                case WM_CLOSE:
                case WM_QUIT:
                case WM_HSCROLL:
                case WM_VSCROLL:
                case WM_MOUSEWHEEL:
                    EndEditing(false);
                    break;

                case WM_NOTIFY:
                    {
                        // The notification header at lParam carries the code that identifies which
                        // header notification this is.
                        NMHDR nmhdr = (NMHDR)System.Runtime.InteropServices.Marshal.PtrToStructure(msg.LParam, typeof(NMHDR));
                        if (nmhdr.code == HDN_BEGINDRAG ||
                                (nmhdr.code == HDN_ITEMCHANGINGA || nmhdr.code == HDN_ITEMCHANGINGW))
                        {
                            EndEditing(false);
                        }
                    }
                    break;
            }
            base.WndProc(ref msg);
        }
        /// <summary>
        /// A release over the tracked button repaints that cell.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (dropDownButton_Contains(e.X, e.Y))
            {
                subItemWithDropDownButton.Invalidate();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Only a cell whose ShowDropDownButton is set becomes the tracked cell; an out-of-range
        /// index or a cell without a button leaves the current tracking untouched, since clearing
        /// is left to OnItemLeave.
        /// </summary>
        protected override void OnItemEnter(ListViewExItem item, int subItemIndex)
        {
            ListViewExItem.ListViewExSubItem subItem = null;
            if (subItemIndex >= 0 && subItemIndex < item.SubItems.Count)
            {
                subItem = (ListViewExItem.ListViewExSubItem)item.SubItems[subItemIndex];
                if (!subItem.ShowDropDownButton)
                {
                    subItem = null;
                }
            }
            if (subItem != null && subItem.ShowDropDownButton)
            {
                subItemWithDropDownButton = subItem;
                subItemWithDropDownButton.Invalidate();
            }

            base.OnItemEnter(item, subItemIndex);
        }
        /// <summary>
        /// The field is cleared before Invalidate, because drawValue compares each cell against it;
        /// repainting while it is still set would draw the highlight again.
        /// </summary>
        protected override void OnItemLeave(ListViewExItem item, int subItemIndex)
        {
            if (subItemWithDropDownButton != null &&
                subItemWithDropDownButton.Owner == item && subItemWithDropDownButton.Index == subItemIndex)
            {
                ListViewExItem.ListViewExSubItem subItem = subItemWithDropDownButton;
                subItemWithDropDownButton = null;
                subItem.Invalidate();
            }

            base.OnItemLeave(item, subItemIndex);
        }

        /// <summary>
        /// Both hooks cast to ListViewExSubItem, so every sub-item shown in this list must be of
        /// that type.
        /// </summary>
        protected override string getSubItemText(ListViewItem.ListViewSubItem lvi)
        {
            return ((ListViewExItem.ListViewExSubItem)lvi).InternalText;
        }

        protected override string getWatermarkText(ListViewItem.ListViewSubItem lvi)
        {
            return ((ListViewExItem.ListViewExSubItem)lvi).WatermarkText;
        }

        /// <summary>
        /// PaintValue draws a value glyph and returns the width it used; the rest of the cell moves
        /// right past it plus a 2 px gap. Then the button takes a square as wide as the cell is
        /// high, plus 2 px. Example: X 100, width 120, delta 16 gives X 118, width 102. With height
        /// 17 the button leaves width 83. rcCel is by ref so the caller draws text in what remains.
        /// </summary>
        protected override void drawValue(ListViewItem.ListViewSubItem subItem, Graphics g, ref Rectangle rcCel)
        {
            ListViewExItem.ListViewExSubItem item = (ListViewExItem.ListViewExSubItem)subItem;
            int delta = item.PaintValue(g, rcCel);
            if (delta > 0)
            {
                rcCel.X += delta + 2;
                rcCel.Width -= delta + 2;
            }
            if (item.ShowDropDownButton)
            {
                drawDropDownButton(item, g, rcCel, item == subItemWithDropDownButton);
                rcCel.Width -= rcCel.Height + 2;
            }
        }
        /// <summary>
        /// The button is a square at the cell's right edge, inset 1 px, and 2 px shorter when grid
        /// lines are drawn. Only the hovered cell gets the Info fill and frame. The square is then
        /// inset 4 px across and 2 px down, and two chevrons are drawn 4 px apart: shifted -2, then
        /// +4. The smoothing mode is restored because the Graphics is shared with the rest of the
        /// row's painting.
        /// </summary>
        private void drawDropDownButton(ListViewExItem.ListViewExSubItem subItem, Graphics g, Rectangle rcCel, bool selected)
        {
            Rectangle rect = new Rectangle(rcCel.Right - rcCel.Height, rcCel.Y, rcCel.Height, rcCel.Height);
            rect.Inflate(-1, -1);
            if (GridLines) rect.Height -= 2;
            if (selected)
            {
                g.FillRectangle(SystemBrushes.Info, rect);
                g.DrawRectangle(SystemPens.WindowFrame, rect);
            }
            rect.Inflate(-4, -2);
            System.Drawing.Drawing2D.SmoothingMode smoothingMode = g.SmoothingMode;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            rect.Offset(-2, 0);
            drawDropDownSymbol(g, rect);
            rect.Offset(4, 0);
            drawDropDownSymbol(g, rect);
            g.SmoothingMode = smoothingMode;
        }
        /// <summary>
        /// A right-pointing chevron: top left, to middle right, to bottom left.
        /// </summary>
        private void drawDropDownSymbol(Graphics g, Rectangle r)
        {
            g.DrawLines(SystemPens.WindowText, new Point[]{
                new Point(r.Left,  r.Top),
                new Point(r.Right, (r.Top + r.Bottom)/2),
                new Point(r.Left,  r.Bottom),
            });
        }
        /// <summary>
        /// Rebuilds the button square (right edge, side equal to cell height, inset 1 px) from
        /// GetSubItemBounds for the tracked cell only; with no tracked cell every point is outside.
        /// </summary>
        private bool dropDownButton_Contains(int x, int y)
        {
            if (subItemWithDropDownButton != null)
            {
                Rectangle bounds = GetSubItemBounds(subItemWithDropDownButton.Owner, subItemWithDropDownButton.Index);
                Rectangle rect = new Rectangle(bounds.Right - bounds.Height, bounds.Y, bounds.Height, bounds.Height);
                rect.Inflate(-1, -1);
                return rect.Contains(x, y);
            }
            return false;
        }

        /// <summary>
        /// The button test runs first, while the tracked cell is still current. A click during an
        /// edit only ends that edit, accepting changes, and skips base handling. Otherwise the base
        /// updates the selection first. A plain left click then posts EditSubitemAt with
        /// BeginInvoke so it runs after this message is done and sees the new selection.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool dropDownButtonPressed = dropDownButton_Contains(e.X, e.Y);
            if (dropDownButtonPressed)
            {
                subItemWithDropDownButton.Invalidate();
            }
            if (Editing)
            {
                EndEditing(true);
                return;
            }

            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.None && !_doubleClickActivation)
            {
                BeginInvoke(new EditSubitemAtInvoke(EditSubitemAt), new object[] { new Point(e.X, e.Y), dropDownButtonPressed });
            }
        }

        [DefaultValue(false)]
        public bool DoubleClickActivation
        {
            get { return _doubleClickActivation; }
            set { _doubleClickActivation = value; }
        }
        private bool _doubleClickActivation = false;

        /// <summary>
        /// EventArgs carries no position, so the cursor is read and converted to client
        /// coordinates.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (!_doubleClickActivation)
                return;
            Point pt = PointToClient(Cursor.Position);
            EditSubitemAt(pt, dropDownButton_Contains(pt.X, pt.Y));
        }

        /// <summary>
        /// GetSubItemAt gives the column index (negative when no cell is hit) and the row. Without
        /// MultiEdit, a multi-row selection whose first row is not the clicked one collapses to the
        /// clicked row before the edit.
        /// </summary>
        private void EditSubitemAt(Point p, bool dropDownButtonPressed)
        {
            ListViewExItem item;

            int subItem = GetSubItemAt(p.X, p.Y, out item);
            if (subItem >= 0)
            {
                if (SelectedItems.Count > 1 && MultiEdit)
                {
                    foreach (ListViewExItem elem in SelectedItems)
                        OnSubItemClicked(elem, subItem, dropDownButtonPressed);
                }
                else
                {
                    if (SelectedItems.Count > 1 && SelectedItems[0] != item)
                    {
                        SelectedItems.Clear();
                        item.Selected = true;
                    }

                    OnSubItemClicked(item, subItem, dropDownButtonPressed);
                }
            }
        }

        /// <summary>
        /// Target cell stored by OnSubItemClicked before the editor runs. DropDownControlInternal
        /// reads these to place the control, because the service calls do not carry the cell.
        /// </summary>
        private ListViewItem будемРедактироватьItem = null;
        private int будемРедактироватьSubItem = 0;

        /// <summary>
        /// Columns whose PropertyName is empty and out-of-range indexes are not edited.
        /// _acceptChanges starts true so getAcceptChanges reports a commit unless an
        /// EndEditing(false) happens during the edit. A true result from processUITypeEditor is
        /// reported to the item collection with the instance and property name.
        /// EntryCorryptException removes the row instead.
        /// </summary>
        public void OnSubItemClicked(ListViewExItem Item, int SubItem, bool dropDownButtonPressed)
        {
            if (Columns[SubItem].PropertyName == String.Empty ||
                SubItem < 0 || SubItem >= Item.SubItems.Count)
                return;

            будемРедактироватьItem = Item;
            будемРедактироватьSubItem = SubItem;
            _acceptChanges = true;
            if (subItemWithDropDownButton != null & dropDownButtonPressed)
            {
                subItemWithDropDownButton.processUITypeBrowser(this);
            }
            else
            {
                ListViewExItem.ListViewExSubItem subItem = Item.SubItems[SubItem];
                ListViewExItem.ListViewExSubItem.acceptChangesHandler acceptChangesHandler = new ListViewExItem.ListViewExSubItem.acceptChangesHandler(getAcceptChanges);
                try
                {
                    if (subItem.processUITypeEditor(this, acceptChangesHandler))
                        items.OnItemChanged(subItem.Instance, subItem.PropertyName);
                }
                catch (Alrelin.AppFramework.Core.Exeptions.EntryCorryptException)
                {
                    ListViewItems.RemoveAt(Item.Index);
                    return;
                }
            }

            // Follow-ups are posted with BeginInvoke so this edit fully unwinds first: either
            // OnNewItem after navigating past the last row, or the cell chosen by
            // c_DirectionChoose.
            if (_newItemNeeded)
            {
                _newItemNeeded = false;
                OnNewItemHandler innerDelegate = OnNewItem;
                BeginInvoke(innerDelegate);
            }
            else if (_nextItem != null)
            {
                ListViewExItem tmpNextItem = _nextItem;
                _nextItem = null;
                OnSubItemClickedHandler innerDelegate = new OnSubItemClickedHandler(OnSubItemClicked);
                BeginInvoke(innerDelegate, tmpNextItem, _nextSubItem);
            }
        }

        /// <summary>
        /// Same as a click with the drop-down button not pressed.
        /// </summary>
        public void OnSubItemClicked(ListViewExItem Item, int SubItem)
        {
            OnSubItemClicked(Item, SubItem, false);
        }

        /// <summary>
        /// The row being edited, or, between edits, the row edited last.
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
        /// Handler for the editing control's DirectionChoose. The row index is read before
        /// EndEditing, which nulls _editItem and so ends the wait loop in DropDownControlInternal.
        /// The target lands in _nextItem and _nextSubItem, which OnSubItemClicked opens after the
        /// editor returns. Up at row 0 goes nowhere; Down at the last row sets _newItemNeeded.
        /// Right and Left wrap within the row: with 3 cells, Right from cell 2 goes to cell 0.
        /// </summary>
        private void c_DirectionChoose(Direction direction)
        {
            var item = (ListViewExItem)_editItem;
            int subItem = _editSubItem;
            int inx = item.Index;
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
                    if (inx + 1 == ListViewItems.Count)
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

                // DownRight and LeftUp move like Right and Left, but past the row's last (first)
                // cell they go on to the next (previous) row.
                case Direction.DownRight:
                    // Example with 3 cells: from cell 2 of row 4, subItem becomes 3, which is not
                    // below 3, so the target is cell 0 of row 5, or a new item when row 4 is last.
                    if (++subItem < item.SubItems.Count)
                        break;
                    subItem = 0;
                    if (inx + 1 == ListViewItems.Count)
                    {
                        _newItemNeeded = true;
                        return;
                    }
                    item = (ListViewExItem)ListViewItems[inx + 1];
                    break;

                case Direction.LeftUp:
                    // From cell 0 of row 4 the target is the last cell of row 3; at row 0 nothing
                    // is chosen.
                    if (--subItem >= 0)
                        break;
                    if (inx == 0)
                        return;
                    item = (ListViewExItem)ListViewItems[inx - 1];
                    subItem = item.SubItems.Count - 1;
                    break;

                // Exact and Decline leave the cell where it is; the editor has put its old value back.
                case Direction.Exact:
                case Direction.Decline:
                case Direction.Stop:
                    return;
                default:
                    // Any value not handled above throws.
                    throw new Exception("неизвестное направление");
            }
            _nextItem = item;
            _nextSubItem = subItem;
        }

        /// <summary>
        /// Only stored and returned by this class.
        /// </summary>
        public bool IsOnNewItem
        {
            get { return _onNewItem; }
            set { _onNewItem = value; }
        }

        /// <summary>
        /// Empty hook posted by OnSubItemClicked when navigation runs past the last row; subclasses
        /// can add a row here.
        /// </summary>
        protected virtual void OnNewItem()
        {
        }

        private delegate void OnSubItemClickedHandler(ListViewExItem Item, int SubItem);
        private delegate void OnNewItemHandler();
        /// <summary>
        /// _lastEditingItem is kept by EndEditing for EditingIndex (0 before any edit). _nextItem
        /// and _nextSubItem hold the pending navigation target, and _newItemNeeded asks for
        /// OnNewItem.
        /// </summary>
        private int _lastEditingItem;
        private ListViewExItem _nextItem;
        private int _nextSubItem;
        private bool _newItemNeeded;
        private bool _onNewItem;

        /// <summary>
        /// Passed to the sub-item as its accept-changes callback; it reports whatever EndEditing
        /// last stored.
        /// </summary>
        bool getAcceptChanges(ListViewExItem.ListViewExSubItem subItem)
        {
            return _acceptChanges;
        }

        /// <summary>
        /// Null-safe so callers can pass the result of an "as" cast.
        /// </summary>
        private void RefreshItem(ListViewExItem item)
        {
            if (item == null) return;
            item.Update();
        }


        /// <summary>
        /// Clips the cell to the list's width, then moves it from the list's client area into the
        /// coordinates of c's parent. Example: X -30, width 100 becomes X 0, width 70. In a 300 px
        /// list, X 250, width 100 becomes width 50. The result is offset by the list's position and
        /// the difference between the screen origins of the two parents.
        /// </summary>
        private Rectangle calcRectangle(Control c, ListViewItem Item, int SubItem)
        {
            Rectangle r = GetSubItemBounds(Item, SubItem);

            if (r.X < 0)
            {
                r.Width += r.X;
                r.X = 0;
            }
            if (r.X + r.Width > this.Width)
            {
                r.Width = this.Width - r.Left;
            }
            r.Offset(this.Left, this.Top);

            Point p = new Point(0, 0);
            Point p1 = Parent.PointToScreen(p);
            Point p2 = c.Parent.PointToScreen(p);
            r.Offset(p1.X - p2.X, p1.Y - p2.Y);
            return r;
        }

        /// <summary>
        /// Browser controls are right-aligned with the cell, kept at least 4 px from the left and
        /// shrunk to fit Width - 8. If narrower than the cell they are stretched to it, and placed
        /// 2 px below its top. Example: cell 50..200, control 300 wide, list 250 wide: x is -100,
        /// becomes 4, and width drops by 62 to 238. A browser control that overruns the list's
        /// bottom moves up, but not above the screen's top.
        /// </summary>
        void StartEditing(Control c, ListViewItem Item, int SubItem, bool isBrowser)
        {
            // hide the Control while we work with it
            c.Visible = false;
            c.Parent = this;
            Rectangle r = calcRectangle(c, Item, SubItem);
            if (isBrowser)
            {
                int x = r.Right - c.Width;
                const int minX = 4;
                int y = r.Location.Y + 2;
                int h = Height;
            
                if (x < minX)
                {
                    x = minX;
                    int cw = c.Width;
                    int cwr = x + cw;
                    int w = Width - 8;
                    if (cwr > w)
                        c.Width -= cwr - w;
                }
                else if (c.Width < r.Width)
                {
                    x = r.X;
                    c.Width = r.Width;
                }

                if (y + c.Height > h)
                {
                    y = h - c.Height;
                    Point screenLocation = (PointToClient(Screen.FromControl(this).Bounds.Location));
                    y = Math.Max(y, screenLocation.Y);
                }

                Point pos = new Point(x, y);
                // A captioned or popup window positions in screen coordinates, so the point is
                // converted; such a window also ends editing when it loses focus.
                int style = GetWindowLong(c.Handle, GWL_STYLE);
                if ((style & (int)WindowStyles.WS_CAPTION) != 0 || (style & WS_POPUP) != 0)
                {
                    pos = PointToScreen(pos);
                    c.LostFocus += new EventHandler(control_LostFocus);
                }

                c.Location = pos;

            }
            else
            {
                c.Location = r.Location;
                c.Width = r.Width;
            }

            // bring it to the front and give it focus (added again once shown: Mono's WinForms stacks a child shown
            // after it was added under the list's own item window, and BringToFront of the list's only child does not move it)
            c.Visible = true;
            Controls.Remove(c);
            Controls.Add(c);
            c.BringToFront();
            c.Focus();
            // _editItem is set last because DropDownControlInternal waits while it is non-null.
            _editingControl = c;

            // Pass keypresses to the considered Control
            _editingControl.Leave += new EventHandler(_editControl_Leave);
            _editingControl.KeyPress += new KeyPressEventHandler(_editControl_KeyPress);

            var lEditingControl = c as ListViewExControl;
            if (lEditingControl != null)
            {
                lEditingControl.DirectionChoose += c_DirectionChoose;
            }

            // remember which item and subitem we're editing
            _editItem = Item;
            _editSubItem = SubItem;

        }
        /// <summary>
        /// Deferred with BeginInvoke so the focus change completes before the control is detached.
        /// </summary>
        private void control_LostFocus(object sender, EventArgs e)
        {
            BeginInvoke(new EndEditingInvoke(EndEditing), new object[] { true });
        }

        void _editControl_Leave(object sender, EventArgs e)
        {
            EndEditing(true); // accept changes
        }

        /// <summary>
        /// Enter commits and Escape (char 27) discards; other keys go on to the control.
        /// </summary>
        void _editControl_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            char keyChar = e.KeyChar;
            if (keyChar == '\r')
            {
                EndEditing(true); // accept changes
            }
            else if (keyChar == (char)27)
            {
                EndEditing(false); // no changes
            }
        }

        /// <summary>
        /// Signature of EndEditing, used by control_LostFocus to post it.
        /// </summary>
        public delegate void EndEditingInvoke(bool AcceptChanges);


        // if a Control is currently being edited, then this will hold the Control
        private Control _editingControl;

        // if a Control is being edited, then this is the Item that the control is on
        private ListViewItem _editItem;

        // if a Control is being edited, then this is the SubItem index of the thing being edited
        private int _editSubItem;


        /// <summary>
        /// True only while DropDownControlInternal is waiting.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Editing
        {
            get { return editing; }
        }
        /// <summary>
        /// Result handed to the editor through getAcceptChanges.
        /// </summary>
        private bool _acceptChanges;

        /// <summary>
        /// Unsubscribing a LostFocus handler that was never added does nothing, so all three can be
        /// removed unconditionally. _editItem is non-null whenever _editingControl is, since
        /// StartEditing sets both. Clearing it here releases the wait loop in
        /// DropDownControlInternal.
        /// </summary>
        public void EndEditing(bool AcceptChanges)
        {
            // if there isn't a control currently being edited.. then stop
            if (null == _editingControl) return;

            _acceptChanges = AcceptChanges;

            // with this change, close edit controls even when accepting changes - with the
            // understanding that this is AFTER the change has been duly processed / set by
            // the control's ValueChanged event
            _editingControl.LostFocus -= new EventHandler(control_LostFocus);
            _editingControl.Leave -= new EventHandler(_editControl_Leave);
            _editingControl.KeyPress -= new KeyPressEventHandler(_editControl_KeyPress);

            _editingControl.Visible = false;
            _editingControl.Parent = null;

            var lEditingControl = _editingControl as ListViewExControl;
            if (lEditingControl != null)
            {
                lEditingControl.DirectionChoose -= c_DirectionChoose;
            }

            _editingControl = null;
            _lastEditingItem = _editItem.Index;
            _editItem = null;
            _editSubItem = -1;
        }

        private bool editing = false;
        /// <summary>
        /// A click taken by PreFilterMessage during an edit, kept so it can be posted again after
        /// the wait loop ends.
        /// </summary>
        private bool послатьСообщение = false;
        private Message послаемоеСообщение;

        private delegate void OnMouseDownInvoke(MouseEventArgs e);
        #region IWindowsFormsEditorService 

        /// <summary>
        /// Editor drop-downs are placed exactly over the cell.
        /// </summary>
        void IWindowsFormsEditorService.DropDownControl(Control control)
        {
            DropDownControlInternal(control, false);
        }

        /// <summary>
        /// Blocks like a modal loop: pumps messages with DoEvents every 10 ms until EndEditing
        /// clears _editItem or the list's handle is gone. Any click saved by PreFilterMessage is
        /// then posted back to its window. Only controls shown in browser mode are disposed here.
        /// </summary>
        private void DropDownControlInternal(Control control, bool isBrowser)
        {
            StartEditing(control, будемРедактироватьItem, будемРедактироватьSubItem, isBrowser);

            editing = true;
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            while (_editItem != null && Created);

            editing = false;
            if (послатьСообщение)
            {
                послатьСообщение = false;

                PostMessage(послаемоеСообщение.HWnd, послаемоеСообщение.Msg, послаемоеСообщение.WParam, послаемоеСообщение.LParam);
                PostMessage(послаемоеСообщение.HWnd, послаемоеСообщение.Msg, послаемоеСообщение.WParam, послаемоеСообщение.LParam);
            }

            if (isBrowser)
            {
                control.Dispose();
            }
        }

        /// <summary>
        /// Closing from the editor counts as accepting the value.
        /// </summary>
        void IWindowsFormsEditorService.CloseDropDown()
        {
            EndEditing(true);
        }

        #endregion

        #region IWindowsFormsBrowserService

        void IWindowsFormsBrowserService.DropDownControl(Control control)
        {
            DropDownControlInternal(control, true);
        }

        void IWindowsFormsBrowserService.CloseDropDown()
        {
            EndEditing(true);
        }

        #endregion

        #region Диалоги

        /// <summary>
        /// The list is passed as the owner of the dialog.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog(this);
        }

        bool labelEditing;

        /// <summary>
        /// Returns an empty string at once if a label edit from this method is already waiting.
        /// Otherwise it adds a temporary row built for the given object and turns LabelEdit on. It
        /// starts the edit and pumps messages until AfterLabelEdit fires. Then it restores
        /// LabelEdit, reads the row's text and removes the row.
        /// </summary>
        public string получитьИмяНовогоЭлемента(object объектЗаглушка)
        {
            if (labelEditing)
                return string.Empty;
            AfterLabelEdit += ListViewEx_AfterLabelEdit;
            var item = items.createListViewItemForObject(this, объектЗаглушка);
            ListViewItems.Add(item);

            bool prevLabelEdit = LabelEdit;
            LabelEdit = true;

            item.BeginEdit();

            labelEditing = true;
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            while (labelEditing);

            AfterLabelEdit -= ListViewEx_AfterLabelEdit;
            LabelEdit = prevLabelEdit;

            string result = item.Text;
            ListViewItems.Remove(item);

            return result;
        }
        /// <summary>
        /// Ends the wait loop in the label-edit helper.
        /// </summary>
        private void ListViewEx_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            labelEditing = false;
        }
        #endregion

        #region IMessageFilter
        /// <summary>
        /// A left button down during an edit on the editing control or any of its child windows
        /// passes through. A click on another window whose screen rectangle overlaps the list's
        /// also passes. Other clicks, including on the list itself, end editing with changes
        /// accepted, are saved for re-posting and are swallowed. Other messages go to the base
        /// filter and pass through.
        /// </summary>
        public override bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                if (!Editing || _editingControl == null)
                    return false;

                if (m.HWnd != this.Handle)
                {
                    if (m.HWnd == this._editingControl.Handle || IsChild(_editingControl.Handle, m.HWnd))
                    {
                        return false;
                    }
                    Rectangle clientRectWnd = new Rectangle(0, 0, 0, 0);
                    if (!GetWindowRect(m.HWnd, ref clientRectWnd))
                    {
                        return false;
                    }
                    // GetWindowRect fills a RECT (left, top, right, bottom), so Width and Height
                    // hold right and bottom until the origin is subtracted.
                    clientRectWnd.Width -= clientRectWnd.X;
                    clientRectWnd.Height -= clientRectWnd.Y;
                    Rectangle clientRectControl = new Rectangle(0, 0, 0, 0);
                    if (!GetWindowRect(this.Handle, ref clientRectControl))
                    {
                        return false;
                    }
                    clientRectControl.Width -= clientRectControl.X;
                    clientRectControl.Height -= clientRectControl.Y;
                    if (clientRectControl.IntersectsWith(clientRectWnd))
                    {
                        return false;
                    }

                }
                послатьСообщение = true;
                послаемоеСообщение = m;
                EndEditing(true);
                return true;
            }
            base.PreFilterMessage(ref m);
            return false;
        }
        #endregion

        #region IServiceProvider
        /// <summary>
        /// Holds any extra services added through AddService.
        /// </summary>
        ServiceContainer services = new ServiceContainer();

        /// <summary>
        /// The two editor service types resolve to the list itself, so drop-downs open over the
        /// edited cell; other types go to the container.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService) ||
                serviceType == typeof(IWindowsFormsBrowserService))
                return this;
            return services.GetService(serviceType);
        }

        public void AddService(Type serviceType, object instance)
        {
            services.AddService(serviceType, instance);
        }

        public void RemoveService(Type serviceType)
        {
            services.RemoveService(serviceType);
        }
        #endregion

        #region Обновление

        /// <summary>
        /// Same signature as Control.Update without override, so a call through a Control-typed
        /// reference runs the base method instead of this loop.
        /// </summary>
        public void Update()
        {
            foreach (ListViewExItem item in base.Items)
            {
                item.Update();
            }
        }
        /// <summary>
        /// Matches rows by reference equality on Instance.
        /// </summary>
        public void Update(object instance)
        {
            foreach (ListViewExItem item in base.Items)
            {
                if (item.Instance == instance)
                    item.Update();
            }
        }
        /// <summary>
        /// In each matching row only the first sub-item with that property is refreshed, then just
        /// that cell is repainted.
        /// </summary>
        public void Update(object instance, string propertyName)
        {
            foreach (ListViewExItem item in base.Items)
            {
                if (item.Instance == instance)
                {
                    foreach (ListViewExItem.ListViewExSubItem subItem in item.SubItems)
                    {
                        if (subItem.PropertyName == propertyName)
                        {
                            subItem.UpdateAndNotRedraw();
                            subItem.Invalidate();
                            break;
                        }
                    }
                }
            }
        }
        public void RefreshItems()
        {
            foreach (ListViewExItem item in base.Items)
            {
                item.Refresh();
            }
        }
        /// <summary>
        /// The static type is ListViewExItem, so this calls the private overload; a row of another
        /// type gives null and is skipped.
        /// </summary>
        public void RefreshItem(int index)
        {
            RefreshItem(base.Items[index] as ListViewExItem);
        }
        /// <summary>
        /// Finds the first row whose Tag is the same reference and calls Update on it, not Refresh.
        /// </summary>
        public void RefreshItem(object obj)
        {
            if (obj == null)
                return;

            ListViewExItem item = null;

            foreach (ListViewExItem tmpItem in base.Items)
            {
                if (tmpItem != null && tmpItem.Tag == obj)
                {
                    item = tmpItem;
                    break;
                }
            }
            if (item != null)
                item.Update();
        }
        #endregion
        /// <summary>
        /// Typed view over the base column list. Insert, Remove, Contains, IndexOf and Add through
        /// IList cast to ColumnHeaderEx, as does the typed indexer, so any other column type throws
        /// InvalidCastException there.
        /// </summary>
        public class ColumnHeaderCollectionEx : System.Collections.IList
        {
            private System.Collections.IList columns;

            public ColumnHeaderCollectionEx(System.Collections.IList columns)
            {
                this.columns = columns;
            }

            #region Interface implementation for IList
            public bool IsReadOnly
            {
                get
                {
                    return columns.IsReadOnly;
                }
            }

            void IList.Insert(int index, object value)
            {
                columns.Insert(index, (ColumnHeaderEx)value);
            }

            void IList.Remove(object value)
            {
                columns.Remove((ColumnHeaderEx)value);
            }

            bool IList.Contains(object value)
            {
                return columns.Contains((ColumnHeaderEx)value);
            }

            int IList.IndexOf(object value)
            {
                return columns.IndexOf((ColumnHeaderEx)value);
            }

            int IList.Add(object value)
            {
                return columns.Add((ColumnHeaderEx)value);
            }

            bool IList.IsFixedSize
            {
                get { return columns.IsFixedSize; }
            }

            bool System.Collections.ICollection.IsSynchronized
            {
                get { return columns.IsSynchronized; }
            }

            #endregion

            #region Methods and Properties not derived from IList

            /// <summary>
            /// Adds in array order; each element goes through Add.
            /// </summary>
            public virtual void AddRange(ColumnHeaderEx[] values)
            {
                foreach (ColumnHeaderEx tmpChild in values)
                {
                    Add(tmpChild);
                }
            }

            public ColumnHeaderEx this[int index]
            {
                get
                {
                    return (ColumnHeaderEx)((IList)this)[index];
                }
                set
                {
                    ((IList)this)[index] = value;
                }
            }
            object IList.this[int index]
            {
                get
                {
                    return columns[index];
                }
                set
                {
                    columns[index] = value;
                }
            }

            public void RemoveAt(int index)
            {
                columns.RemoveAt(index);
            }

            public void Insert(int index, ColumnHeaderEx value)
            {
                ((IList)this).Insert(index, value as ColumnHeaderEx);
            }

            public void Remove(ColumnHeaderEx value)
            {
                ((IList)this).Remove(value as ColumnHeaderEx);
            }

            public bool Contains(ColumnHeaderEx value)
            {
                return columns.Contains(value as ColumnHeaderEx);
            }

            public void Clear()
            {
                columns.Clear();
            }

            public int IndexOf(ColumnHeaderEx value)
            {
                return columns.IndexOf(value as ColumnHeaderEx);
            }

            public int Add(ColumnHeaderEx value)
            {
                return columns.Add(value);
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
            #endregion
        }
    }

    /// <summary>
    /// Supplies a color for a context, given the color that would otherwise be used.
    /// </summary>
    public abstract class ColorDecorator
    {
        public abstract Color GetColor(TypeDescriptorContext context, Color defaultColor);
    }
    /// <summary>
    /// Stores a decorator type; nothing here checks that it derives from ColorDecorator.
    /// </summary>
    [Serializable]
    public class ColorAttribute : System.Attribute
    {
        private Type colorDecoratorType;
        public Type ColorDecoratorType
        {
            get { return colorDecoratorType; }
        }
        public ColorAttribute(Type colorDecoratorType)
        {
            this.colorDecoratorType = colorDecoratorType;
        }
    }
    /// <summary>
    /// Carries a watermark text given at construction.
    /// </summary>
    [Serializable]
    public class WatermarkAttribute : System.Attribute
    {
        public string WatermarkText { get; private set; }
        public WatermarkAttribute(string text)
        {
            WatermarkText = text;
        }
    }
}
