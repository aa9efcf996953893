using System;
using System.Collections;
using System.Collections.Generic;

namespace vi
{
    /// <summary>
    /// Класс, предоставляющий необходимый функционал для работы с видеоисточниками, расположенными на сервере.
    /// </summary>
    public class ServerObjectsCollection<T> : IEnumerable<T>
    {
        /// <summary>
        /// Called by Update to ask the server again; the list arrives later through SetList.
        /// </summary>
        private readonly Action update;
        /// <summary>
        /// Список видеоисточников, расположенных на сервере.
        /// </summary>
        private List<T> list;

        /// <summary>
        /// Событие, возникающее при обновлении списка источников на камере.
        /// </summary>
        public event Action<ServerObjectsCollection<T>> Changed;

        /// <summary>
        /// Конструктор.
        /// </summary>
        protected ServerObjectsCollection(Action update)
        {
            this.update = update;
            list = new List<T>();
        }

        #region not for users

        /// <summary>
        /// Устанавливает список видеоисточников, расположенных на сервере.
        /// </summary>
        /// <param name="newList">Список источников.</param>
        protected void SetList(List<T> newList)
        {
            // The list is replaced whole, so an enumerator taken earlier keeps working over the
            // previous list.
            list = newList;

            var handler = Changed;
            if (handler != null)
            {
                handler(this);
            }
        }
        #endregion

        /// <summary>
        /// Запрашивает список объектов, заданных параметром типа у сервера.
        /// </summary>
        public void Update()
        {
            update.Invoke();
        }

        #region IEnumerable<Источник> Members

        /// <summary>
        /// Возвращает перечислитель по списку объектов, заданных типом коллекции.
        /// </summary>
        /// <returns>Перечислитель.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Фабрика.
        /// </summary>
        /// <param name="update">Делегат обновления.</param>
        /// <returns>Результат - экземпляр ServerObjectsCollection.</returns>
        public static ServerObjectsCollection<T> Create(Action update, out Action<List<T>> setListAction)
        {
            var result = new ServerObjectsCollection<T>(update);
            setListAction = result.SetList;
            return result;
        }
    }
}
