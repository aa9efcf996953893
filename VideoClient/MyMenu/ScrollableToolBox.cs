/*
 * A WinForms user control that puts a SafeToolBar inside a panel, scrolls it sideways one button
 * at a time, and lets the user reorder its buttons by drag and drop. On each outside resize, the
 * estimated button widths decide whether the two scroll buttons show. The scroll buttons then
 * shift the toolbar and keep a first-visible index that hit-testing also starts from. A left press
 * records a point; moving past a 2-pixel threshold starts a drag of the button under it. DragOver
 * and DragDrop refuse moves across a separator, then move the button and raise КнопкаПереставлена.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using commonUtils;

namespace MyMenu
{
	//Поддержка drag-n-drop для toolbar.
	public class ScrollableToolBox : UserControl
	{
		public bool DragNDropEnabled
		{
			get { return dragNDropEnabled; }
			set { dragNDropEnabled = value; }
		}
		public bool ButtonAll_Visible
		{
			get { return button_All.Visible; }
			set
			{
				button_All.Visible = value;
			}
		}
		/// <summary>
		/// Hides Control.Enabled so that setting it also switches every toolbar button; callers
		/// holding this object as a Control reach only the base property.
		/// </summary>
		public new bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				foreach (ToolBarButton button in toolBar.Buttons)
				{
					button.Enabled = value;
				}
			}
		}
		public ToolBar ToolBar
		{
			get { return toolBar; }
		}
		public ToolBar.ToolBarButtonCollection Buttons
		{
			get { return toolBar.Buttons; }
		}
		/// <summary>
		/// Raised after a drop. NewIndex is the drop slot; OldIndex is the index before removal, or
		/// the one from GetIndexForChekNewItem (else 0) for a button that was not on the toolbar.
		/// </summary>
		public event ListChangedEventHandler КнопкаПереставлена;
		/// <summary>
		/// DragDrop and DragEnter subscriptions go to the inner toolbar, so outside handlers run
		/// next to this control's own ones.
		/// </summary>
		public new event DragEventHandler DragDrop
		{
			add { toolBar.DragDrop += value; }
			remove { toolBar.DragDrop -= value; }
		}
		public new event DragEventHandler DragEnter
		{
			add { toolBar.DragEnter += value; }
			remove { toolBar.DragEnter -= value; }
		}

		private bool dragNDropEnabled = true;

		public ScrollableToolBox()
		{
			InitializeComponent();
			// OLE drag and drop needs a single-threaded apartment, so drops are accepted only when
			// the constructing thread is not MTA.
			this.toolBar.AllowDrop = Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private Panel panel_ToolBarScrool;
		private Button button_ScrollForward;
		private Button button_ScrollBackward;
		private Panel panel_тулбара;
		private SafeToolBar toolBar;
		private ImageList imageList;
		private Button button_All;
		private ToolTip toolTip;
		private System.ComponentModel.IContainer components;

		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScrollableToolBox));
			this.panel_ToolBarScrool = new System.Windows.Forms.Panel();
			this.button_ScrollForward = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.button_ScrollBackward = new System.Windows.Forms.Button();
			this.panel_тулбара = new System.Windows.Forms.Panel();
			this.button_All = new System.Windows.Forms.Button();
			this.toolBar = new global::MyMenu.SafeToolBar();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel_ToolBarScrool.SuspendLayout();
			this.panel_тулбара.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_ToolBarScrool
			// 
			this.panel_ToolBarScrool.Controls.Add(this.button_ScrollForward);
			this.panel_ToolBarScrool.Controls.Add(this.button_ScrollBackward);
			this.panel_ToolBarScrool.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_ToolBarScrool.Location = new System.Drawing.Point(264, 0);
			this.panel_ToolBarScrool.Name = "panel_ToolBarScrool";
			this.panel_ToolBarScrool.Size = new System.Drawing.Size(16, 25);
			this.panel_ToolBarScrool.TabIndex = 8;
			// 
			// button_ScrollForward
			// 
			this.button_ScrollForward.ImageIndex = 0;
			this.button_ScrollForward.ImageList = this.imageList;
			this.button_ScrollForward.Location = new System.Drawing.Point(0, 0);
			this.button_ScrollForward.Name = "button_ScrollForward";
			this.button_ScrollForward.Size = new System.Drawing.Size(14, 12);
			this.button_ScrollForward.TabIndex = 5;
			this.button_ScrollForward.Visible = false;
			this.button_ScrollForward.Click += new System.EventHandler(this.button_ScrollForward_Click);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "Down.png");
			this.imageList.Images.SetKeyName(3, "Down2.png");
			// 
			// button_ScrollBackward
			// 
			this.button_ScrollBackward.ImageIndex = 1;
			this.button_ScrollBackward.ImageList = this.imageList;
			this.button_ScrollBackward.Location = new System.Drawing.Point(0, 12);
			this.button_ScrollBackward.Name = "button_ScrollBackward";
			this.button_ScrollBackward.Size = new System.Drawing.Size(14, 12);
			this.button_ScrollBackward.TabIndex = 6;
			this.button_ScrollBackward.Visible = false;
			this.button_ScrollBackward.Click += new System.EventHandler(this.button_ScrollBackward_Click);
			// 
			// panel_тулбара
			// 
			this.panel_тулбара.BackColor = System.Drawing.SystemColors.Control;
			this.panel_тулбара.Controls.Add(this.button_All);
			this.panel_тулбара.Controls.Add(this.toolBar);
			this.panel_тулбара.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_тулбара.Location = new System.Drawing.Point(0, 0);
			this.panel_тулбара.Name = "panel_тулбара";
			this.panel_тулбара.Size = new System.Drawing.Size(264, 25);
			this.panel_тулбара.TabIndex = 9;
			// 
			// button_All
			// 
			this.button_All.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
			this.button_All.FlatAppearance.BorderSize = 0;
			this.button_All.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Window;
			this.button_All.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button_All.ImageIndex = 3;
			this.button_All.ImageList = this.imageList;
			this.button_All.Location = new System.Drawing.Point(0, 2);
			this.button_All.Name = "button_All";
			this.button_All.Size = new System.Drawing.Size(12, 20);
			this.button_All.TabIndex = 6;
			this.toolTip.SetToolTip(this.button_All, "Показывает список всех видов. Этот же список вы можете увидеть, нажав на правую " +
        "кнопку мыши на любом значке вида");
			this.button_All.UseVisualStyleBackColor = false;
			this.button_All.Click += new System.EventHandler(this.button_All_Click);
			// 
			// toolBar
			// 
			this.toolBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.Location = new System.Drawing.Point(16, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(267, 40);
			this.toolBar.TabIndex = 1;
			this.toolBar.Wrappable = false;
			this.toolBar.DragDrop += new System.Windows.Forms.DragEventHandler(this.toolBar_DragDrop);
			this.toolBar.DragEnter += new System.Windows.Forms.DragEventHandler(this.toolBar_DragEnter);
			this.toolBar.DragOver += new System.Windows.Forms.DragEventHandler(this.toolBar_DragOver);
			this.toolBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolBar_MouseDown);
			this.toolBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.toolBar_MouseMove);
			this.toolBar.Resize += new System.EventHandler(this.toolBar_Resize);
			// 
			// ScrollableToolBox
			// 
			this.Controls.Add(this.panel_тулбара);
			this.Controls.Add(this.panel_ToolBarScrool);
			this.Name = "ScrollableToolBox";
			this.Size = new System.Drawing.Size(280, 25);
			this.panel_ToolBarScrool.ResumeLayout(false);
			this.panel_тулбара.ResumeLayout(false);
			this.panel_тулбара.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Estimated widths used for scrolling, not the real rectangles: separator 4, drop-down
		/// ButtonSize.Width + 5, others Width + 1. With width 23 that gives 24 and 28.
		/// </summary>
		private int ширинаToolBarButton(ToolBarButton button)
		{
			switch (button.Style)
			{
				case ToolBarButtonStyle.Separator:
					return 4;
				case ToolBarButtonStyle.DropDownButton:
					return toolBar.ButtonSize.Width + 4 + 1;
				default:
					return toolBar.ButtonSize.Width + 1;
			}
		}

		/// <summary>
		/// Set while this code resizes the toolbar itself, so toolBar_Resize returns at once
		/// instead of resetting the scroll position.
		/// </summary>
		private bool мыМеняем = false;
		private int индексПервойКнопкиВТулбаре = 0;

		private void toolBar_Resize(object sender, EventArgs e)
		{
			if (this.мыМеняем) return;
		
			// проверим, нет ли в тулбаре хвоста, который хочет показаться:

			int ширинаТулбара = 0;
			foreach (ToolBarButton button in toolBar.Buttons)
				ширинаТулбара += ширинаToolBarButton(button);

			// Three buttons of 24 pixels sum to 72, which is less than a panel of 264, so both
			// scroll buttons stay hidden.
			button_ScrollBackward.Visible = 
				button_ScrollForward.Visible = ширинаТулбара > panel_тулбара.Size.Width;

			// Any outside resize scrolls back to the start; X = 16 leaves room for button_All on
			// the left.
			индексПервойКнопкиВТулбаре = 0;
			toolBar.Location = new System.Drawing.Point(16, 0);
			this.мыМеняем = true;
			toolBar.Size = panel_тулбара.Size;
			this.мыМеняем = false;
		}

		private void button_ScrollForward_Click(object sender, EventArgs e)
		{
			// Щелчок по кнопке "хвост тулбара направо" => сдвигаем тулбар влево
			if (индексПервойКнопкиВТулбаре + 1 >= toolBar.Buttons.Count) return;

			// Moving left and widening by the same width keeps the right edge fixed, so the hidden
			// tail comes into view. For example, X 16 and width 264 with a 24-pixel button become
			// X -8 and width 288. The guard above always keeps the last button in view.
			int ширинаСдвигаемойКнопки = ширинаToolBarButton(toolBar.Buttons[индексПервойКнопкиВТулбаре]);
			toolBar.Location = new System.Drawing.Point(
				toolBar.Location.X - ширинаСдвигаемойКнопки,
				toolBar.Location.Y);
			
			this.мыМеняем = true;
			toolBar.Size = new Size(
				toolBar.Size.Width + ширинаСдвигаемойКнопки,
				toolBar.Size.Height);
			this.мыМеняем = false;

			++индексПервойКнопкиВТулбаре;
		}

		private void button_ScrollBackward_Click(object sender, EventArgs e)
		{
			// Щелчок по кнопке "хвост тулбара налево" => сдвигаем тулбар вправо
			if (индексПервойКнопкиВТулбаре <= 0) return;

			// Decrement first so the width used is that of the button being brought back; n
			// forward and n backward clicks restore the start position.
			--индексПервойКнопкиВТулбаре;
			int ширинаСдвигаемойКнопки = ширинаToolBarButton(toolBar.Buttons[индексПервойКнопкиВТулбаре]);
			toolBar.Location = new System.Drawing.Point(
				toolBar.Location.X + ширинаСдвигаемойКнопки, toolBar.Location.Y);

			this.мыМеняем = true;
			toolBar.Size = new Size(
				toolBar.Size.Width - ширинаСдвигаемойКнопки,
				toolBar.Size.Height);
			this.мыМеняем = false;
		}

		public int найтиКнопкуПоКоординате_ScreenCoords(int x)
		{
			// Converts a screen X to toolbar client coordinates; Y plays no part in the search.
			return найтиКнопкуПоКоординате(toolBar.PointToClient(new Point(x, 0)).X, -1);
		}

		/// <summary>
		/// The first button from индексПервойКнопкиВТулбаре whose rectangle ends past X (the
		/// buttons' own rectangles: Mono's ToolBar lays a button with text at its own width, not at
		/// ButtonSize); returns defaultValue when X lies beyond the last button.
		/// </summary>
		private int найтиКнопкуПоКоординате(int X, int defaultValue = -1)
		{
			// Сначала вычислим, какой кнопке принадлежала эта координата
			for (int i = индексПервойКнопкиВТулбаре; i < toolBar.Buttons.Count; ++i)
			{
				if (toolBar.Buttons[i].Rectangle.Right > X)
				{
					return i;
				}
			}
			return defaultValue; // не задел ни одну из кнопок
		}

		private Point? mouseDownPoint;
		private void toolBar_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this.DragNDropEnabled)
				return;

			if (e.Button != MouseButtons.Left) return;
			if (!mouseDownPoint.HasValue) return;
			// Movement under 2 pixels on both axes still counts as a click, not a drag.
			if (Math.Abs(mouseDownPoint.Value.X - e.Location.X) < 2
				&& Math.Abs(mouseDownPoint.Value.Y - e.Location.Y) < 2) return;
			int i = найтиКнопкуПоКоординате(mouseDownPoint.Value.X, -1);
			// Cleared so one press starts at most one drag; the next drag needs a new MouseDown.
			mouseDownPoint = null;

			if (!commonUtils.Utils.InRange(i, toolBar.Buttons))
				return;
			if (toolBar.Buttons[i].Style == ToolBarButtonStyle.Separator)
				return;

			// The ToolBarButton object itself is the drag data, and the drag handlers read it back
			// by its type.
			toolBar.DoDragDrop(toolBar.Buttons[i], DragDropEffects.Move);
		}

		private void toolBar_DragEnter(object sender, DragEventArgs e)
		{
			if ((ToolBarButton) e.Data.GetData(typeof (ToolBarButton)) != null)
			{
				e.Effect = DragDropEffects.Move;
			}
		}

		private void toolBar_DragDrop(object sender, DragEventArgs e)
		{
			ToolBarButton button = (ToolBarButton) e.Data.GetData(typeof (ToolBarButton));
			if (button == null) return;

			int oldIndex = getOldIndex(button);
			// Count is the default, so a drop past the last button takes the append branch below.
			int newIndex = найтиКнопкуПоКоординате(toolBar.PointToClient(new Point(e.X, e.Y)).X, toolBar.Buttons.Count);

			// Separators split buttons into groups, and a drop may not cross one.
			if (проверитьНеБылоЛиСепаратора(oldIndex, newIndex))
			{
				return;
			}

			// Dropping past the last button appends it (taken off first if it is on the toolbar);
			// the event args carry the new index, then the old one.
			if (newIndex == toolBar.Buttons.Count)
			{
				toolBar.Buttons.Remove(button);
				toolBar.Buttons.Add(button);
				if (КнопкаПереставлена != null) КнопкаПереставлена.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, newIndex, oldIndex));
			}
			else
			{
				// After Remove, later indices shift down by one. So old 1 and new 3 puts the
				// button after the one that was hovered at index 3.
				toolBar.Buttons.Remove(button);
				toolBar.Buttons.Insert(newIndex, button);
				if (КнопкаПереставлена != null) КнопкаПереставлена.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
			}
		}

		/// <summary>
		/// Gives an old index to buttons dragged in from outside the toolbar, so the separator
		/// check has a starting point.
		/// </summary>
		public Func<ToolBarButton, int> GetIndexForChekNewItem;
		int getOldIndex(ToolBarButton кнопка)
		{
			int oldIndex = toolBar.Buttons.IndexOf(кнопка);
			if (oldIndex < 0)
			{
				return (GetIndexForChekNewItem != null)? GetIndexForChekNewItem(кнопка) : 0;
			}
			return oldIndex;
		}

		private void toolBar_DragOver(object sender, DragEventArgs e)
		{
			ToolBarButton button = (ToolBarButton)e.Data.GetData(typeof(ToolBarButton));
			if (button == null) return;

			int oldIndex = getOldIndex(button);
			int newIndex = найтиКнопкуПоКоординате(toolBar.PointToClient(new Point(e.X, e.Y)).X, toolBar.Buttons.Count);

			//запрет на перемещение новой кнопки на место сепаратора
			if (commonUtils.Utils.InRange(newIndex, toolBar.Buttons) && toolBar.Buttons[newIndex].Style == ToolBarButtonStyle.Separator)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			if (проверитьНеБылоЛиСепаратора(oldIndex, newIndex))
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// Leaves any effect already set; only a None effect becomes Move.
			if (e.Effect == DragDropEffects.None)
			{
				e.Effect = DragDropEffects.Move;
			}
		}

		/// <summary>
		/// Walks from the old index toward the new one, checking the old index but not the new one.
		/// Old 0, new 3 with a separator at 2 gives true. Equal indices give false, and
		/// out-of-range indices such as Count are skipped.
		/// </summary>
		private bool проверитьНеБылоЛиСепаратора(int старыйИндекс, int новыйИндекс)
		{
			// проверяем, нет ли сепаратора между двумя кнопками
			int j;
			for (j = старыйИндекс; j != новыйИндекс; )
			{
				if (commonUtils.Utils.InRange(j, toolBar.Buttons) && toolBar.Buttons[j].Style == ToolBarButtonStyle.Separator)
				{
					return true;
				}

				if (старыйИндекс < новыйИндекс)
					++j;
				else
					--j;
			}
			return false;
		}

		private void toolBar_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				mouseDownPoint = e.Location;
		}

		private void button_All_Click(object sender, EventArgs e)
		{
			// Shows the toolbar's own context menu under button_All, or nothing if none is set.
			ContextMenu m = toolBar.ContextMenu;
			if (m != null)
			{
				m.Show(button_All, new Point(0, button_All.Height), LeftRightAlignment.Right);
			}
		}
	}
}
