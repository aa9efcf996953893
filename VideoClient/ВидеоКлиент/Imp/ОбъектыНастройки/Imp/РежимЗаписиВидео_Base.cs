namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>A recording speed of a camera's recording mode (always, motion, alarm) as a macro value.</summary>
    public abstract class РежимЗаписиВидео_Base : ОбъектНастройки
    {
        protected РежимЗаписиВидео_Base(РежимЗаписиВидео instance, string propertyName, int value)
            : base(instance, propertyName, value)
        {
        }
    }
}
