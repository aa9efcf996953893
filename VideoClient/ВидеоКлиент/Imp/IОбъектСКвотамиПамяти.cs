using System;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Raised when a memory quota of the object changes.
    /// </summary>
    public delegate void IОбъектСКвотамиПамятиHandler(IОбъектСКвотамиПамяти sender);
    
    /// <summary>
    /// Свойства и поведение объекта, влияющие на общее количество памяти, выделяемой на экспорт видеогрограмм.
    /// </summary>
    public interface IОбъектСКвотамиПамяти : IОбъектСПутёмЭкспортаИКвотой
    {
        /// <summary>
        /// Квота, которая распространяется на видеопрограммы в реальном времени.
        /// </summary>
        UInt64 КвотаПамятиВРеальномВремени { get; }

        /// <summary>
        /// Квота, которая может распространяться на видеопрограммы в плеере.
        /// </summary>
        UInt64 КвотаПамятиВПлеере { get; }

        /// <summary>
        /// Raised after either quota value changes.
        /// </summary>
        event IОбъектСКвотамиПамятиHandler КвотаПамятиИзменёна;
    }
}
