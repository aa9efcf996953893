/*
 * Shows a tree inside a ListViewEx. Each row is a TreeListViewItem, and a hierarchy of
 * TreeListViewItemCollection objects holds the logical nodes. Expanding a node inserts its
 * children into the flat ListView item list, and collapsing removes them. A left click on the node
 * symbol toggles expansion. DrawItem draws the dotted connector lines and the plus/minus box, then
 * stores the indent width on the item so the first column's text width can be reduced. The dotted
 * pen exists only while the window handle does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace ListViewEx
{
	public class TreeListView : ListViewEx
	{
		protected Pen punktir;
		public TreeListView()
		{
		}
		
		/// <summary>
		/// Get or Set if Subitems of failry list should inherit (from Root Item) 
		/// main formatting for the whole row ie.. ListItem.Style
		/// </summary>
		public bool UseItemStyleForSubItems { get; set; }

		public IComparer Comparer { get; set; }
		
		
        //  Расширьте все узлы за раз
        public void ExpandAll()
		{
			// Traverses the logical tree in pre-order, parent before children. Each parent's rows
			// are therefore inserted before its children expand below it.
			foreachItem((TreeListViewItemCollection)Items, item =>
			                   {
			                   	item.Expand();
			                   });
		}
		/// <summary>
		/// Finds the first node whose Tag is the same reference as obj, searching depth-first.
		/// Nothing happens if there is no such node.
		/// </summary>
		public void UpdateChildrens(object obj)
		{
			TreeListViewItem item = findRecursive(obj, (TreeListViewItemCollection)Items);
			if (item != null)
				item.UpdateChildrens(this);
		}

		/// <summary>
		/// Resyncs every node, collapsed ones included, with its Instance, then repaints.
		/// </summary>
		public void UpdateChildrens()
		{
			foreachItem((TreeListViewItemCollection)Items, item =>
			                   {
			                   	item.UpdateChildrens(this);
			                   });
			Invalidate();
		}

		/// <summary>
		/// Walks NodesList, the logical children, rather than visible rows, so hidden descendants
		/// are visited too.
		/// </summary>
		private void foreachItem(TreeListViewItemCollection nodes, Action<TreeListViewItem> action)
		{
			if (nodes == null)
				return;
			foreach (TreeListViewItem item in nodes.NodesList)
			{
				if (item == null) continue;
				action(item);
				foreachItem(item.Nodes, action); 
			}
		}

		private TreeListViewItem findRecursive(object obj, TreeListViewItemCollection nodes)
		{
			if (nodes == null) return null;
			TreeListViewItem item = null;

			foreach (TreeListViewItem node in nodes.NodesList)
			{
				if (node == null) continue;
				if (node.Tag == obj)
					item = node;
				else
					item = findRecursive(obj, node.Nodes);

				if (item != null) break;
			}

			return item;
		}

		protected override IListViewExItemCollection new_ItemCollection(ListView.ListViewItemCollection base_Items)
		{
			return new TreeListViewItemCollection(this, base_Items, 0, null);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				checkNodeSymbolClick(e.X, e.Y);

			base.OnMouseDown(e);
		}

		private void checkNodeSymbolClick(int x, int y)
		{
			// The symbol box is a square of row height, shifted right by one square per depth
			// level and shrunk by a quarter on each side. For example, height 16 and Indent 2 give
			// an 8x8 box starting 36 px from the item's left edge.
			TreeListViewItem item = (TreeListViewItem)GetItemAt(x, y);
			if (item == null)
				return;

			Rectangle rc = item.GetBounds(ItemBoundsPortion.ItemOnly);
			rc.Width = rc.Height;
			rc.Offset(item.ParentItemCollection.Indent * rc.Height, 0);
			int inflate = rc.Height / 4;
			rc.Inflate(-inflate, -inflate);

			if (rc.Contains(x, y))
			{
				if (item.Expanded)
					item.Collapse();
				else
					item.Expand();
			}

		}

		/// <summary>
		/// IndentPixels is set only in DrawItem, so before the first paint nothing is subtracted.
		/// </summary>
		protected override int GetColumnTextFieldWidth(ListViewExItem item, int subItemIndex)
		{
			int width = base.GetColumnTextFieldWidth(item, subItemIndex);
			if (subItemIndex == 0)
				width -= ((TreeListViewItem)item).IndentPixels;

			return width;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// DrawItem uses this pen, so it must exist before the first paint; it is recreated
			// whenever the handle is recreated.
			punktir = new Pen(SystemColors.ControlDark);
			punktir.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
		}
		protected override void OnHandleDestroyed(EventArgs e)
		{
			punktir.Dispose();
			base.OnHandleDestroyed(e);
		}

		protected override void DrawItem(Graphics g, ListViewItem lvi, Rectangle rcCel)
		{
			TreeListViewItem item = (TreeListViewItem)lvi;
			int indentPixels = drawTreeNodeSymbol(g, item, rcCel);

			// The cell passed on for text starts after the tree graphics.
			rcCel.X += indentPixels;
			rcCel.Width -= indentPixels;

			item.IndentPixels = indentPixels;

			DrawItemInternal(g, lvi, rcCel, indentPixels);
		}

		private int drawTreeNodeSymbol(Graphics g, TreeListViewItem item, Rectangle rcCel)
		{
			// Depth is the level of the collection holding the item; top-level items have 0 and
			// get no ancestor columns.
			int depth = item.ParentItemCollection.Indent;
			Rectangle rc = new Rectangle(rcCel.X + 2, rcCel.Y, rcCel.Height, rcCel.Height);

			// When the symbol area is scrolled off to the left, drawing is skipped, but the full
			// indent width is still returned.
			if (rc.Right > 0)
			{
				// Even sizes make the half-width and half-height midpoints fall on whole pixels.
				if (rc.Height % 2 != 0) rc.Height -= 1;
				if (rc.Width % 2 != 0) rc.Width -= 1;

				int middle_x = rc.Left + rc.Width/2;
				// One column is drawn per ancestor level. A vertical line continues unless the
				// ancestor at that level is last among its siblings, in which case no later
				// sibling needs the line.
				for (int i = 0; i < depth; i++)
				{
					TreeListViewItem drawVert = item.FindParentWithIndent(i);
					if (drawVert == null || drawVert.LastInBranch == false)
						g.DrawLine(punktir, middle_x, rc.Top, middle_x, rc.Bottom);
					rc.Offset(rcCel.Height, 0);
					middle_x = rc.Left + rc.Width/2;
				}

				int middle_y = rc.Top + rc.Height/2;

				if (item.Nodes != null && item.Nodes.Count > 0)
				{
					// The box margin is 3 px for short rows, otherwise a quarter of the height
					// plus 1; for example, height 20 gives 6.
					int margin = rcCel.Height < 16 ? 3 : rcCel.Height/4 + 1;
					// Index is the row position in the ListView, so only the very first row gets
					// no line above its box.
					if (item.Index != 0)
						g.DrawLine(punktir, middle_x, rc.Top, middle_x, rc.Top + margin);
					if (item.LastInBranch == false)
						g.DrawLine(punktir, middle_x, rc.Bottom - margin, middle_x, rc.Bottom);
					g.DrawLine(punktir, rc.Right - margin, middle_y, rc.Right + 2, middle_y);
					rc.Inflate(-margin, -margin);
					g.DrawRectangle(SystemPens.ControlDark, rc);
			
					rc.Inflate(-2, -2);
					g.DrawLine(
						SystemPens.WindowText, 
						rc.Left, 
						middle_y,
						rc.Right, 
						middle_y);
					if (!item.Expanded)
						g.DrawLine(
							SystemPens.WindowText, 
							middle_x, 
							rc.Top, 
							middle_x, 
							rc.Bottom);
				}
				else
				{
					g.FillRectangle(SystemBrushes.Window, rc);
					// Leaf connectors start at the middle for the first row and stop at the middle
					// for the last sibling, forming an L shape.
					int drawVert_y1 = item.Index == 0 ? middle_y : rc.Top;
					int drawVert_y2 = item.LastInBranch ? middle_y : rc.Bottom;
					g.DrawLine(punktir, middle_x, drawVert_y1, middle_x, drawVert_y2);
					g.DrawLine(punktir, middle_x + 1, middle_y, rc.Right + 2, middle_y);
				}
			}

			// The indent is one row-height square per level plus one for the symbol, plus 4 px;
			// for example, height 16 and depth 2 give 52.
			return rcCel.Height*(depth + 1) + 4;
		}
	}
}
