/*
 * Implements ЗаписьAVI.IVideopanelService by forwarding every property, method and event accessor
 * straight to the wrapped IVideoPanel, so ЗаписьAVI can drive a video panel through its own nested
 * interface while keeping no state beyond the panel reference.
 */
using Domination.VideoOutput;
using System;
using System.Drawing;

namespace ExportPanel.ExportPanel.Logic
{
    public class VideopanelServiceAdapter : ЗаписьAVI.IVideopanelService
    {
        readonly IVideoPanel videoPanel;

        public VideopanelServiceAdapter(IVideoPanel videoPanel)
        {
            this.videoPanel = videoPanel;
        }

        public bool EnableWaiting
        {
            get { return videoPanel.EnableWaiting; }
            set { videoPanel.EnableWaiting = value; }
        }

        public bool UseSystemMemory
        {
            get { return videoPanel.UseSystemMemory; }
            set { videoPanel.UseSystemMemory = value; }
        }

        public long VirtualSurfaceTime
        {
            get { return videoPanel.VirtualSurfaceTime; }
        }

        public void createVirtualSurface(bool forServer, Size resolution)
        {
            videoPanel.createVirtualSurface(forServer, resolution);
        }

        /// <summary>
        /// Handlers are attached to and removed from the panel's own event, so removal must pass
        /// the same delegate that was added; the adapter keeps no handler list of its own.
        /// </summary>
        public event Action<IntPtr, int> VirtualSurfaceInvalidated
        {
            add { videoPanel.VirtualSurfaceInvalidated += value; }
            remove { videoPanel.VirtualSurfaceInvalidated -= value; }
        }

        public void ResetVirtualSurfaceTime()
        {
            videoPanel.ResetVirtualSurfaceTime();
        }

        public void destroyVirtualSurface()
        {
            videoPanel.destroyVirtualSurface();
        }
    }
}
