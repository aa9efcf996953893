/*
 * Models a live ADAM controller that owns one input pin group and one output pin group. Hardware
 * state changes reach both groups only while the controller isn't lost and the user may connect;
 * the StateChange event is raised in every case. Creating, adding, removing and deleting groups
 * run on the thread that СистемныеОбъекты.synchronizeInvoke marshals to, and they hold SyncRoot
 * while touching the groups. Settings keys under this controller's prefix go to the base class
 * first, then to the group named by "in." or "out.".
 */
using System;
using System.Collections;
using System.Threading;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using HWControllers;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
	public class Адам: Контроллёр, IАдам
	{
        InPins inPins;
        OutPins outPins;

        public delegate void AdamStateChangeHandler(Адам sender);

        public event AdamStateChangeHandler StateChange;

        /// <summary>
        /// This cast assumes the underlying controller is a TAdam; any other type throws
        /// InvalidCastException.
        /// </summary>
        public HWControllers.TAdam adam
        {
            get { return (HWControllers.TAdam)controller; }
        }
        IPins IАдам.InPins
        {
            get { return inPins; }
        }
        IPins IАдам.OutPins
        {
            get { return outPins; }
        }
        public Pins InPins
        {
            get { return inPins; }
        }
        public Pins OutPins
        {
            get { return outPins; }
        }

        public const string ИМЯ = "ADAM";
        public const int кодТипа = 2;
        private readonly АдамВПлеере адамВПлеере;

        public Адам(ГруппаКонтроллёров группаКонтроллёров, int адрес, IОбъектСПравамиНаАрхив объектСПравамиНаАрхив)
            : base(группаКонтроллёров, адрес, объектСПравамиНаАрхив)
		{
            // The playback wrapper is built before the groups exist. It reads them through this
            // object's IАдам properties only when they are used.
            адамВПлеере = new АдамВПлеере(this);
            inPins = new InPins(this);
            outPins = new OutPins(this);
		}
        protected override string defaultName
        {
            get
            {
                return ИМЯ + " " + порядковыйНомер;
            }
        }
        public override ТипИсточникаEnum Категория
        {
            get
            {
                return ТипИсточникаEnum.Адам;
            }
        }

        public override int Отображение
        {
            get
            {
                return 21;
            }
        }

        public override IОбъектВДереве ОбъектВПлеере
        {
            get { return адамВПлеере; }
        }

        protected override void controller_stateChange()
        {
            base.controller_stateChange();
            // Pin state is copied from the hardware only when the controller isn't lost and the
            // user has connect rights. Subscribers are still notified.
            if (!wasLost && МожемПодключиться)
            {
                inPins.изменитьСостояние(adam, adam.StateHash);
                outPins.изменитьСостояние(adam, adam.StateHash);
            }
            if (StateChange != null)
                StateChange(this);
        }

        protected override void создатьГруппы()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                // The old groups are detached by reference. Even if removal is deferred to another
                // thread, it acts on these instances and not on the new ones created next.
                if (!inPins.IsNull || !outPins.IsNull) удалитьСтарыеГруппы(inPins, outPins);

                inPins = new InPins(this);
                outPins = new OutPins(this);
            }
            // This is called outside the lock, and it may only queue the work.
            добавитьГруппыВДерево();
        }

        public override void добавитьГруппыВДерево()
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            // Off the owning thread, the same method is queued with BeginInvoke and the call
            // returns at once. Callers therefore can't count on the tree being updated when it
            // returns.
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)добавитьГруппыВДерево, null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                if (inPins != null)
                    inPins.добавитьСебяВДерево();
                if (outPins != null)
                    outPins.добавитьСебяВДерево();
            }
        }
        public override void убратьГруппыИзДерева()
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)убратьГруппыИзДерева, null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                inPins.убратьСебяИзДерева();
                outPins.убратьСебяИзДерева();
            }
        }
        protected override void удалитьГруппы()
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)удалитьГруппы, null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                // This already runs on the owning thread, so removing the groups from the tree
                // happens at once, before they are cleared.
                убратьГруппыИзДерева();
                if (!inPins.IsNull) inPins.Clear();
                if (!outPins.IsNull) outPins.Clear();
            }
        }

        private void удалитьСтарыеГруппы(InPins староеIn, OutPins староеOut)
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)(() => удалитьСтарыеГруппы(староеIn, староеOut)), null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                староеIn.убратьСебяИзДерева();
                староеOut.убратьСебяИзДерева();
                if (!староеIn.IsNull) староеIn.Clear();
                if (!староеOut.IsNull) староеOut.Clear();
            }
        }

        /// <summary>
        /// Returns false only for keys without this controller's prefix. Any prefixed key counts as
        /// handled even if neither the base class nor a pin group uses it. The "in." or "out." part
        /// stays on the key passed to the group.
        /// </summary>
        public override bool опознатьНастройку(String настройка, String value)
        {
            if (настройка.StartsWith(строкаНастройки))
            {
                if (base.опознатьНастройку(настройка, value))
                    return true;
                настройка = настройка.Substring(строкаНастройки.Length);
                if (настройка.StartsWith("in."))
                {
                    if (inPins != null)
                    {
                        inPins.опознатьНастройку(настройка, value);
                        return true;
                    }
                }
                else if (настройка.StartsWith("out."))
                {
                    if (outPins != null)
                    {
                        outPins.опознатьНастройку(настройка, value);
                        return true;
                    }
                }
                return true;
            }
            return false;
        }
        public override КонтролёрЗаглушка создатьЗаглушку()
        {
            return new АдамЗаглушка((Domination.Net.Host)Host, порядковыйНомер) { Имя = ToString() };
        }
        public override IEnumerator GetEnumerator()
        {
            // A lost controller shows no groups; otherwise the input group is yielded and then the
            // output group.
            if (IsLost)
                return new ArrayList().GetEnumerator();
            else
                return new АдамEnumerator(this);
        }
    }
}
