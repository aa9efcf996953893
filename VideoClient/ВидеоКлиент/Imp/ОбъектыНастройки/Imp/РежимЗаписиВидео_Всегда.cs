namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The constant recording speed of a camera's recording mode as a macro value.</summary>
    public class РежимЗаписиВидео_Всегда : РежимЗаписиВидео_Base
    {
        public РежимЗаписиВидео_Всегда(РежимЗаписиВидео instance, int value)
            : base(instance, "Всегда", value)
        {
        }
    }
}
