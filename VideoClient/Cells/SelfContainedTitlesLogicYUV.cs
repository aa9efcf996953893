/*
 * Paints icons, caption, time and date straight into the surface handed to Draw, then fills the
 * rest of the title strip with the title background colour. Draw acts only when captions are
 * enabled and there is caption text or at least one icon. It refreshes coordinates once, then
 * draws the four items in order, each skipped unless its invalidate or redraw flag is set. The
 * trailing fill starts after the last item drawn and runs only while the caption reminder flag,
 * raised by Invalidate together with the caption flag, is set.
 */
using System;
using System.Drawing;
using System.Linq;
using Codecs;
using DirectDrawUtils;
using Domination.Drawing;
using vi.VideoPanel;
using vi.VideoPanel.Titles;
using Surface=DirectDrawUtils.Surface;

namespace Cells
{
	public class SelfContainedTitlesLogicYUV : TitlesLogicBase, ISelfContainedTitlesLogic
	{
		/// <summary>
		/// Marks which drawn item the trailing background fill starts after; Draw begins at
		/// ПослеНазвания and advances it for time and date.
		/// </summary>
		private enum НачалоЗаполнения { СНачала, ПослеНазвания, ПослеВремени, ПослеДаты }

		protected bool CaptionReminderNeedInvalidate;

		public SelfContainedTitlesLogicYUV(TVideoCell cell, TitlesLogicContext context)
			: base(cell, context)
		{
		}

		public override TitlesLocationManager new_TitlesLocationManager()
		{
			return new SelfContainedTitlesLocationManager(cell, context,
				() => CaptionSurfaceRect,
				() => IconsSurfaceRect);
		}

		public override void Invalidate(bool icons = true, bool caption = true, bool time = true, bool date = true)
		{
			base.Invalidate(icons, caption, time, date);
			// The OR keeps a pending request, so Invalidate with caption false does not clear an
			// earlier true.
			CaptionReminderNeedInvalidate |= caption;
		}

		public void Draw(Surface surface)
		{
			var icons = cell.TitlesIcons;
			var c = cell.Caption;
			var t = cell.FTimeCaption;
			var d = cell.FDateCaption;
			if (NeedCaptionsOutput)
			{
				// Nothing is painted, time and date included, when there is neither caption text
				// nor an icon.
				if (!string.IsNullOrEmpty(c) ||
					icons.Any())
				{
					TitlesLocationManager.рассчитатьКоординатыНадписей(NeedTimeCaptionsOutput, NeedDateCaptionsOutput);

					DrawIcons(icons, surface);

					вывестиТитрыYUV(cell, c, surface);
					НачалоЗаполнения началоЗаполнения = НачалоЗаполнения.ПослеНазвания;

					if (NeedTimeCaptionsOutput && t != null)
					{
						вывестиВремяYUV(cell, t, surface);
						началоЗаполнения = НачалоЗаполнения.ПослеВремени;
					}
					if (NeedDateCaptionsOutput && d != null)
					{
						вывестиДатуYUV(cell, d, surface);
						началоЗаполнения = НачалоЗаполнения.ПослеДаты;
					}

					if (CaptionReminderNeedInvalidate)
					{
						вывестиЗаполнения(cell, началоЗаполнения, surface);
						CaptionReminderNeedInvalidate = false;
					}

					// Throws after drawing once createServiceCellSurfaceErrorCounter exceeds the
					// panel's MaxSurfaceErrors; this class does not change that counter itself.
					if (cell.createServiceCellSurfaceErrorCounter > cell.ParentPanel.MaxSurfaceErrors)
					{
						throw new Exception("Множественные ошибки при выводе титров.");
					}
				}
			}
		}
		public int CaptionSurfaceRect_Height
		{
			get { return CaptionSurfaceRect.Height; }
			set { CaptionSurfaceRect.Height = value; }
		}

		/// <summary>
		/// Fills the gap from the caption's right edge to the time's left edge over titleBounds'
		/// vertical span, so caption Right=200, time X=260 and span 2..22 fill (200,2)-(260,22). It
		/// is skipped when the caption ends at or before titleBounds.X or reaches the time start.
		/// </summary>
		private void вывестиЗаполнениеМеждуНазваниемИВременем(TVideoCell cell, Rectangle titleBounds, Surface surface)
		{
			if (TitlesLocationManager.КоординатыТитров.Right <= titleBounds.X) return;
			if (TitlesLocationManager.КоординатыТитров.Right >= TitlesLocationManager.КоординатыВремени.X) return;

			Rectangle drawBounds = Rectangle.FromLTRB(
				TitlesLocationManager.КоординатыТитров.Right,
				titleBounds.Top,
				TitlesLocationManager.КоординатыВремени.Left,
				titleBounds.Bottom);

			try
			{
				surface.ColorFill(drawBounds, TitleBackColor);
			}
			catch (Exception e)
			{
			}
		}

		private void вывестиЗаполнения(TVideoCell cell, НачалоЗаполнения началоЗаполнения, Surface surface)
		{
			// The fill strip is the deflateRect(bounds, 2) result with its height set to the
			// caption surface height.
			Rectangle borderBounds = TVideoPanel.deflateRect(cell.GetCurrentBounds(), 2);
			int timeBottom = CaptionSurfaceRect.Height;
			borderBounds.Height = timeBottom;

			if (NeedTimeCaptionsOutput && NeedTimeCaptionsOutput)
			{
				вывестиЗаполнениеМеждуНазваниемИВременем(cell, borderBounds, surface);
			}

			int fillStart = 0;
			switch (началоЗаполнения)
			{
				case НачалоЗаполнения.ПослеНазвания:
					fillStart = TitlesLocationManager.КоординатыТитров.Right;
					break;
				case НачалоЗаполнения.ПослеВремени:
					fillStart = TitlesLocationManager.КоординатыВремени.Right;
					break;
				case НачалоЗаполнения.ПослеДаты:
					fillStart = TitlesLocationManager.КоординатыДаты.Right;
					break;
			}

			// A date ending at x=500 inside a border ending at 700 fills x 500..700, timeBottom
			// high; a start of 0 or less, or exactly at the border's right edge, fills nothing.
			if (fillStart <= 0 || fillStart == borderBounds.Right)
			{
				return;
			}

			Rectangle drawBounds = new Rectangle(fillStart, borderBounds.Y, borderBounds.Right - fillStart, timeBottom);

			try
			{
				surface.ColorFill(drawBounds, TitleBackColor);
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// On a blit error the icons surface is freed and IconsNeedInvalidate stays set, so the
		/// next Draw prepares and blits again.
		/// </summary>
		private void DrawIcons(TitlesIcons icons, Surface surface)
		{
			if (!IconsNeedInvalidate && !RedrawIconsSurface)
				return;

			PrepareIconsSurface(context.SelfContainedTitlesFont, TitleBackColor, TitleColor, icons,
				ПересчитатьКоординатыТитровИВремени);

			if (IconsSurface == null)
				return;

			Rectangle bounds = TitlesLocationManager.IconsCoords;
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;

			int heightCorrected = IconsSurfaceRect.Height;
			try
			{
				surface.Draw(bounds, IconsSurface, new Rectangle(0, 0, bounds.Width, heightCorrected), false);
				IconsNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_CaptionYUVSurface();
				FreeIconsSurface();
			}
		}

		private void вывестиТитрыYUV(TVideoCell cell, string caption, Surface surface)
		{
			if (!CaptionNeedInvalidate && !RedrawCaptionSurface)
				return;

			// Recording state and Detector equal to 2 feed the caption rendering, so changes to
			// them show only after a caption invalidation or redraw request.
			prepareCaptionSurface(context.SelfContainedTitlesFont, TitleBackColor, TitleColor, caption,
				ПересчитатьКоординатыТитровИВремени, cell.Recorded, cell.Detector == 2, true);

			if (CaptionSurface == null)
				return;

			Rectangle bounds = TitlesLocationManager.КоординатыТитров;
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;

			// The source is the surface's top-left block, bounds.Width wide and
			// CaptionSurfaceRect.Height tall.
			int heightCorrected = CaptionSurfaceRect.Height;
			try
			{
				surface.Draw(bounds,
					CaptionSurface,
					new Rectangle(0, 0, bounds.Width, heightCorrected),
					false);
				CaptionNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_CaptionYUVSurface();
				FreeCaptionSurface();
			}
		}
		private void вывестиВремяYUV(TVideoCell cell, string time, Surface surface)
		{
			if (!TimeCaptionNeedInvalidate && !RedrawTimeSurface)
				return;

			prepareTimeSurface(context.SelfContainedTitlesFont, TitleBackColor, TitleColor, time, true);

			if (TimeCaptionSurface == null)
				return;

			Rectangle bounds = TitlesLocationManager.КоординатыВремени;
			// Only width is checked here, and the source height comes from the caption rect rather
			// than from the time surface's own.
			if (bounds.Width <= 0)
				return;

			int heightCorrected = CaptionSurfaceRect.Height;
			try
			{
				surface.Draw(bounds,
					TimeCaptionSurface,
					new Rectangle(0, 0, bounds.Width, heightCorrected),
					false);
				TimeCaptionNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_TimeYUVSurface();
				FreeTimeSurface();
			}
		}
		/// <summary>
		/// Same pattern as time, with the date statistic counter and FreeDateSurface on a failed
		/// blit.
		/// </summary>
		private void вывестиДатуYUV(TVideoCell cell, String date, Surface surface)
		{
			if (!DateCaptionNeedInvalidate && !RedrawDateSurface)
				return;

			prepareDateSurface(context.SelfContainedTitlesFont, TitleBackColor, TitleColor, date, true);

			if (DateCaptionSurface == null)
				return;

			Rectangle bounds = TitlesLocationManager.КоординатыДаты;
			if (bounds.Width <= 0)
				return;

			int heightCorrected = CaptionSurfaceRect.Height;
			try
			{
				surface.Draw(bounds,
					DateCaptionSurface,
					new Rectangle(0, 0, bounds.Width, heightCorrected),
					false);
				DateCaptionNeedInvalidate = false;
			}
			catch (Exception e)
			{
				context.Statistic.OnBlitError_DateYUVSurface();
				FreeDateSurface();
			}
		}
	}
}
