/*
 * Keeps a server's cameras and audio inputs as lists indexed by position, each rebuilt by
 * Построить from counts the caller supplies. Построить edits the list under the write lock and
 * collects what it removed and added. After the lock is released, it takes removed members out of
 * the tree and disposes them, and puts new members into the tree only when МожемПодключиться is
 * true. Очистить is Построить with a null transmitter and zero counts, which empties the group.
 * Lookups use the read lock, and enumeration returns a copy, so callers can iterate while the list
 * is rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using commonUtils;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The cameras of a server in input-number order: the inputs of the capture boards first, then
    /// the IP camera slots. A number with no camera reads as null.
    /// </summary>
    public class ГруппаКамер : IГруппаКамер
    {
        private readonly Сервер сервер;
        private readonly List<Видеовход> камеры = new List<Видеовход>();

        public ГруппаКамер(Сервер сервер)
        {
            this.сервер = сервер;
            // The lock name carries the server's host, so the locks of different servers can be
            // told apart by name.
            SyncRoot = new NamedReaderWriterLock(сервер.Host + " ГруппаКамер.SyncRoot");
        }

        public NamedReaderWriterLock SyncRoot { get; private set; }

        public Видеовход this[int номер]
        {
            get
            {
                // A negative number or one past the end gives null rather than throwing.
                using (ReadLock.Lock(SyncRoot))
                    return номер >= 0 && номер < камеры.Count ? камеры[номер] : null;
            }
        }

        IВидеовход IГруппаКамер.this[int index]
        {
            get { return this[index]; }
        }

        public int Count
        {
            get
            {
                using (ReadLock.Lock(SyncRoot))
                    return камеры.Count;
            }
        }

        public int IndexOf(Видеовход камера)
        {
            using (ReadLock.Lock(SyncRoot))
                return камеры.IndexOf(камера);
        }

        /// <summary>
        /// Makes the list match the server's counts: cameras beyond them go, missing ones are made
        /// (board inputs as Видеовход, those of a board with sound as КамераСоЗвуком, the slots after
        /// them as IPКамера) and shown in the tree.
        /// </summary>
        public void Построить(ПередатчикКомманды передатчик, int числоВходовПлат, int числоIPКамер)
        {
            var добавленные = new List<Видеовход>();
            var убранные = new List<Видеовход>();
            using (WriteLock.Lock(SyncRoot))
            {
                int всего = числоВходовПлат + числоIPКамер;
                // Walks backward so RemoveAt does not shift entries still to be visited. A camera
                // goes if its index reaches the new total or if its kind no longer fits its
                // position: with 8 board inputs, a plain Видеовход at index 8 is removed because
                // that slot now needs an IPКамера.
                for (int i = камеры.Count - 1; i >= 0; i--)
                {
                    bool нужнаIP = i >= числоВходовПлат;
                    if (i >= всего || (камеры[i] is IPКамера) != нужнаIP)
                    {
                        убранные.Add(камеры[i]);
                        камеры.RemoveAt(i);
                    }
                }
                // Kept cameras stay in place; new ones are appended for each index from the
                // current count up to the total, so with 4 kept and a total of 6, cameras 4 and 5
                // are made.
                for (int i = 0; i < всего; i++)
                {
                    if (i < камеры.Count)
                        continue;
                    // At or past числоВходовПлат the slot gets an IPКамера; otherwise the
                    // ".[i].type" setting under Видеовход.базоваяCтрокаНастройки is read from the
                    // transmitter, and ПлатаСоЗвуком decides between КамераСоЗвуком and a plain
                    // Видеовход.
                    Видеовход камера = i >= числоВходовПлат ? new IPКамера(сервер, передатчик, i)
                        : Видеовход.ПлатаСоЗвуком(передатчик.получитьНастройкуInt(Видеовход.базоваяCтрокаНастройки + ".[" + i + "].type"))
                            ? new КамераСоЗвуком(сервер, передатчик, i) : new Видеовход(сервер, передатчик, i);
                    камеры.Add(камера);
                    добавленные.Add(камера);
                }
            }
            // Tree changes and Dispose run after the write lock is released, so they are not done
            // while holding the lock that readers of the group wait on.
            foreach (var камера in убранные)
            {
                камера.убратьСебяИзДерева();
                камера.Dispose();
            }
            foreach (var камера in добавленные)
            {
                if (камера.МожемПодключиться)
                    камера.добавитьСебяВДерево();
            }
        }

        public void Очистить()
        {
            // With both counts zero, no camera is created and the null transmitter is never used;
            // every existing camera is removed and disposed.
            Построить(null, 0, 0);
        }

        /// <summary>
        /// Offers a "video.input.[N]." setting to camera N.
        /// </summary>
        public bool опознатьНастройку(string настройка, string value)
        {
            // Iterates a snapshot, so the lock is not held while each camera checks the setting;
            // the first camera that claims it ends the search.
            foreach (var камера in this.OfType<Видеовход>())
            {
                if (камера.опознатьНастройку(настройка, value))
                    return true;
            }
            return false;
        }

        public IEnumerator<IВидеовход> GetEnumerator()
        {
            List<IВидеовход> копия;
            using (ReadLock.Lock(SyncRoot))
                копия = камеры.Cast<IВидеовход>().ToList();
            return копия.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The audio inputs of a server ("audio.input.[N]."); inputs from 128 on are those of the
    /// multi-channel board.
    /// </summary>
    public class ГруппаЗвуков : IГруппаЗвуков, IEnumerable<IАудиоустройство>
    {
        private readonly Сервер сервер;
        private readonly List<Аудиовход> звуки = new List<Аудиовход>();

        public ГруппаЗвуков(Сервер сервер)
        {
            this.сервер = сервер;
            SyncRoot = new NamedReaderWriterLock(сервер.Host + " ГруппаЗвуков.SyncRoot");
        }

        public NamedReaderWriterLock SyncRoot { get; private set; }

        public IАудиоустройство this[int index]
        {
            get
            {
                using (ReadLock.Lock(SyncRoot))
                    return index >= 0 && index < звуки.Count ? звуки[index] : null;
            }
        }

        /// <summary>
        /// The group stands for itself in both views; each input has its own player object.
        /// </summary>
        public IГруппаЗвуков ОбъектВПлеере
        {
            get { return this; }
        }

        public IГруппаЗвуков ОбъектВРеале
        {
            get { return this; }
        }

        public void Построить(ПередатчикКомманды передатчик, int число)
        {
            var добавленные = new List<Аудиовход>();
            var убранные = new List<Аудиовход>();
            using (WriteLock.Lock(SyncRoot))
            {
                // Inputs are trimmed from the end: with 5 inputs and число 3, inputs 4 and then 3
                // are removed, and later indices up to число − 1 are appended.
                while (звуки.Count > число)
                {
                    убранные.Add(звуки[звуки.Count - 1]);
                    звуки.RemoveAt(звуки.Count - 1);
                }
                for (int i = звуки.Count; i < число; i++)
                {
                    // The second AudioChannel argument is true when the index is at or above
                    // Clients.TServer.MaxVideoChannel.
                    var звук = new Аудиовход(сервер, передатчик, i, new AudioChannel(i, i >= Clients.TServer.MaxVideoChannel));
                    звуки.Add(звук);
                    добавленные.Add(звук);
                }
            }
            foreach (var звук in убранные)
            {
                звук.убратьСебяИзДерева();
                звук.Dispose();
            }
            foreach (var звук in добавленные)
            {
                if (звук.МожемПодключиться)
                    звук.добавитьСебяВДерево();
            }
        }

        public void Очистить()
        {
            Построить(null, 0);
        }

        public bool опознатьНастройку(string настройка, string value)
        {
            foreach (var звук in this)
            {
                // The cast holds because the list stores only Аудиовход objects.
                if (((Аудиовход)звук).опознатьНастройку(настройка, value))
                    return true;
            }
            return false;
        }

        public IEnumerator<IАудиоустройство> GetEnumerator()
        {
            List<IАудиоустройство> копия;
            using (ReadLock.Lock(SyncRoot))
                копия = звуки.Cast<IАудиоустройство>().ToList();
            return копия.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
