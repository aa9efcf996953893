/*
 * Defers subscribing video clients until every registered control has asked to subscribe, or until
 * a countdown of one-second timer ticks runs out. AddControl records a client as pending;
 * Subscribe moves a pending client into a waiting list. Once no client is pending, or the
 * countdown reaches zero, all waiting clients are subscribed together and both lists are cleared.
 * While suspended, which is the state after construction, Suspend and Clear, Subscribe acts at
 * once and the timer does nothing; Start sets the countdown and resumes batching. A client never
 * recorded by AddControl is subscribed at once.
 */
using System;
using System.Collections;
using Clients;
using vi;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Подсчитывает количество VideoControl'ов, работающих с оконечными каналами.
    /// Если после срабатывания секундного таймера список подписывающихся - пуст,
    /// то подписываем все камеры, которые подписывались на момент самого первого добавления в список,
    /// когда список был пустым.
    /// </summary>
    public class АдаптивнаяПодпискаНаВидео : ICamSubscribeManager
    {
        /// <summary>
        /// Guards both lists; the suspended flag and the countdown are read and written outside
        /// this lock.
        /// </summary>
        private NamedReaderWriterLock syncRoot =
            new NamedReaderWriterLock("АдаптивнаяПодпискаНаВидео_syncRoot", false);

        /// <summary>
        /// Ticks after Start before waiting clients are flushed regardless of pending ones: with 2,
        /// the first tick decrements to 1 and returns, and the second reaches 0 and flushes.
        /// </summary>
        const int defaultTimeOut = 2;

        readonly IТаймер секундныйТаймер;

        /// <summary>
        /// Clients added through AddControl that have not yet called Subscribe.
        /// </summary>
        ArrayList списокПотоков;
        /// <summary>
        /// Clients that called Subscribe while batching was active and now wait for the collective
        /// flush.
        /// </summary>
        ArrayList списокЗалогинившихсяПотоков;

        int countdown;
        bool suspended;

        public АдаптивнаяПодпискаНаВидео(IТаймер секундныйТаймер)
        {
            this.секундныйТаймер = секундныйТаймер;
            списокПотоков = new ArrayList();
            списокЗалогинившихсяПотоков = new ArrayList();
            секундныйТаймер.Tick += секундныйТаймер_Tick;
            suspended = true;
        }

        #region ICamSubscribeManager

        public void AddControl(TVideoClient videoClient)
        {
            using (WriteLock.Lock(syncRoot))
                списокПотоков.Add(videoClient);
        }

        public void Subscribe(TVideoClient videoClient)
        {
                            using (WriteLock.Lock(syncRoot))
                            {
                                if (!списокПотоков.Contains(videoClient))
                                {
                                    videoClient.Subscribe();
                                    return;
                                }
                                списокПотоков.Remove(videoClient);
                                if (suspended)
                                {
                                    videoClient.Subscribe();
                                    return;
                                }
                                списокЗалогинившихсяПотоков.Add(videoClient);
                            }
            // Called after the write lock is released, because the flush takes its own read lock.
            подписатьсяЕслиМожно();
        }

        public void Suspend()
        {
            suspended = true;
        }

        public void Start()
        {
            countdown = defaultTimeOut;
            suspended = false;
            подписатьсяЕслиМожно();
        }

        public void Clear()
        {
            suspended = true;
            using (WriteLock.Lock(syncRoot))
            {
                списокПотоков.Clear();
                списокЗалогинившихсяПотоков.Clear();
            }
        }

        public void RemoveControl(TVideoClient videoClient)
        {
            using (WriteLock.Lock(syncRoot))
                списокПотоков.Remove(videoClient);
        }

        #endregion

        private void секундныйТаймер_Tick(object sender, EventArgs e)
        {
            if (suspended)
            {
                return;
            }
            // Pre-decrement, so the flush happens on the tick that brings countdown to zero or
            // below.
            if (--countdown > 0)
            {
                return;
            }

            using (ReadLock.Lock(syncRoot))
            foreach (VideoConnection item in списокЗалогинившихсяПотоков)
            {
                item.Subscribe();
            }
            // Clear also suspends the manager, so after a flush further Subscribe calls act
            // immediately until Start is called again.
            Clear();
        }

        private void подписатьсяЕслиМожно()
        {
            if (suspended)
            {
                return;
            }
            // While any control is still pending, the batch waits for it or for the countdown.
            if (списокПотоков.Count != 0)
            {
                return;
            }
                using (ReadLock.Lock(syncRoot))
                    foreach (VideoConnection item in списокЗалогинившихсяПотоков)
                    {
                        item.Subscribe();
                    }
                Clear();
        }
    }
}
