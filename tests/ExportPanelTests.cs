/*
 * Drives the client's export panel end to end against a test video server. СПанелью logs in, opens
 * an archive view and the export panel, puts the server's camera 1 in the player with filter Всё,
 * and waits until the player has both its days list and its day list before handing over the form,
 * the panel and the start of the previous hour. Экспортировать fills the panel's private
 * destination, period and option fields by reflection, clicks export and waits for it to end,
 * adding the log (Журнал) and the players' state (Состояние) to any failure message. The fact
 * exports three seconds into one folder, attaches it as a storage and plays it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Buffers;
using Clients;
using Connections;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using Xunit;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Export from the client's start against the video server stand-in: an archive view, the export
    /// panel of the player, the panel's destination, period and start button as the user sets them.
    /// </summary>
    [Collection("packetConsts")]
    public class ExportPanelTests
    {
        /// <summary>
        /// Reads a field by name, public or not, from the object's runtime type; a misspelled name
        /// makes GetField return null, and the call then fails with a NullReferenceException rather
        /// than a clear message.
        /// </summary>
        static T Поле<T>(object o, string имя) =>
            (T)o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Listener that records (camera source, frame time) from the header of every image it is
        /// handed; each add is made under a lock on the list.
        /// </summary>
        class Кадры : OnImageListener
        {
            public readonly List<Tuple<int, uint>> Список = new List<Tuple<int, uint>>();
            public void OnImage(TClient sender, TBuffer buffer)
            {
                lock (Список)
                    Список.Add(Tuple.Create((int)buffer.ImageHeader.source, buffer.ImageHeader.time));
            }
        }

        /// <summary>
        /// The client logged in to the stand-in, an archive view open and the export panel shown with
        /// camera 1 of the server in the player; the job gets the form, the panel and the recorded hour's start.
        /// </summary>
        static void СПанелью(Action<КлиентскаяФорма, ПанельЭкспорта, DateTime> работа)
        {
            // Sleeps through the last second of an hour, so the launch time read next is not taken
            // at the instant before the hour changes.
            while (DateTime.Now.Minute == 59 && DateTime.Now.Second == 59)
                Thread.Sleep(100);
            var запуск = DateTime.Now;
            // Start of the previous full hour: a launch at 14:27:05 gives 13:00:00, and the fact
            // exports from ten minutes into that hour.
            var началоЗаписи = new DateTime(запуск.Year, запуск.Month, запуск.Day, запуск.Hour, 0, 0).AddHours(-1);
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = ClientStartTests.Готовый(форма);
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "", false, 1, 1));
                // The menu handler is called directly; Single then requires that exactly one
                // export panel exists in the form.
                форма.menuItem_Экспорт_Click(форма, EventArgs.Empty);
                var панель = Все(форма).OfType<ПанельЭкспорта>().Single();
                var камера = (ВидеоВПлеере)сервер.Видеоустройства[1].ОбъектВПлеере;
                камера.ФильтрКамеры = ФильтрКамерыEnum.Всё;
                // the camera's filter has gone round the player's channel: the days with records are back
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Плеер.ReadyToPlay && сервер.Плеер.DaysList.Count > 0), "the server's player got no days list");
                // the view then asks for the records of the day it shows: the export starts once they are in (and shown)
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Плеер.ReadyToPlay && сервер.Плеер.DayList.Count > 0), "the server's player got no day list");
                // A plain 300 ms pause: the condition never holds and the result is ignored.
                ClientStartTests.ЖдатьПока(() => false, 300);
                работа(форма, панель, началоЗаписи);
            });
        }

        /// <summary>The form shown with an archive view of the stand-in's cameras (САрхивнымВидом) and its export panel.</summary>
        internal static ПанельЭкспорта ПанельВида(КлиентскаяФорма форма, IPAddress адрес, params int[] камеры)
        {
            САрхивнымВидом(форма, адрес, камеры);
            // The same fixed 300 ms pause before the export menu is opened.
            ЖдатьПока(() => false, 300);
            форма.menuItem_Экспорт_Click(форма, EventArgs.Empty);
            return Все(форма).OfType<ПанельЭкспорта>().Single();
        }

        /// <summary>Sets the period and the destination tab and presses "export"; waits for the export to end by itself.</summary>
        internal static void Экспортировать(ПанельЭкспорта панель, int назначение, DateTime начало, DateTime конец, Action настроить, int мс = 30000)
        {
            // The combo's index selects the destination tab; the fact passes 0 for the folder
            // destination.
            Поле<ComboBox>(панель, "comboBox_Destination").SelectedIndex = назначение;
            // Date and time of each end go to separate controls: the calendar takes the date, the
            // time control the time of day.
            Поле<Календарь>(панель, "НачалоДата").Дата = начало.Date;
            Поле<TimeControl>(панель, "НачалоВремя").Value = начало.TimeOfDay;
            Поле<Календарь>(панель, "КонецДата").Дата = конец.Date;
            Поле<TimeControl>(панель, "КонецВремя").Value = конец.TimeOfDay;
            // Runs after the period is set and before the click, so destination-specific fields
            // such as the folder and its path are in place when export starts.
            настроить();
            // the button's click as the user gives it (PerformClick needs a shown window)
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Поле<Button>(панель, "button_Экспортировать"), new object[] { EventArgs.Empty });
            // The export has to have started during the click itself; on failure the message lists
            // the panel's log lines.
            Assert.True(панель.ИдётЭкспорт, "the export did not start: " + string.Join("; ", Журнал((Control)панель.LogSystem)));
            // Waits up to мс (30 s by default) for the export to end by itself; on timeout the
            // message adds the log and the state of every player the panel's listener holds.
            Assert.True(ClientStartTests.ЖдатьПока(() => !панель.ИдётЭкспорт, мс), "the export did not end: " + string.Join("; ", Журнал((Control)панель.LogSystem))
                + " | players " + Состояние(Поле<PlayerEventListener>(панель, "playerListener")));
        }

        static string Состояние(PlayerEventListener список)
        {
            // Walks the type and each base type with DeclaredOnly, so private fields declared in
            // base classes are found too, then falls back to a public property; gives null for a
            // null object or when neither exists.
            object поле(object o, string и)
            {
                for (var t = o?.GetType(); t != null; t = t.BaseType)
                    if (t.GetField(и, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f)
                        return f.GetValue(o);
                return o?.GetType().GetProperty(и)?.GetValue(o);
            }
            string поля(object o, params string[] имена) => string.Join(" ", имена.Select(и => и + "=" + поле(o, и)));
            // Where a player keeps another one in its "player" field, the inner one is described
            // instead; each player contributes its state, readiness, direction, position,
            // deferred-send flags and whether its days and day lists still await data.
            return string.Join(",", список.Players.Cast<IPlayer>().Select(п => поле(п, "player") as IPlayer ?? п).Select(p => p.СостояниеПлеера + "/" + p.ReadyToPlay + " logged " + поле(p, "LoggedIn") + " dir " + p.Direction + " pos " + p.ПозицияПлеера
                + " " + поля(p, "посылкаФильтровОтложена", "посылкаDaysListОтложена", "посылкаDayListОтложена", "откладыватьПосылкуФильров")
                + " days " + поля(поле(p, "FDaysList"), "ОжидаемПриходДанных") + " day " + поля(поле(p, "FDayList"), "ОжидаемПриходДанных")))
                + " | list dir " + список.Direction + " time " + список.PlayTime + " ignore " + поля(список, "IgnoreClients") + " flush " + ((System.Windows.Forms.Timer)поле(список, "таймерВыкачиванияМусора")).Enabled
                + " clients " + поле(поле(список, "ClientList"), "Count");
        }

        /// <summary>
        /// Takes the first ListView inside any Log control of the form and returns the text of
        /// column 3 of each row; First throws if the form has no such list.
        /// </summary>
        internal static List<string> Журнал(Control форма)
        {
            var список = Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First();
            return список.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text).ToList();
        }

        [Fact]
        public void AViewExportedIntoOneFolderIsAStorageTheClientPlaysBack()
        {
            // A fresh folder under the temp path, so runs never share files.
            var папка = Path.Combine(Path.GetTempPath(), "export-view-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(папка);
            try
            {
                СПанелью((форма, панель, запись) =>
                {
                    // Three seconds starting ten minutes into the recorded hour.
                    var начало = запись.AddMinutes(10);
                    Экспортировать(панель, 0, начало, начало.AddSeconds(3), () =>
                    {
                        Поле<RadioButton>(панель, "radioButton_вОднуПапку").Checked = true;
                        Поле<TextBox>(панель, "textBox_ПутьЭкспортаВида").Text = папка;
                    });

                    // the names file tells the one camera that came, under its number in the view's storage
                    StorageRecInfo описание = null;
                    Assert.True(ClientStartTests.ЖдатьПока(() => (описание = StorageRecInfo.загрузить(new PathString(папка))) != null, 5000), "no names file");
                    // The names file of a view's export carries an empty inn.
                    Assert.Equal(string.Empty, описание.inn);
                    // Exactly one camera is described, and it is numbered 0 in the storage
                    // although it is camera 1 on the server.
                    var записанная = Assert.Single(описание.Камеры.Cast<ВидеоЗаглушка>());
                    Assert.Equal(0, записанная.ПорядковыйНомер);

                    var путь = new PathString(папка);
                    форма.ДиспетчерХранилищ.подключитьХранилище(путь);
                    // The storage is looked up by the same path it was attached with.
                    var хранилище = (Хранилище)форма.ДиспетчерХранилищ.Найти(путь);
                    Assert.True(ClientStartTests.ЖдатьПока(() => хранилище.Готов, 10000), "the storage did not open");
                    var дни = new ManualResetEventSlim();
                    // Subscribed before the request below, so the days list event cannot arrive
                    // unseen.
                    хранилище.ПолучениеСпискаДнейСЗаписями += p => дни.Set();
                    хранилище.включитьПросмотрЗаписи(false);
                    Assert.True(ClientStartTests.ЖдатьПока(() => дни.IsSet, 5000));
                    IПлеер плеер = хранилище.Плеер;
                    var день = Assert.Single(плеер.DaysList.Cast<StorageItemRecord>());
                    // The one day with records is the export's day, and mask 1 marks camera 0
                    // alone.
                    Assert.Equal(ВремяConverter.date2dayIndex(начало.Date), день.Index);
                    Assert.Equal(1u, день.RecordMask);

                    var кадры = new Кадры();
                    // Decoding is off; the listener reads only the image headers.
                    плеер.NeedDecode = false;
                    var стоп = new ManualResetEventSlim();
                    хранилище.setOnImageListener(кадры);
                    ((IPlayer)плеер).OnPlayerPosCallback += (p, pos) => { if (pos == 0) стоп.Set(); };
                    плеер.SelectCamera(0, true, false, false, false);
                    плеер.SetFilter();
                    int t0 = ВремяConverter.time2timeIndex(начало);
                    // t0 is the export start as a time index; frame times below are compared in
                    // the same units.
                    плеер.Rewind(t0);
                    плеер.Play(3, false);
                    Assert.True(ClientStartTests.ЖдатьПока(() => стоп.IsSet, 10000), "the storage's player did not stop at the end");
                    // 5 frames a second of the server's camera 1, as camera 0 of the view's storage
                    Assert.InRange(кадры.Список.Count, 15, 21);
                    Assert.All(кадры.Список, к => Assert.Equal(0, к.Item1));
                    // Every frame falls within the three exported seconds; at 5 frames a second,
                    // 15 to 21 frames leaves room at the edges.
                    Assert.All(кадры.Список, к => Assert.InRange(к.Item2, (uint)t0, (uint)t0 + 3));
                    // No log line may mention a file size error ("размера файла").
                    var ошибкиРазмера = Журнал(форма).Where(т => т.Contains("размера файла")).ToList();
                    Assert.True(ошибкиРазмера.Count == 0, string.Join("; ", ошибкиРазмера));
                });
            }
            finally
            {
                // An IOException while deleting is ignored, so a file still held open does not
                // fail a test that passed.
                try { Directory.Delete(папка, true); } catch (IOException) { }
            }
        }
    }
}
