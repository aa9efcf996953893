namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The resolution of the recording on alarm as a macro value.</summary>
    public class РазрешениеПоТревоге_ОбъектНастройки : ОбъектНастройки
    {
        public РазрешениеПоТревоге_ОбъектНастройки(КачествоBase instance, ВидеоКлиент.utils.КачествоТревогаType value)
            : base(instance, "Разрешение", value)
        {
        }
    }
}
