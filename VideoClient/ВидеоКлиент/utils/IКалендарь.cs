/*
 * Calendar contract holding a Дата and a ПравильныеДни array, with Init, установитьДату and two
 * events.
 */
using System;

namespace ВидеоКлиент.utils
{
	public delegate void ВыборДняHandler(DateTime date);
    public interface IКалендарь
	{
        DateTime Дата { get; set; }
        DateTime[] ПравильныеДни { get; set; }
        void Init();
        void установитьДату(DateTime date);
        /// <summary>
        /// Handlers receive a DateTime through ВыборДняHandler.
        /// </summary>
        event ВыборДняHandler ВыборДня;
        event EventHandler КалендарикРаскрыт;
	}
}
