using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// One item of an object's context menu: its text, its place in the menu (Index, also the
    /// MergeOrder) and the handler that runs it. A null handler shows the item disabled; "-" is a
    /// separator.
    /// </summary>
    public class КоммандаКонтекстногоМеню
    {
        private readonly EventHandler обработчик;

        public КоммандаКонтекстногоМеню(string название, EventHandler обработчик, int index)
        {
            this.название = название;
            this.обработчик = обработчик;
            Index = index;
            AcceptMultiObjects = true;
            if (обработчик != null)
                handler = (objects, e) => обработчик(this, e);
        }

        public КоммандаКонтекстногоМеню(string название, EventHandler обработчик)
            : this(название, обработчик, 0)
        {
        }

        public readonly string название;

        public int Index { get; private set; }

        /// <summary>
        /// Runs the command for its own object; the holder passes all selected objects and one
        /// CancelEventArgs shared by the handlers of the merged item.
        /// </summary>
        public readonly Action<ReadOnlyCollection<IОбъектВДереве>, CancelEventArgs> handler;

        /// <summary>
        /// False for a command that is offered only when a single object is selected.
        /// </summary>
        public bool AcceptMultiObjects { get; set; }

        public bool ItemChecked { get; set; }

        /// <summary>
        /// Items of the same name from several selected objects run together when they are the same
        /// command, i.e. the same method of objects of one kind.
        /// </summary>
        public bool CompositeWith(КоммандаКонтекстногоМеню other)
        {
            return other != null && обработчик != null && other.обработчик != null
                && название == other.название
                && обработчик.Method == other.обработчик.Method;
        }

        public override string ToString()
        {
            return название;
        }
    }
}
