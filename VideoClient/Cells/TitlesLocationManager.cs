/*
 * Computes and caches screen rectangles for a cell's icons, caption, time and date. Each getter
 * computes lazily through an abstract method and caches the result until a reset. They chain:
 * caption uses the icon rect, time uses caption, and date uses both, so one read can trigger
 * several calculations. рассчитатьКоординатыНадписей resets every cache only when the time/date
 * flags differ from those last stored, while ПересчитатьКоординатыТитровИВремени resets
 * unconditionally. Surface sizes are read through delegates, so subclasses see the owner's current
 * rects.
 */
using System;
using System.Drawing;
using vi.VideoPanel.Titles;

namespace Cells
{
	public abstract class TitlesLocationManager
	{
		protected readonly TVideoCell cell;
		protected readonly TitlesLogicContext Context;

		private readonly Func<Rectangle> getCaptionSurfaceRect;
		private readonly Func<Rectangle> getIconsSurfaceRect;
		private Rectangle iconsCoords;
		private bool isIconsCoordsCalculated;

		private bool координатыТитровРасчитаны;
		private Rectangle координатыТитров;
		private bool координатыВремениРасчитаны;
		private Rectangle координатыВремени;
		private bool координатыДатыРасчитаны;
		private Rectangle координатыДаты;

		/// <summary>
		/// The last time/date flags applied start false, as do the caches' calculated flags, so a
		/// first call with both false needs no reset.
		/// </summary>
		protected bool рассчитаные_выводитьВремя;
		protected bool рассчитаные_выводитьДату;

		public abstract Rectangle КоординатыНетВидеоСигнала { get; }
		protected abstract Rectangle CalculateIconsCoords(TitlesIcons icons);
		protected abstract Rectangle рассчитатьКоординатыТитров(Rectangle iconsCoords);
		protected abstract Rectangle рассчитатьКоординатыВремени(Rectangle координатыТитров);
		protected abstract Rectangle рассчитатьКоординатыДаты(Rectangle координатыТитров, Rectangle координатыВремени);

		protected TVideoPanel ParentPanel
		{
			get { return cell.ParentPanel; }
		}
		protected Domination.VideoOutput.ПоложениеТитровType TitlesDock
		{
			get { return cell.TitlesDock; }
		}
		protected int RatioX
		{
			get { return cell.RatioX; }
		}
		protected int RatioY
		{
			get { return cell.RatioY; }
		}
		protected Rectangle CaptionSurfaceRect
		{
			get { return getCaptionSurfaceRect(); }
		}
		protected Rectangle IconsSurfaceRect
		{
			get { return getIconsSurfaceRect(); }
		}


		protected TitlesLocationManager(TVideoCell cell, TitlesLogicContext context,
			Func<Rectangle> getCaptionSurfaceRect,
			Func<Rectangle> getIconsSurfaceRect)
		{
			this.cell = cell;
			this.getCaptionSurfaceRect = getCaptionSurfaceRect;
			this.getIconsSurfaceRect = getIconsSurfaceRect;
			Context = context;
		}


		public Rectangle IconsCoords
		{
			get
			{
				if (!isIconsCoordsCalculated)
				{
					// Icons are read from the cell at calculation time, so icon changes show only
					// after a reset.
					iconsCoords = CalculateIconsCoords(cell.TitlesIcons);
					isIconsCoordsCalculated = true;
				}
				return iconsCoords;
			}
		}

		public Rectangle КоординатыТитров
		{
			get
			{
				if (!координатыТитровРасчитаны)
				{
					координатыТитров = рассчитатьКоординатыТитров(IconsCoords);
					координатыТитровРасчитаны = true;
				}
				return координатыТитров;
			}
		}
		public Rectangle КоординатыВремени
		{
			get
			{
				if (!координатыВремениРасчитаны)
				{
					координатыВремени = рассчитатьКоординатыВремени(КоординатыТитров);
					координатыВремениРасчитаны = true;
				}
				return координатыВремени;
			}
		}
		public Rectangle КоординатыДаты
		{
			get
			{
				if (!координатыДатыРасчитаны)
				{
					// Reading the date rect may first compute caption, time and icons when their
					// caches are stale.
					координатыДаты = рассчитатьКоординатыДаты(КоординатыТитров, КоординатыВремени);
					координатыДатыРасчитаны = true;
				}
				return координатыДаты;
			}
		}

		public void рассчитатьКоординатыНадписей(bool выводитьВремя, bool выводитьДату)
		{
			if (рассчитаные_выводитьВремя != выводитьВремя ||
				рассчитаные_выводитьДату != выводитьДату)
			{
				рассчитаные_выводитьВремя = выводитьВремя;
				рассчитаные_выводитьДату = выводитьДату;
				ПересчитатьКоординатыТитровИВремени();
			}
		}

		public void ПересчитатьКоординатыТитровИВремени()
		{
			// The cached rectangles are kept; clearing the four flags makes each getter recompute
			// on its next read.
			isIconsCoordsCalculated = координатыТитровРасчитаны = координатыВремениРасчитаны = координатыДатыРасчитаны =
				false;
		}
	}
}
