/*
 * Switches the client to a requested view when an alarm arrives and holds it there for a set time,
 * then returns to the view the user had before. открытьВид filters requests, keeps or refreshes
 * the current hold or queues a lower-priority request, and hands the switch to the UI thread. The
 * one-second timer later replaces an expired or outranked hold with the queued request, or
 * restores the remembered view. Registered mechanisms are locked when a view is switched and
 * unlocked when the hold ends. The hold, the single queued request and the remembered view are
 * guarded by SyncRoot in открытьВид and in the timer handler.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using vi;
namespace ВидеоКлиент.Логика
{
    public class ДиспетчерОткрытияВидовПоТревоге : IДиспетчерОткрытияВидовПоТревоге, IDisposable
    {
        readonly IViewManager менеджерВидов;

        readonly IУправляемаяФорма форма;

        readonly IТаймер секундныйТаймер;

        readonly ITimeService timeService;

        readonly ISynchronizeInvoke synchronizeInvoke;

        private readonly NamedObject SyncRoot = new NamedObject("ДиспетчерОткрытияВидовПоТревоге.SyncRoot");
        /// <summary>
        /// Guards only the mechanism list; the timer takes it while holding SyncRoot, and no code
        /// takes them in the reverse order.
        /// </summary>
        private readonly NamedObject механизмыСБлокировкой_SyncRoot = new NamedObject("ДиспетчерОткрытияВидовПоТревоге.механизмыСБлокировкой_SyncRoot");

        #region Вспомогательные классы

        /// <summary>
        /// One hold request: the view name, how long to keep it, its priority and the alarm source,
        /// with the period measured from the last reset using the injected time service.
        /// </summary>
        class УдержаниеВида
        {
            public string имяВида;
            private TimeSpan необходимоУдерживать;
            public int приоритет;
            public МаркерИсточника sender;

            private readonly ITimeService timeService;
            private DateTime времяНачалаУдержания;

            public УдержаниеВида(АргументыУдержанияВида аргументыУдержанияВида, ITimeService timeService, МаркерИсточника sender)
            {
                this.timeService = timeService;
                имяВида = аргументыУдержанияВида.имяВида;
                необходимоУдерживать = аргументыУдержанияВида.удержание;
                приоритет = аргументыУдержанияВида.приоритет;
                this.sender = sender;
                сброситьВремя();
            }

            public bool ВремяУдержанияИстекло
            {
                get
                {
                    // Expired once the full period has passed since the last reset: a 30-second
                    // hold reset at second 0 counts as expired from second 30 on.
                    return timeService.Now.Subtract(времяНачалаУдержания) >= необходимоУдерживать;
                }
            }

            public void сброситьВремя()
            {
                времяНачалаУдержания = timeService.Now;
            }
        }

        delegate void открытьВидHandler(МаркерИсточника sender, АргументыУдержанияВида аргументыУдержанияВида);
        #endregion // Вспомогательные классы

        #region fields
        /// <summary>
        /// Hold in force, or null when no view is being held.
        /// </summary>
        УдержаниеВида удержаниеСейчас;
        /// <summary>
        /// User's view captured when a hold starts with none active, and restored when the last
        /// hold ends.
        /// </summary>
        string видКоторыйВосстановим;
        bool игнорироватьОбращения;
        /// <summary>
        /// Single-slot queue: at most one waiting request, replaced by any request of equal or
        /// higher priority.
        /// </summary>
        УдержаниеВида очередьНаУдержание;
        ArrayList механизмыСБлокировкой = new ArrayList();
        #endregion // fields

        /// <summary>
        /// Признак того, что не следует перескакивать в тревожный вид при поступлении сигналов тревоги. 
        /// </summary>
        public bool ИгнорироватьОбращения
        {
            get
            {
                return игнорироватьОбращения;
            }

            set
            {
                // Set while a hold is active, this makes the next timer tick that acts drop the
                // hold without switching back.
                игнорироватьОбращения = value;
            }
        }

        /// <summary>
        /// Добавить механизм, который следует блокировать при удержании вида.
        /// </summary>
        /// <param name="механизмСБлокировкой"></param>
        public void добавитьМеханизмСБлокировкой(IМеханизмСБлокировкой механизмСБлокировкой)
        {
            using (TimedLock.Lock(механизмыСБлокировкой_SyncRoot))
            {
                механизмыСБлокировкой.Add(механизмСБлокировкой);
            }
        }
     

        public ДиспетчерОткрытияВидовПоТревоге(
            IViewManager менеджерВидов, 
            IУправляемаяФорма форма, 
            IТаймер секундныйТаймер, 
            ITimeService timeService,
            ISynchronizeInvoke synchronizeInvoke
            )
        {
            this.менеджерВидов = менеджерВидов;
            this.форма = форма;
            this.секундныйТаймер = секундныйТаймер;
            this.synchronizeInvoke = synchronizeInvoke;
            this.timeService = timeService;
            // Removed in Dispose; while subscribed, the timer references this dispatcher and keeps
            // calling it.
            секундныйТаймер.Tick += new EventHandler(секундныйТаймер_Tick);
        }

        public void Dispose()
        {
            секундныйТаймер.Tick -= секундныйТаймер_Tick;
        }

        #region Позволяет избежать повторного восстановления вида
        /// <summary>
        /// Forgets the hold, the queued request and the view to restore, so the timer does nothing
        /// until a new hold and a later alarm remembers the view current at that time.
        /// </summary>
        void IДиспетчерОткрытияВидовПоТревоге.сброс()
        {
            удержаниеСейчас = null;
            очередьНаУдержание = null;
            видКоторыйВосстановим = string.Empty;
        }
        #endregion

        public void открытьВид(МаркерИсточника sender, АргументыУдержанияВида аргументыУдержанияВида)
        {
            // Because && binds tighter than ||, a request is dropped when switching is off, when
            // the hold is zero seconds, or when the arguments are empty and the source is not a
            // video camera.
            if (ИгнорироватьОбращения || аргументыУдержанияВида.удержание.TotalSeconds == 0 || аргументыУдержанияВида.IsEmpty && (sender == null || sender.Тип != ТипИсточникаEnum.video))
            {
                return;
            }
            // In an archive view, the request is honoured only when its arguments allow leaving
            // the archive.
            if (!менеджерВидов.Вид.вРеальномВремени && !аргументыУдержанияВида.уходитьИзАрхивногоВида)
            {
                return;
            }

            using (TimedLock.Lock(SyncRoot))
            {
                // Сбрасываем удержание, если мы переключились куда-то сами.
                if (удержаниеСейчас != null && (string)менеджерВидов.Вид.имя != удержаниеСейчас.имяВида)
                    удержаниеСейчас = null;

                if (удержаниеСейчас != null)
                {
                    // Strictly greater: a request of equal priority takes over the current hold,
                    // and a lower one waits in the queue.
                    if (удержаниеСейчас.приоритет > аргументыУдержанияВида.приоритет)
                    {
                        добавитьВОчередьНаУдержание(sender, аргументыУдержанияВида);
                        return;
                    }

                    // A repeated alarm for the view already held restarts its hold period instead
                    // of switching.
                    if (удержаниеСейчас.имяВида == аргументыУдержанияВида.имяВида)
                    {
                        удержаниеСейчас.сброситьВремя();
                        return;
                    }
                } else
                {
                    // The view is remembered only when no hold is active, so a chain of holds
                    // still returns to the user's view from before the first one; a virtual view
                    // leaves the previous value in place.
                    if (менеджерВидов.Вид.Виртуальный == false)
                        видКоторыйВосстановим = (string)менеджерВидов.Вид.имя;
                }
                УдержаниеВида кандидатНаУдержание = new УдержаниеВида(аргументыУдержанияВида, timeService, sender);

                // Called under SyncRoot; if OpenView marshals to the UI thread, its work runs
                // after the lock has been released.
                OpenView(sender, аргументыУдержанияВида, кандидатНаУдержание);
            }
        }

        void OpenView(МаркерИсточника sender, АргументыУдержанияВида аргументыУдержанияВида, УдержаниеВида кандидатНаУдержание)
        {
            // Without a synchronizer, or when already on its thread, the switch happens
            // synchronously.
            if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.BeginInvoke(new Action<МаркерИсточника, АргументыУдержанияВида, УдержаниеВида>(OpenView), new object[] { sender, аргументыУдержанияВида, кандидатНаУдержание });
                return;
            }

            // Переключаемся, если это не одно и то же.
            if ((string)менеджерВидов.Вид.имя != кандидатНаУдержание.имяВида)
                сменаВида(кандидатНаУдержание);

            // Если переключение состоялось - удерживаем новый вид.
            if ((string)менеджерВидов.Вид.имя == кандидатНаУдержание.имяВида)
                удержаниеСейчас = кандидатНаУдержание;
            else
                // Иначе - добавляем в очередь.
                добавитьВОчередьНаУдержание(sender, аргументыУдержанияВида);

            // Restoring a minimized window is controlled separately by the request's own flag,
            // whether it became the hold or was queued.
            if (форма.WindowState == FormWindowState.Minimized && аргументыУдержанияВида.разворачивать)
                форма.Restore();
        }

        private void сменаВида(УдержаниеВида удержаниеВида)
        {
            // An empty view name means a jump to alarm views without a named view: only a video
            // source leads to an action, adding its camera to the virtual view; otherwise nothing
            // changes and nothing is locked.
            var sender = удержаниеВида.sender;
            // Сигнал "перейти к тревожным видам" без указания вида
            if (удержаниеВида.имяВида == string.Empty)
            {
                // показываем вид с камерой если есть
                if (sender != null && sender.Тип == ТипИсточникаEnum.video)
                {
                    менеджерВидов.добавитьКамеруВВиртуальныйВид(sender.Host, sender.Номер, null);
                    заблокироватьДругиеМеханизмы();
                }
                return;
            }
            // Changes the view without closing open dialogs, then locks the mechanisms for the
            // duration of the hold.
            менеджерВидов.сменаВидаНезакрываяДиалоги(удержаниеВида.имяВида);
            заблокироватьДругиеМеханизмы();
        }

        private void секундныйТаймер_Tick(object sender, EventArgs e)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                var очередь = самыйПриоритетныйИзОчередиУдержания();
                // Proceeds only when a hold exists and either it has expired or the queued request
                // has equal or higher priority: with an unexpired hold of priority 5, a queued 3
                // returns here, while a queued 5 preempts.
                if ((очередь == null || удержаниеСейчас == null || очередь.приоритет < удержаниеСейчас.приоритет) &&
                    (удержаниеСейчас == null || !удержаниеСейчас.ВремяУдержанияИстекло)
                )
                    return;

                // If the user has moved away from the held view, or switching is turned off, the
                // hold is dropped, the other mechanisms are unlocked and the view is not switched back.
                if ((string)менеджерВидов.Вид.имя == удержаниеСейчас.имяВида && !ИгнорироватьОбращения)
                {
                    // The queued request becomes the hold without a fresh reset, so its period
                    // counts from when it was queued; the mechanisms stay locked.
                    var удержание = извлечьСамыйПриоритетныйИзОчередиУдержания();
                    if (удержание != null)
                    {
                        if ((string)менеджерВидов.Вид.имя != удержание.имяВида)
                            сменаВида(удержание);
                        удержаниеСейчас = удержание;
                        return;
                    }
                    // Очередь пуста, возвращяемся, если есть повод.
                    if ((string)менеджерВидов.Вид.имя != видКоторыйВосстановим)
                        менеджерВидов.сменаВидаНезакрываяДиалоги(видКоторыйВосстановим);
                }
                // Reached after restoring, or when the hold is abandoned; in the abandoned case
                // any queued request is kept.
                разблокироватьДругиеМеханизмы();
                удержаниеСейчас = null;
            }
        }

        private void разблокироватьДругиеМеханизмы()
        {
            using (TimedLock.Lock(механизмыСБлокировкой_SyncRoot))
            {
                foreach (IМеханизмСБлокировкой механизмСБлокировкой in механизмыСБлокировкой)
                {
                    механизмСБлокировкой.Блокировка = false;
                }
            }
        }

        private void заблокироватьДругиеМеханизмы()
        {
            using (TimedLock.Lock(механизмыСБлокировкой_SyncRoot))
            {
                foreach (IМеханизмСБлокировкой механизмСБлокировкой in механизмыСБлокировкой)
                {
                    механизмСБлокировкой.Блокировка = true;
                }
            }
        }

        private void добавитьВОчередьНаУдержание(МаркерИсточника sender, АргументыУдержанияВида аргументыУдержанияВида)
        {
            // Expired requests are discarded first, so a waiting request lives only as long as its
            // own hold period.
            if (очередьНаУдержание != null && очередьНаУдержание.ВремяУдержанияИстекло)
                очередьНаУдержание = null;

            // A queued request of strictly higher priority is kept; an equal or higher new request
            // replaces it, so the latest one wins a tie.
            if (очередьНаУдержание != null && очередьНаУдержание.приоритет > аргументыУдержанияВида.приоритет)
                return;

            очередьНаУдержание = new УдержаниеВида(аргументыУдержанияВида, timeService, sender);
        }

        /// <summary>
        /// Returns the waiting request, if it has not expired, and empties the slot either way.
        /// </summary>
        private УдержаниеВида извлечьСамыйПриоритетныйИзОчередиУдержания()
        {
            var удержание = самыйПриоритетныйИзОчередиУдержания();
            очередьНаУдержание = null;
            return удержание;
        }

        private УдержаниеВида самыйПриоритетныйИзОчередиУдержания()
        {
            if (очередьНаУдержание != null && очередьНаУдержание.ВремяУдержанияИстекло)
                очередьНаУдержание = null;

            return очередьНаУдержание;
        }
    }
}
