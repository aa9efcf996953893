/*
 * Drives rectangle selection in a video cell. обработатьПервуюТочку asks StartRectangleSelection
 * subscribers whether selection may begin and remembers the cell. обработатьВторуюТочку moves the
 * second corner. закончить converts the selection from frame fractions to frame pixels and raises
 * EndRectangleSelection. DrawRectangle does the reverse, turning a frame-pixel rectangle into a
 * selection in the cell's client coordinates. Calls are expected in the order first point, second
 * points, then закончить, with обрабатываемаяЯчейка holding the cell between them.
 */
using System;
using System.Drawing;
using vi;
using Domination.Net;
using ВидеоКлиент.Imp;
using Domination.VideoOutput;

namespace ВидеоКлиент.Логика
	{
	/// <summary>
	/// Выделение прямоугольника в ячейке видео и передача его подписчикам.
	/// </summary>
	public class МеханизмОбработкиРедакторомЯчейки: IVideoCellEditor
		{
		Func<IPКамера, IVideoCell> findCellForCam;
		Action<IМеханизмРедактированияДетекторов> setDetectorMatrixEditor;

		public МеханизмОбработкиРедакторомЯчейки(Func<IPКамера, IVideoCell> findCellForCam, Action<IМеханизмРедактированияДетекторов> setDetectorMatrixEditor)
			{
			this.findCellForCam = findCellForCam;
			this.setDetectorMatrixEditor = setDetectorMatrixEditor;
			}

		public event StartRectangleSelectionHandler StartRectangleSelection;
		public event EndRectangleSelectionHandler EndRectangleSelection;

		public bool обработатьПервуюТочку(IVideoCell ячейка, int x, int y)
			{
			bool result = false;
			// Handlers answer through the ref flag, and the value left after all of them run
			// decides. With no subscribers the selection is refused.
			if( StartRectangleSelection != null )
				StartRectangleSelection( ячейка, ref result );

			// On refusal the cell is cleared, so later second-point calls return false.
			обрабатываемаяЯчейка = result ? ячейка : null;
			if( !result )
				return false;

			обрабатываемаяЯчейка.SetSelectionFirstPoint( x, y );
			return true;
			}

		public bool обработатьВторуюТочку(int x, int y)
			{
			if( обрабатываемаяЯчейка != null )
				{
				обрабатываемаяЯчейка.SetSelectionSecondPoint( x, y );
				return true;
				}

			return false;
			}

		IVideoCell обрабатываемаяЯчейка;

		public void закончить()
			{
			// With no EndRectangleSelection subscribers nothing is reported, and the cell stays
			// remembered.
			if( обрабатываемаяЯчейка == null || EndRectangleSelection == null)
				return;

			RectangleF rf = обрабатываемаяЯчейка.SelectionRect;
			// SelectionRect holds fractions of the frame. For example, X = 0.25 with a frame width
			// of 704 gives 176, and the int cast truncates.
			int x = (int)(rf.X * обрабатываемаяЯчейка.FrameSize.Width);
			int y = (int)(rf.Y * обрабатываемаяЯчейка.FrameSize.Height);
			int width = (int)(rf.Width * обрабатываемаяЯчейка.FrameSize.Width);
			int height = (int)(rf.Height * обрабатываемаяЯчейка.FrameSize.Height);
			Rectangle cellRect = new Rectangle(x, y, width, height);
			EndRectangleSelection( обрабатываемаяЯчейка, cellRect );
			обрабатываемаяЯчейка = null;
			}

		void IVideoCellEditor.ClearRectangle()
			{
			if (обрабатываемаяЯчейка != null)
				обрабатываемаяЯчейка.ClearSelectionRect();
			}

		IVideoCell IVideoCellEditor.FindCellFor(IPКамера камера)
			{
			return findCellForCam(камера);
			}

		void IVideoCellEditor.DrawRectangle(IVideoCell ячейка, Rectangle rect)
			{
			// Inverse of закончить: 176 / 704 = 0.25. That fraction is then scaled onto the cell's
			// screen bounds.
			float x = (float)rect.X / ячейка.FrameSize.Width;
			float y = (float)rect.Y / ячейка.FrameSize.Height;
			float width = (float)rect.Width / ячейка.FrameSize.Width;
			float height = (float)rect.Height / ячейка.FrameSize.Height;

			Rectangle videoCellRect = ячейка.GetCellBoundsInScreenCoords(false);
			x = videoCellRect.X + x * videoCellRect.Width;
			y = videoCellRect.Y + y * videoCellRect.Height;
			width *= videoCellRect.Width;
			height *= videoCellRect.Height;

			// The screen rectangle is converted to the cell's client coordinates before its
			// corners are set as the selection points.
			rect = ячейка.RectangleToClient(new Rectangle((int)x, (int)y, (int)width, (int)height));
			ячейка.SetSelectionFirstPoint(rect.Left, rect.Top);
			ячейка.SetSelectionSecondPoint(rect.Right, rect.Bottom);
			}

		void IVideoCellEditor.SetDetectorMatrixEditor( IМеханизмРедактированияДетекторов механизмРедактированияДетекторов )
			{
			setDetectorMatrixEditor( механизмРедактированияДетекторов );
			}
		}
	}
