using System.Collections.Generic;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An object's link to its displays: the factory that made them, the client's control service,
    /// and the UI object (a tree node, a list item …) that each presenter keeps for the object.
    /// </summary>
    public class УправлениеОтображением
    {
        public readonly IФабрикаОтображений фабрикаОтображений;
        public readonly IУправление управление;

        private readonly Dictionary<object, object> uiObjects = new Dictionary<object, object>();

        public УправлениеОтображением(IФабрикаОтображений фабрикаОтображений, IУправление управление)
        {
            this.фабрикаОтображений = фабрикаОтображений;
            this.управление = управление;
        }

        /// <summary>
        /// The UI object the presenter made for this object, or null if it made none.
        /// </summary>
        public object GetUIObject(object presenter)
        {
            object ui;
            lock (uiObjects)
                return uiObjects.TryGetValue(presenter, out ui) ? ui : null;
        }

        public void SetUIObject(object presenter, object ui)
        {
            lock (uiObjects)
            {
                if (ui == null)
                    uiObjects.Remove(presenter);
                else
                    uiObjects[presenter] = ui;
            }
        }
    }
}
