using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs.События;

namespace Tests
{
    /// <summary>
    /// Enough of an SMTP server on 127.0.0.1 for the client's mail: greets, says yes to each command,
    /// keeps what comes after DATA up to the lone dot.
    /// </summary>
    internal sealed class ПочтовыйСервер : IDisposable
    {
        private readonly TcpListener слушатель = new TcpListener(System.Net.IPAddress.Loopback, 0);
        public readonly List<string> Письма = new List<string>();
        public int Порт => ((System.Net.IPEndPoint)слушатель.LocalEndpoint).Port;

        public ПочтовыйСервер()
        {
            слушатель.Start();
            new System.Threading.Thread(принимать) { IsBackground = true }.Start();
        }

        private void принимать()
        {
            try
            {
                while (true)
                    using (var клиент = слушатель.AcceptTcpClient())
                    {
                        var поток = клиент.GetStream();
                        var чтец = new StreamReader(поток, Encoding.ASCII);
                        var писец = new StreamWriter(поток, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        писец.WriteLine("220 127.0.0.1 SMTP");
                        for (string строка; (строка = чтец.ReadLine()) != null;)
                        {
                            var команда = строка.Split(' ')[0].ToUpperInvariant();
                            if (команда == "DATA")
                            {
                                писец.WriteLine("354 end with a dot");
                                var письмо = new StringBuilder();
                                while ((строка = чтец.ReadLine()) != null && строка != ".")
                                    письмо.Append(строка.StartsWith("..") ? строка.Substring(1) : строка).Append("\r\n");
                                lock (Письма) Письма.Add(письмо.ToString());
                                писец.WriteLine("250 queued");
                            }
                            else if (команда == "QUIT")
                            {
                                писец.WriteLine("221 bye");
                                break;
                            }
                            else
                                писец.WriteLine("250 ok");
                        }
                    }
            }
            catch (Exception) // the listener stopped, or the client dropped the link
            {
            }
        }

        /// <summary>A mail's subject and body text: the subject's encoded words (=?charset?B|Q?...?=) and a base64 body decoded.</summary>
        public static Tuple<string, string> Прочесть(string письмо)
        {
            int граница = письмо.IndexOf("\r\n\r\n");
            string заголовок = письмо.Substring(0, граница), тело = письмо.Substring(граница + 4);
            string тема = Regex.Match(заголовок, @"^Subject: (.*(\r\n\s.*)*)", RegexOptions.Multiline).Groups[1].Value;
            тема = Regex.Replace(тема, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=\s*", m => Encoding.GetEncoding(m.Groups[1].Value).GetString(
                char.ToUpperInvariant(m.Groups[2].Value[0]) == 'B' ? Convert.FromBase64String(m.Groups[3].Value) : Q(m.Groups[3].Value)));
            if (заголовок.Contains("Content-Transfer-Encoding: base64"))
                тело = Encoding.UTF8.GetString(Convert.FromBase64String(тело));
            return Tuple.Create(тема, тело);
        }

        private static byte[] Q(string текст)
        {
            var байты = new List<byte>();
            for (int i = 0; i < текст.Length; i++)
                if (текст[i] == '=')
                {
                    байты.Add(Convert.ToByte(текст.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    байты.Add((byte)(текст[i] == '_' ? ' ' : текст[i]));
            return байты.ToArray();
        }

        public void Dispose() => слушатель.Stop();
    }

    /// <summary>
    /// E-mail alarm notices as the client joins them: the local events dialog gives the camera a mail rule and the
    /// SMTP settings; the camera's motion on the video server stand-in is mailed by the client's e-mail system.
    /// </summary>
    [Collection("packetConsts")]
    public class MailTests
    {
        private static void Нажать(Control диалог, string подсказка)
        {
            var панель = Все(диалог).OfType<ToolBar>().First();
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(панель,
                new object[] { new ToolBarButtonClickEventArgs(панель.Buttons.Cast<ToolBarButton>().First(b => b.ToolTipText == подсказка)) });
        }

        [Fact]
        public void AMotionOnTheServerIsMailedToTheSmtpServerOfTheSettings()
        {
            using (var почтовый = new ПочтовыйСервер())
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var камера = Готовый(форма).Видеоустройства[0];
                    var инспектор = Все(форма.УправляемаяФорма).OfType<ИнспекторОбъектов>().First();
                    инспектор.ПоказатьЭлементВДереве(камера.Маркер);
                    Assert.True(ЖдатьПока(() => инспектор.ВыбранныйОбъект == камера), "the camera was not chosen in the inspector");

                    // the local events dialog: the SMTP settings (this machine's listener), a new mail rule for the camera
                    typeof(главнаяФорма).GetMethod("menuItem_ЛокСобытия_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(форма, new object[] { null, EventArgs.Empty });
                    var диалог = Все(форма.УправляемаяФорма).OfType<СписокЛокСобытийДиалог>().Single();
                    var закладки = Все(диалог).OfType<TabControl>().First();
                    Func<string, TabPage> закладка = текст => закладки.TabPages.Cast<TabPage>().First(t => t.Text == текст);
                    var настройки = (EmailSettings)Все(закладка("E-mail")).OfType<PropertyGrid>().Single().SelectedObject;
                    настройки.Host = "127.0.0.1";
                    настройки.Port = почтовый.Порт;
                    настройки.From = "client@localhost";
                    закладки.SelectedTab = закладка("E-mail оповещения");
                    Нажать(диалог, "Новое событие");
                    var правило = (СобытиеТревогиEmail)Все(закладки.SelectedTab).OfType<ListViewEx.ListViewEx>().Single().Items.Cast<object>().Last();
                    правило.Адресаты = "guard@localhost";
                    диалог.Закрыть(); // closed as its own close button does (its continuation saves the rules)

                    // the e-mail system sends its buffer once a mailing interval (5 minutes at the least): its timer is made quick
                    var почта = typeof(главнаяФорма).GetField("почта", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(форма);
                    var таймер = (System.Timers.Timer)typeof(EmailSystem).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(почта);
                    try
                    {
                        таймер.Interval = 200;
                        стенд.Детектор(0, 0x1, движение: true);
                        Assert.True(ЖдатьПока(() => { lock (почтовый.Письма) return почтовый.Письма.Count > 0; }), "no mail reached the SMTP server");
                    }
                    finally
                    {
                        таймер.Stop();
                    }
                    var письмо = ПочтовыйСервер.Прочесть(почтовый.Письма.Single());
                    Assert.Equal(StringConsts.DominationTitle + ". Тестовое сообщение", письмо.Item1);
                    Assert.Contains("\tКамера " + камера + ": Движение", письмо.Item2);
                });
        }

        sealed class Журнал : vi.ILogSystem
        {
            public readonly List<string> Записи = new List<string>();
            public void log_добавитьСобытие(vi.Событие событие) { lock (Записи) Записи.Add(событие.Описание); }
            public void logException(Exception e, string actionDescription) { }
        }

        /// <summary>The settings' test mail with a code page number typed in that this machine does not know: logged, not thrown.</summary>
        [Fact]
        public void ATestMailWithAnUnknownCodePageIsLoggedNotThrown()
        {
            using (var почтовый = new ПочтовыйСервер())
            {
                var журнал = new Журнал();
                var настройки = new EmailSettings { Host = "127.0.0.1", Port = почтовый.Порт, From = "client@localhost", Subject = "Тест", BodyCodePage = 1999 };
                EmailSystem.SendMessage(настройки, "guard@localhost", "Тестовое сообщение", журнал);
                Assert.Contains(журнал.Записи, з => з.StartsWith("Ошибка при отправке сообщения"));
            }
        }

        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));

        /// <summary>The client shown with its inspector: the row of the object chosen there.</summary>
        private static GridItem Строка(КлиентскаяФорма форма, IОбъектВДереве объект, string строка)
        {
            форма.УправляемаяФорма.Show();
            форма.установитьВидимостьИнспектора(true);
            var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
            var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
            инспектор.отметитьВДереве(объект);
            GridItem найдена = null;
            Assert.True(ЖдатьПока(() => (найдена = Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(сетка)).FirstOrDefault(g => g.Label == строка)) != null, 5000), "no row " + строка + " in the grid");
            return найдена;
        }

        /// <summary>
        /// The ONVIF camera finder of an IP camera: its row in the inspector, and its search as the finder runs it, over
        /// the server's ONVIF channel as OnvifDependencyResolver builds it (the resolver's type does not load under Mono:
        /// its interface returns WPF types), the video server stand-in relaying the probe to its network.
        /// </summary>
        [Fact]
        public void AnIpCamerasOnvifSearchThroughItsServerFindsTheCameraOnTheServersNetwork()
        {
            using (var камераOnvif = new OnvifCamera.Camera())
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    // a server that relays ONVIF (from 1.8.4.8), its network's search reaching the camera stand-in
                    стенд.ЗадатьВерсию("1.8.4.8");
                    стенд.ПоискOnvif = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, камераOnvif.DiscoveryPort);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var сервер = Готовый(форма);
                    сервер.ЧислоIPКамер = 1;
                    IPКамера камера = null;
                    Assert.True(ЖдатьПока(() => (камера = сервер.Видеоустройства.OfType<IPКамера>().FirstOrDefault()) != null), "the server has no IP camera");
                    Assert.IsType<ВидеоКлиент.utils.Editors.FindOnvifКамеруEditor>(
                        Строка(форма, камера, "Найти камеру Onvif").PropertyDescriptor.GetEditor(typeof(System.Drawing.Design.UITypeEditor)));

                    var найдены = new List<Tuple<string, Uri>>();
                    using (var канал = new ServerOnvifPacketsInteractionManager(сервер))
                    {
                        // on a pool thread, as the finder starts it (LoadDevice)
                        var поиск = System.Threading.Tasks.Task.Run(() => new Onvif.Imp.OnvifServerInteractionManager(канал, new vi.OnvifCommandsPacketWork(сервер.Версия))
                            .StartDiscovery(TimeSpan.FromSeconds(2), System.Threading.CancellationToken.None, (имя, uri) => { lock (найдены) найдены.Add(Tuple.Create(имя, uri)); })
                            .Await());
                        Assert.True(ЖдатьПока(() => поиск.IsCompleted), "the search did not end");
                    }
                    var найдена = Assert.Single(найдены);
                    Assert.Equal("StandIn", найдена.Item1);
                    Assert.Equal(new Uri("http://127.0.0.1:" + камераOnvif.Port), найдена.Item2);
                });
        }

        /// <summary>
        /// The factory QC dialog (ОТКДиалог), opened by the server's context command "ОТК" that shows while the user's
        /// flag OTK is set, beside the video as the client's side dialogs are: its grid shows the server's values and the cameras'
        /// shared ones, and its "Вывести камеры" puts the server's cameras into the open view.
        /// </summary>
        [Fact]
        public void TheQcDialogShowsTheServersValuesAndPutsItsCamerasIntoTheView()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма);
                // the server's first time zone on (the stand-in starts with none): the camera rows read its work mode
                var зоны = сервер.Временные_зоны;
                зоны[0].Включена = true;
                сервер.установитьВременныеЗоны(зоны);
                Assert.True(ЖдатьПока(() => сервер.Видеоустройства.All(к => ((Видеовход)к).РежимыРаботы.Length > 0)), "the cameras have no work mode");
                форма.УправляемаяФорма.Show();
                // the QC commands of the user's flag "OTK": the server's context menu opens the dialog
                var ключ = @"Software\" + StringConsts.TorlarexTitle + @"\" + StringConsts.DominationTitle;
                Func<IEnumerable<MenuItem>> меню = () => форма.СистемныеОбъекты.ObjectsInspector.ПолучитьКонтекстноеменю(new[] { сервер }).MenuItems.Cast<MenuItem>();
                Assert.DoesNotContain(меню(), m => m.Text == "ОТК");
                // (the keys stay open: Mono's keys of one path share a handle, and closing one closes the client's settings key)
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ключ).SetValue("OTK", 1);
                try { меню().Single(m => m.Text == "ОТК").PerformClick(); }
                finally { Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ключ, true).DeleteValue("OTK", false); }
                ВидеоКлиент.utils.Dialogs.ОТКДиалог диалог = null;
                Assert.True(ЖдатьПока(() => (диалог = Все(форма).OfType<ВидеоКлиент.utils.Dialogs.ОТКДиалог>().FirstOrDefault(d => d.Parent != null)) != null), "the QC dialog was not shown");

                var строки = Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Все(диалог).OfType<PropertyGrid>().Single())).ToList();
                Assert.Equal(стенд.Порт, строки.Single(g => g.Label == "Порт").Value);
                Assert.Contains(строки, g => g.Label == "Буфер предзаписи");
                Assert.DoesNotContain(форма.VideoPanelsManager.Cells, c => адрес.Equals(c.Host));
                Все(диалог).OfType<Button>().Single(b => b.Text == "Вывести камеры").PerformClick();
                Assert.True(ЖдатьПока(() => форма.VideoPanelsManager.Cells.Any(c => адрес.Equals(c.Host))), "no camera of the server went into the view");
            });
        }
    }
}
