namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The recording speed on alarm of a camera's recording mode as a macro value.</summary>
    public class РежимЗаписиВидео_Тревога : РежимЗаписиВидео_Base
    {
        public РежимЗаписиВидео_Тревога(РежимЗаписиВидео instance, int value)
            : base(instance, "Тревога", value)
        {
        }
    }
}
