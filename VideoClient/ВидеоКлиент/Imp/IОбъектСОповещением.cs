using ВидеоКлиент.Imp.События;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Handler for changes in how an object reports alarms.
    /// </summary>
    public delegate void IОбъектСОповещениемHandler(IОбъектСОповещением оповещатель);

    /// <summary>
    /// Object that raises alarms and carries an alarm level.
    /// </summary>
    public interface IОбъектСОповещением : IИсточникСигнала, IОбъектСУровенемТревоги
    {
        /// <summary>
        /// Событие, связанное с тревогой.
        /// </summary>
        event ТревогаHandler Тревога;
        
        /// <summary>
        /// Событие, передающееся как указание для запуска команды аппаратной тревоги, если активируется тревога. 
        /// </summary>
        event ТревогаHandler ТревогаДляActiveX;

        /// <summary>
        /// Текст тревоги
        /// </summary>
        string Сообщение { get; }

        /// <summary>
        /// Имя сигнала тревоги
        /// </summary>
        string СигналTревоги { get; set; }

        /// <summary>
        /// Raised when alarm notification settings change.
        /// </summary>
        event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено; 
        /// <summary>
        /// Raised when the alarm sound changes.
        /// </summary>
        event IОбъектСОповещениемHandler ЗвукТревогиИзменён;

        /// <summary>
        /// Clear before adding a fresh list of local events, or old events remain.
        /// </summary>
        void очиститьСписокЛокСобытий();
        void добавитьЛокСобытие(LocalEvent локСобытие);

    }
}
