namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The resolution of the constant recording as a macro value.</summary>
    public class РазрешениеПостоянно_ОбъектНастройки : ОбъектНастройки
    {
        public РазрешениеПостоянно_ОбъектНастройки(КачествоBase instance, ВидеоКлиент.utils.КачествоПостоянноеType value)
            : base(instance, "Разрешение", value)
        {
        }
    }
}
