namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>A camera's brightness as a macro value.</summary>
    public class Яркость_ОбъектНастройки : ОбъектНастройкиИзображения
    {
        public Яркость_ОбъектНастройки(НастройкаИзображенияКамеры instance, int value)
            : base(instance, "Яркость", value)
        {
        }
    }
}
