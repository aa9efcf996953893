namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>
    /// A setting that no object of the server claims (its camera or zone is gone): kept as read,
    /// with no property behind it to edit.
    /// </summary>
    public class ИнвалидныйОбъектНастройки : ОбъектНастройки
    {
        public ИнвалидныйОбъектНастройки(string настройка, string значение)
            : base(null, настройка, значение)
        {
        }

        public override string ToString()
        {
            return "<нет объекта> " + PropertyName;
        }
    }
}
