namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>A picture setting of a camera (brightness, contrast) as a macro value.</summary>
    public abstract class ОбъектНастройкиИзображения : ОбъектНастройки
    {
        protected ОбъектНастройкиИзображения(НастройкаИзображенияКамеры instance, string propertyName, int value)
            : base(instance, propertyName, value)
        {
        }
    }
}
