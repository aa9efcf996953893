/*
 * Tests for the client model. The first class needs no network: security policies are written to
 * and read from an in-memory settings root, time zones decide the current zone, local email rules
 * fire, and the alarm view dispatcher picks cells. Small fakes record what the model hands them:
 * settings, mail and cell output, plus a server-type source with every right. The second class
 * builds a project Сервер against a local video server on a loopback port read back from it. It
 * checks the dispatcher's state sequence, the cameras built from the server's settings, and the
 * disk rule and alarm raised when the disk count drops. Every resource it creates is torn down,
 * either in Dispose or in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domination.Net;
using vi;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;

namespace Tests
{
    /// <summary>
    /// Servers, security and local alarm rules of the client model: a user's deny rights kept with
    /// the account, the local time zones and rules, the alarm view's cells.
    /// </summary>
    public class ModelServersAndRulesTests
    {
        /// <summary>The root of a settings chain that keeps what is written (as Соединение does).</summary>
        private class КореньНастроек : ПередатчикКомманды
        {
            /// <summary>
            /// Every write is stored under its full key; later writes to the same key overwrite
            /// earlier ones.
            /// </summary>
            public readonly Dictionary<string, string> Настройки = new Dictionary<string, string>();

            public КореньНастроек() : base(null, 0) { }

            /// <summary>
            /// An empty prefix, so keys arrive exactly as the objects below build them, such as
            /// "security.user.[3].deny.misc.play" in the first test.
            /// </summary>
            protected override string строкаНастройки { get { return string.Empty; } }

            public override string получитьНастройку(string настройка, string значениеПоУмолчанию)
            {
                string value;
                // A key never written returns the caller's default.
                return Настройки.TryGetValue(настройка, out value) ? value : значениеПоУмолчанию;
            }

            protected override void изменитьНастройкуInternal(string настройка, string valueToSet, string valueToSend)
            {
                // Keeps the value to set and drops the value to send, because only the stored
                // state is checked.
                Настройки[настройка] = valueToSet;
            }
        }

        /// <summary>A source of signals that is no camera and no sound (the server, its journal).</summary>
        private class Источник : IИсточникСигналаСПравами
        {
            /// <summary>
            /// A server-type source marker with number 0 at a fixed loopback address.
            /// </summary>
            private readonly МаркерИсточника маркер = new МаркерИсточника(NetAddress.TryParse("127.0.0.1:7000"), 0, ТипИсточникаEnum.Server);
            public int ПорядковыйНомер { get { return 0; } }
            public Host Host { get { return маркер.Host; } }
            public ТипИсточникаEnum Категория { get { return маркер.Тип; } }
            public IСервер Сервер { get { return null; } }
            public МаркерИсточника Маркер { get { return маркер; } }
            /// <summary>
            /// Returns 0 only for this same instance and 1 for anything else; no ordering is
            /// implied.
            /// </summary>
            public int CompareTo(object obj) { return obj == this ? 0 : 1; }
            public int Уровень_доступа { get { return 11; } }
            public IДоступ Права { get { return null; } }
            public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return null; } }
            public bool МожемПодключиться { get { return true; } }
            public bool МожемНастраивать { get { return true; } }
            public bool МожемВоспроизводить { get { return true; } }
            public bool МожемУправлять { get { return true; } }
            /// <summary>
            /// "Главный" is the name that appears in the mail text expected by the mail rule test.
            /// </summary>
            public override string ToString() { return "Главный"; }
        }

        private class Почта : IEmailSystem
        {
            public readonly List<string> Письма = new List<string>();
            /// <summary>
            /// Records each message as "recipient: text".
            /// </summary>
            public void BufferMessage(string to, string message) { Письма.Add(to + ": " + message); }
        }

        private class ТревожныйВид : IТревожныйВидService
        {
            public readonly List<string> Выведено = new List<string>();
            /// <summary>
            /// Records each output as "cell:camera number"; for example, cell 0 with camera 4 gives
            /// "0:4".
            /// </summary>
            public void Выводить(int номерЯчейки, МаркерИсточника номерКамеры) { Выведено.Add(номерЯчейки + ":" + номерКамеры.Номер); }
            public bool ОчиститьЯчейку(int номерЯчейки, bool безусловно) { return true; }
        }

        /// <summary>
        /// Denies archive playback for user 3 on a 1.8.0 server. It checks the stored deny flags,
        /// then checks that a fresh reader sees the denial while the other rights stay allowed.
        /// </summary>
        [Fact]
        public void DeniedArchiveOfAUserIsWrittenToItsAccountAndReadBack()
        {
            var корень = new КореньНастроек();
            var пользователь = new Пользователь(null, корень, 3);
            var сервер = new Источник();
            var версия = new ВерсияСервера(1, 8, 0);

            var строка = new ПолитикаБезопасностиОбъектаДляСервера(new ПолитикиБезопасности(пользователь, версия).политикаНа(сервер));
            строка.Воспроизведение_Архива = false;
            // A separate ПолитикиБезопасности instance does the write, so what is checked
            // afterwards must come from the settings root and not from an object's cached state.
            new ПолитикиБезопасности(пользователь, версия).установить(new object[] { строка });

            Assert.Equal("1", корень.Настройки["security.user.[3].deny.misc.play"]);
            Assert.Equal("0", корень.Настройки["security.user.[3].deny.misc.read"]);
            // A third instance reads back from the stored settings alone.
            var прочитано = new ПолитикиБезопасности(пользователь, версия).политикаНа(сервер);
            Assert.False(прочитано.Воспроизведение_Архива);
            Assert.True(прочитано.Подключение);
            Assert.True(прочитано.Управление);
        }

        /// <summary>
        /// On a 1.0.6 server a deny flag already stored for user 0 is not applied, and writing a
        /// denial stores no key.
        /// </summary>
        [Fact]
        public void AServerWithoutPoliciesDeniesNothingAndKeepsNothing()
        {
            var корень = new КореньНастроек();
            корень.Настройки["security.user.[0].deny.misc.read"] = "1";
            var пользователь = new Пользователь(null, корень, 0);
            var старый = new ВерсияСервера(1, 0, 6);

            var политики = new ПолитикиБезопасности(пользователь, старый);
            var строка = new ПолитикаБезопасностиОбъектаДляСервера(политики.политикаНа(new Источник()));
            Assert.True(строка.Подключение);
            строка.Управление = false;
            политики.установить(new object[] { строка });
            Assert.False(корень.Настройки.ContainsKey("security.user.[0].deny.misc.ptz"));
        }

        private static ВременныеЗоныCollection Зоны(params Tuple<int, double, bool>[] зоны)
        {
            // Fills every one of the ЧислоЗон slots with a disabled zone starting at midnight,
            // then overrides the given entries with (index, start in hours, enabled); an index
            // outside the range throws.
            var все = new IВременнаяЗона[ВременныеЗоныCollection.ЧислоЗон];
            for (int i = 0; i < все.Length; i++)
                все[i] = new ЛокальнаяВременнаяЗона(i, TimeSpan.Zero, false);
            foreach (var з in зоны)
                все[з.Item1] = new ЛокальнаяВременнаяЗона(з.Item1, TimeSpan.FromHours(з.Item2), з.Item3);
            return new ВременныеЗоныCollection(все);
        }

        [Fact]
        public void LocalZoneRunsFromItsStartUntilTheNextEnabledOneOverMidnight()
        {
            // Zone 0 starts at 08:00 and is enabled, zone 1 at 12:00 is disabled, and zone 2 at
            // 20:00 is enabled. At 13:00 zone 0 still runs because disabled zone 1 does not end
            // it. At 21:00 it is zone 2, and at 03:00 zone 2 continues past midnight until 08:00.
            // With no enabled zone the result is -1.
            var зоны = Зоны(Tuple.Create(0, 8.0, true), Tuple.Create(1, 12.0, false), Tuple.Create(2, 20.0, true));
            Assert.Equal(0, МенеджерЛокальныхСобытий.ТекущаяЗона(зоны, TimeSpan.FromHours(13)));
            Assert.Equal(2, МенеджерЛокальныхСобытий.ТекущаяЗона(зоны, TimeSpan.FromHours(21)));
            Assert.Equal(2, МенеджерЛокальныхСобытий.ТекущаяЗона(зоны, TimeSpan.FromHours(3)));
            Assert.Equal(-1, МенеджерЛокальныхСобытий.ТекущаяЗона(Зоны(), TimeSpan.FromHours(3)));
        }

        /// <summary>
        /// Two mail rules watch the same server for disconnection. At 09:00 only the rule bound to
        /// the zone then running sends mail, and a connection event sends nothing.
        /// </summary>
        [Fact]
        public void MailRuleOfAServerFiresOnlyOnWhatItWatchesInsideItsZones()
        {
            var почта = new Почта();
            var сервер = new Источник();
            using (var менеджер = new МенеджерЛокальныхСобытий(null, null, null, null, почта))
            {
                // The round-trip test reads the flags back as connection, disconnection and lost
                // disk in that order, so this rule watches disconnection only.
                var правило = new СобытиеТревогиEmail(new АргументыСобытияДляСервера(сервер.Маркер, false, true, false),
                    ФлагиВременныхЗон.Зона0, new АргументыТревогиEmail("oper@example.org"));
                var вДругойЗоне = new СобытиеТревогиEmail(new АргументыСобытияДляСервера(сервер.Маркер, false, true, false),
                    ФлагиВременныхЗон.Зона2, new АргументыТревогиEmail("night@example.org"));
                // Zone 0 starts at 00:00 and zone 2 at 22:00, so 09:00 falls in zone 0 and the
                // Зона2 rule stays quiet.
                менеджер.установить(Зоны(Tuple.Create(0, 0.0, true), Tuple.Create(2, 22.0, true)), new[] { правило, вДругойЗоне }, null);
                var утро = DateTime.Today.AddHours(9);

                правило.check(сервер, new АргументыСобытияДляСервера(сервер.Маркер, true, false, false), утро);
                Assert.Empty(почта.Письма);

                правило.check(сервер, new АргументыСобытияДляСервера(сервер.Маркер, false, true, false), утро);
                вДругойЗоне.check(сервер, new АргументыСобытияДляСервера(сервер.Маркер, false, true, false), утро);
                // The text combines the server kind, the source's ToString and the event name.
                Assert.Equal(new[] { "oper@example.org: Сервер Главный: Отключение" }, почта.Письма);
            }
        }

        [Fact]
        public void RulesAndZonesSurviveTheProject()
        {
            // A unique temp file, so parallel or repeated runs do not share a project.
            var файл = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sv-rules-" + Guid.NewGuid().ToString("N") + ".xml");
            var сервер = new Источник();
            try
            {
                var проект = new XMLProject(файл, new Version(1, 0));
                проект.Load("оператор");
                using (var менеджер = new МенеджерЛокальныхСобытий(null, null, null, null, null))
                {
                    var правило = new СобытиеТревогиEmail(new АргументыСобытияДляСервера(сервер.Маркер, false, true, true),
                        ФлагиВременныхЗон.Зона2, new АргументыТревогиEmail("oper@example.org"));
                    менеджер.установить(Зоны(Tuple.Create(2, 22.5, true)), new[] { правило }, null);
                    менеджер.Сохранить(проект);
                }

                // A new project instance loads the file, so the checks below see only what was
                // written to disk.
                var снова = new XMLProject(файл, new Version(1, 0));
                снова.Load("оператор");
                using (var менеджер = new МенеджерЛокальныхСобытий(null, null, null, null, null))
                {
                    менеджер.Загрузить(снова);
                    var правило = Assert.IsType<СобытиеТревогиEmail>(Assert.Single(менеджер.СписокЛокСобытий.Cast<object>()));
                    Assert.Equal("oper@example.org", правило.Адресаты);
                    Assert.Equal(ФлагиВременныхЗон.Зона2, правило.МаскаВременныхЗон);
                    var аргументы = Assert.IsType<АргументыСобытияДляСервера>(правило.АргументыСобытия);
                    // CompareTo returns 0 when the loaded marker matches the saved one.
                    Assert.Equal(0, аргументы.МаркерИсточника.CompareTo(сервер.Маркер));
                    Assert.True(аргументы.Отключение && аргументы.ПотеряВинта && !аргументы.Подключение);
                    Assert.True(менеджер.ВременныеЗоны[2].Включена);
                    // 22.5 hours is a zone start of 22:30.
                    Assert.Equal(TimeSpan.FromHours(22.5), менеджер.ВременныеЗоны[2].Начало);
                }
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so cleanup also works if the
                // test failed before saving.
                System.IO.File.Delete(файл);
            }
        }

        /// <summary>
        /// Sends four camera requests to one alarm view. The first fills cell 0, an equal priority
        /// neither replaces it nor shows again, and a larger priority value takes the cell over.
        /// </summary>
        [Fact]
        public void AlarmViewCellGoesToAHigherPriorityCameraOnly()
        {
            var вид = new ТревожныйВид();
            var host = NetAddress.TryParse("127.0.0.1:7000");
            using (var диспетчер = new ДиспетчерТрВида(вид))
            {
                Func<int, int, АргументыВыводаКамеры> камера = (номер, приоритет) =>
                    new АргументыВыводаКамеры(new МаркерИсточника(host, номер, ТипИсточникаEnum.video), TimeSpan.FromMinutes(1), приоритет);
                // Camera 1 with priority 3 fills the empty cell 0.
                диспетчер.обработать(null, камера(1, 3));
                // Camera 2 with the same priority 3 does not displace camera 1, and neither does
                // camera 1 repeated.
                диспетчер.обработать(null, камера(2, 3));
                диспетчер.обработать(null, камера(1, 3));
                // Priority 7 is above 3, so camera 4 replaces camera 1 in cell 0.
                диспетчер.обработать(null, камера(4, 7));

                Assert.Equal(new[] { "0:1", "0:4" }, вид.Выведено);
                vi.CellType ячейка;
                Assert.True(диспетчер.GetCellAttributes(0, out ячейка, null));
                Assert.Equal(4, ячейка.source);
                // After RemoveCell the dispatcher no longer reports attributes for cell 0.
                диспетчер.RemoveCell(0, null);
                Assert.False(диспетчер.GetCellAttributes(0, out ячейка, null));
            }
        }
    }

    /// <summary>
    /// A server of the project (the model's Сервер over its Соединение and VideoClient's TServer) against
    /// the video server stand-in: it logs in, takes the settings and builds its objects from them.
    /// </summary>
    [Collection("VideoServer")]
    public class ProjectServerTests
    {
        class Журнал : ILogSystem
        {
            /// <summary>
            /// Events and exceptions are discarded; these tests check neither.
            /// </summary>
            public void log_добавитьСобытие(Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        class Почта : IEmailSystem
        {
            /// <summary>
            /// Set by the first message, so a test can wait for mail with a timeout; Письмо keeps
            /// the latest text.
            /// </summary>
            public readonly System.Threading.ManualResetEventSlim Пришло = new System.Threading.ManualResetEventSlim();
            public string Письмо;
            public void BufferMessage(string to, string message) { Письмо = message; Пришло.Set(); }
        }

        /// <summary>The stand-in and a project server connected to it, as the main form makes one.</summary>
        sealed class Стенд : IDisposable
        {
            readonly VideoServer.Сервер стенд;
            readonly Connections.TTCPClientList клиенты;
            readonly Clients.TServerList серверы;
            readonly Decoders.DecodersManager декодеры;
            public readonly Сервер Сервер;

            /// <summary>
            /// Builds the same collaborators the main form uses, all sharing one journal, and
            /// points a Сервер at the test server's port with the test server's credentials.
            /// </summary>
            public Стенд()
            {
                стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
                стенд.Запустить();
                var журнал = new Журнал();
                клиенты = new Connections.TTCPClientList(журнал, false);
                декодеры = new Decoders.DecodersManager(new Decoders.DecodersFactory(журнал, new MemoryWatcher(), new Таймер { Interval = 1000 }, 0), журнал, () => false);
                серверы = new Clients.TServerList(журнал);
                var системные = new СистемныеОбъекты { logSystem = журнал, DecodersManager = декодеры, ObjectsFactory = new ObjectsFactory() };
                Сервер = new Сервер(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт), "admin", "secret",
                    декодеры, системные, клиенты, серверы, new ДиспетчерСерверов(null, null), null, null, null, false);
            }

            /// <summary>
            /// The handler is attached before подключиться, so a ready event raised early is not
            /// missed; the wait gives up after 10 s.
            /// </summary>
            public void Подключить()
            {
                var готов = new System.Threading.ManualResetEventSlim();
                Сервер.СерверПодключён += s => готов.Set();
                Сервер.подключиться();
                Assert.True(готов.Wait(10000), "the server did not become ready");
            }

            /// <summary>
            /// The project server disconnects first, then the client lists and decoders are
            /// released, and the test server stops last, after nothing uses it.
            /// </summary>
            public void Dispose()
            {
                Сервер.отключиться();
                серверы.Abort();
                клиенты.Abort();
                декодеры.Dispose();
                стенд.Остановить();
            }
        }

        /// <summary>The tree of the main form, not shown.</summary>
        class Дерево : IФабрикаОтображений
        {
            public void создатьОтображение(IОбъектВДереве объект) { }
            public void добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект) { }
            public void убратьОтображение(IОбъектВДереве объект) { }
            public void EnsureVisible(IОбъектВДереве объект) { }
            public void ИзменениеСвойствОбъекта(IОбъектВДереве sender, string свойство) { }
            public bool ВключенАрхивныйВид { get { return false; } }
        }

        /// <summary>
        /// Connects a server through ФабрикаСерверов and ДиспетчерСерверов, finds it as connected,
        /// disconnects it, and checks the exact order of reported states and actions.
        /// </summary>
        [Fact]
        public void DispatcherConnectsAProjectServerAndLetsItGo()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var журнал = new Журнал();
            var клиенты = new Connections.TTCPClientList(журнал, false);
            var декодеры = new Decoders.DecodersManager(new Decoders.DecodersFactory(журнал, new MemoryWatcher(), new Таймер { Interval = 1000 }, 0), журнал, () => false);
            var серверы = new Clients.TServerList(журнал);
            var системные = new СистемныеОбъекты { logSystem = журнал, DecodersManager = декодеры, ObjectsFactory = new ObjectsFactory() };
            var фабрика = new ФабрикаСерверов("admin", "secret", декодеры, системные, клиенты, серверы, null, null, null, false);
            var диспетчер = new ДиспетчерСерверов(фабрика, new Дерево());
            var адрес = new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            var состояния = new List<Tuple<СостоянияСерверов, ДействиеССервером>>();
            var подключён = new System.Threading.ManualResetEventSlim();
            // The handler locks the list because the state events may arrive on other threads than
            // the test's.
            диспетчер.ИзменилосьСостояниеСервера += (с, состояние, действие) =>
            {
                lock (состояния)
                    состояния.Add(Tuple.Create(состояние, действие));
                if (состояние == СостоянияСерверов.Подключённый)
                    подключён.Set();
            };
            try
            {
                var сервер = диспетчер.подключить(адрес);
                Assert.True(подключён.Wait(10000), "the dispatcher did not see the server connect");
                Assert.Same(сервер, диспетчер.Find(адрес, СостоянияСерверов.Подключённый));
                Assert.Equal("Video server", ((Сервер)сервер).Название);

                диспетчер.отключить(сервер);
                // The state flags are combined, so Find looks for a server that is either
                // connected or still connecting and must find neither.
                Assert.Null(диспетчер.Find(адрес, СостоянияСерверов.Подключённый | СостоянияСерверов.Подключаемый));
                lock (состояния)
                    Assert.Equal(new[]
                        {
                            Tuple.Create(СостоянияСерверов.Неподключённый, ДействиеССервером.Создание),
                            Tuple.Create(СостоянияСерверов.Подключаемый, ДействиеССервером.СоединениеНачато),
                            Tuple.Create(СостоянияСерверов.Подключённый, ДействиеССервером.СоединениеУстановлено),
                            Tuple.Create(СостоянияСерверов.Неподключённый, ДействиеССервером.Отключение),
                        }, состояния.Where(x => x.Item2 != ДействиеССервером.ПлеерПодключён).ToArray());
            }
            finally
            {
                // Without a Стенд, the same teardown is done by hand in finally.
                серверы.Abort();
                клиенты.Abort();
                декодеры.Dispose();
                стенд.Остановить();
            }
        }

        /// <summary>
        /// After login the server is ready and takes its name, its two cameras and its journal from
        /// the settings it read.
        /// </summary>
        [Fact]
        public void ServerLogsInAndBuildsItsCamerasFromTheSettings()
        {
            using (var с = new Стенд())
            {
                с.Подключить();
                var сервер = с.Сервер;
                Assert.True(сервер.Готов);
                Assert.Equal("Video server", сервер.Название);
                Assert.Equal(2, сервер.Видеоустройства.Count);
                Assert.Equal("Камера 2", сервер.Видеоустройства[1].Название);
                Assert.NotNull(сервер.Журнал);
            }
        }

        /// <summary>
        /// A rule watching only for a lost disk, set for all zones, mails when the server's disk
        /// count drops from 2 to 1, and the server also raises its own alarm. Raising the count
        /// mails nothing.
        /// </summary>
        [Fact]
        public void ALostDiskRaisesTheServersAlarmAndItsDiskRule()
        {
            var почта = new Почта();
            using (var с = new Стенд())
            using (var менеджер = new МенеджерЛокальныхСобытий(null, null, null, null, почта))
            {
                с.Подключить();
                var сервер = с.Сервер;
                var правило = new СобытиеТревогиEmail(new АргументыСобытияДляСервера(сервер.Маркер, false, false, true),
                    ФлагиВременныхЗон.Все, new АргументыТревогиEmail("oper@example.org"));
                var зоны = new IВременнаяЗона[ВременныеЗоныCollection.ЧислоЗон];
                for (int i = 0; i < зоны.Length; i++)
                    зоны[i] = new ЛокальнаяВременнаяЗона(i, TimeSpan.Zero, i == 0);
                менеджер.установить(new ВременныеЗоныCollection(зоны), new[] { правило }, null);
                // Attaches the configured rules to this server so its events reach them.
                менеджер.выставитьЛокальныеСобытия(сервер);
                string тревога = null;
                сервер.Тревога += (оповещатель, args) => тревога = args.Событие.ToString();

                var два = new System.Threading.ManualResetEventSlim();
                // Waits until the server reports the new count back, so the check that no mail
                // arrived comes after the change has actually been applied.
                сервер.ParameterChanged += (storage, name, value) => { if (name == "disks" && value == "2") два.Set(); };
                сервер.изменитьНастройку("disks", 2);
                Assert.True(два.Wait(10000), "the disk count did not come back");
                Assert.False(почта.Пришло.IsSet);

                // Lowering the count is the lost-disk event: the rule mails and the server's alarm
                // text is captured.
                сервер.изменитьНастройку("disks", 1);
                Assert.True(почта.Пришло.Wait(10000), "the disk rule did not fire");
                Assert.Contains("Потеря работоспособности диска", почта.Письмо);
                Assert.Contains("отключился носитель", тревога);
            }
        }
    }
}
