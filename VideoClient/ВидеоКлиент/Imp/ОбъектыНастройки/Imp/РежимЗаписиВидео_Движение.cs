namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The recording speed on motion of a camera's recording mode as a macro value.</summary>
    public class РежимЗаписиВидео_Движение : РежимЗаписиВидео_Base
    {
        public РежимЗаписиВидео_Движение(РежимЗаписиВидео instance, int value)
            : base(instance, "Движение", value)
        {
        }
    }
}
