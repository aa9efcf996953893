using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Handler raised when the object's filter changes.
    /// </summary>
    public delegate void СменаФильтраHandler(IОбъектСФильтром sender);

    /// <summary>
    /// Object whose tree display is filtered.
    /// </summary>
    public interface IОбъектСФильтром
    {
        ФильтрОбщий ФильтрОбъекта { get; set; }
        event СменаФильтраHandler СменаФильтра;
    }

    /// <summary>
    /// Объект, при изменении состояния которого подчиненному следует искать эквивалентное состояние. 
    /// При отсутствии, состояние объекта группы ставится в OFF.
    /// Например, при поиска видеовхода введенного в просмотр, состояние объекта на который указывают фильтр объекта группы
    /// будет ON, а его подчиненных, которые ее не содержат группы - OFF.
    /// </summary>
    public interface IОбъектСоСложнымФильтром : IОбъектСФильтром
    {
        /// <summary>
        /// Called by a subordinate object after its filter changes, so the master can recompute its
        /// own state.
        /// </summary>
        void SlaveChanged(IОбъектСФильтром slave);
    }
}
