namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The recording of a sound input in a time zone (on/off) as a macro value.</summary>
    public class РежимЗаписиАудио_ОбъектНастройки : ОбъектНастройки
    {
        public РежимЗаписиАудио_ОбъектНастройки(РежимЗаписиАудио instance, ВидеоКлиент.utils.ВклВыклType value)
            : base(instance, "Запись", value)
        {
        }
    }
}
