/*
 * Collects objects marked for removal and removes them later in one pass, either from the IList
 * given to the constructor or by calling a delegate with each object and a stored collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace commonUtils
{
    public class KillList
    {
        private IList list;
        private object collection;
        private RemoveHandler removeHandler;
        /// <summary>
        /// Created on the first Add, so null means nothing has been marked yet.
        /// </summary>
        private ArrayList killList;
        public KillList(IList list)
        {
            this.list = list;
        }

        public KillList(object collection, RemoveHandler removeHandler)
        {
            this.collection = collection;
            this.removeHandler = removeHandler;
        }

        // пометить объект на удаление
        public void Add(object obj)
        {

            if (killList == null)
            {
                killList = new ArrayList();
            }
            killList.Add(obj);
        }

        public void Process()
        {

            if (killList == null)
            {
                return;
            }

            // The IList path is taken whenever a list was given; with neither a list nor a
            // handler, Process does nothing. The marked objects are kept afterwards, so a second
            // call repeats every removal.
            if (list != null)
            {
                foreach (object target in killList)
                {
                    list.Remove(target);
                }
            }
            else
            {
                if (removeHandler != null)
                {
                    foreach (object target in killList)
                    {
                        removeHandler(target, collection);
                    }
                }
            }
        }

        // для обработки существующих объектов
        public delegate void RemoveHandler(object removedObject, object collection);
    }
}
