/*
 * Tests the archive player objects. Most tests use a RealProxy-based fake that implements an
 * interface from a table of member names, records every call, and lets the test answer calls or
 * inspect what the code under test sent. These tests cover contact state changes and alarms,
 * contact filters, camera selection and days-list subscriptions on the player, and one display per
 * camera. The second class runs the real player channel against a loopback video server and checks
 * that requests made before login still get answered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Domination.Net;
using vi;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;

namespace Tests
{
    /// <summary>
    /// The archive view (player and storage objects of ВидеоКлиент.Imp): the switch's contact states
    /// played back from a storage, and an archive camera's filter reaching the player.
    /// </summary>
    public class ArchivePlayerTests
    {
        /// <summary>
        /// An interface answered by a table of member names (get_X for properties); other members
        /// give their type's default. Calls are recorded.
        /// </summary>
        private class Подделка<T> : RealProxy
        {
            /// <summary>
            /// Maps a member name, such as get_Host for a property getter, to its answer; the
            /// arguments are ignored, and a later Ответ for the same name replaces the earlier one.
            /// </summary>
            private readonly Dictionary<string, Func<object[], object>> ответы = new Dictionary<string, Func<object[], object>>();
            /// <summary>
            /// Each call is logged here before its answer is looked up, so calls with no answer are
            /// recorded too; tests search this list by member name to get the arguments.
            /// </summary>
            public readonly List<KeyValuePair<string, object[]>> Вызовы = new List<KeyValuePair<string, object[]>>();

            public Подделка() : base(typeof(T)) { }

            /// <summary>
            /// Returns this so that answers can be chained onto the constructor.
            /// </summary>
            public Подделка<T> Ответ(string член, object значение)
            {
                ответы[член] = args => значение;
                return this;
            }

            public T Объект { get { return (T)GetTransparentProxy(); } }

            /// <summary>
            /// Only a return value is produced: unanswered value-type members return their default,
            /// such as 0 or false, and unanswered reference-type or void members return null.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var метод = (MethodInfo)call.MethodBase;
                Вызовы.Add(new KeyValuePair<string, object[]>(метод.Name, call.Args));
                object результат = null;
                Func<object[], object> ответ;
                if (ответы.TryGetValue(метод.Name, out ответ))
                    результат = ответ(call.Args);
                else if (метод.ReturnType.IsValueType && метод.ReturnType != typeof(void))
                    результат = Activator.CreateInstance(метод.ReturnType);
                // Out arguments are passed as null with a count of 0, so this fake is only
                // suitable for members without out or ref parameters.
                return new ReturnMessage(результат, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ArchivedSwitchStateMakesContactsKnownAndALaterChangeRaisesTheContactsAlarm()
        {
            // МожемВоспроизводить and Host are the two answers given to the storage; every other
            // member takes the default described above.
            var сервер = new Подделка<IСервер>()
                .Ответ("get_МожемВоспроизводить", true)
                .Ответ("get_Host", new PathString("/archive"));
            var хранилище = new IODevicesВХранилище(сервер.Объект);
            var фабрика = new Подделка<IФабрикаОтображений>();
            // The display manager is set before ОбъектВПлеере is read, so the contacts it creates
            // go through the factory fake, whose calls are checked below.
            хранилище.управлениеОтображением = new УправлениеОтображением(фабрика.Объект, new Подделка<IУправление>().Объект);
            var коммутатор = (IODevicesВПлеере)хранилище.ОбъектВПлеере;
            СобытиеВводаВывода сводка = null;
            коммутатор.Контакты.RecognitionState = (io, e) => сводка = e;

            var t0 = new DateTime(2020, 5, 1, 10, 0, 0);
            // 0x05 has bits 0 and 2 set, so contacts 0 and 2 are closed and contact 1 is open; the
            // summary names them as Контакт 1 and Контакт 3.
            коммутатор.Контакты.изменитьСостояние(0x05, t0);

            Assert.Equal(4, коммутатор.Контакты.Count);
            Assert.True(коммутатор.Контакты[0].Состояние);
            Assert.False(коммутатор.Контакты[1].Состояние);
            Assert.NotNull(сводка);
            Assert.EndsWith("замкнуты: Контакт 1, Контакт 3", сводка.Описание);
            // The factory's second argument is the tree object, which shows that contact 2 was
            // added to the tree.
            Assert.Contains(фабрика.Вызовы, в => в.Key == "добавитьОбъектВДерево" && в.Value[1] == коммутатор.Контакты[2]);

            var тревоги = new List<ТревогаEventArgs>();
            foreach (КонтактВПлеере контакт in коммутатор.Контакты)
                контакт.Тревога += (оповещатель, args) => тревоги.Add(args);
            var t1 = t0.AddSeconds(30);
            // 0x04 clears only bit 0, so exactly one alarm is expected, for contact 0 opening at
            // t1.
            коммутатор.Контакты.изменитьСостояние(0x04, t1);

            var тревога = Assert.Single(тревоги);
            Assert.False(коммутатор.Контакты[0].Состояние);
            Assert.Equal(t1, тревога.Time);
            Assert.IsType<СобытиеВводаВыводаВПлеере_Контакт>(тревога.Событие);
            Assert.Equal("Размыкание на \"Контакт 1\"", тревога.Событие.Описание);
        }

        [Fact]
        public void ContactFilteredOutOfTheArchiveRaisesNoAlarm()
        {
            var сервер = new Подделка<IСервер>().Ответ("get_МожемВоспроизводить", true).Ответ("get_Host", new PathString("/archive"));
            var хранилище = new IODevicesВХранилище(сервер.Объект);
            хранилище.управлениеОтображением = new УправлениеОтображением(new Подделка<IФабрикаОтображений>().Объект, new Подделка<IУправление>().Объект);
            var коммутатор = (IODevicesВПлеере)хранилище.ОбъектВПлеере;
            коммутатор.Контакты.изменитьСостояние(0x01, DateTime.Now);
            var контакт = коммутатор.Контакты[0];
            int тревог = 0;
            контакт.Тревога += (о, a) => тревог++;

            // With the filter set to Ничего, contact 0 still opens on 0x00, but its alarm is
            // suppressed; the switch's combined filter then reads Выбранные.
            контакт.Фильтр = ФильтрПростойEnum.Ничего;
            коммутатор.Контакты.изменитьСостояние(0x00, DateTime.Now);

            Assert.False(контакт.Состояние);
            Assert.Equal(0, тревог);
            Assert.Equal(ФильтрСложныйEnum.Выбранные, коммутатор.Фильтр);
        }

        [Fact]
        public void ArchiveCameraIsSelectedOnThePlayerForTheRecordsItsFilterAsksFor()
        {
            var плеер = new Подделка<IПлеер>();
            // The player fake is reached from the camera only through Сервер.Плеер.
            var сервер = new Подделка<IСервер>().Ответ("get_Плеер", плеер.Объект);
            var камера = new Подделка<IВидеовход>()
                .Ответ("get_ПорядковыйНомер", 3)
                .Ответ("get_Сервер", сервер.Объект)
                .Ответ("get_МожемВоспроизводить", true);
            var вПлеере = new ВидеоВПлеере(камера.Объект);
            IОбъектСФильтром изменённый = null;
            вПлеере.СменаФильтра += о => изменённый = о;

            // The filter is set before подключиться, so the player's SelectCamera and SetFilter
            // calls reflect it.
            вПлеере.ФильтрКамеры = ФильтрКамерыEnum.Движение;
            вПлеере.подключиться();

            Assert.Same(вПлеере, изменённый);
            var выбор = плеер.Вызовы.Find(в => в.Key == "SelectCamera");
            // The first argument is the ПорядковыйНомер of 3 answered above.
            Assert.Equal(new object[] { 3, true, true, false, false }, выбор.Value);
            Assert.Contains(плеер.Вызовы, в => в.Key == "SetFilter");
        }

        [Fact]
        public void APlayerAddedBeforeTheHandlersPassesItsDaysListToAHandlerAddedLater()
        {
            // Equals is answered true, so every equality check made through the proxy succeeds;
            // Remove depends on this to find the player.
            var плеер = new Подделка<IПлеер>().Ответ("get_PlayerListContext", new Clients.PlayerListContext()).Ответ("Equals", true);
            var плееры = new PlayerEventListener(null, очистить => { }, null, null);
            try
            {
                плееры.Add(плеер.Объект);
                Clients.IPlayer получил = null;
                плееры.ПолучениеСпискаДнейСЗаписями += p => получил = p;
                // Takes the delegate the listener subscribed on the player from the recorded add_
                // call and invokes it, as if the player had raised the event itself.
                var подписка = (Clients.OnDaysListCallback)плеер.Вызовы.Find(в => в.Key == "add_ПолучениеСпискаДнейСЗаписями").Value[0];
                подписка(плеер.Объект);
                Assert.Same(плеер.Объект, получил);
                плееры.Remove(плеер.Объект);
                // Remove unsubscribes the same delegate instance that Add subscribed.
                Assert.Equal(подписка, плеер.Вызовы.Find(в => в.Key == "remove_ПолучениеСпискаДнейСЗаписями").Value[0]);
            }
            finally { плееры.Abort(); }
        }

        [Fact]
        public void ACameraShownTwiceInTheArchiveViewGetsOneDisplay()
        {
            var презентер = new Подделка<ВидеоКлиент.UI.IPresenter>();
            IФабрикаОтображений фабрика = new ВидеоКлиент.UI.PresentersManager(new Подделка<IУправление>().Объект, () => true, презентер.Объект);
            var камера = new Подделка<IВидеовход>();
            // The answer is registered after ВидеоВПлеере is built on the same fake, so the camera
            // returns that one object each time.
            камера.Ответ("get_ОбъектВПлеере", new ВидеоВПлеере(камера.Объект));
            фабрика.создатьОтображение(камера.Объект);
            фабрика.создатьОтображение(камера.Объект);
            // Two displays are requested for one camera, but the presenter receives only one
            // создатьОтображение.
            Assert.Single(презентер.Вызовы, в => в.Key == "создатьОтображение");
        }
    }

    /// <summary>The server's archive channel (Clients.TPlayer) against the video-server stand-in.</summary>
    [Collection("VideoServer")]
    public class PlayerChannelTests
    {
        /// <summary>
        /// A log that discards every event and exception.
        /// </summary>
        class Журнал : ILogSystem
        {
            public void log_добавитьСобытие(Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        /// <summary>
        /// The filter and the days list asked for before the channel is open, and the day's list asked for once it is
        /// accepted but before its login is through, are put off and sent after the login: all are answered.
        /// </summary>
        [Fact]
        public void RequestsMadeBeforeThePlayersLoginAreSentOnceItIsLoggedIn()
        {
            // The loopback test video server's port is read from Порт below.
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var журнал = new Журнал();
            var память = new MemoryWatcher();
            var клиенты = new Connections.TTCPClientList(журнал, false);
            var декодеры = new Decoders.DecodersManager(new Decoders.DecodersFactory(журнал, память, new Таймер { Interval = 1000 }, 0), журнал, () => false);
            var серверы = new Clients.TServerList(журнал);
            var сервер = new Clients.TServer(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт), декодеры, клиенты, журнал, память, null, "admin", "secret", false);
            try
            {
                var готов = new System.Threading.ManualResetEventSlim();
                var дни = new System.Threading.ManualResetEventSlim();
                var день = new System.Threading.ManualResetEventSlim();
                // The handler is attached before AddServer, so a Ready raised during the add is
                // not missed.
                сервер.Ready += c => готов.Set();
                серверы.AddServer(сервер);
                Assert.True(готов.Wait(10000), "the server was not ready");
                // The player exists only after PlayerAdd, so its events are attached before any
                // request is made.
                сервер.PlayerAdd(false);
                var плеер = сервер.Player;
                плеер.OnDaysListReadCallback += p => дни.Set();
                плеер.OnDayListReadCallback += p => день.Set();
                // Once the channel is accepted, this asks for the day list of the day an hour ago,
                // which is before the login has completed.
                плеер.AcceptCompleted += c => плеер.GetDayList(Utils.TimeConverter.date2dayIndex(DateTime.Now.AddHours(-1)));
                плеер.SetFilter();
                плеер.GetDaysList();
                // SetFilter and GetDaysList above are issued before this reconnect opens the
                // channel, so both must be held back until the login is done.
                сервер.ReconnectClients();
                Assert.True(дни.Wait(10000), "no days list");
                Assert.True(день.Wait(10000), "no day's list");
                // ReadyToPlay is expected only after every held-back request has been sent.
                Assert.True(ClientStartTests.ЖдатьПока(() => плеер.ReadyToPlay, 5000), "a request is still put off");
                Assert.NotEmpty(плеер.DaysList);
                Assert.NotEmpty(плеер.DayList);
            }
            finally
            {
                // The server is removed from its list before the lists are aborted, the decoders
                // disposed, and the test server stopped.
                серверы.RemoveServer(сервер);
                серверы.Abort();
                клиенты.Abort();
                декодеры.Dispose();
                стенд.Остановить();
            }
        }
    }
}
