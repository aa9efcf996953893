namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>The compression of a recording condition as a macro value.</summary>
    public class Компрессия_ОбъектНастройки : ОбъектНастройки
    {
        public Компрессия_ОбъектНастройки(КачествоBase instance, int value)
            : base(instance, "Компрессия", value)
        {
        }
    }
}
