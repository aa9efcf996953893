using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using HWControllers;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Type codes of the controllers on a server's COM port ("com1.[address].type"); the same
    /// numbers as VideoClient's EHWType.
    /// </summary>
    public enum ТипКонтроллёра
    {
        Вэрс = 1,
        Адам = 2
    }

    /// <summary>
    /// A controller on the server's COM port at an address (ВЭРС alarm panel, ADAM I/O module), under
    /// "com1.[address].". While it is on, the client subscribes to its state (VideoClient's THWController,
    /// from the connection's controller list); its groups (loops, pins) follow that state.
    /// </summary>
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public abstract class Контроллёр : ПередатчикКомманды, IКонтроллёр, IОбъектСУровнемДоступа, IОбъектВДереве
    {
        protected readonly ГруппаКонтроллёров группаКонтроллёров;
        protected THWController controller;
        protected bool wasLost = true;
        private readonly NamedObject syncRoot = new NamedObject("Контроллёр.SyncRoot");
        private readonly ДоступКонтроллёра права;
        private Decorators decorators;
        private УправлениеОтображением _управлениеОтображением;

        protected Контроллёр(ГруппаКонтроллёров группаКонтроллёров, int адрес, IОбъектСПравамиНаАрхив объектСПравамиНаАрхив)
            : base(группаКонтроллёров, адрес)
        {
            this.группаКонтроллёров = группаКонтроллёров;
            права = new ДоступКонтроллёра(this, объектСПравамиНаАрхив, группаКонтроллёров.Сервер.Версия);
            подписаться();
        }

        protected override string строкаНастройки
        {
            get { return "[" + порядковыйНомер + "]."; }
        }

        public NamedObject SyncRoot
        {
            get { return syncRoot; }
        }

        public int Адрес
        {
            get { return порядковыйНомер; }
        }

        public new Сервер Сервер
        {
            get { return группаКонтроллёров.Сервер; }
        }

        IСервер IИсточникСигнала.Сервер
        {
            get { return группаКонтроллёров.Сервер; }
        }

        public IГруппаКонтроллёров ГруппаКонтроллёров
        {
            get { return группаКонтроллёров; }
        }

        /// <summary>
        /// The controller's type as the server keeps it ("type": the numbers of ТипКонтроллёра).
        /// </summary>
        private EHWType типУстройства
        {
            get { return (EHWType)получитьНастройкуInt("type"); }
        }

        protected abstract string defaultName { get; }

        #region состояние

        /// <summary>
        /// The controller has not answered the server (or is not subscribed).
        /// </summary>
        public bool IsLost
        {
            get { return controller == null || controller.isLost; }
        }

        public ВклВыклType Состояние
        {
            get { return получитьНастройкуBool("enabled") ? ВклВыклType.Вкл : ВклВыклType.Выкл; }
        }

        /// <summary>
        /// Devices of a controller are kept when a view closes; only devices made for playback go.
        /// </summary>
        public virtual bool УдалятьУстройстваПриЗакрытииВида
        {
            get { return false; }
        }

        private void подписаться()
        {
            controller = Сервер.соединение.Server.AddHWController((byte)порядковыйНомер, типУстройства);
            if (controller != null)
                controller.stateChange += controller_stateChange;
        }

        /// <summary>
        /// The controller answered or stopped answering: when it comes back its groups are built
        /// anew, when it is lost they leave the tree.
        /// </summary>
        protected virtual void controller_stateChange()
        {
            bool lost = IsLost;
            if (lost != wasLost)
            {
                wasLost = lost;
                if (lost)
                    убратьГруппыИзДерева();
                else
                    создатьГруппы();
            }
            Refresh();
        }

        protected abstract void создатьГруппы();
        public abstract void добавитьГруппыВДерево();
        public abstract void убратьГруппыИзДерева();
        protected abstract void удалитьГруппы();

        #endregion

        #region настройки

        [Description("Название устройства"), Category("Общие"), System.ComponentModel.DisplayName("Название")]
        public string Название
        {
            get { return GetTitle1251("caption") ?? defaultName; }
            set { SetTitle1251(value); }
        }

        /// <summary>
        /// Takes the controller's own keys (on/off, type, name, rights); the groups' keys are left to
        /// the subclass.
        /// </summary>
        public override bool опознатьНастройку(string настройка, string value)
        {
            if (!настройка.StartsWith(строкаНастройки))
                return false;
            string параметр = настройка.Substring(строкаНастройки.Length);
            if (параметр == "enabled")
            {
                if (value == "0")
                    группаКонтроллёров.удалить(this);
                return true;
            }
            if (параметр == "type")
                return true;
            if (параметр == "caption" || параметр == Title1251)
            {
                Refresh();
                return true;
            }
            if (права.опознатьНастройку(параметр, value))
                return true;
            return false;
        }

        /// <summary>
        /// Takes the controller off the server; its objects go when the server confirms.
        /// </summary>
        public void удалить()
        {
            изменитьНастройку("enabled", 0);
        }

        public abstract КонтролёрЗаглушка создатьЗаглушку();

        #endregion

        #region права

        public int Уровень_доступа
        {
            get { return Сервер.Уровень_доступа; }
        }

        public IДоступ Права
        {
            get { return права; }
        }

        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            get { return Сервер.ПолитикиБезопасности.политикаНа(this); }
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
            get { return Сервер.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); }
        }

        public bool МожемУправлять
        {
            get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); }
        }

        #endregion

        #region дерево

        public virtual int Отображение
        {
            get { return 12; }
        }

        Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators ?? (decorators = DecoratorsFactory.createDecorators(this)); }
        }

        public virtual IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            if (МожемНастраивать && Сервер.ИзмененияРазрешены)
                результат.Add(new КоммандаКонтекстногоМеню("Удалить устройство", (s, e) => удалить(), 50));
            return результат;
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

        public abstract IОбъектВДереве ОбъектВПлеере { get; }

        IОбъектВДереве IОбъектВДереве.ОбъектВРеале
        {
            get { return this; }
        }

        public void добавитьСебяВДерево()
        {
            if (!МожемПодключиться)
                return;
            группаКонтроллёров.добавитьКонтроллёрВДерево(this);
            if (!IsLost)
                добавитьГруппыВДерево();
        }

        public void убратьСебяИзДерева()
        {
            убратьГруппыИзДерева();
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion

        public abstract IEnumerator GetEnumerator();

        /// <summary>
        /// Unsubscribes from the controller's state and drops its groups.
        /// </summary>
        public virtual void Dispose()
        {
            if (controller != null)
            {
                controller.stateChange -= controller_stateChange;
                Сервер.соединение.Server.RemoveHWController((byte)порядковыйНомер);
                controller = null;
            }
            удалитьГруппы();
        }

        public override string ToString()
        {
            return Название;
        }
    }

    /// <summary>
    /// What a view or a local storage keeps of a controller when the controller itself is not at
    /// hand: its server, address and name.
    /// </summary>
    public abstract class КонтролёрЗаглушка : IЗаглушка
    {
        protected int порядковыйНомер;
        protected string имя;

        protected КонтролёрЗаглушка(Domination.Net.Host host, int порядковыйНомер)
        {
            Host = host;
            this.порядковыйНомер = порядковыйНомер;
        }

        public abstract ТипИсточникаEnum Категория { get; }

        public int ПорядковыйНомер
        {
            get { return порядковыйНомер; }
            set { порядковыйНомер = value; }
        }

        [ReadOnly(true), System.ComponentModel.DisplayName("Название"), Description("Название устройства"), Category("Общие")]
        public string Имя
        {
            get { return имя; }
            set { имя = value; }
        }

        public Domination.Net.Host Host { get; set; }

        public МаркерИсточника Маркер
        {
            get { return new МаркерИсточника(Host, порядковыйНомер, Категория); }
        }

        /// <summary>
        /// The controller object for playback of this stub's records.
        /// </summary>
        public abstract НовыйКонтролёр создатьОбъект(IIODevices ioDevices);
    }
}
