/*
 * Keeps a list of detector pairs whose fields are shown in every cell tagged with their camera,
 * plus at most one detector being edited. Showing writes the grid size and the pair's field into
 * each matching cell and turns its mask on; hiding turns the mask off. Starting to edit a detector
 * shows its pair, clears the undo stack and puts fill, clear and undo buttons on the command
 * panel. Whole-field changes push an undo entry first, and saving pushes what the pair returns.
 * Ending the editing, or unbinding its camera, saves before the detector and its buttons are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cells;
using Domination.VideoOutput;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Shows the detectors' fields in the cells of their cameras and edits one detector's field
	/// there (fill/clear a field by a click, fill/clear/undo buttons on the command panel), like
	/// МеханизмРедактированияPrivacyZone does for the privacy zone.
	/// </summary>
	public class МеханизмРедактированияДетекторов : IМеханизмРедактированияДетекторов
	{
		readonly VideoPanelsManager videoPanelsManager;
		readonly ПанельКомманд панельКомманд;
		readonly IObjectsInspector objectsInspector;
		readonly ILogSystem logSystem;

		/// <summary>
		/// A pair is listed once, as начатьПоказыватьЗоныДетекции checks Contains before adding.
		/// </summary>
		readonly List<ДваДетектора> показываемые = new List<ДваДетектора>();
		/// <summary>
		/// Undo entries belong to the edited detector and are cleared when another detector starts
		/// being edited.
		/// </summary>
		readonly Stack<ОтменаИзмененияПоляДетектора> отмены = new Stack<ОтменаИзмененияПоляДетектора>();
		Детектор редактируемый;
		/// <summary>
		/// Grid size from SetMaskZone; while either is zero, задатьСетку leaves the cells' grids as
		/// they are.
		/// </summary>
		int колонок, строк;
		Button button_Заполнить, button_Очистить, button_Отменить;

		/// <summary>The caller shows its own buttons (a recorder's settings dialog).</summary>
		public bool HideButtonsMode { get; set; }

		public МеханизмРедактированияДетекторов(VideoPanelsManager videoPanelsManager, ПанельКомманд панельКомманд, IObjectsInspector objectsInspector, ILogSystem logSystem)
		{
			this.videoPanelsManager = videoPanelsManager;
			this.панельКомманд = панельКомманд;
			this.objectsInspector = objectsInspector;
			this.logSystem = logSystem;
		}

		/// <summary>The detector grid of the cells (a recorder's mask: cols x rows).</summary>
		public void SetMaskZone(int cols, int rows)
		{
			колонок = cols;
			строк = rows;
			// A new grid is applied at once to the cells already showing fields.
			foreach (var дд in показываемые)
				foreach (var cell in ячейки(дд.Видеовход))
					задатьСетку(cell);
		}

		void задатьСетку(IVideoCellDetector cell)
		{
			if (колонок <= 0 || строк <= 0) return;
			var tvCell = cell as TVideoCell;
			if (tvCell != null)
				tvCell.ChangeDetectorZones(колонок, строк);
		}

		IEnumerable<IVideoCellDetector> ячейки(IВидеовход камера)
		{
			if (videoPanelsManager == null || камера == null)
				return Enumerable.Empty<IVideoCellDetector>();
			// ToList takes the matching cells at this moment, so callers iterate a fixed set.
			return videoPanelsManager.Cells.Where(cell => cell.Tag == камера).OfType<IVideoCellDetector>().ToList();
		}

		public bool РаботаетСДетекторами(ДваДетектора дваДетектора)
		{
			return показываемые.Contains(дваДетектора);
		}

		public bool РедактируемДетекторы
		{
			get { return редактируемый != null; }
		}

		void показать(ДваДетектора дд)
		{
			foreach (var cell in ячейки(дд.Видеовход))
			{
				задатьСетку(cell);
				дд.показатьВЯчейке(cell);
				cell.ShowMask = true;
			}
		}

		void скрыть(ДваДетектора дд)
		{
			foreach (var cell in ячейки(дд.Видеовход))
			{
				cell.ShowMask = false;
				cell.InvalidateMask();
			}
		}

		public void начатьПоказыватьЗоныДетекции(ДваДетектора детекторы)
		{
			if (!показываемые.Contains(детекторы))
				показываемые.Add(детекторы);
			показать(детекторы);
		}

		public void закончитьПоказыватьЗоныДетекцииДляВсехКроме(ДваДетектора детекторыКоторыеПродолжаемПоказывать)
		{
			// ToArray copies the list because the loop removes from it.
			foreach (var дд in показываемые.ToArray())
			{
				if (дд == детекторыКоторыеПродолжаемПоказывать) continue;
				скрыть(дд);
				показываемые.Remove(дд);
			}
		}

		public void закончитьРедактированиеЗонДетекцииДляВсехИПоказДляВсехКроме(ДваДетектора детекторыКоторыеПродолжаемПоказывать)
		{
			if (редактируемый != null)
			{
				// Saving comes before редактируемый is cleared, because сохранитьРедактирование
				// returns at once when it is null.
				сохранитьРедактирование();
				редактируемый = null;
				скрытьКнопки();
			}
			закончитьПоказыватьЗоныДетекцииДляВсехКроме(детекторыКоторыеПродолжаемПоказывать);
		}

		public void начатьРедактированиеЗонДетекции(Детектор детектор)
		{
			// Starting the same detector again keeps its undo stack.
			if (редактируемый == детектор) return;
			// Switching detectors saves the previous one first; the undo entry that save pushes is
			// then cleared with the rest.
			if (редактируемый != null)
				сохранитьРедактирование();
			редактируемый = детектор;
			отмены.Clear();
			начатьПоказыватьЗоныДетекции(детектор.ДваДетектора);
			показатьКнопкиЗаполненияДетекторов(детектор);
		}

		public void показатьКнопкиЗаполненияДетекторов(Детектор детектор)
		{
			// With HideButtonsMode or no panel no buttons are made, so скрытьКнопки later finds
			// button_Заполнить null and does nothing.
			if (HideButtonsMode || панельКомманд == null) return;
			скрытьКнопки();
			button_Заполнить = new Button { Text = "Заполнить", ForeColor = Color.Blue };
			button_Очистить = new Button { Text = "Очистить", ForeColor = Color.Blue };
			button_Отменить = new Button { Text = "Отменить", ForeColor = Color.Blue };
			button_Заполнить.Click += (s, e) => изменитьВсёПоле(true);
			button_Очистить.Click += (s, e) => изменитьВсёПоле(false);
			button_Отменить.Click += (s, e) => отменить();
			// Fill and clear are disabled when the camera cannot be set up; undo stays enabled.
			bool можно = детектор.ДваДетектора.Видеовход.МожемНастраивать;
			button_Заполнить.Enabled = button_Очистить.Enabled = можно;
			панельКомманд.Показать(button_Заполнить, button_Очистить, button_Отменить);
		}

		void скрытьКнопки()
		{
			if (button_Заполнить == null) return;
			if (панельКомманд != null)
				панельКомманд.Убрать();
			button_Заполнить.Dispose();
			button_Очистить.Dispose();
			button_Отменить.Dispose();
			button_Заполнить = button_Очистить = button_Отменить = null;
		}

		bool редактируемТревогу
		{
			get { return редактируемый is ДетекторТревоги; }
		}

		void изменитьВсёПоле(bool заполнить)
		{
			if (редактируемый == null) return;
			var дд = редактируемый.ДваДетектора;
			// The undo entry is made before the change, so it holds the field as it was.
			отмены.Push(new ОтменаИзмененияПоляДетектораБезЗон(дд));
			дд.изменитьВсёПолеДетектора(заполнить, редактируемТревогу);
			показать(дд);
		}

		void отменить()
		{
			// Undo does nothing with an empty stack or when no detector is edited.
			if (отмены.Count == 0 || редактируемый == null) return;
			отмены.Pop().отменить();
			показать(редактируемый.ДваДетектора);
		}

		public bool редактируемЯчейку(IVideoCellDetector cell)
		{
			var ячейка = cell as IVideoCell;
			return редактируемый != null && ячейка != null && ячейка.Tag == редактируемый.ДваДетектора.Видеовход;
		}

		public void сохранитьРедактирование()
		{
			if (редактируемый == null) return;
			var дд = редактируемый.ДваДетектора;
			foreach (var cell in ячейки(дд.Видеовход))
			{
				// Only the first cell of the camera is saved, as the loop breaks after one; a
				// camera with no cell saves nothing.
				var отмена = дд.сохранитьРедактирование(cell);
				if (отмена != null)
					отмены.Push(отмена);
				break;
			}
		}

		public void изменитьПолеДетектора(IVideoCellDetector cell, int поле, bool заполнить)
		{
			if (!редактируемЯчейку(cell)) return;
			if (!редактируемый.ДваДетектора.Видеовход.МожемНастраивать) return;
			// An alarm detector edits AlarmMask, any other detector MotionMask.
			bool[] маска = редактируемТревогу ? cell.AlarmMask : cell.MotionMask;
			// A missing mask or an out-of-range field is ignored; with a 64-entry mask fields
			// 0..63 are accepted.
			if (маска == null || поле < 0 || поле >= маска.Length) return;
			// Filling sets the single entry here; clearing is left to the pair's очиститьПоле.
			if (заполнить)
				маска[поле] = true;
			else
				редактируемый.ДваДетектора.очиститьПоле(cell, поле);
			cell.InvalidateMask();
		}

		public void установитьСоответствующийКурсор(MouseEventArgs e)
		{
			// Default cursor when nothing is edited; while editing, the right button shows No and
			// any other Cross.
			Cursor.Current = редактируемый == null ? Cursors.Default
				: e.Button == MouseButtons.Right ? Cursors.No : Cursors.Cross;
		}

		/// <summary>A double click in the edited cell ends the editing and keeps the field.</summary>
		public void OnVideoPanel_DoubleClick(IVideoCellDetector cell)
		{
			if (!редактируемЯчейку(cell)) return;
			var дд = редактируемый.ДваДетектора;
			закончитьРедактированиеЗонДетекцииДляВсехИПоказДляВсехКроме(дд);
		}

		public void отвязываемсяОтКамеры(IВидеовход камера)
		{
			if (редактируемый != null && редактируемый.ДваДетектора.Видеовход == камера)
			{
				сохранитьРедактирование();
				редактируемый = null;
				скрытьКнопки();
			}
			// ToArray again, since matching pairs are removed inside the loop.
			foreach (var дд in показываемые.Where(дд => дд.Видеовход == камера).ToArray())
			{
				скрыть(дд);
				показываемые.Remove(дд);
			}
		}

		public void ОбновитьДетекторыВЯчейке(IВидеовход камера)
		{
			foreach (var дд in показываемые.Where(дд => дд.Видеовход == камера))
				показать(дд);
		}

		public void Dispose()
		{
			// Passing null keeps no pair shown: the edited detector is saved and every pair is
			// hidden.
			закончитьРедактированиеЗонДетекцииДляВсехИПоказДляВсехКроме(null);
		}
	}
}
