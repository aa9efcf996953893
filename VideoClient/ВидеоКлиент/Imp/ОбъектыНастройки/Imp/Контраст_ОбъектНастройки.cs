namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>A camera's contrast as a macro value.</summary>
    public class Контраст_ОбъектНастройки : ОбъектНастройкиИзображения
    {
        public Контраст_ОбъектНастройки(НастройкаИзображенияКамеры instance, int value)
            : base(instance, "Контраст", value)
        {
        }
    }
}
