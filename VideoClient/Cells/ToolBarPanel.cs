using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cells
{
    /// <summary>
    /// The panel of buttons laid over a video cell. When Transparent, only the parts it was told to
    /// keep (the bounds of its controls, regions added by the host) are shown, so the video stays
    /// visible around the buttons.
    /// </summary>
    public class ToolBarPanel : Panel
    {
        /// <summary>
        /// How a region is combined with the kept area (the GDI codes).
        /// </summary>
        public enum RegionOperation
        {
            RGN_AND = 1,
            RGN_OR = 2,
            RGN_XOR = 3,
            RGN_DIFF = 4,
            RGN_COPY = 5,
        }

        private readonly Dictionary<IntPtr, Rectangle> controlsClipping = new Dictionary<IntPtr, Rectangle>();
        private Region keptRegion = new Region(Rectangle.Empty);
        private bool transparent;

        public bool Transparent
        {
            get { return transparent; }
            set
            {
                transparent = value;
                applyRegion();
            }
        }

        public void addClippingForControl(IntPtr hControl)
        {
            Control control = Control.FromHandle(hControl);
            if (control == null)
                return;
            controlsClipping[hControl] = control.Bounds;
            applyRegion();
        }

        public void removeClippingForControl(IntPtr hControl)
        {
            if (controlsClipping.Remove(hControl))
                applyRegion();
        }

        /// <summary>
        /// Combines the region (a handle of a System.Drawing.Region) with the kept area.
        /// </summary>
        public void clippingOpeartion(IntPtr region, RegionOperation operation)
        {
            using (Region r = Region.FromHrgn(region))
            {
                switch (operation)
                {
                    case RegionOperation.RGN_AND: keptRegion.Intersect(r); break;
                    case RegionOperation.RGN_OR: keptRegion.Union(r); break;
                    case RegionOperation.RGN_XOR: keptRegion.Xor(r); break;
                    case RegionOperation.RGN_DIFF: keptRegion.Exclude(r); break;
                    case RegionOperation.RGN_COPY:
                        keptRegion.Dispose();
                        keptRegion = r.Clone();
                        break;
                }
            }
            applyRegion();
        }

        private void applyRegion()
        {
            if (!transparent)
            {
                Region = null;
                return;
            }
            Region shown = keptRegion.Clone();
            foreach (Rectangle bounds in controlsClipping.Values)
                shown.Union(bounds);
            Region = shown;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                keptRegion.Dispose();
            base.Dispose(disposing);
        }
    }
}
