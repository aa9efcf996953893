/*
 * Two groups of tests. IoTests checks that МакросДокумент holds native SMacrosCommand entries in
 * Commands and editor objects in Команды built from them, that edits and moves made through the
 * editor side show in Commands, and that StorageRecInfo saves and loads the contacts, panels and
 * loops of a storage index. IoServerTests builds a client-side Сервер wired to a client list,
 * decoder manager and server list. It connects that Сервер to a local VideoServer.Сервер and, once
 * the connected event fires, reads the contacts from IODevices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using packetParser;
using Xunit;
using Domination.Net;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.Imp.Макросы;

namespace Tests
{
    /// <summary>
    /// The macro editor's document (ВидеоКлиент.Imp.Макросы.МакросДокумент): a macro as the server
    /// sends it (native commands) is shown as editor commands and goes back unchanged; edits and
    /// moves reach the server's wire format and the editor's view.
    /// </summary>
    public class IoTests
    {
        /// <summary>
        /// Reads Commands back as native commands; the tests compare this list after working
        /// through Команды, so it shows whether edits reached the server's format.
        /// </summary>
        private static SMacrosCommand[] Нативные(МакросДокумент макрос)
        {
            return макрос.Commands.Cast<SMacrosCommand>().ToArray();
        }

        [Fact]
        public void MacroFromTheServerGoesBackUnchangedThroughTheEditor()
        {
            var сервер = new[]
            {
                new SMacrosCommand(22, "3 16777221"),          // ВЭРС 3: arm loops 0 and 2
                new SMacrosCommand(23, "5 1 2"),               // ADAM 5: close output 2
                new SMacrosCommand(20, "1500"),                // pause
                new SMacrosCommand(1, "signal camIO=2 0 0 4 4"), // close output 2 of IP camera 2
                new SMacrosCommand(29, "100000 200000"),       // copy records to removable storage
                new SMacrosCommand(31, "0"),                   // unmount it
                new SMacrosCommand(9, "halt args"),            // no editor form: kept as it came
            };
            // Assigning Commands makes the editor commands in Команды, one per native command; a
            // command with no editor form, such as 9, is kept as it came.
            var макрос = new МакросДокумент(null, "m", 5) { Commands = new ArrayList(сервер) };

            Assert.Equal(сервер.Length, макрос.Команды.Count);
            Assert.IsType<КомандаВэрс>(макрос.Команды[0]);
            Assert.IsType<КомандаIPCamGPIO>(макрос.Команды[3]);
            var обратно = Нативные(макрос);
            // Numbers and argument strings must both come back in the same order.
            Assert.Equal(сервер.Select(c => c.command), обратно.Select(c => c.command));
            Assert.Equal(сервер.Select(c => c.args), обратно.Select(c => c.args));
        }

        [Fact]
        public void EditedAlarmPanelCommandDisarmsTheSameLoops()
        {
            var макрос = new МакросДокумент(null, "m", 5) { Commands = new ArrayList { new SMacrosCommand(22, "3 16777221") } };
            var вэрс = (КомандаВэрс)макрос.Команды[0];
            Assert.True(вэрс.Значение);
            // The parsed mask is 5.
            Assert.Equal(5, вэрс.Аргумент.маскаШлейфов);

            вэрс.Значение = false;

            // After disarming, the args hold only panel 3 and mask 5.
            Assert.Equal("3 5", Нативные(макрос)[0].args);

            var адам = new КомандаАдам(null);
            // Setting Значение to false changes only the middle field, from 1 to 0, and keeps 3
            // and 2.
            адам.Parse("3 1 2");
            адам.Значение = false;
            Assert.Equal("3 0 2", адам.GetNativeCommands()[0].args);
            // A field that is not a number marks the command Invalid instead of throwing.
            адам.Parse("3 x");
            Assert.True(адам.Invalid);
        }

        [Fact]
        public void MovingACommandReordersTheMacroAndTellsTheViewWhereItWent()
        {
            var макрос = new МакросДокумент(null, "m", 5)
            {
                Commands = new ArrayList { new SMacrosCommand(20, "1"), new SMacrosCommand(20, "2"), new SMacrosCommand(20, "3") }
            };
            var события = new List<ListChangedEventArgs>();
            макрос.МакросИзменён += события.Add;

            // Moving the first of 1, 2, 3 to index 2 gives 2, 3, 1; removing the new first command
            // gives 3, 1.
            макрос.Move(0, 2);
            макрос.Remove((КомандаBase)макрос.Команды[0]);

            Assert.Equal(new[] { "3", "1" }, Нативные(макрос).Select(c => c.args));
            // The view gets one event per change, in order: a move from 0 to 2, then a delete at
            // 0.
            Assert.Equal(ListChangedType.ItemMoved, события[0].ListChangedType);
            Assert.Equal(0, события[0].OldIndex);
            Assert.Equal(2, события[0].NewIndex);
            Assert.Equal(ListChangedType.ItemDeleted, события[1].ListChangedType);
            Assert.Equal(0, события[1].NewIndex);
            Assert.True(макрос.NeedSave);
        }

        [Fact]
        public void StorageIndexKeepsContactsPanelsAndTheirLoops()
        {
            // A unique temporary folder, deleted with its contents in finally.
            string папка = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "io-index-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(папка);
            try
            {
                var путь = new PathString(папка);
                var info = new StorageRecInfo(путь) { inn = "42", Начало = new DateTime(2020, 1, 2), Конец = new DateTime(2020, 1, 3) };
                info.Контакты.Add(new КонтактЗаглушка(путь, 2) { Имя = "Дверь" });
                info.Контролёры.Add(new ВэрсЗаглушка(путь, 7) { Имя = "Панель" });
                info.Шлейфы.Add(new ШлейфЗаглушка(путь, 7, 13) { Имя = "Окно" });
                // A loop is kept only if its address matches a panel in the index, so this one, at
                // address 9, is dropped on load and the one at 7 remains.
                info.Шлейфы.Add(new ШлейфЗаглушка(путь, 9, 1));   // no panel 9 in the index: not kept
                info.сохранить(путь);

                var прочитано = StorageRecInfo.загрузить(путь);

                var контакт = Assert.IsType<КонтактЗаглушка>(Assert.Single(прочитано.Контакты));
                Assert.Equal(2, контакт.ПорядковыйНомер);
                Assert.Equal("Дверь", контакт.ToString());
                var панель = Assert.IsType<ВэрсЗаглушка>(Assert.Single(прочитано.Контролёры));
                Assert.Equal(7, панель.ПорядковыйНомер);
                var шлейф = Assert.IsType<ШлейфЗаглушка>(Assert.Single(прочитано.Шлейфы));
                Assert.Equal(7, шлейф.Адрес);
                Assert.Equal(13, шлейф.ПорядковыйНомер);
                Assert.Equal("Окно", шлейф.ToString());
                // A loaded loop's marker has the Shlafe source type.
                Assert.Equal(vi.ТипИсточникаEnum.Shlafe, шлейф.Маркер.Тип);
            }
            finally
            {
                System.IO.Directory.Delete(папка, true);
            }
        }
    }
}

namespace Tests
{
    /// <summary>
    /// The I/O devices of a connected server (the model's Сервер over the video server stand-in):
    /// the contacts its settings hold are there as soon as the server is ready, with their names
    /// and alarm messages.
    /// </summary>
    [Collection("VideoServer")]
    public class IoServerTests
    {
        /// <summary>
        /// Drops every event and exception, so the model can be built with no log output.
        /// </summary>
        class Журнал : vi.ILogSystem
        {
            public void log_добавитьСобытие(vi.Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        [Fact]
        public void ReadyServerHasTheContactsOfItsSettings()
        {
            // Port 0 lets the operating system pick a free port, read after start from стенд.Порт.
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var журнал = new Журнал();
            var клиенты = new Connections.TTCPClientList(журнал, false);
            var декодеры = new Decoders.DecodersManager(new Decoders.DecodersFactory(журнал, new vi.MemoryWatcher(), new vi.Таймер { Interval = 1000 }, 0), журнал, () => false);
            var серверы = new Clients.TServerList(журнал);
            var системные = new СистемныеОбъекты { logSystem = журнал, DecodersManager = декодеры, ObjectsFactory = new ObjectsFactory() };
            var сервер = new Сервер(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт), "admin", "secret",
                декодеры, системные, клиенты, серверы, new ДиспетчерСерверов(null, null), null, null, null, false);
            try
            {
                var готов = new System.Threading.ManualResetEventSlim();
                // Subscribed before подключиться so the ready signal cannot be missed.
                сервер.СерверПодключён += s => готов.Set();
                сервер.подключиться();
                // Waits up to 10 seconds for the server to become ready.
                Assert.True(готов.Wait(10000), "the server did not become ready");

                // One contact, numbered 0, with the names and both messages from the server's
                // settings.
                var контакт = Assert.IsType<Контакт>(Assert.Single(сервер.IODevices.Контакты));
                Assert.Equal(0, контакт.ПорядковыйНомер);
                Assert.Equal("Input 1", контакт.Название);
                Assert.Equal("Input 1 closed", контакт.Сообщение1);
                Assert.Equal("Input 1 open", контакт.Сообщение2);
            }
            finally
            {
                // Disconnects the model first, then aborts the lists and frees the decoders, and
                // stops the local server last.
                сервер.отключиться();
                серверы.Abort();
                клиенты.Abort();
                декодеры.Dispose();
                стенд.Остановить();
            }
        }
    }
}
