/*
 * Draws the minimum and maximum face-size frames for a server face-detection setting while that
 * setting is selected in a property grid. Process runs on each selection change. When a FaceSize
 * entry is selected and the algorithm is not off, it opens a virtual view, puts the camera into a
 * free cell and hooks the cell's glyph drawing. When the selection moves to anything else, it
 * unhooks the cell and closes the view. Two centred rectangles are drawn, scaled from frame pixels
 * to cell pixels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Domination.VideoOutput;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Логика
{
	internal class ServerAnalyticsFaceDetectionDrawMinMaxLogic
	{
		private readonly IViewManager viewManager;
		private readonly Func<vi.МаркерИсточника, IОбъектСМаркером> getObject;
		private readonly Func<IVideoCell> getFreeCell;
		private readonly Action<IVideoCell, IВидеовход> addCam;

		public ServerAnalyticsFaceDetectionDrawMinMaxLogic(IViewManager viewManager,
														   Func<vi.МаркерИсточника, IОбъектСМаркером> getObject,
														   Func<IVideoCell> getFreeCell,
														   Action<IVideoCell, IВидеовход> addCam)
		{
			this.viewManager = viewManager;
			this.getObject = getObject;
			this.getFreeCell = getFreeCell;
			this.addCam = addCam;
		}

		private IVideoCell currCell;
		private ServerAnalyticsSettings settings;

		public void Process(SelectedGridItemChangedEventArgs args)
		{
			var faceSize = args.NewSelection?.Value as ServerAnalyticsSettings.FaceSize;
			// settings becomes null whenever the new selection is not a FaceSize value, and both
			// the drawing handler and Process treat that as the signal to stop.
			settings = faceSize?.Instance;

			if (settings == null)
			{
				if (currCell != null)
				{ DisableDrawig(); }
			}
			else if (settings.FaceAlgorithm != FaceAlgorithm.Выкл &&
					 currCell == null)
			{
				EnableDrawig();
			}
		}

		private void EnableDrawig()
		{
			var cam = getObject(settings.Camera) as IPКамера;
			if (cam == null) return;

			viewManager.открытьВиртуальныйВид();

			currCell = getFreeCell();
			addCam(currCell, cam);

			// The first stream is mapped to always-high resolution and any other stream to
			// always-low.
			cam.ResolutionStrategy = (settings.CamStream == IPCamStreamIndex.First) ? ResolutionStrategyType.Всегда_высокое : ResolutionStrategyType.Всегда_низкое;

			currCell.DrawUserGlyphs += CellOnDrawUserGlyphs;
		}

		private void DisableDrawig()
		{
			if (currCell == null) return;

			currCell.DrawUserGlyphs -= CellOnDrawUserGlyphs;
			currCell = null;

			viewManager.закрытьВиртуальныйВид();
		}

		private void CellOnDrawUserGlyphs(IVideoCell videoCell, Rectangle cellBounds, Graphics graphics)
		{
			if (settings == null)
			{
				DisableDrawig();
				return;
			}

			// The pen is at least 2 px and grows by 1 px per 480 px of cell width; shrinking the
			// bounds by that width keeps the strokes inside the cell.
			int penWidth = Math.Max(2, cellBounds.Width / 480);
			cellBounds.Inflate(-penWidth, -penWidth);

			int midX = cellBounds.X + (cellBounds.Width / 2);
			int midY = cellBounds.Y + (cellBounds.Height / 2);
			var imageMinSize = Math.Min(videoCell.FrameSize.Width, videoCell.FrameSize.Height);

			var minSize = Calc(cellBounds, videoCell.FrameSize, imageMinSize, settings.MinFaceSize.Value);
			var minRect = new Rectangle(midX - (minSize.Width / 2), midY - (minSize.Height / 2), minSize.Width, minSize.Height);
			var maxSize = Calc(cellBounds, videoCell.FrameSize, imageMinSize, settings.MaxFaceSize.Value);
			var maxRect = new Rectangle(midX - (maxSize.Width / 2), midY - (maxSize.Height / 2), maxSize.Width, maxSize.Height);

			using (var pen = new Pen(Color.Aqua, penWidth))
				graphics.DrawRectangle(pen, minRect);
			using (var pen = new Pen(Color.Lime, penWidth))
				graphics.DrawRectangle(pen, maxRect);
		}

		private static Size Calc(Rectangle cellBounds, Size imageSize, int imageMinSize, int percentsPieces)
		{
			// The setting is in thousandths of the smaller frame side. For example, with a
			// 1920×1080 frame and a value of 100 the face is 108 px, which in a 960×540 cell
			// becomes 108/1920×960 = 54 wide and 108/1080×540 = 54 high.
			float faceSize = imageMinSize / 1000f * percentsPieces;
			float width = faceSize / imageSize.Width * cellBounds.Width;
			float height = faceSize / imageSize.Height * cellBounds.Height;

			return new Size((int)width, (int)height);
		}
	}
}
