using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using commonUtils;
using Decoders;
using Domination.VideoOutput;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The WAV export of an archive interval, one answer to an SDK command, the security-policy dialog's
    /// device column; each from the client's start against the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class WavExportSdkAndSecurityTests
    {
        /// <summary>
        /// Reads a public or private instance field by name from the object's runtime type; for a
        /// missing name GetField returns null, and the GetValue call then throws.
        /// </summary>
        static T Поле<T>(object o, string имя) =>
            (T)o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        [Fact]
        public void AWavExportOfAnArchiveIntervalHoldsTheMicrophonesRecordedSound()
        {
            var файл = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".wav");
            // Skips the last ten seconds of an hour, so the hour taken below does not roll over
            // while the client starts.
            while (DateTime.Now.Minute == 59 && DateTime.Now.Second >= 50)
                System.Threading.Thread.Sleep(100);
            var сейчас = DateTime.Now;
            // Example: at 14:37 this gives 13:10:00, so the export covers 13:10:00 to 13:10:03.
            var начало = new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 10, 0).AddHours(-1); // in the stand-in's recorded hour
            try
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "Архив", false, 1, 1));
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var сервер = Готовый(форма, адрес);
                    Assert.Equal(ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                    // the microphone's recorded sound chosen from its menu in the archive tree
                    var звук = (ЗвукВПлеере)сервер.Аудиоустройства.OfType<IАудиоустройство>().First().ОбъектВПлеере;
                    звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Всё")
                        .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
                    Assert.True(ЖдатьПока(() => сервер.Плеер.ReadyToPlay && сервер.Плеер.DayList.Count > 0), "the player got no day list");
                    ЖдатьПока(() => false, 300);

                    форма.menuItem_Экспорт_Click(форма, EventArgs.Empty);
                    var панель = Все(форма).OfType<ПанельЭкспорта>().Single();
                    Поле<ComboBox>(панель, "comboBox_Destination").SelectedIndex = 2; // WAV
                    Поле<TextBox>(панель, "textBox_File_WAV").Text = файл;
                    Поле<Календарь>(панель, "НачалоДата").Дата = начало.Date;
                    Поле<TimeControl>(панель, "НачалоВремя").Value = начало.TimeOfDay;
                    Поле<Календарь>(панель, "КонецДата").Дата = начало.Date;
                    Поле<TimeControl>(панель, "КонецВремя").Value = начало.AddSeconds(3).TimeOfDay;
                    // OnClick is raised by reflection, because PerformClick raises the click only
                    // when the button can be selected.
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(Поле<Button>(панель, "button_Экспортировать"), new object[] { EventArgs.Empty });
                    Assert.True(панель.ИдётЭкспорт, "the export did not start");
                    Assert.True(ЖдатьПока(() => !панель.ИдётЭкспорт, 30000), "the export did not end");
                });

                var wav = File.ReadAllBytes(файл);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
                Assert.Equal(8000, BitConverter.ToInt32(wav, 24)); // 16-bit mono PCM at the microphone's rate
                // In the 44-byte header, offset 24 holds the sample rate and offset 40 the data
                // size. At 8000 Hz, 16-bit mono, one second is 16000 bytes, so three seconds give
                // about 48000, which falls inside the accepted 2 to 6 seconds.
                int данных = BitConverter.ToInt32(wav, 40);
                Assert.InRange(данных, 2 * 16000, 6 * 16000);
                // its first two seconds are the recorded tone (u-law decoded) of a step at the interval's start
                var записано = wav.Skip(44).Take(32000).ToArray();
                // This is the tone's sample index at minute 10 of the hour, where the interval
                // starts. The ten candidates below step 1600 samples from it, so the export may
                // begin up to nine steps late; 16000 u-law samples decode to the 32000 PCM bytes
                // taken above.
                long первый = 10 * 60 * VideoServer.Картинка.ЧастотаЗвука;
                Assert.Contains(Enumerable.Range(0, 10), шаг =>
                {
                    var pcm = new MemoryStream();
                    new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._64kbps, null)
                        .decode(new MemoryStream(VideoServer.Картинка.Звук(первый + шаг * 1600, 16000)), pcm);
                    return pcm.ToArray().SequenceEqual(записано);
                });
            }
            finally
            {
                File.Delete(файл);
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so the loop runs until the count is
        /// filled; a zero return means the peer closed, and an EndOfStreamException is thrown.
        /// </summary>
        static byte[] Прочесть(Stream поток, int сколько)
        {
            var байты = new byte[сколько];
            for (int n = 0, r; n < сколько; n += r)
                if ((r = поток.Read(байты, n, сколько - n)) <= 0)
                    throw new EndOfStreamException();
            return байты;
        }

        /// <summary>
        /// Header fields are Int32 in BitConverter's byte order: the packet type is at offset 8 and
        /// the payload length at offset 12. Packets of other types are read and dropped, and only a
        /// stream error or the stream's end stops the loop.
        /// </summary>
        static string Ответ(Stream поток, EPacketType тип)
        {
            while (true)
            {
                var заголовок = Прочесть(поток, packetConsts.PHEADERSIZE);
                var данные = Прочесть(поток, BitConverter.ToInt32(заголовок, 12));
                if (BitConverter.ToInt32(заголовок, 8) == (int)тип)
                    return DominationEncoding.GetString(данные, 0, данные.Length);
            }
        }

        static void Послать(Stream поток, Clients.Command команда, string аргументы)
        {
            // The command code goes into the packet as a byte and the arguments as encoded text;
            // only dataSize bytes of the buffer are sent.
            var пакет = new TPacket(DominationEncoding.EncodeString(аргументы, 0), 0, EPacketType.ptSDKCommand, (byte)команда);
            поток.Write(пакет.buffer, 0, пакет.dataSize);
        }

        [Fact]
        public void AnSdkCommandIsAnsweredOnce()
        {
            // Binding port 0 takes a free port from the system, and the listener is stopped at
            // once so the client can bind that port.
            var слушатель = new TcpListener(System.Net.IPAddress.Loopback, 0);
            слушатель.Start();
            int порт = ((System.Net.IPEndPoint)слушатель.LocalEndpoint).Port;
            слушатель.Stop();
            // Set before the client starts, and reset to 0 afterwards so that later tests' clients
            // get 0.
            StartupSettings.Instance.SDKPort = порт;
            try
            {
                СКлиентом("secret", (форма, адрес) =>
                {
                    Готовый(форма, адрес);
                    using (var связь = new TcpClient())
                    {
                        // The exchange runs in a task so the test's thread stays free while
                        // ЖдатьПока polls for it; ReadTimeout limits each read to 15 s.
                        var ответы = Task.Run(() =>
                        {
                            связь.Connect(System.Net.IPAddress.Loopback, порт);
                            var поток = связь.GetStream();
                            поток.ReadTimeout = 15000;
                            Прочесть(поток, 4);
                            Послать(поток, Clients.Command.Login, "admin=secret");
                            // The login's answer is an event packet, and it is read before the
                            // first command is sent.
                            Ответ(поток, EPacketType.ptEvent);
                            Послать(поток, Clients.Command.AddCam, адрес + " 1 3");
                            var первый = Ответ(поток, EPacketType.ptReply);
                            // the next answer is the next request's
                            Послать(поток, Clients.Command.GetTime, адрес.ToString());
                            return Tuple.Create(первый, Ответ(поток, EPacketType.ptReply));
                        });
                        Assert.True(ЖдатьПока(() => ответы.IsCompleted, 20000), "no answers on the SDK port");
                        Assert.Equal("sdk command=" + (byte)Clients.Command.AddCam + " status=0", ответы.Result.Item1);
                        // Had AddCam been answered twice, the second reply read would be AddCam's,
                        // and this prefix check would fail.
                        Assert.StartsWith("sdk command=" + (byte)Clients.Command.GetTime + " status=0 ", ответы.Result.Item2);
                    }
                });
            }
            finally
            {
                StartupSettings.Instance.SDKPort = 0;
            }
        }

        [Fact]
        public void TheSecurityPolicyDialogNamesItsDevices()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                // The inspector is shown so that its property grid exists for the search below.
                форма.установитьВидимостьИнспектора(true);
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                сервер.добавитьПользователя("operator", "1", 5);
                Assert.True(ЖдатьПока(() => сервер.Пользователи.Any(п => п.Имя == "operator")), "the user was not added");
                // the "..." of the server's "Политика безопасности" row in the inspector
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                инспектор.отметитьВДереве(сервер);
                Func<GridItem, System.Collections.Generic.IEnumerable<GridItem>> строки = null;
                // Pre-order walk of the grid items; the delegate is declared null first so the
                // lambda can call itself.
                строки = g => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(строки));
                GridItem строка = null;
                Assert.True(ЖдатьПока(() => (строка = строки(Поле<GridItem>(сетка, "root_grid_item")).FirstOrDefault(g => g.Label == "Политика безопасности")) != null));
                сетка.SelectedGridItem = строка;
                // root_grid_item and property_grid_view are private fields of the PropertyGrid in
                // use, and DialogButtonClicked is what the row's "..." button calls.
                var вид = Поле<object>(сетка, "property_grid_view");
                вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });

                var диалог = Все(форма).OfType<ПолитикаБезопасностиСервераДиалог>().Single();
                Пользователь оператор = null;
                Assert.True(ЖдатьПока(() => (оператор = диалог.Пользователи.Cast<Пользователь>().FirstOrDefault(x => x.Имя == "operator")) != null), "the user is not in the dialog");
                // Selecting the user fills the ListView that is read below.
                диалог.ВыбранныйПользователь = оператор;
                var список = Все(диалог).OfType<ListView>().Single();
                var устройства = список.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text).ToList();
                // Expected order: the server, its first two video devices, its journal and its IO
                // devices, each compared by ToString against the first column.
                Assert.Equal(new object[] { сервер, сервер.Видеоустройства[0], сервер.Видеоустройства[1], сервер.Журнал, сервер.IODevices }.Select(о => о.ToString()), устройства);
            });
        }
    }
}
