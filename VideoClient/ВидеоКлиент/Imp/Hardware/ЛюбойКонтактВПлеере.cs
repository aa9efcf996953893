/*
 * Sits between the live contact and the archive tree. Played-back state enters through
 * изменитьСостояние, which records whether it changed and passes that on to принятьСостояние;
 * subclasses may also call принятьСостояние directly with their own change flag. A filter change
 * is announced in a fixed order: to the contact's own listeners, then to the owner with the
 * compound filter, then to IODevicesВПлеере, and finally the row is redrawn. Alarm texts, levels,
 * local events and the alarm-settings events are read from or forwarded to the wrapped live
 * object, but the alarm events themselves belong to this object.
 */
using System;
using System.Collections.Generic;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// A contact (ADAM pin, I/O contact, alarm loop) as the archive view shows it: name, rights and
    /// messages are the live object's; the filter and the state played back from the archive are its
    /// own. The first state it is given only makes the state known (СостояниеОпределено); each later
    /// change raises Тревога with the event the subclass builds.
    /// </summary>
    public abstract class ЛюбойКонтактВПлеере : IЛюбойКонтакт, IОбъектВДереве, IОбъектСУровнемДоступа, IОбъектСФильтром, IDisposable
    {
        /// <summary>
        /// The live object this one shows; identity, alarm settings, local events and ToString are
        /// all taken from it.
        /// </summary>
        protected readonly IОбъектСОповещением источник;
        /// <summary>
        /// The same object when it also carries access rights, otherwise null, in which case
        /// хозяинПрав falls back to IODevicesВПлеере.
        /// </summary>
        protected readonly IОбъектСУровнемДоступа контакт;
        /// <summary>
        /// True until the first state arrives; принятьСостояние clears it and takes that first
        /// state as a baseline rather than a change.
        /// </summary>
        protected bool состояниеНеопределено = true;
        protected bool состояние;
        /// <summary>
        /// Starts at Ничего, under which changes are redrawn but raised as no alarm.
        /// </summary>
        private ФильтрПростойEnum фильтр = ФильтрПростойEnum.Ничего;
        private Decorators decorators;

        protected ЛюбойКонтактВПлеере(IОбъектСОповещением контакт)
        {
            источник = контакт;
            this.контакт = контакт as IОбъектСУровнемДоступа;
            decorators = DecoratorsFactory.createDecorators(this);
        }

        protected abstract IОбъектСоСложнымФильтром ХозяинСФильтром { get; }
        public abstract IODevicesВПлеере IODevicesВПлеере { get; }
        protected abstract string Сообщение1Default { get; }
        protected abstract string Сообщение2Default { get; }
        protected abstract СобытиеВводаВывода new_СобытиеВводаВывода(DateTime time, int hash);

        #region фильтр

        public ФильтрПростойEnum Фильтр
        {
            get { return фильтр; }
            set
            {
                // Setting the same value again stops here, so listeners hear only real changes.
                if (фильтр == value)
                    return;
                фильтр = value;
                // Notification order: own subscribers, then the owner with the compound filter
                // when there is one, then the archive's device set, then the tree row.
                if (СменаФильтра != null)
                    СменаФильтра(this);
                if (ХозяинСФильтром != null)
                    ХозяинСФильтром.SlaveChanged(this);
                IODevicesВПлеере.ВызватьOnСменаФильтра(this);
                Refresh();
            }
        }

        public ФильтрОбщий ФильтрОбъекта
        {
            get { return фильтр; }
            // Goes through Фильтр so the same equality check and notifications apply.
            set { Фильтр = value; }
        }

        public event СменаФильтраHandler СменаФильтра;

        #endregion

        #region состояние

        public event Action<ЛюбойКонтактВПлеере> СостояниеОпределено;

        public bool СостояниеНеопределено
        {
            get { return состояниеНеопределено; }
            set { состояниеНеопределено = value; }
        }

        public bool Состояние
        {
            get { return состояние; }
        }

        public void изменитьСостояние(bool новоеСостояние, DateTime time, int stateHash)
        {
            // Compared before overwriting: held false and new true give изменилось true; held
            // false and new false give false.
            bool изменилось = состояние != новоеСостояние;
            состояние = новоеСостояние;
            принятьСостояние(изменилось, time, stateHash);
        }

        /// <summary>
        /// The first state only makes it known; a later change is redrawn and, unless the filter
        /// hides the contact, raised as an alarm with the subclass's event.
        /// </summary>
        protected void принятьСостояние(bool изменилось, DateTime time, int stateHash)
        {
            // The first state only ends the undefined period, whatever its value: no redraw and no
            // alarm even for a true state, since there is no earlier state to change from.
            if (состояниеНеопределено)
            {
                состояниеНеопределено = false;
                if (СостояниеОпределено != null)
                    СостояниеОпределено(this);
                return;
            }
            if (!изменилось)
                return;
            Refresh();
            // Under the Ничего filter, or with nobody subscribed to either alarm event, nothing
            // more is done and new_СобытиеВводаВывода is not even called.
            if (фильтр == ФильтрПростойEnum.Ничего || (Тревога == null && ТревогаДляActiveX == null))
                return;
            // One args object, carrying the subclass's event and the вСобытия and вIO flags, is
            // built once and passed to both alarm events.
            var args = new ТревогаEventArgs(new_СобытиеВводаВывода(time, stateHash), time, ФлагиДобавленияВЛог.вСобытия | ФлагиДобавленияВЛог.вIO);
            if (Тревога != null)
                Тревога(this, args);
            if (ТревогаДляActiveX != null)
                ТревогаДляActiveX(this, args);
        }

        #endregion

        #region оповещение: тексты и уровни живого контакта

        public virtual string Сообщение1
        {
            // Uses the live contact's text when the source is a contact, otherwise the subclass's
            // default.
            get { var к = источник as IЛюбойКонтакт; return к != null ? к.Сообщение1 : Сообщение1Default; }
        }

        public virtual string Сообщение2
        {
            get { var к = источник as IЛюбойКонтакт; return к != null ? к.Сообщение2 : Сообщение2Default; }
        }

        public string Сообщение
        {
            // A true state shows Сообщение1, a false one Сообщение2.
            get { return состояние ? Сообщение1 : Сообщение2; }
        }

        public string СигналTревоги
        {
            get { return источник.СигналTревоги; }
            // Writes are set on the live object, not kept here.
            set { источник.СигналTревоги = value; }
        }

        public ТипСобытияEnum УровеньТревоги
        {
            get { return источник.УровеньТревоги; }
            set { источник.УровеньТревоги = value; }
        }

        public event ТревогаHandler Тревога;
        public event ТревогаHandler ТревогаДляActiveX;

        public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено
        {
            // Handlers are attached to the live object, not to this one, so this object's Dispose
            // does not detach them.
            add { источник.ОповещениеОТревогахИзменено += value; }
            remove { источник.ОповещениеОТревогахИзменено -= value; }
        }

        public event IОбъектСОповещениемHandler ЗвукТревогиИзменён
        {
            add { источник.ЗвукТревогиИзменён += value; }
            remove { источник.ЗвукТревогиИзменён -= value; }
        }

        public void очиститьСписокЛокСобытий()
        {
            источник.очиститьСписокЛокСобытий();
        }

        public void добавитьЛокСобытие(События.LocalEvent локСобытие)
        {
            источник.добавитьЛокСобытие(локСобытие);
        }

        #endregion

        #region IИсточникСигнала

        public int ПорядковыйНомер { get { return источник.ПорядковыйНомер; } }
        public Domination.Net.Host Host { get { return источник.Host; } }
        public ТипИсточникаEnum Категория { get { return источник.Категория; } }
        public IСервер Сервер { get { return IODevicesВПлеере.Сервер; } }
        public МаркерИсточника Маркер { get { return источник.Маркер; } }

        public int CompareTo(object obj)
        {
            return источник.CompareTo(obj);
        }

        #endregion

        #region права: живого контакта, иначе коммутатора

        private IОбъектСУровнемДоступа хозяинПрав
        {
            // Falls back to IODevicesВПлеере when the live object has no rights of its own.
            get { return контакт ?? (IОбъектСУровнемДоступа)IODevicesВПлеере; }
        }

        public int Уровень_доступа { get { return хозяинПрав.Уровень_доступа; } }
        public IДоступ Права { get { return хозяинПрав.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return хозяинПрав.ПолитикаБезопасности; } }
        /// <summary>
        /// In the archive view, connecting means being able to play back.
        /// </summary>
        public bool МожемПодключиться { get { return МожемВоспроизводить; } }
        public bool МожемНастраивать { get { return хозяинПрав.МожемНастраивать; } }
        /// <summary>
        /// Both the archive's device set and the rights holder must allow playback.
        /// </summary>
        public virtual bool МожемВоспроизводить { get { return IODevicesВПлеере.МожемВоспроизводить && хозяинПрав.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return хозяинПрав.МожемУправлять; } }

        #endregion

        #region дерево

        public int Отображение
        {
            // The source must also be a tree object; otherwise the cast throws
            // InvalidCastException.
            get { return ((IОбъектВДереве)источник).Отображение; }
        }

        Decorators IОбъектВДереве.Декораторы { get { return decorators; } }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var команды = new List<КоммандаКонтекстногоМеню>();
            if (!МожемПодключиться)
                return команды;
            // Offers only the opposite of the current choice: any filter other than Всё gets
            // "Всё", and Всё gets "Ничего".
            if (Фильтр != ФильтрПростойEnum.Всё)
                команды.Add(new КоммандаКонтекстногоМеню("Всё", (s, e) => Фильтр = ФильтрПростойEnum.Всё, 0));
            else
                команды.Add(new КоммандаКонтекстногоМеню("Ничего", (s, e) => Фильтр = ФильтрПростойEnum.Ничего, 1));
            return команды;
        }

        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        /// <summary>
        /// Null when the source is not a tree object.
        /// </summary>
        public IОбъектВДереве ОбъектВРеале { get { return источник as IОбъектВДереве; } }

        public virtual void добавитьСебяВДерево()
        {
            // Placed under the archive's device set in the tree.
            ОбъектВДеревеHelper.добавитьСебяВДерево(IODevicesВПлеере, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
            // Dropping the display link after removal makes later Refresh calls do nothing.
            управлениеОтображением = null;
        }

        #endregion

        public void Dispose()
        {
            // Clears only this object's own events; the forwarded alarm-settings handlers stay on
            // the live object.
            СменаФильтра = null;
            Тревога = null;
            ТревогаДляActiveX = null;
            СостояниеОпределено = null;
        }

        public override string ToString()
        {
            return источник.ToString();
        }
    }
}
