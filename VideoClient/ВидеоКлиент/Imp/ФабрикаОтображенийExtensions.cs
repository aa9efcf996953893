namespace ВидеоКлиент.Imp
{
    public static class ФабрикаОтображенийExtensions
    {
        /// <summary>
        /// The object is shown in the tree of this factory: its display was made by it.
        /// </summary>
        public static bool объектОтображаетсяВДереве(this IФабрикаОтображений фабрика, IОбъектВДереве объект)
        {
            return объект != null && объект.управлениеОтображением != null
                && ReferenceEquals(объект.управлениеОтображением.фабрикаОтображений, фабрика);
        }
    }
}
