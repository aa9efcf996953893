namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Zone names where the event carries none: the eight zones by number ("Зона i+1").
    /// </summary>
    public class НазванияЗонДетектораЗаглушка : IНазванияЗонДетектора
    {
        public string this[int i]
        {
            get { return "Зона " + (i + 1); }
        }

        public int Count
        {
            get { return НазванияЗонДетектора.ЧИСЛО_ЗОН; }
        }
    }
}
