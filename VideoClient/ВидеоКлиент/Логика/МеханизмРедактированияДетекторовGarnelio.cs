/*
 * Edits one camera's 64-bit zone matrix in that camera's cell, bit i standing for zone i of an 8 x
 * 8 grid. SetDetector loads the matrix and draws it into the cell's AlarmMask, clearing
 * MotionMask; field edits change both the matrix bit and the mask entry. The matrix is written to
 * the camera's parameters only on save, and only when it differs from the camera's. Methods taking
 * ДваДетектора or Детектор do nothing here, and РедактируемДетекторы is always true.
 */
using System;
using System.Windows.Forms;
using Cells;
using Domination.VideoOutput;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Edits the motion detector zones of a Garnelio camera (its 8 x 8 matrix, a bit a zone) in
	/// the camera's cell: the left button marks a zone, the right one clears it; the matrix goes to
	/// the camera when the editing is saved.
	/// </summary>
	public class МеханизмРедактированияДетекторовGarnelio : IМеханизмРедактированияДетекторов
	{
		const int СТОРОНА = 8;

		readonly IPКамера камера;
		readonly IVideoCellEditor cellEditor;
		UInt64 матрица;

		public МеханизмРедактированияДетекторовGarnelio(IPКамера камера, IVideoCellEditor cellEditor)
		{
			this.камера = камера;
			this.cellEditor = cellEditor;
		}

		IVideoCellDetector ячейка
		{
			// The cell is looked up anew on each use, so null whenever the camera has no cell;
			// every caller then returns without effect.
			get { return cellEditor == null ? null : cellEditor.FindCellFor(камера) as IVideoCellDetector; }
		}

		/// <summary>Shows the camera's matrix (as the camera reported it) in its cell.</summary>
		public void SetDetector(UInt64 матрица, int ячейкаДД)
		{
			this.матрица = матрица;
			показать();
		}

		void показать()
		{
			var cell = ячейка;
			if (cell == null) return;
			var tvCell = cell as TVideoCell;
			// The cell is regridded to 8 x 8 only when its size differs.
			if (tvCell != null && (tvCell.DetectorZonesX != СТОРОНА || tvCell.DetectorZonesY != СТОРОНА))
				tvCell.ChangeDetectorZones(СТОРОНА, СТОРОНА);
			// A mask shorter than 64 entries is left undrawn.
			if (cell.AlarmMask == null || cell.AlarmMask.Length < СТОРОНА * СТОРОНА) return;
			for (int i = 0; i < СТОРОНА * СТОРОНА; i++)
			{
				// Bit i goes to mask entry i: матрица 5 (binary 101) marks entries 0 and 2.
				cell.AlarmMask[i] = (матрица & (1UL << i)) != 0;
				if (cell.MotionMask != null && i < cell.MotionMask.Length)
					cell.MotionMask[i] = false;
			}
			cell.ShowMask = true;
			cell.InvalidateMask();
		}

		void скрыть()
		{
			var cell = ячейка;
			if (cell == null) return;
			cell.ShowMask = false;
			cell.InvalidateMask();
		}

		public bool РаботаетСДетекторами(ДваДетектора дваДетектора)
		{
			return false;
		}

		public bool РедактируемДетекторы
		{
			get { return true; }
		}

		public void закончитьРедактированиеЗонДетекцииДляВсехИПоказДляВсехКроме(ДваДетектора детекторыКоторыеПродолжаемПоказывать)
		{
			сохранитьРедактирование();
			скрыть();
		}

		public void закончитьПоказыватьЗоныДетекцииДляВсехКроме(ДваДетектора детекторыКоторыеПродолжаемПоказывать)
		{
			скрыть();
		}

		/// <summary>A board's detectors are not this mechanism's: it shows the camera's matrix only.</summary>
		public void начатьПоказыватьЗоныДетекции(ДваДетектора детекторы)
		{
		}

		public void начатьРедактированиеЗонДетекции(Детектор детектор)
		{
		}

		public void показатьКнопкиЗаполненияДетекторов(Детектор детектор)
		{
		}

		public bool редактируемЯчейку(IVideoCellDetector cell)
		{
			var videoCell = cell as IVideoCell;
			return videoCell != null && videoCell.Tag == камера;
		}

		public void сохранитьРедактирование()
		{
			try
			{
				// An unchanged matrix skips the write; if reading the camera's matrix throws
				// InvalidOperationException, the write goes ahead anyway.
				if (камера.ПараметрыGarnelio.Матрица == матрица) return;
			}
			catch (InvalidOperationException)
			{
			}
			камера.ПараметрыGarnelio.Матрица = матрица;
		}

		public void изменитьПолеДетектора(IVideoCellDetector cell, int поле, bool заполнить)
		{
			// Cells of other cameras and fields outside 0..63 are ignored.
			if (!редактируемЯчейку(cell) || поле < 0 || поле >= СТОРОНА * СТОРОНА) return;
			if (заполнить)
				матрица |= 1UL << поле;
			else
				матрица &= ~(1UL << поле);
			// The mask entry is updated with the bit so the cell shows the edit before any save.
			if (cell.AlarmMask != null && поле < cell.AlarmMask.Length)
				cell.AlarmMask[поле] = заполнить;
			cell.InvalidateMask();
		}

		public void установитьСоответствующийКурсор(MouseEventArgs e)
		{
			Cursor.Current = e.Button == MouseButtons.Right ? Cursors.No : Cursors.Cross;
		}

		public void OnVideoPanel_DoubleClick(IVideoCellDetector cell)
		{
			// A double click saves but keeps the matrix shown, unlike
			// МеханизмРедактированияДетекторов, which also ends its editing.
			if (редактируемЯчейку(cell))
				сохранитьРедактирование();
		}

		public void отвязываемсяОтКамеры(IВидеовход камера)
		{
			if (камера == this.камера)
				скрыть();
		}

		public void ОбновитьДетекторыВЯчейке(IВидеовход камера)
		{
			if (камера == this.камера)
				показать();
		}

		public void Dispose()
		{
			// Disposing hides the matrix without saving it.
			скрыть();
		}
	}
}
