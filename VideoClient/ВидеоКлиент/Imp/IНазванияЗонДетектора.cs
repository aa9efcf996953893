namespace ВидеоКлиент.Imp
{
     /// <summary>
    /// Имена зон детектора
    /// </summary>
    public interface IНазванияЗонДетектора
    {
        /// <summary>
        /// Name of detector zone i; valid indexes run from 0 to Count minus 1.
        /// </summary>
        string this[int i] { get; }
        int Count { get; }
    }
}
