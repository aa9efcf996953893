namespace ВидеоКлиент.Imp.ОбъектыНастройки
{
    /// <summary>
    /// One setting of one object taken as a value (the argument of a macro command that stores,
    /// restores or sets a server variable): the object, the name of its property whose editor and
    /// converter show the setting, and the value to put there.
    /// </summary>
    public abstract class ОбъектНастройки
    {
        protected ОбъектНастройки(IОбъектСоСтрокойНастройки instance, string propertyName, object value)
        {
            Instance = instance;
            PropertyName = propertyName;
            Value = value;
        }

        public IОбъектСоСтрокойНастройки Instance { get; private set; }

        public string PropertyName { get; private set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Instance.СтрокаПредставления + ": " + PropertyName;
        }
    }
}
