/*
 * Collects server statistics for a property grid: server CPU load, disk write speed, start time,
 * client CPU and traffic, total incoming and outgoing traffic, tunnel traffic and per-adapter
 * speed and traffic. сделатьЗапрос sends one request per value to the server. Each reply is passed
 * to опознатьНастройку, which parses it, stores the value or passes it to an adapter object,
 * recomputes the totals and reports whether the name belonged to this object. The constructor
 * builds the four adapter objects and chooses which eth settings each one reads, depending on
 * whether the second and third network cards are enabled with a specific IP. Access checks go
 * through IОбъектСУровнемДоступа, which forwards every member to the server.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils;
using commonUtils;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(ServerStatisticConverter))]
    public class СтатистикаСервера : IОбъектСУровнемДоступа
    {
        public const String СТАТИСТИКА_NAME = "Статистика";

        private int процессорСервера = -1;
        private int процессорКлиента = -1;
        private int трафик = -1;
        private Сервер сервер;
        /// <summary>
        /// Set from the result of parsing "server.speed" and cleared by Сброс; while it is false,
        /// ПроцессорСервера returns -1 whatever value процессорСервера holds.
        /// </summary>
        private bool полученыДанныеНагрузкиСервера;

        #region Статистика о сервере
        public const String ПроцессорСервера_PropertyName = "ПроцессорСервера";
        [Description("Загрузка процессора на сервере")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(ЗагрузкаПроцессораConverter))]
        [DisplayName("Процессор cервера")]
        [Порядок(2)]
        public int ПроцессорСервера
        {
            get
            {
                if (!полученыДанныеНагрузкиСервера)
                {
                    return -1;
                }
                return процессорСервера;
            }
        }

        [Description("Скорость записи")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(ТрафикMbConverter))]
        [DisplayName("Запись")]
        [Порядок(0)]
        public int Запись
        {
            get { return сервер.СкоростьЗаписиНаВинт; }
        }

        [Description("Время запуска сервера")]
        [Category(СТАТИСТИКА_NAME)]
        [DisplayName("Запущен")]
        [Порядок(1)]
        public DateTime Запущен
        {
            // Adds the server's timeOffset to the "service.boot" setting before converting the
            // time index to a DateTime.
            get { return ВремяConverter.timeIndex2time(сервер.получитьНастройкуInt("service.boot") + сервер.timeOffset); }
        }

        public const String ПроцессорКлиента_PropertyName = "ПроцессорКлиента";
        [Description("Загрузка процессора на клиенте")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(ЗагрузкаПроцессораConverter))]
        [DisplayName("Процессор клиента")]
        [Порядок(3)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int ПроцессорКлиента
        {
            get { return процессорКлиента; }
        }

        [Description("Трафик идущий на клиент с сервера, без учёта других клиентов.")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(ТрафикConverter))]
        [DisplayName("Трафик клиента")]
        [Порядок(4)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int Трафик
        {
            get { return трафик; }
        }

        public const String ТрафикИсход_PropertyName = "ТрафикИсход";
        private int? трафикИсход;
        [Description("Исходящий трафик идущий с сервера на всех клиентов.")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(SpeedToBitsAndBytesPerSecondConverter))]
        [DisplayName("Трафик исходящий")]
        [Порядок(6)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int? ТрафикИсход
        {
            get { return трафикИсход; }
        }

        /// <summary>
        /// Combines two int? values by addition through Utils.Lift; how a null operand is handled
        /// comes from Utils.Lift. It is used to build the incoming and outgoing totals.
        /// </summary>
        private static readonly Func<int?, int?, int?> AddFunc = commonUtils.Utils.Lift<int>((a, b) => a + b);

        public const String ТрафикВход_PropertyName = "ТрафикВход";
        private int? трафикВход;
        [Description("Входящий трафик идущий на сервер со всех ip-камер.")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(SpeedToBitsAndBytesPerSecondConverter))]
        [DisplayName("Трафик входящий")]
        [Порядок(5)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int? ТрафикВход
        {
            get { return трафикВход; }
        }

        public const String GatewayTraffic_PropertyName = "GatewayTraffic";
        private int? gatewayTraffic;
        [Description("Трафик переданный туннельным сервером.")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(ТрафикConverter))]
        [DisplayName("Трафик через туннель")]
        [Порядок(7)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int? GatewayTraffic
        {
            get { return gatewayTraffic; }
        }

        public const String Ethernet0_PropertyName = "Ethernet0";
        [Description("Сетевой интерфейс №0")]
        [Category(СТАТИСТИКА_NAME)]
        [DisplayName("Сетевой адаптер 1")]
        [Порядок(8)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public EthernetOutAdapterStatistic Ethernet0 { get; private set; }

        public const String Ethernet1_PropertyName = "Ethernet1";
        [Description("Сетевой интерфейс №1")]
        [Category(СТАТИСТИКА_NAME)]
        [DisplayName("Сетевой адаптер 2 (Камеры)")]
        [Порядок(9)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public EthernetInAdapterStatistic Ethernet1 { get; private set; }

        public const String Ethernet2_PropertyName = "Ethernet2";
        [Description("Сетевой интерфейс №2")]
        [Category(СТАТИСТИКА_NAME)]
        [DisplayName("Сетевой адаптер 3 (Камеры)")]
        [Порядок(10)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public EthernetInAdapterStatistic Ethernet2 { get; private set; }

        public const String Ethernet3_PropertyName = "Ethernet3";
        [Description("Сетевой интерфейс №3")]
        [Category(СТАТИСТИКА_NAME)]
        [DisplayName("Сетевой адаптер 4 (Клиенты)")]
        [Порядок(11)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public EthernetOutAdapterStatistic Ethernet3 { get; private set; }
        #endregion


        public СтатистикаСервера(Imp.Сервер сервер)
        {
            this.сервер = сервер;
            // A card counts as present only when it is switched on and its address is not
            // IPAddress.Any.
            bool dualLan = сервер.Сетевуха2 == ВклВыклType.Вкл && !сервер.IP_reg2.Equals(System.Net.IPAddress.Any);
            bool tripleLan = сервер.Сетевуха3 == ВклВыклType.Вкл && !сервер.IP_reg3.Equals(System.Net.IPAddress.Any);
            // With neither extra card, Ethernet0 is an in/out adapter that also reads
            // "eth1inspeed" as its incoming traffic; with either extra card, it reports only
            // outgoing traffic.
            Ethernet0 = dualLan || tripleLan
                ? new EthernetOutAdapterStatistic(сервер, "eth0spid", "eth0outspeed")
                : new EthernetInOutAdapterStatistic(сервер, "eth0spid", "eth1inspeed", "eth0outspeed");
            // With dualLan, Ethernet1 reads "eth1inspeed" and Ethernet2 reads "eth2inspeed";
            // otherwise the two names are swapped. Example: with only the third card on, Ethernet1
            // reads "eth2inspeed" and Ethernet2 reads "eth1inspeed".
            Ethernet1 = new EthernetInAdapterStatistic(сервер, "eth1spid", dualLan ? "eth1inspeed" : "eth2inspeed");
            Ethernet2 = new EthernetInAdapterStatistic(сервер, "eth2spid", dualLan ? "eth2inspeed" : "eth1inspeed");
            Ethernet3 = new EthernetOutAdapterStatistic(сервер, "eth3spid", "eth3outspeed");
        }

        public void Сброс()
        {
            полученыДанныеНагрузкиСервера = false;
            трафик = 0;
        }

        public void Обновить(int трафик)
        {
            процессорКлиента = (int)ЗагрузкаПроцессора.Instance.Значение;
            this.трафик = трафик;
        }

        /// <summary>
        /// Requests the values; the replies come back later through опознатьНастройку. The
        /// "eth*spid" settings are not requested here. The fourth-interface values are requested
        /// only when the server version supports it, and the uplink speed only when tunneling is
        /// supported.
        /// </summary>
        public void сделатьЗапрос()
        {
            сервер.послатьКомманду(0, "server.speed");
            сервер.послатьКомманду(0, "recorder.storage.speed");
            сервер.послатьКомманду(0, "server.eth0outspeed");
            сервер.послатьКомманду(0, "server.eth1inspeed");
            if (сервер.Версия.ПоддерживаемСеть4)
            {
                сервер.послатьКомманду(0, "server.eth3outspeed");
                сервер.послатьКомманду(0, "server.eth2inspeed");
            }
            if (сервер.Версия.IsSupportTunneling)
            {
                сервер.послатьКомманду(0, "server.uplinkspeed");
            }
        }

        /// <summary>
        /// Распознаёт настройки и запоминает их
        /// </summary>
        /// <param name="настройка">Название</param>
        /// <param name="value">Значение</param>
        /// <returns>Признак того, что это наша настройка</returns>
        public bool опознатьНастройку(string настройка, String value)
        {
            if (настройка == "server.speed")
            {
                // When the value does not parse, TryParse sets процессорСервера to 0 and the flag
                // to false, so the getter returns -1. The name is claimed in either case.
                полученыДанныеНагрузкиСервера = Int32.TryParse(value, out процессорСервера);
                return true;
            }

            if (настройка == "server.uplinkspeed")
            {
                int res;
                if (Int32.TryParse(value, out res))
                {
                    // The value is multiplied by 1024, so "10" gives 10240. A value that does not
                    // parse leaves the previous figure in place, but the name is still claimed.
                    gatewayTraffic = res * 1024;
                }
                return true;
            }

            // The || stops at the first adapter that claims the name. With a single card,
            // Ethernet0 claims "server.eth1inspeed", so Ethernet2, which reads the same name,
            // never receives it.
            if (Ethernet0.опознатьНастройку(настройка, value)
                || Ethernet1.опознатьНастройку(настройка, value)
                || Ethernet2.опознатьНастройку(настройка, value)
                || Ethernet3.опознатьНастройку(настройка, value))
            {
                // Both totals are recomputed after any adapter claims a name, including
                // speed-setting names. Ethernet0 adds to the incoming total only when it is the
                // in/out type; otherwise null is passed in its place. The outgoing total is
                // Ethernet0 plus Ethernet3.
                трафикВход = AddFunc((Ethernet0 as EthernetInOutAdapterStatistic)?.ТрафикВход, AddFunc(Ethernet1.ТрафикВход, Ethernet2.ТрафикВход));
                трафикИсход = AddFunc(Ethernet0.ТрафикИсход, Ethernet3.ТрафикИсход);
                // Only link-speed names are passed to StateChecker; traffic names are not.
                if (настройка == "server.eth0spid"
                    || настройка == "server.eth1spid"
                    || настройка == "server.eth2spid"
                    || настройка == "server.eth3spid")
                {
                    сервер.StateChecker.CheckEthernet(настройка, value);
                }
                return true;
            }

            // "recorder.storage.speed" is claimed without storing anything here; any other name
            // that nothing above recognized returns false.
            return настройка == "recorder.storage.speed";
        }

        public override string ToString()
        {
            return string.Empty;
        }

        #region Реализация IОбъектСУровнемДоступа
        /// <summary>
        /// Each member of this interface returns the matching member of the server, so the
        /// statistics have the same access rights as their server.
        /// </summary>
        int IОбъектСУровнемДоступа.Уровень_доступа
        {
            get { return сервер.Уровень_доступа; }
        }

        IДоступ IОбъектСУровнемДоступа.Права
        {
            get { return сервер.Права; }
        }

        IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности
        {
            get { return сервер.ПолитикаБезопасности; }
        }

        Boolean IОбъектСУровнемДоступа.МожемПодключиться
        {
            get { return сервер.МожемПодключиться; }
        }

        Boolean IОбъектСУровнемДоступа.МожемНастраивать
        {
            get { return сервер.МожемНастраивать; }
        }

        Boolean IОбъектСУровнемДоступа.МожемВоспроизводить
        {
            get { return сервер.МожемВоспроизводить; }
        }

        Boolean IОбъектСУровнемДоступа.МожемУправлять
        {
            get { return сервер.МожемУправлять; }
        }

        #endregion
    }

    /// <summary>
    /// Base class for one network adapter's row group. Spid reads the adapter's link speed from the
    /// server setting named by spidSetting, without the "server." prefix. опознатьНастройку claims
    /// the same name with the "server." prefix.
    /// </summary>
    [TypeConverter(typeof(EthernetAdapterStatisticConverter))]
    public abstract class EthernetAdapterStatistic
    {
        private readonly Сервер сервер;
        protected readonly String spidSetting;

        [Description("Скорость сетевого интерфейса")]
        [DisplayName("Скорость")]
        [Порядок(1)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        [TypeConverter(typeof(EthernetAdapterSpidConverter))]
        public int Spid
        {
            get { return сервер.получитьНастройкуInt(spidSetting); }
        }

        protected EthernetAdapterStatistic(Сервер сервер, String spidSetting)
        {
            this.сервер = сервер;
            this.spidSetting = spidSetting;
        }

        public virtual bool опознатьНастройку(String name, String value)
        {
            return name == "server." + spidSetting;
        }
    }

    /// <summary>
    /// Adds one traffic setting to the adapter. A matching name is stored as its parsed value times
    /// 1024; any other name falls through to the link-speed check in the base class. The Трафик
    /// figure stays null until a value parses.
    /// </summary>
    public abstract class EthernetAdapterStatisticBase : EthernetAdapterStatistic
    {
        private readonly String speedSetting;
        protected int? Трафик;

        protected EthernetAdapterStatisticBase(Сервер сервер, String spidSetting, String speedSetting) : base(сервер, spidSetting)
        {
            this.speedSetting = speedSetting;
        }

        public override bool опознатьНастройку(String name, String value)
        {
            // This name is checked before the link-speed name. As in the server-level handler, a
            // value that does not parse keeps the old figure but is still claimed.
            if (name == "server." + speedSetting)
            {
                int res;
                if (Int32.TryParse(value, out res))
                {
                    Трафик = res * 1024;
                }
                return true;
            }

            return base.опознатьНастройку(name, value);
        }
    }

    /// <summary>
    /// Shows the shared traffic figure as incoming traffic; its only difference from
    /// EthernetOutAdapterStatistic is which property exposes that figure.
    /// </summary>
    public class EthernetInAdapterStatistic : EthernetAdapterStatisticBase
    {
        [Description("Входящий трафик идущий на сервер через этот сетевой интерфейс.")]
        [TypeConverter(typeof(SpeedToBitsAndBytesPerSecondConverter))]
        [DisplayName("Трафик входящий")]
        [Порядок(2)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int? ТрафикВход => Трафик;

        public EthernetInAdapterStatistic(Сервер сервер, String spidSetting, String speedSetting) : base(сервер, spidSetting, speedSetting)
        {
        }
    }

    public class EthernetOutAdapterStatistic : EthernetAdapterStatisticBase
    {
        [Description("Исходящий трафик идущий с сервера через этот сетевой интерфейс.")]
        [TypeConverter(typeof(SpeedToBitsAndBytesPerSecondConverter))]
        [DisplayName("Трафик исходящий")]
        [Порядок(2)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int? ТрафикИсход => Трафик;

        public EthernetOutAdapterStatistic(Сервер сервер, String spidSetting, String speedSetting) : base(сервер, spidSetting, speedSetting)
        {
        }
    }

    /// <summary>
    /// Extends the outgoing adapter with a separate incoming setting. A name is checked first
    /// against the incoming setting, then against the outgoing speed setting, then against the
    /// link-speed setting.
    /// </summary>
    public class EthernetInOutAdapterStatistic : EthernetOutAdapterStatistic
    {
        private readonly String speedInSetting;

        [Description("Входящий трафик идущий на сервер через этот сетевой интерфейс.")]
        [TypeConverter(typeof(SpeedToBitsAndBytesPerSecondConverter))]
        [DisplayName("Трафик входящий")]
        [Порядок(2)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int? ТрафикВход { get; private set; }

        public EthernetInOutAdapterStatistic(Сервер сервер, String spidSetting, String speedInSetting, String speedOutSetting) : base(сервер, spidSetting, speedOutSetting)
        {
            this.speedInSetting = speedInSetting;
        }

        /// <summary>
        /// An incoming value is stored times 1024 in ТрафикВход. A value that does not parse keeps
        /// the previous figure but still claims the name.
        /// </summary>
        public override bool опознатьНастройку(String name, String value)
        {
            if (name == "server." + speedInSetting)
            {
                int res;
                if (Int32.TryParse(value, out res))
                {
                    ТрафикВход = res * 1024;
                }
                return true;
            }

            return base.опознатьНастройку(name, value);
        }
    }
}
