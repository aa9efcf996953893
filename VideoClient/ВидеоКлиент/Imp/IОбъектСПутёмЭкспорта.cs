using Domination.Net;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Handler raised after the export folder changes.
    /// </summary>
    public delegate void IОбъектСПутёмЭкспортаHandler(IОбъектСПутёмЭкспорта sender);

    /// <summary>
    /// Свойства и поведение объекта, влияющие на папку, в которую происходит экспорт программ.
    /// </summary>
    public interface IОбъектСПутёмЭкспорта
    {
        /// <summary>
        /// Папка, в которую экспортируются файлы видеопрограммы.
        /// </summary>
        PathString ПутьЭкспорта { get; set; }

        /// <summary>
        /// Событие, возникающее при изменении пути экспорта.
        /// </summary>
        event IОбъектСПутёмЭкспортаHandler ПутьЭкспортаИзменён;
    }
}
