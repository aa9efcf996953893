/*
 * Declares the same members as the IКалендарь and ВыборДняHandler in CommonControls.DateAndTime,
 * separately, in CommonControls.Interfaces.
 */
using System;

namespace CommonControls.Interfaces
{
    public delegate void ВыборДняHandler(DateTime date);

    public interface IКалендарь
    {
        DateTime Дата { get; set; }

        DateTime[] ПравильныеДни { get; set; }

        void Init();

        void установитьДату(DateTime date);

        event ВыборДняHandler ВыборДня;

        event EventHandler КалендарикРаскрыт;
    }
}
