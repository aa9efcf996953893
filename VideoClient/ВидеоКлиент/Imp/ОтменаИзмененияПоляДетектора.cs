namespace ВидеоКлиент.Imp
{
    /// <summary>An undo step of a detector field edit: отменить puts the fields back as they were.</summary>
    public abstract class ОтменаИзмененияПоляДетектора
    {
        public abstract void отменить();
    }
}
