/*
 * Paints overlay decorations onto the cell's DDS surface in RGB mode: the no-signal banner, the
 * recording marker, a two-bar frame-on-demand mark, and caption, time and date text. None of the
 * public draw methods paints while UseYUV is set. Each text method prepares its surface, refreshes
 * the location manager's coordinates for the current time/date flags, and blits only into a
 * non-empty rectangle. Blit failures are reported to context.Statistic instead of propagating.
 */
using System;
using System.Drawing;
using DirectDrawUtils;
using vi.VideoPanel.Titles;
using Surface=DirectDrawUtils.Surface;

namespace Cells
{
	public class OverlayTitlesLogicRGB : TitlesLogicBase, IOverlayTitlesLogic
	{
		public OverlayTitlesLogicRGB(TVideoCell cell, TitlesLogicContext context)
			: base(cell, context)
		{
		}

		/// <summary>
		/// The caption rect is read through a lambda, so the manager sees its value at calculation
		/// time rather than now; the icons rect handed over is always empty.
		/// </summary>
		public override TitlesLocationManager new_TitlesLocationManager()
		{
			return new OverlayTitlesLocationManager(cell, context,
				() => CaptionSurfaceRect,
				() => Rectangle.Empty);
		}

		/// <summary>
		/// Returns true only when it sets NoSignalShown, which needs Detector equal to 2 and the
		/// banner not yet shown; a banner rect with zero width or height returns false without
		/// drawing.
		/// </summary>
		public bool Draw_NoSignal()
		{
			if (!UseYUV && cell.Detector == 2 && !cell.NoSignalShown)
			{
				TitlesLocationManager.рассчитатьКоординатыНадписей(
					context.TitlesSettings.NeedTimeCaptionsOutput,
					context.TitlesSettings.NeedDateCaptionsOutput);

				Rectangle bounds = TitlesLocationManager.КоординатыНетВидеоСигнала;

				if (bounds.Width == 0 || bounds.Height == 0)
				{
					return false;
				}

				try
				{
					cell.DDS.Draw(bounds, context.NoSignalSurface, context.NoSignalSurfaceRect, true);
				}
				catch (Exception e)
				{
					context.Statistic.OnBlitError_NoSignalSurface();
				}
				// Set even after a failed blit, so later calls skip the banner until NoSignalShown
				// is cleared.
				cell.NoSignalShown = true;
				return true;
			}
			return false;
		}

		public void Draw_Rec()
		{
			if (cell.Recorded && !UseYUV)
			{
				// Fixed origin (180,130) and half the RecSurfaceRect extent, all scaled by the
				// ratios; RatioX=RatioY=2 with RecSurfaceRect ending at (100,40) gives (360,260)
				// sized 100×40.
				Rectangle bounds = new Rectangle();
				bounds.X = (180) * (cell.RatioX);
				bounds.Y = (130) * (cell.RatioY);
				bounds.Width = (context.RecSurfaceRect.Right / 2) * (cell.RatioX);
				bounds.Height = (context.RecSurfaceRect.Bottom / 2) * (cell.RatioY);

				try
				{
					cell.DDS.Draw(bounds, context.RecSurface, context.RecSurfaceRect, true);
				}
				catch (Exception e)
				{
					context.Statistic.OnBlitError_RecSurface();
				}
			}
		}

		public void Draw_FrameOnDemand()
		{
			// Two red vertical bars at Right-10·RatioX and Right-6·RatioX, running from
			// Top+6·RatioY to Top+16·RatioY, with pen width 2·RatioX; with both ratios 1,
			// Right=320 and Top=0 they sit at x=310 and x=314, y 6..16.
			int ratio = cell.RatioX * 2;
			int x1, x2, y1, y2;
			int l = cell.DDSFrameRect.Right - (10) * (cell.RatioX);
			int t = cell.DDSFrameRect.Top + (6) * (cell.RatioY);
			x1 = l;
			y1 = t;
			x2 = l;
			y2 = cell.DDSFrameRect.Top + (16) * (cell.RatioY);
			int r = cell.DDSFrameRect.Right - (6) * (cell.RatioX);
			int x1_2 = r;
			int y1_2 = y1;
			int x2_2 = r;
			int y2_2 = y2;

			if (!UseYUV)
			{
				cell.DDS.ForeColor = Color.Red;
				cell.DDS.DrawWidth = ratio;
				cell.DDS.DrawLine(x1, y1, x2, y2);
				cell.DDS.DrawLine(x1_2, y1_2, x2_2, y2_2);
			}
		}

		public void Draw_Titles_Time_Date()
		{
			if (UseYUV)
				return;
			if (cell.SurfaceIsYUV)
				return;

			if (cell.TitlesDock == Domination.VideoOutput.ПоложениеТитровType.Без_титров)
				return;

			string caption = cell.Caption;
			string timeCaption = cell.FTimeCaption;
			string dateCaption = cell.FDateCaption;

			// Each text is drawn independently when its flag is set and its string is non-null; an
			// empty string is still drawn.
			if (NeedCaptionsOutput && caption != null)
				ВывестиТитрыRGB(caption);
			if (NeedTimeCaptionsOutput && timeCaption != null)
				ВывестиВремяRGB(timeCaption);
			if (NeedDateCaptionsOutput && dateCaption != null)
				ВывестиДатуRGB(dateCaption);
		}

		private void ВывестиТитрыRGB(string caption)
		{
			prepareCaptionSurface(context.OverlayTitlesFont, context.TextColorKey, TitleColor, caption,
								  new Action(ПересчитатьКоординатыТитровИВремени), false, false, false);

			TitlesLocationManager.рассчитатьКоординатыНадписей(NeedTimeCaptionsOutput, NeedDateCaptionsOutput);

			Rectangle bounds = TitlesLocationManager.КоординатыТитров;
			if (bounds.Width == 0 || bounds.Height == 0)
			{
				return;
			}

			try
			{
				cell.DDS.Draw(bounds, CaptionSurface, CaptionSurfaceRect, true);
				// Cleared only after a successful blit, so a failure leaves CaptionNeedInvalidate
				// set.
				CaptionNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_CaptionRGBSurface();
			}
		}

		private void ВывестиВремяRGB(string time)
		{
			prepareTimeSurface(context.OverlayTitlesFont, context.TextColorKey, TitleColor, time, false);

			TitlesLocationManager.рассчитатьКоординатыНадписей(NeedTimeCaptionsOutput, NeedDateCaptionsOutput);

			Rectangle bounds = TitlesLocationManager.КоординатыВремени;
			if (bounds.Width == 0 || bounds.Height == 0)
			{
				return;
			}
			try
			{
				// The source area is the context's fixed MaxTimeCaptionSurfaceRect, not a rect
				// sized to this string.
				cell.DDS.Draw(bounds, TimeCaptionSurface, context.MaxTimeCaptionSurfaceRect, true);
				TimeCaptionNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_TimeRGBSurface();
			}
		}
		private void ВывестиДатуRGB(string date)
		{
			prepareDateSurface(context.OverlayTitlesFont, context.TextColorKey, TitleColor, date, false);

			TitlesLocationManager.рассчитатьКоординатыНадписей(NeedTimeCaptionsOutput, NeedDateCaptionsOutput);

			Rectangle bounds = TitlesLocationManager.КоординатыДаты;
			if (bounds.Width == 0 || bounds.Height == 0)
			{
				return;
			}
			try
			{
				cell.DDS.Draw(bounds, DateCaptionSurface, context.MaxDateCaptionSurfaceRect, true);
				DateCaptionNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_DateRGBSurface();
			}
		}
	}
}
