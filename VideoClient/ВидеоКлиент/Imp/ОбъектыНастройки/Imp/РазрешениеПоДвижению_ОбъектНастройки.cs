namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The resolution of the recording on motion as a macro value.</summary>
    public class РазрешениеПоДвижению_ОбъектНастройки : ОбъектНастройки
    {
        public РазрешениеПоДвижению_ОбъектНастройки(КачествоBase instance, ВидеоКлиент.utils.КачествоДвижениеType value)
            : base(instance, "Разрешение", value)
        {
        }
    }
}
