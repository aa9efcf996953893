/*
 * Paints the no-signal banner and the frame-on-demand mark for a YUV cell surface; Draw_Rec and
 * Draw_Titles_Time_Date stay the inherited no-ops. Both overrides are explicit IOverlayTitlesLogic
 * implementations, so only calls made through the interface reach them, while calls on the class
 * type reach the stub's methods.
 */
using System;
using System.Drawing;
using DirectDrawUtils;
using vi.VideoPanel;
using Surface=DirectDrawUtils.Surface;

namespace Cells
{
	public class OverlayTitlesLogicYUV : OverlayTitlesLogicStub, IOverlayTitlesLogic
	{
		private readonly TVideoCell cell;
		private readonly TitlesLogicContext context;
		private readonly MessageBlinkLogic noSignalBlinkLogic;

		public OverlayTitlesLogicYUV(TVideoCell cell, TitlesLogicContext context, MessageBlinkLogic noSignalBlinkLogic)
		{
			this.cell = cell;
			this.context = context;
			this.noSignalBlinkLogic = noSignalBlinkLogic;
		}

		bool IOverlayTitlesLogic.Draw_NoSignal()
		{
			if (!cell.ParentPanel.ShowNoSignalBanner)
			{
				return false;
			}
			if (cell.Detector == 2 && !cell.NoSignalShown && noSignalBlinkLogic.ShowMessage)
			{
				// Width is the frame width divided by 1.1 and height keeps NoSignalSurfaceRect's
				// aspect, centred from the frame's (0,0); a 704×576 frame with a 200×50 source
				// gives 640×160 at (32,208).
				int left = (int)(cell.DDSFrameRect.Width / 1.1f);
				int top = (int)((float)left / (float)context.NoSignalSurfaceRect.Width * context.NoSignalSurfaceRect.Height);
				Rectangle noSignalBanner = new Rectangle(
					(cell.DDSFrameRect.Width / 2) - (left / 2),
					(cell.DDSFrameRect.Height / 2) - (top / 2),
					left,
					top);
				try
				{
					cell.DDS.Draw(noSignalBanner, context.NoSignalSurfaceYUV.Value, context.NoSignalSurfaceRect, false);
				}
				catch (Exception e)
				{
					context.Statistic.OnBlitError_NoSignalSurface();
				}
				cell.NoSignalShown = true;
				return true;
			}
			return false;
		}

		void IOverlayTitlesLogic.Draw_FrameOnDemand()
		{
			int ratio = cell.RatioX * 2;
			int x1, y1, y2;
			int l = cell.DDSFrameRect.Right - (10) * (cell.RatioX);
			int t = cell.DDSFrameRect.Top + (6) * (cell.RatioY);
			x1 = l;
			y1 = t;
			y2 = cell.DDSFrameRect.Top + (16) * (cell.RatioY);
			int r = cell.DDSFrameRect.Right - (6) * (cell.RatioX);
			int x1_2 = r;
			int y1_2 = y1;
			int y2_2 = y2;
			// Same bar geometry as the RGB overlay, drawn only when the DDS surface reports IsYUV.
			if (cell.DDS.IsYUV)
			{
				cell.DDS.DrawVertLineOnYUV12(Color.Red, ratio, x1, y1, y2);
				cell.DDS.DrawVertLineOnYUV12(Color.Red, ratio, x1_2, y1_2, y2_2);
			}
		}
	}
}
