/*
 * Models a server's I/O devices node: the constructor builds a contact group and a controller
 * group from the current "hw." settings, along with a player-side twin, and later setting changes
 * reach the groups through опознатьНастройку. Rights and archive permissions are read through the
 * server, so the node keeps none of its own. IODevicesEnumerator walks the controllers and then
 * the contacts, and that order drives both tree insertion and plain enumeration. Dispose must run
 * to release the groups and their server subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// The I/O devices of a server, under its "hw." settings: the contacts of its COM port
    /// ("contacts.") and the controllers on that port ("com1.[address]."). It is shown under the
    /// server in the tree, with its archive view beside it.
    /// </summary>
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public class IODevices : ПередатчикКомманды, IIODevices, IОбъектСМаркером, IComparable, IDisposable
    {
        public const string базоваяCтрокаНастройки = "hw.";

        private readonly Сервер сервер;
        /// <summary>
        /// A lock object of its own, exposed as SyncRoot, separate from the locks the two groups
        /// use for their own collections.
        /// </summary>
        private readonly NamedObject syncRoot = new NamedObject("IODevices.SyncRoot");
        private readonly ГруппаКонтактов контакты;
        private readonly ГруппаКонтроллёров контроллёры;
        private readonly IODevicesВПлеере ioDevicesВПлеере;

        public IODevicesВПлеере IODevicesВПлеере { get { return ioDevicesВПлеере; } }
        private readonly Decorators decorators;
        private УправлениеОтображением _управлениеОтображением;

        public IODevices(Сервер сервер)
            : base(сервер.соединение, 0)
        {
            // Assigned first because ГруппаКонтактов's constructor reaches the server through this
            // object's Сервер property to subscribe to contact events.
            this.сервер = сервер;
            контакты = new ГруппаКонтактов(this);
            контроллёры = new ГруппаКонтроллёров(this);
            ioDevicesВПлеере = new IODevicesВПлеере(this, сервер);
            decorators = DecoratorsFactory.createDecorators(this);
            // The settings have arrived before the server builds its objects: the devices they
            // hold are made now; later changes come through опознатьНастройку.
            контакты.найтиКонтакты();
            контроллёры.найтиКонтроллёры();
        }

        protected override string строкаНастройки
        {
            get { return базоваяCтрокаНастройки; }
        }

        public NamedObject SyncRoot
        {
            get { return syncRoot; }
        }

        public new Сервер Сервер
        {
            get { return сервер; }
        }

        IСервер IИсточникСигнала.Сервер
        {
            get { return сервер; }
        }

        public override ТипИсточникаEnum Категория
        {
            get { return ТипИсточникаEnum.ioDevices; }
        }

        public ГруппаКонтактов Контакты
        {
            get { return контакты; }
        }

        IГруппаКонтактов IIODevices.Контакты
        {
            get { return контакты; }
        }

        public ГруппаКонтроллёров Контроллёры
        {
            get { return контроллёры; }
        }

        IГруппаКонтроллёров IIODevices.Контроллёры
        {
            get { return контроллёры; }
        }

        [Description("Число контактов"), Category("Общие"), System.ComponentModel.DisplayName("Контакты"), МультиНастройка(false)]
        public uint МаскаКонтактов
        {
            get { return контакты.МаскаКонтактов; }
            set { контакты.МаскаКонтактов = value; }
        }

        /// <summary>
        /// The rights on the devices are those on the server's COM port.
        /// </summary>
        public int Уровень_доступа
        {
            get { return сервер.Уровень_доступа; }
        }

        public IДоступ Права
        {
            get { return сервер.Права; }
        }

        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            get { return сервер.ПолитикиБезопасности.политикаНа(this); }
        }

        public bool МожемПодключиться
        {
            get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); }
        }

        public bool МожемНастраивать
        {
            get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this); }
        }

        public bool МожемВоспроизводить
        {
            // Playback needs the server's own playback right as well as this node's policy check.
            get { return сервер.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); }
        }

        public bool МожемУправлять
        {
            get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); }
        }

        public ПраваНаПросмотрАрхива Воспроизведение_Архива
        {
            get { return сервер.Права.Воспроизведение_Архива; }
            set { сервер.Права.Воспроизведение_Архива = value; }
        }

        /// <summary>
        /// "hw.contacts.*" go to the contacts, "hw.com1.*" to the controllers.
        /// </summary>
        public override bool опознатьНастройку(string настройка, string value)
        {
            // Settings outside "hw." return here, before any change notification or refresh.
            if (!настройка.StartsWith(строкаНастройки))
                return false;
            // The sub-group prefix is kept because each group strips its own. For example,
            // "hw.contacts.enabled" becomes "contacts.enabled", which the contact group reduces to
            // "enabled" before it rebuilds its contacts.
            string параметр = настройка.Substring(строкаНастройки.Length);
            bool опознана = false;
            if (параметр.StartsWith(ГруппаКонтактов.базоваяCтрокаНастройки))
                опознана = контакты.опознатьНастройку(параметр, value);
            else if (параметр.StartsWith(ГруппаКонтроллёров.базоваяCтрокаНастройки))
                опознана = контроллёры.опознатьНастройку(параметр, value);
            // The change is reported and the tree refreshed even when no group recognised the
            // setting. Controller settings always come back false, since
            // ГруппаКонтроллёров.опознатьНастройку returns false on every path.
            OnParameterChanged(параметр, value);
            Refresh();
            return опознана;
        }

        #region дерево

        public int Отображение
        {
            get { return 12; }
        }

        Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators; }
        }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            // The "Новое устройство" command is offered only with configure rights, server changes
            // allowed and display control attached. Otherwise the list stays empty.
            if (МожемНастраивать && сервер.ИзмененияРазрешены && управлениеОтображением != null)
                результат.Add(new КоммандаКонтекстногоМеню("Новое устройство", (s, e) => управлениеОтображением.управление.вызватьДиалогНовогоУстройства(this), 0));
            return результат;
        }

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        public void Refresh()
        {
            // Until display control is attached, refreshing does nothing.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере
        {
            get { return ioDevicesВПлеере; }
        }

        IОбъектВДереве IОбъектВДереве.ОбъектВРеале
        {
            get { return this; }
        }

        /// <summary>Under the server, with its controllers and contacts under it.</summary>
        public void добавитьСебяВДерево()
        {
            ОбъектВДеревеHelper.добавитьСебяВДерево(сервер, this);
            // Children come from IODevicesEnumerator, so controllers enter the tree before
            // contacts. Items that are not IОбъектВДереве are skipped.
            foreach (var объект in this)
                (объект as IОбъектВДереве)?.добавитьСебяВДерево();
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion

        public int CompareTo(object obj)
        {
            var другой = obj as IIODevices;
            // A null or non-device argument gives -1, which places this node first.
            if (другой == null)
                return -1;
            // The arguments are swapped, so the order is descending by Host text. If this host is
            // "a" and the other is "b", comparing "b" with "a" is positive, so "a" sorts after
            // "b".
            return string.Compare(другой.Host.ToString(), Host.ToString(), StringComparison.Ordinal);
        }

        public IEnumerator GetEnumerator()
        {
            return new IODevicesEnumerator(this);
        }

        public override string ToString()
        {
            return "Ввод/Вывод";
        }

        public void Dispose()
        {
            контакты.Dispose();
            контроллёры.Dispose();
            // The player twin is disposed last, after both groups.
            ioDevicesВПлеере.Dispose();
        }
    }

    /// <summary>
    /// Walks the objects under a devices node: the controllers first, then the contacts.
    /// </summary>
    public class IODevicesEnumerator : IEnumerator
    {
        private readonly IIODevices ioDevices;
        private IEnumerator текущий;
        /// <summary>
        /// 0 means the controllers come next, 1 the contacts, and 2 that both are finished.
        /// </summary>
        private int этап;

        public IODevicesEnumerator(IIODevices ioDevices)
        {
            this.ioDevices = ioDevices;
        }

        public object Current
        {
            get
            {
                // Before the first MoveNext and after the end there is no inner enumerator, so
                // reading Current throws.
                if (текущий == null)
                    throw new InvalidOperationException();
                return текущий.Current;
            }
        }

        public bool MoveNext()
        {
            while (true)
            {
                // Whenever the current group is exhausted, the loop moves to the next stage, so an
                // empty controller group passes straight to the contacts.
                if (текущий != null && текущий.MoveNext())
                    return true;
                if (этап == 0)
                    текущий = ((IEnumerable)ioDevices.Контроллёры).GetEnumerator();
                else if (этап == 1)
                    текущий = ((IEnumerable)ioDevices.Контакты).GetEnumerator();
                else
                {
                    // этап is not advanced here, so later calls keep returning false until Reset.
                    текущий = null;
                    return false;
                }
                этап++;
            }
        }

        public void Reset()
        {
            // The next MoveNext enumerates the controller group afresh, so changes made since the
            // last walk are seen.
            текущий = null;
            этап = 0;
        }
    }
}
