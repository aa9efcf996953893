using ВидеоКлиент.Imp.Hardware;
using Domination.Net;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Base contract for every signal source; sources are comparable so they can be sorted.
	/// </summary>
	public interface IИсточникСигнала : System.IComparable, IОбъектСМаркером
    {
        /// <summary>
        /// Порядковый номер источника в Машине.
        /// </summary>
        int ПорядковыйНомер { get; }

        /// <summary>
        /// Хост, к которому подключается источник (если у источника есть адрес подключения).
        /// </summary>
        Host Host { get; }

        /// <summary>
        /// Категория объекта. Например, Видеовход.
        /// </summary>
        vi.ТипИсточникаEnum Категория { get; }

        /// <summary>
        /// Сервер, в котором находится источник.
        /// </summary>
        IСервер Сервер { get; }
	}
}
