/*
 * Adapts a video cell's toolbar to ICellToolBar, giving outside callers its window handle, its
 * transparency, and control over its clipping by control handle or region handle. Clipping changes
 * and transparency writes are marshalled to the toolbar's thread with a blocking Invoke. Each one
 * re-enters the same method, so the second call takes the direct branch. Added regions are
 * combined with RGN_OR, and removed ones with RGN_DIFF.
 */
using System;

namespace Domination.View
{
    public class CellToolBar : ICellToolBar
    {
        private Cells.TVideoCell cell;

        public CellToolBar(Cells.TVideoCell cell)
        {
            this.cell = cell;
        }

        #region ICellToolBar Members

        IntPtr ICellToolBar.Handle
        {
            // Read on the calling thread without marshalling.
            get { return cell.ToolBar.Handle; }
        }

        /// <summary>
        /// This property reads the toolbar directly on the calling thread; writes are marshalled to
        /// the toolbar's thread like the clipping members below.
        /// </summary>
        bool ICellToolBar.Transparent
        {
            get
            {
                return cell.ToolBar.Transparent;
            }
            set
            {
                setICellToolBar_Transparent(value);
            }
        }
        private delegate void setICellToolBar_TransparentInvoke(bool value);

        /// <summary>
        /// Invoke blocks until the UI thread has applied the value, so a read right after the set
        /// sees it.
        /// </summary>
        private void setICellToolBar_Transparent(bool value)
        {
            if (cell.ToolBar.InvokeRequired)
            {
                cell.ToolBar.Invoke(new setICellToolBar_TransparentInvoke(setICellToolBar_Transparent), value);
            }
            else
            {
                cell.ToolBar.Transparent = value;
            }
        }

        private delegate void addClippingForControlInvoke(IntPtr hControl);
        void ICellToolBar.addClippingForControl(IntPtr hControl)
        {
            if (cell.ToolBar.InvokeRequired)
            {
                // The delegate targets the interface method through a cast, because an explicit
                // interface implementation cannot be named directly.
                cell.ToolBar.Invoke(new addClippingForControlInvoke(((this) as ICellToolBar).addClippingForControl), hControl);
            }
            else
            {
                cell.ToolBar.addClippingForControl(hControl);
            }
        }

        private delegate void addClippingRegionInvoke(IntPtr region);
        void ICellToolBar.addClippingRegion(IntPtr region)
        {
            if (cell.ToolBar.InvokeRequired)
            {
                cell.ToolBar.Invoke(new addClippingRegionInvoke(((this) as ICellToolBar).addClippingRegion), region);
            }
            else
            {
                cell.ToolBar.clippingOpeartion(region, Cells.ToolBarPanel.RegionOperation.RGN_OR);
            }
        }

        private delegate void removeClippingForControlInvoke(IntPtr hControl);
        void ICellToolBar.removeClippingForControl(IntPtr hControl)
        {
            if (cell.ToolBar.InvokeRequired)
            {
                cell.ToolBar.Invoke(new removeClippingForControlInvoke(((this) as ICellToolBar).removeClippingForControl), hControl);
            }
            else
            {
                // Only the two removal methods invalidate the cell after changing the clipping,
                // which queues a repaint of the whole cell; the additions do not.
                cell.ToolBar.removeClippingForControl(hControl);
                cell.Invalidate();
            }
        }

        private delegate void removeClippingRegionInvoke(IntPtr region);
        void ICellToolBar.removeClippingRegion(IntPtr region)
        {
            if (cell.ToolBar.InvokeRequired)
            {
                cell.ToolBar.Invoke(new removeClippingRegionInvoke(((this) as ICellToolBar).removeClippingRegion), region);
            }
            else
            {
                cell.ToolBar.clippingOpeartion(region, Cells.ToolBarPanel.RegionOperation.RGN_DIFF);
                cell.Invalidate();
            }
        }
        #endregion

    }
}
