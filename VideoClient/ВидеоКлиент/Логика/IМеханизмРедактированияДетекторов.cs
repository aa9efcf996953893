/*
 * Describes a disposable mechanism that the client logic calls to show and edit detector zones on
 * video cells: it takes detector pairs or single detectors, reacts to mouse input on a cell,
 * changes single detector fields and saves edits, and is told when a camera is unbound.
 */
using System.Windows.Forms;
using Domination.VideoOutput;

namespace ВидеоКлиент.Логика
{
	public interface IМеханизмРедактированияДетекторов : System.IDisposable
    {
		bool РаботаетСДетекторами(Imp.ДваДетектора дваДетектора);

		bool РедактируемДетекторы{get;}

		/// <summary>
		/// The pair passed in is the one left displayed; all others stop.
		/// </summary>
		void закончитьРедактированиеЗонДетекцииДляВсехИПоказДляВсехКроме(Imp.ДваДетектора детекторыКоторыеПродолжаемПоказывать);

		void закончитьПоказыватьЗоныДетекцииДляВсехКроме(Imp.ДваДетектора детекторыКоторыеПродолжаемПоказывать);

		void начатьПоказыватьЗоныДетекции(Imp.ДваДетектора детекторы);

		void начатьРедактированиеЗонДетекции(Imp.Детектор детектор);

		void показатьКнопкиЗаполненияДетекторов(Imp.Детектор детектор);

        bool редактируемЯчейку(Domination.VideoOutput.IVideoCellDetector cell);
		void сохранитьРедактирование();
		void изменитьПолеДетектора(Domination.VideoOutput.IVideoCellDetector cell, int поле, bool заполнить);
		void установитьСоответствующийКурсор(MouseEventArgs e);
		void OnVideoPanel_DoubleClick(IVideoCellDetector cell);
        void отвязываемсяОтКамеры(Imp.IВидеовход камера);
		void ОбновитьДетекторыВЯчейке(Imp.IВидеовход камера);
	}
}
