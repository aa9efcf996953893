/*
 * Base for a controller shown in the archive view. Identity, icon and most rights come from the
 * live IКонтроллёр, while the filter, the tree node and the THWController subscription belong to
 * this object. The Controller setter subscribes to stateChange, and subclasses handle each report.
 * Subclasses also apply filters to their pins or loops and report back through SlaveChanged.
 * Filter changes are passed up to IODevicesВПлеере through its SlaveChanged and
 * ВызватьOnСменаФильтра.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HWControllers;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// A controller (ADAM module, ВЭРС panel) as the archive view shows it. Name, rights and marker
    /// are the live controller's; the filter and the archive controller it listens to (VideoClient's
    /// THWController from the player's controller list) are its own. A state report of that
    /// controller goes to the subclass, which hands it to its pins or loops.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public abstract class КонтроллерВПлеере : IКонтроллёр, IОбъектВДереве, IОбъектСУровнемДоступа, IОбъектСоСложнымФильтром
    {
        protected readonly IКонтроллёр контроллёр;
        protected THWController controller;
        /// <summary>
        /// Stays true while настроитьФильтры runs, so subclasses can skip the per-child
        /// SlaveChanged calls; a single SlaveChanged(null) follows at the end.
        /// </summary>
        protected bool игнорироватьSlaveChanged;
        /// <summary>
        /// Starts at Ничего; the context menu then offers only Всё.
        /// </summary>
        private ФильтрСложныйEnum фильтр = ФильтрСложныйEnum.Ничего;
        private readonly Decorators decorators;
        private УправлениеОтображением _управлениеОтображением;

        protected КонтроллерВПлеере(IКонтроллёр контроллёр)
        {
            this.контроллёр = контроллёр;
            decorators = DecoratorsFactory.createDecorators(this);
        }

        /// <summary>
        /// The archive controller of this address; the state reports are followed from the one set
        /// last.
        /// </summary>
        public THWController Controller
        {
            get { return controller; }
            set
            {
                // The old controller is unsubscribed first, so a replaced THWController no longer
                // calls controller_stateChange; assigning null only detaches.
                if (controller != null)
                    controller.stateChange -= controller_stateChange;
                controller = value;
                if (controller != null)
                    controller.stateChange += controller_stateChange;
            }
        }

        protected abstract void controller_stateChange();
        protected abstract void установитьФильтрПодчинённыхОбъектов(ФильтрПростойEnum value);
        protected abstract void настроитьФильтрыПодчинённыхОбъектов(TProject активныйПроект, string view);
        public abstract void сброситьСостояние();
        public abstract void удалитьНовыеУстройстваInternal();

        public IODevicesВПлеере IODevicesВПлеере
        {
            // Reaches the switch's playback object through the live controller's group, so the
            // live controller must already belong to a group.
            get { return (IODevicesВПлеере)контроллёр.ГруппаКонтроллёров.IODevices.ОбъектВПлеере; }
        }

        /// <summary>
        /// Devices made only for playback leave the tree when the view closes.
        /// </summary>
        public void удалитьНовыеУстройства()
        {
            // The choice comes from the live controller's УдалятьУстройстваПриЗакрытииВида unless
            // a subclass overrides it.
            if (УдалятьУстройстваПриЗакрытииВида)
                удалитьНовыеУстройстваInternal();
        }

        public void настроитьФильтры(TProject активныйПроект, string view)
        {
            // If настроитьФильтрыПодчинённыхОбъектов throws, the flag stays true and the final
            // SlaveChanged(null) is not reached.
            игнорироватьSlaveChanged = true;
            настроитьФильтрыПодчинённыхОбъектов(активныйПроект, view);
            игнорироватьSlaveChanged = false;
            SlaveChanged(null);
        }

        #region фильтр

        public ФильтрСложныйEnum Фильтр
        {
            get { return фильтр; }
            set
            {
                // Setting the same value, or lacking the playback right (МожемПодключиться is
                // МожемВоспроизводить), leaves the filter as it is and raises no events.
                if (фильтр == value || !МожемПодключиться)
                    return;
                _setФильтр(value);
                // Only Выбранные is kept from the pins or loops. Any other value is cast by number
                // to ФильтрПростойEnum and applied to them.
                if (value != ФильтрСложныйEnum.Выбранные)
                    установитьФильтрПодчинённыхОбъектов((ФильтрПростойEnum)value);
                IODevicesВПлеере.ВызватьOnСменаФильтра(this);
            }
        }

        /// <summary>
        /// Sets the controller's own filter without touching its pins or loops; the switch
        /// recomputes its filter from its controllers and contacts.
        /// </summary>
        protected void _setФильтр(ФильтрСложныйEnum value)
        {
            if (фильтр == value)
                return;
            фильтр = value;
            // The order is this object's СменаФильтра, then the switch's SlaveChanged, then a node
            // refresh.
            if (СменаФильтра != null)
                СменаФильтра(this);
            ((IОбъектСоСложнымФильтром)IODevicesВПлеере).SlaveChanged(this);
            Refresh();
        }

        public ФильтрОбщий ФильтрОбъекта
        {
            // The setter goes through Фильтр, so the rights check and the push down to pins or
            // loops still apply.
            get { return фильтр; }
            set { Фильтр = value; }
        }

        public event СменаФильтраHandler СменаФильтра;

        public abstract void SlaveChanged(IОбъектСФильтром slave);

        #endregion

        #region IКонтроллёр

        public IГруппаКонтроллёров ГруппаКонтроллёров { get { return IODevicesВПлеере.Контроллёры; } }
        public КонтролёрЗаглушка создатьЗаглушку() { return контроллёр.создатьЗаглушку(); }
        /// <summary>
        /// The controller counts as lost when no archive controller is attached or when the
        /// attached one reports isLost.
        /// </summary>
        public bool IsLost { get { return controller == null || controller.isLost; } }
        public virtual bool УдалятьУстройстваПриЗакрытииВида { get { return контроллёр.УдалятьУстройстваПриЗакрытииВида; } }
        public ВклВыклType Состояние { get { return контроллёр.Состояние; } }

        public virtual IEnumerator GetEnumerator()
        {
            return new PlayersObjectsEnumerator(контроллёр.GetEnumerator());
        }

        #endregion

        #region IИсточникСигнала

        public int ПорядковыйНомер { get { return контроллёр.ПорядковыйНомер; } }
        public Domination.Net.Host Host { get { return контроллёр.Host; } }
        public ТипИсточникаEnum Категория { get { return контроллёр.Категория; } }
        public IСервер Сервер { get { return IODevicesВПлеере.Сервер; } }
        public МаркерИсточника Маркер { get { return контроллёр.Маркер; } }
        public int CompareTo(object obj) { return контроллёр.CompareTo(obj); }

        #endregion

        #region права

        private IОбъектСУровнемДоступа хозяинПрав
        {
            // Rights come from the live controller when it implements IОбъектСУровнемДоступа;
            // otherwise they come from the switch.
            get { return контроллёр as IОбъектСУровнемДоступа ?? IODevicesВПлеере; }
        }

        public int Уровень_доступа { get { return хозяинПрав.Уровень_доступа; } }
        public IДоступ Права { get { return хозяинПрав.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return хозяинПрав.ПолитикаБезопасности; } }
        /// <summary>
        /// Connecting requires the playback right, which needs both the switch's
        /// МожемВоспроизводить and the rights owner's.
        /// </summary>
        public bool МожемПодключиться { get { return МожемВоспроизводить; } }
        public bool МожемНастраивать { get { return хозяинПрав.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return IODevicesВПлеере.МожемВоспроизводить && хозяинПрав.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return хозяинПрав.МожемУправлять; } }

        #endregion

        #region дерево

        public virtual int Отображение { get { return контроллёр.Отображение; } }
        Decorators IОбъектВДереве.Декораторы { get { return decorators; } }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var команды = new List<КоммандаКонтекстногоМеню>();
            // Without the right, the menu is empty. Otherwise Всё and Ничего are offered, minus
            // whichever is active; under Выбранные both appear.
            if (!МожемПодключиться)
                return команды;
            if (Фильтр != ФильтрСложныйEnum.Всё)
                команды.Add(new КоммандаКонтекстногоМеню("Всё", (s, e) => Фильтр = ФильтрСложныйEnum.Всё, 0));
            if (Фильтр != ФильтрСложныйEnum.Ничего)
                команды.Add(new КоммандаКонтекстногоМеню("Ничего", (s, e) => Фильтр = ФильтрСложныйEnum.Ничего, 1));
            return команды;
        }

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        public IОбъектВДереве ОбъектВРеале { get { return контроллёр; } }

        public void добавитьСебяВДерево()
        {
            // The node is added under the switch's playback object.
            ОбъектВДеревеHelper.добавитьСебяВДерево(IODevicesВПлеере, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
            // Clearing the display manager makes later Refresh calls do nothing.
            управлениеОтображением = null;
        }

        #endregion

        /// <summary>
        /// Stops following the archive controller.
        /// </summary>
        public void отключиться()
        {
            Controller = null;
        }

        public void Dispose()
        {
            // Dispose drops the archive subscription and the СменаФильтра listeners; the tree node
            // is left as it is.
            отключиться();
            СменаФильтра = null;
        }

        public override string ToString()
        {
            return контроллёр.ToString();
        }
    }
}
