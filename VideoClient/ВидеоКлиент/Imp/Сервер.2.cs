/*
 * Gathers the server's own properties and the operations a client runs on it. Plain values are
 * read and written as server settings through получитьНастройку and изменитьНастройку. Streams,
 * archive, macros, events and disk data go through the connection object соединение, and many
 * events here only pass subscriptions on to that connection or to the current player. The user
 * list is a locked collection rebuilt from the "security.users" slots and edited locally alongside
 * the server. The archive player is either a real Плеер or a NullPlayer given a callback that
 * turns playback back on. Clock and PTZ-rate changes pass a time observer or a yes/no question
 * before they are applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Clients;
using Connections;
using HWControllers;
using IPAddress = System.Net.IPAddress;
using Domination.Net;
using macros;
using packetParser;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The server's own properties (names, network, PTZ port, disks), its tree display, rights and
    /// users, streams and archive player, events and macros.
    /// </summary>
    public partial class Сервер
    {
        #region название и адрес

        public event СерверHandler СменаИмени;

        [Description("Название сервера")]
        [Category("Общие")]
        [DisplayName("Название")]
        public string Название
        {
            // Falls back to the connection address text when GetTitle1251 gives null for
            // "caption.text", so an unnamed server is labelled by its address.
            get { return GetTitle1251("caption.text") ?? host.ToString(); }
            set { SetTitle1251(value); }
        }

        /// <summary>
        /// The delegate is copied first, so a handler removed on another thread between the check
        /// and the call cannot leave it null.
        /// </summary>
        private void OnСменаИмени()
        {
            var h = СменаИмени;
            if (h != null)
                h(this);
        }

        /// <summary>
        /// Same text as Название, offered under a second name.
        /// </summary>
        public string Caption
        {
            get { return Название; }
        }

        /// <summary>
        /// The server's serial number; empty until the server has sent it.
        /// </summary>
        [Category("Общие")]
        [DisplayName("ИНН")]
        public string INN
        {
            get { return получитьНастройку("inn", string.Empty); }
        }

        public string IP
        {
            get { return host.Host; }
        }

        /// <summary>
        /// The address the client reaches the server at, as text (shown when the server sits behind
        /// a firewall and its own addresses differ).
        /// </summary>
        [Description("IP адрес")]
        [Category("Сеть")]
        [DisplayName("IP")]
        public string IP_Host
        {
            // Same value as IP. This one carries the grid's description, category and display
            // name.
            get { return host.Host; }
        }

        public bool ЗаFirewallом
        {
            get
            {
                IPAddress адрес;
                return IPAddress.TryParse(host.Host, out адрес) && !адрес.Equals(IP_reg) && !адрес.Equals(IP_reg2)
                    && !адрес.Equals(IP_reg3) && !адрес.Equals(IP_reg4);
            }
        }

        /// <summary>
        /// The server answered from another address: the connection follows it.
        /// </summary>
        public void UpdateDescription(ServerDescription desc)
        {
            // The new address is stored before the connection switches to it and before Refresh,
            // so the refreshed display already shows it.
            host = desc.NetAddress;
            соединение.Server.ChangeNetAddress(desc.NetAddress);
            Refresh();
        }

        public override МаркерИсточника Маркер
        {
            // A fresh marker on every call, built from the current host, index 0 and the server
            // source type.
            get { return new МаркерИсточника(host, 0, ТипИсточникаEnum.Server); }
        }

        private IPAddress получитьIP(string настройка)
        {
            IPAddress адрес;
            return IPAddress.TryParse(получитьНастройку(настройка, string.Empty), out адрес) ? адрес : IPAddress.Any;
        }

        /// <summary>
        /// The setters write the address as text, so a null value throws at ToString.
        /// </summary>
        public IPAddress IP_reg { get { return получитьIP("ip"); } set { изменитьНастройку("ip", value.ToString()); } }
        public IPAddress IP_reg2 { get { return получитьIP("ip2"); } set { изменитьНастройку("ip2", value.ToString()); } }
        public IPAddress IP_reg3 { get { return получитьIP("ip3"); } set { изменитьНастройку("ip3", value.ToString()); } }
        public IPAddress IP_reg4 { get { return получитьIP("ip4"); } set { изменитьНастройку("ip4", value.ToString()); } }
        public IPAddress Маска { get { return получитьIP("mask"); } set { изменитьНастройку("mask", value.ToString()); } }
        public IPAddress Шлюз { get { return получитьIP("gateway"); } set { изменитьНастройку("gateway", value.ToString()); } }
        /// <summary>
        /// Read-only: the tunnel address is only reported by the server.
        /// </summary>
        public IPAddress TunnelIP { get { return получитьIP("uplink.ip"); } }

        [Description("Номер TCP порта")]
        [Category("Сеть")]
        [DisplayName("Порт")]
        public int Порт_reg
        {
            // Without a "port" setting, this shows the port the client connected to.
            get { return получитьНастройкуInt("port", host.Port); }
            set { изменитьНастройку("port", value); }
        }

        /// <summary>
        /// Each extra network card maps a boolean setting to Вкл or Выкл. Writing stores the enum's
        /// integer value.
        /// </summary>
        public ВклВыклType Сетевуха2 { get { return получитьНастройкуBool("eth1") ? ВклВыклType.Вкл : ВклВыклType.Выкл; } set { изменитьНастройку("eth1", (int)value); } }
        public ВклВыклType Сетевуха3 { get { return получитьНастройкуBool("eth2") ? ВклВыклType.Вкл : ВклВыклType.Выкл; } set { изменитьНастройку("eth2", (int)value); } }
        public ВклВыклType Сетевуха4 { get { return получитьНастройкуBool("eth3") ? ВклВыклType.Вкл : ВклВыклType.Выкл; } set { изменитьНастройку("eth3", (int)value); } }

        /// <summary>
        /// Checks an address and mask typed for the server: both must parse, the mask must be
        /// contiguous ones, and the address must be neither the network nor the broadcast address.
        /// </summary>
        public static bool проверкаIP(IPAddress адрес, IPAddress маска)
        {
            if (адрес == null || маска == null)
                return false;
            byte[] a = адрес.GetAddressBytes();
            byte[] m = маска.GetAddressBytes();
            // IPv4 only: an IPv6 address or mask has 16 bytes and is refused.
            if (a.Length != 4 || m.Length != 4)
                return false;
            uint mask = (uint)(m[0] << 24 | m[1] << 16 | m[2] << 8 | m[3]);
            uint addr = (uint)(a[0] << 24 | a[1] << 16 | a[2] << 8 | a[3]);
            if (mask == 0 || (~mask & (~mask + 1)) != 0)
                return false;
            uint хост = addr & ~mask;
            return хост != 0 && хост != ~mask;
        }

        [Category("Общие")]
        [DisplayName("Стикер")]
        public string Sticker
        {
            get { return получитьНастройку("sticker", string.Empty); }
        }

        /// <summary>
        /// Set only when the server says whether its COM port is shown ("comVisible").
        /// </summary>
        public bool? ComPortCategoryVisible
        {
            get
            {
                // Read first as text to tell an absent key from a present one. Only a present key
                // is then read as a boolean.
                var s = получитьНастройку("comVisible", null);
                return s == null ? (bool?)null : получитьНастройкуBool("comVisible");
            }
        }

        #endregion

        #region время

        public event СерверHandler СинхронизацияВремени;

        /// <summary>
        /// Whether the client sets the server's clock (kept in the project of this client).
        /// </summary>
        public bool ВключенаСинхронизацияВремени
        {
            get { return включенаСинхронизацияВремени; }
            set
            {
                // The value is stored before the event is raised, so handlers read the new state.
                включенаСинхронизацияВремени = value;
                var h = СинхронизацияВремени;
                if (h != null)
                    h(this);
            }
        }
        private bool включенаСинхронизацияВремени;

        /// <summary>
        /// The client only sets the clock of this server and changes nothing else.
        /// </summary>
        public bool ТолькоПодводкаВремени { get; set; }

        public bool ИзмененияРазрешены
        {
            // Editing needs both: the server must not be limited to clock setting, and the rights
            // must allow configuration.
            get { return !ТолькоПодводкаВремени && МожемНастраивать; }
        }

        [Category("Время")]
        [DisplayName("Дата")]
        public DateTime Дата
        {
            // Date and time both come from Now, the server clock as this class keeps it.
            get { return Now.Date; }
            // Keeps the server's current time of day and replaces the date. Example: picking 5
            // March at server time 14:20 asks for 5 March 14:20.
            set { установитьЧасы(value.Date + Время); }
        }

        /// <summary>
        /// The editor gives TimeSpan.Zero when the time was left as it was.
        /// </summary>
        [Category("Время")]
        [DisplayName("Время на сервере")]
        [Editor(typeof(utils.Editors.ВремяНаСервереEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public TimeSpan Время
        {
            get { return Now.TimeOfDay; }
            // Keeps the server's current date and replaces the time. An exact 00:00:00 is taken as
            // "unchanged" and ignored.
            set { if (value != TimeSpan.Zero) установитьЧасы(Дата + value); }
        }

        /// <summary>
        /// Sets the server's clock once the time observer lets the date through (it asks when the
        /// date differs from this computer's).
        /// </summary>
        private void установитьЧасы(DateTime время)
        {
            // With no observer the clock is set at once. Otherwise Check decides, and false leaves
            // Now as it was.
            if (serverTimeObserver == null || serverTimeObserver.Check(this, время))
                Now = время;
        }

        /// <summary>
        /// The oldest moment of the archive still kept: from there on the archive is overwritten.
        /// </summary>
        public DateTime ПозицияПерезаписи
        {
            // ErasePosition is a time index held by the connection's server object. ВремяConverter
            // turns it into a DateTime.
            get { return ВремяConverter.timeIndex2time(соединение.Server.ErasePosition); }
        }

        #endregion

        #region права и пользователи

        public int Уровень_доступа
        {
            // The level comes from the connection.
            get { return соединение.УровеньДоступа; }
        }

        [Description("Права доступа")]
        [Category("Безопасность")]
        [DisplayName("Права")]
        public ДоступДляСервера Права
        {
            get { return права; }
        }

        IДоступ IОбъектСУровнемДоступа.Права
        {
            // The interface view returns the same rights object as the typed Права.
            get { return права; }
        }

        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            // The policy is looked up on every read, so nothing is cached here.
            get { return политикиБезопасности.политикаНа(this); }
        }

        public bool МожемПодключиться
        {
            // All four capability checks are worked out by ОбъектСУровнемДоступаHelper from this
            // object.
            get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); }
        }

        public bool МожемНастраивать
        {
            get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this); }
        }

        public bool МожемВоспроизводить
        {
            get { return ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); }
        }

        public bool МожемУправлять
        {
            get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); }
        }

        public event IОбъектСПользователямиHandler ИзменениеПользователей;

        private void OnИзменениеПользователей()
        {
            var h = ИзменениеПользователей;
            if (h != null)
                h(this);
        }

        /// <summary>
        /// The accounts among the server's "security.users" slots whose "enabled" is 1.
        /// </summary>
        private void построитьПользователей()
        {
            // the settings come on the connection's thread while the form reads the list
            lock (пользователи)
            {
                // Cleared and refilled inside one locked block, and the getter takes the same
                // lock, so a reader never sees a half-built list.
                пользователи.Clear();
                int число = соединение.получитьНастройкуInt("security.users");
                // Slots run from 0 to the count minus one. Disabled slots are skipped but keep
                // their numbers, so a Пользователь is built with its slot number, not its list
                // position.
                for (int i = 0; i < число; i++)
                {
                    if (соединение.получитьНастройкуInt("security.user.[" + i + "].enabled") == 1)
                        пользователи.Add(new Пользователь(this, соединение, i));
                }
            }
        }

        [Category("Безопасность")]
        [DisplayName("Пользователи")]
        [Editor(typeof(utils.Editors.ПользователиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public IEnumerable<IПользователь> Пользователи
        {
            // Returns a copy taken under the lock, so callers can enumerate it while the list is
            // rebuilt.
            get { lock (пользователи) return пользователи.Cast<IПользователь>().ToList(); }
        }

        /// <summary>
        /// The user goes to the first free slot.
        /// </summary>
        public void добавитьПользователя(string имя, string пароль, int уровеньДоступа)
        {
            int число = соединение.получитьНастройкуInt("security.users");
            int номер = 0;
            // Finds the lowest number no listed user holds. Example: slots 0, 1 and 3 in use with
            // a count of 4 give 2. Slots 0 to 2 in use with a count of 3 give 3, and the count is
            // raised to 4 below.
            lock (пользователи)
                while (пользователи.Any(p => p.ПорядковыйНомер == номер))
                    номер++;
            // The slot count grows only when the chosen number lies at or past its end.
            if (номер >= число)
                соединение.изменитьНастройку("security.users", номер + 1);
            // Name, password and level are set on the new object before it joins the local list,
            // and the change event fires last.
            var пользователь = new Пользователь(this, соединение, номер);
            пользователь.Имя = имя;
            пользователь.Пароль = пароль;
            пользователь.Уровень_доступа = уровеньДоступа;
            lock (пользователи)
                пользователи.Add(пользователь);
            OnИзменениеПользователей();
        }

        public void удалитьПользователя(string userName)
        {
            Пользователь пользователь;
            lock (пользователи)
                пользователь = пользователи.FirstOrDefault(p => p.Имя == userName);
            // Only the first user with that name is taken. An unknown name returns without raising
            // the event or marking a removal.
            if (пользователь == null)
                return;
            // The user object's own удалить runs before it leaves the local list.
            пользователь.удалить();
            lock (пользователи)
                пользователи.Remove(пользователь);
            // Remembered for CheckForRebootToAvoidRemovedUserBug.
            removedUser = true;
            OnИзменениеПользователей();
        }
        private bool removedUser;

        /// <summary>
        /// Servers before the fix keep a removed user's session until restarted: after a removal
        /// the server is rebooted.
        /// </summary>
        public void CheckForRebootToAvoidRemovedUserBug()
        {
            // At most one reboot covers any number of removals since the last check. The flag is
            // cleared either way.
            if (removedUser)
                Reboot();
            removedUser = false;
        }

        #endregion

        #region дерево объектов

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            // A plain field behind a property; забратьОтображение moves it between objects.
            set { _управлениеОтображением = value; }
        }

        public int Отображение
        {
            // The display state is 1 once the server is ready and 0 before.
            get { return готов ? 1 : 0; }
        }

        Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators; }
        }

        public ServerContextMenuCommander ContextMenuCommander { get; set; }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            // Without a commander the menu is empty.
            if (ContextMenuCommander == null)
                return результат;
            // Disconnect and delete are always offered once a commander is set. The view item
            // needs connect rights and rename needs configure rights.
            результат.Add(new КоммандаКонтекстногоМеню("Отключить", (s, e) => ContextMenuCommander.Отключить(this), 0));
            результат.Add(new КоммандаКонтекстногоМеню("Удалить", (s, e) => ContextMenuCommander.Удалить(this), 1));
            if (МожемПодключиться)
                результат.Add(new КоммандаКонтекстногоМеню("Все камеры в вид", (s, e) => ContextMenuCommander.CreateVirtualView(this), 2));
            if (МожемНастраивать)
                результат.Add(new КоммандаКонтекстногоМеню("Переименовать", (s, e) => ContextMenuCommander.Переименовать(this), 4));
            return результат;
        }

        public void Refresh()
        {
            // Does nothing until a display control is attached.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере
        {
            // When the current player is not a tree object, the server itself stands for the
            // archive view.
            get { return плеер as IОбъектВДереве ?? this; }
        }

        public IОбъектВДереве ОбъектВРеале
        {
            get { return this; }
        }

        public void добавитьСебяВДерево()
        {
            // Added at the top level, with no parent node.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.добавитьОбъектВДерево(null, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        public void забратьОтображение(IНеподключённыйСервер сервер)
        {
            // Takes over the display control and clears it on the other object, so only one of
            // them holds it. Refresh then redraws with this server's data.
            управлениеОтображением = сервер.управлениеОтображением;
            сервер.управлениеОтображением = null;
            Refresh();
        }

        #endregion

        #region потоки

        public bool подписаныНаВидеопоток(int номерПотока)
        {
            // A stream counts as subscribed when the connection has a video client for that
            // number.
            return соединение.найтиВидеоКлиента(номерПотока) != null;
        }

        public void подписатьсяНаВидеоПоток(int номерПотока, int скоростьПросмотра, int скоростьЗаписи, bool полныйКадр, bool substream, bool manyDelta, bool получатьКадрыПоЗапросу)
        {
            // The device lookup may give null, and then every camera-type flag passed on is false.
            var камера = видеоустройства[номерПотока];
            соединение.подписатьсяНаВидеоПоток(номерПотока, скоростьПросмотра, скоростьЗаписи, полныйКадр, substream, manyDelta, получатьКадрыПоЗапросу,
                камера != null && камера.IsPRO25, камера != null && камера.IsHLorD7, камера != null && камера.IsIP, камера != null && камера.IsD7H264);
        }

        /// <summary>
        /// Subscribes with the camera's own viewing speed; -1 leaves the recording speed as the
        /// server has it.
        /// </summary>
        public void подписатьсяНаВидеоПоток(IВидеовход камера)
        {
            // a camera whose frames come on request only gets no stream (no viewing speed): its frames answer "get image"
            подписатьсяНаВидеоПоток(камера.ПорядковыйНомер, камера.ПолучатьКадрыПоЗапросу ? -1 : камера.Скорость_просмотра, -1, true, false, false, камера.ПолучатьКадрыПоЗапросу);
        }

        public void отписатьсяСВидеопотока(IВидеовход камера, bool reconnect)
        {
            соединение.отписатьсяСВидеоПотока(камера.ПорядковыйНомер);
            // With reconnect false, the connection's clients are left as they are.
            if (reconnect)
                соединение.ReconnectClients();
        }

        public void установитьСкоростьДляВидеоПотока(int номерПотока, int скоростьПросмотра, int скоростьЗаписи)
        {
            соединение.установитьСкоростьДляВидеоПотока(номерПотока, скоростьПросмотра, скоростьЗаписи);
        }

        public bool подписаныНаАудиопоток(IАудиоустройство звук)
        {
            // An audio stream counts as subscribed when the connection has an audio client for the
            // device's number.
            return соединение.найтиАудиоКлиента(звук.ПорядковыйНомер) != null;
        }

        public void подписатьсяНаАудиоПоток(IАудиоустройство звук)
        {
            // The second argument is always 0 from here.
            соединение.подписатьсяНаАудиоПоток(звук.ПорядковыйНомер, 0);
        }

        public void отписатьсяСАудиоПотока(IАудиоустройство звук, bool reconnect)
        {
            соединение.отписатьсяСАудиоПотока(звук.ПорядковыйНомер);
            if (reconnect)
                соединение.ReconnectClients();
        }

        #endregion

        #region архив

        public IПлеер Плеер
        {
            get { return плеер; }
        }

        public bool ПлеерСоздан
        {
            // A NullPlayer stands in while playback is off, so any other player means playback is
            // on.
            get { return !(плеер is NullPlayer); }
        }

        public event OnDayListCallback ПолучениеСпискаЗаписейДня;
        public event OnDaysListCallback ПолучениеСпискаДнейСЗаписями;
        public event OnPosCallback OnPlayerPosCallback
        {
            // Subscriptions are held by the connection, not by this object, and the same holds for
            // the record-file events below.
            add { соединение.OnPlayerPosCallback += value; }
            remove { соединение.OnPlayerPosCallback -= value; }
        }
        public event OnChangeRecordsCallback ДобавилиФайлЗаписи
        {
            add { соединение.ДобавилиФайлЗаписи += value; }
            remove { соединение.ДобавилиФайлЗаписи -= value; }
        }
        public event OnChangeRecordsCallback УдалилиФайлЗаписи
        {
            add { соединение.УдалилиФайлЗаписи += value; }
            remove { соединение.УдалилиФайлЗаписи -= value; }
        }

        /// <summary>
        /// Turns the archive player on: the connection opens its player channel and a Плеер stands
        /// for the server in the archive view.
        /// </summary>
        public void включитьПросмотрЗаписи(bool personalThread)
        {
            // A second call does nothing while a real player exists.
            if (ПлеерСоздан)
                return;
            соединение.включитьПросмотрЗаписи(personalThread);
            // If the connection still has no player, плеер stays the NullPlayer and no handlers
            // are attached.
            if (соединение.Player == null)
                return;
            // The lambdas read this object's events when the connection raises them, so handlers
            // added after this call are reached too.
            соединение.Player.OnDayListReadCallback += p => { var h = ПолучениеСпискаЗаписейДня; if (h != null) h(p); };
            соединение.Player.OnDaysListReadCallback += p => { var h = ПолучениеСпискаДнейСЗаписями; if (h != null) h(p); };
            плеер = new Плеер(this, соединение);
            // the view's sound chosen before the player was made subscribed to none (NullPlayer): it is subscribed on this one
            if (системныеОбъекты.SoundManager?.АктивныйАудиоКанал is ЗвукВПлеере звук && звук.Сервер == this)
                звук.подключиться();
        }

        public void выключитьПросмотрЗаписи()
        {
            if (!ПлеерСоздан)
                return;
            соединение.выключитьПросмотрЗапси();
            плеер = new NullPlayer(() => включитьПросмотрЗаписи(false));
            var h = ПлеерОтключён;
            if (h != null)
                h(this);
        }

        public bool РежимNVR
        {
            // NVR and auto-export modes both live on the current player, including a NullPlayer.
            get { return плеер.РежимNVR; }
            set { плеер.РежимNVR = value; }
        }

        public bool РежимАвтоэкспорта
        {
            get { return плеер.РежимАвтоэкспорта; }
            set { плеер.РежимАвтоэкспорта = value; }
        }

        private PathString путьЭкспорта = PathString.Empty;

        /// <summary>The archive's export folder, shown and set in its player's row (the profile keeps it as the server's "export").</summary>
        public PathString ПутьЭкспорта
        {
            get { return путьЭкспорта; }
            set
            {
                путьЭкспорта = value;
                // Raised on every set, even when the path is unchanged.
                ПутьЭкспортаИзменён?.Invoke(this);
            }
        }

        public event IОбъектСПутёмЭкспортаHandler ПутьЭкспортаИзменён;

        public ulong Квота
        {
            // The quota figures read through to whichever player is current.
            get { return плеер.Квота; }
        }

        public event IОбъектСПутёмЭкспортаИКвотойHandler КвотаИзменёна
        {
            // Handlers are attached to the player that is current when they subscribe. Swapping
            // плеер in включитьПросмотрЗаписи or выключитьПросмотрЗаписи does not carry them over,
            // and the same holds for КвотаПамятиИзменёна.
            add { плеер.КвотаИзменёна += value; }
            remove { плеер.КвотаИзменёна -= value; }
        }

        public ПоведениеПриПревышенииКвотыEnum ПоведениеПриПревышенииКвоты
        {
            get { return плеер.ПоведениеПриПревышенииКвоты; }
        }

        public ulong КвотаПамятиВРеальномВремени
        {
            get { return плеер.КвотаПамятиВРеальномВремени; }
        }

        public ulong КвотаПамятиВПлеере
        {
            get { return плеер.КвотаПамятиВПлеере; }
        }

        public event IОбъектСКвотамиПамятиHandler КвотаПамятиИзменёна
        {
            add { плеер.КвотаПамятиИзменёна += value; }
            remove { плеер.КвотаПамятиИзменёна -= value; }
        }

        #endregion

        #region события и макросы

        public event OnLogCallback OnLogEventCallback;

        /// <summary>
        /// Relays the connection's log callback, with its client and arguments, to this object's
        /// subscribers.
        /// </summary>
        private void Server_OnLogEventCallback(Connections.TClient client, LogEventArgs args)
        {
            var h = OnLogEventCallback;
            if (h != null)
                h(client, args);
        }

        public event MacrosListChangedHandler ПолучилиСписокМакросов
        {
            add { соединение.ПолучилиСписокМакросов += value; }
            remove { соединение.ПолучилиСписокМакросов -= value; }
        }

        public event EventListChangedHandler ПолучилиСписокСобытий
        {
            add { соединение.ПолучилиСписокСобытий += value; }
            remove { соединение.ПолучилиСписокСобытий -= value; }
        }

        public event MacrosChangedHandler ПолучилиМакрос
        {
            add { соединение.ПолучилиМакрос += value; }
            remove { соединение.ПолучилиМакрос -= value; }
        }

        public event DetectorDataReadedHandler ПолучилиДанныеДетектора
        {
            add { соединение.DetectorDataReaded += value; }
            remove { соединение.DetectorDataReaded -= value; }
        }

        public event RecievePTZ3AnswerHandler ПолучилиPTZ3Ответ
        {
            add { соединение.ПолучилиPTZ3Ответ += value; }
            remove { соединение.ПолучилиPTZ3Ответ -= value; }
        }

        [Category("События")]
        [DisplayName("Макросы")]
        [Editor(typeof(utils.Editors.СписокМакросовИСобытийEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public IEnumerable<SMacrosHeader> СписокМакросов
        {
            get { return соединение.Server.MacrosList; }
        }

        [Category("События")]
        [DisplayName("Список событий")]
        [Editor(typeof(utils.Editors.СписокСобытийEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public IEnumerable<SEvent> СписокСобытий
        {
            // This is the connection server's own list, the one установитьСписокСобытий clears and
            // refills.
            get { return соединение.Server.EventList; }
        }

        public void получитьСписокМакросов()
        {
            соединение.Server.GetMacrosList();
        }

        public void получитьСписокСобытий()
        {
            соединение.Server.GetEventList();
        }

        public void получитьМакрос(int id)
        {
            соединение.Server.GetMacros(id);
        }

        public int сохранитьМакрос(TMacros макрос)
        {
            return соединение.сохранитьМакрос(макрос);
        }

        /// <summary>
        /// Sends the event list when it differs from the one the server has; false when nothing had
        /// to be sent.
        /// </summary>
        public bool установитьСписокСобытий(IEnumerable<SEvent> события)
        {
            // A snapshot is taken first because the server's list is cleared below. A lazy
            // sequence over that list would otherwise come out empty.
            var список = события.ToList();
            // Compared element by element, in order, with Equals, so a reordered list counts as
            // changed.
            if (список.SequenceEqual(соединение.Server.EventList))
                return false;
            соединение.Server.EventList.Clear();
            соединение.Server.EventList.AddRange(список);
            соединение.Server.SetEventList();
            return true;
        }

        /// <summary>
        /// Raises the server's user event with the given number, as its hot key would.
        /// </summary>
        public void вызватьСобытие(int id)
        {
            // Sent as the text command "signal user=N" with 1 as the first argument; for example,
            // id 3 gives "signal user=3".
            послатьКомманду(1, "signal user=" + id);
        }

        public void установитьДанныеДекодера(int номерКамеры, int номерЗоны, byte[] маска)
        {
            // Camera and zone numbers are cast to byte, so only their low eight bits are passed
            // on; for example, 257 goes as 1.
            соединение.Server.SetDetector((byte)номерКамеры, (byte)номерЗоны, маска);
        }

        /// <summary>
        /// Hands every setting the server holds to the handler (the settings export).
        /// </summary>
        public void экспортНастроек(ReadConfigurationDelegate handler)
        {
            соединение.Server.exportConfiguration(handler);
        }

        public void Reboot()
        {
            // Goes through the same command call as вызватьСобытие.
            послатьКомманду(1, "server.reboot=1");
        }

        #endregion

        #region диски

        public event RecieveDiskInfoHandler ПолучилиИнформациюОНосителях
        {
            add { соединение.ПолучилиИнформациюОНосителях += value; }
            remove { соединение.ПолучилиИнформациюОНосителях -= value; }
        }

        public event RecieveArecaInfoHandler ПолучилиИнформациюОбAreca
        {
            add { соединение.ПолучилиИнформациюОбAreca += value; }
            remove { соединение.ПолучилиИнформациюОбAreca -= value; }
        }

        public IEnumerable<DiskInfo> DiskInfo
        {
            get { return соединение.Server.DiskInfo; }
        }

        public void получитьРасширеннуюИнформацию()
        {
            соединение.Server.GetDiskInfo();
        }

        public bool ПоддерживаемРасширеннуюИнформацию
        {
            // Support depends on the server's version.
            get { return Версия.ПоддерживаемРасширеннуюИнформациюОНосителях; }
        }

        [Category("Носители")]
        [DisplayName("Список носителей")]
        [Editor(typeof(utils.Editors.ВинтыEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public object Носители // an object: Mono's grid gives a get-only row its modal editor's "..." only for a reference type
        {
            // The disk count, boxed by the object return type.
            get { return получитьНастройкуInt("disks"); }
        }

        public bool SATA
        {
            get { return получитьНастройкуBool("sata"); }
        }

        public ОтпалВинтListener ОтпалВинтListener { get; set; }

        /// <summary>
        /// Bytes a second the recorder writes to its disks ("recorder.storage.speed").
        /// </summary>
        public int СкоростьЗаписиНаВинт
        {
            get { return соединение.получитьНастройкуInt("recorder.storage.speed"); }
        }

        /// <summary>
        /// Number of hot-swap disk bays ("server.HddHotSwap").
        /// </summary>
        public int HotSwappedHddCount
        {
            get { return получитьНастройкуInt("HddHotSwap"); }
        }

        public int CaseId
        {
            // -1 is the default given for a missing "caseid".
            get { return получитьНастройкуInt("caseid", -1); }
        }

        public int Storage_mptnum
        {
            get { return получитьНастройкуInt("mptnum"); }
        }

        /// <summary>
        /// Starts (1) or stops (0) the given disk bay for a hot swap.
        /// </summary>
        public void HddHotExchange(int hddIndex, int cmd)
        {
            // Writes the mount setting of that bay; for example, bay 2 with cmd 0 sets
            // "disk.[2].mount" to 0.
            изменитьНастройку("disk.[" + hddIndex + "].mount", cmd);
        }

        #endregion

        #region устройства ввода-вывода и камеры

        /// <summary>
        /// The server's contacts (its I/O board) changed: their state and when.
        /// </summary>
        public event HWControllers.OnContactsCallback ContactsChanged
        {
            add { соединение.ContactsChanged += value; }
            remove { соединение.ContactsChanged -= value; }
        }
        public event Action<CameraStatistic> CamStatistic;

        private void Server_CamStatistic(IClient client, CameraStatistic statistic)
        {
            // Only the statistic is passed on; the client that sent it is dropped.
            var h = CamStatistic;
            if (h != null)
                h(statistic);
        }

        private void Server_IPCamContacts(TControlClient client, IPCameraGPIOEvent evnt)
        {
            // Contacts for an index whose device is not an IPКамера are ignored.
            var камера = видеоустройства[evnt.CamIndex] as IPКамера;
            if (камера != null)
                камера.GPIO.ProcessEvent(evnt);
        }

        /// <summary>
        /// Baud rate of the server's PTZ port ("ptz.baudrate"); a change restarts the port, so the
        /// user is told the server restarts it.
        /// </summary>
        public int PTZBaudrate
        {
            get { return получитьНастройкуInt("ptz.baudrate"); }
            set
            {
                // The rate is written first, whatever the answer. The answer only decides whether
                // to reboot.
                PTZBaudrateWithoutRestartRequest = value;
                // The question is asynchronous, so the setter returns before the user answers.
                системныеОбъекты.диалогManager.QuestionAsync(string.Format(главнаяФорма.res_GetString(Сообщение.НеобходимПерезапуск), this), ToLongNameString(),
                    System.Windows.Forms.MessageBoxButtons.YesNo, ответ => { if (ответ == System.Windows.Forms.DialogResult.Yes) Reboot(); });
            }
        }

        /// <summary>
        /// The rate ADAM modules work at on the COM port (the factory check sets the same).
        /// </summary>
        public const int BaudrateАдам = 9600;

        public void проверитьBaudrate(МаркерИсточника маркер, string причина)
        {
            // Checks against the ADAM rate of 9600 baud.
            проверитьBaudrate(BaudrateАдам, маркер, причина);
        }

        /// <summary>
        /// A device on the COM port needs the given rate: if the port runs at another, the user is
        /// asked whether to change it (which restarts the server).
        /// </summary>
        public void проверитьBaudrate(int нужнаяСкорость, МаркерИсточника маркер, string причина)
        {
            // Nothing is asked when the port already runs at the needed rate. A Yes sets
            // PTZBaudrate, whose setter writes the rate and then asks a second time about
            // restarting.
            int скорость = PTZBaudrate;
            if (скорость == нужнаяСкорость)
                return;
            string текст = string.Format("{0} ({1}) нужна скорость COM-порта {2} бод, а сейчас {3}. Изменить?", причина, маркер, нужнаяСкорость, скорость);
            системныеОбъекты.диалогManager.QuestionAsync(текст, ToLongNameString(), System.Windows.Forms.MessageBoxButtons.YesNo,
                ответ => { if (ответ == System.Windows.Forms.DialogResult.Yes) PTZBaudrate = нужнаяСкорость; });
        }

        public int PTZBaudrateWithoutRestartRequest
        {
            get { return получитьНастройкуInt("ptz.baudrate"); }
            // Writes the rate with no question and no reboot, and PTZBaudrate builds on it.
            set { изменитьНастройку("ptz.baudrate", value); }
        }

        #endregion
    }
}
