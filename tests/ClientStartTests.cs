using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// The client as its program starts it (Domination Program.Main): the managed window with the client
    /// form, the user's login, then the video server stand-in's camera put into a cell.
    /// </summary>
    [Collection("packetConsts")]
    public class ClientStartTests
    {
        internal static bool ЖдатьПока(Func<bool> условие, int мс = 15000)
        {
            var часы = Stopwatch.StartNew();
            while (!условие())
            {
                if (часы.ElapsedMilliseconds > мс)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        internal static IEnumerable<Control> Все(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(Все));

        /// <summary>The client as its program starts it (the managed window with the client form, logged in as admin, with the password given or secret): runs the job, stops it.</summary>
        internal static void СФормой(Action<КлиентскаяФорма> работа, string пароль = "secret")
        {
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new КлиентскаяФорма(управляемаяФорма, false, null, null) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            try
            {
                форма.start("admin", пароль);
                работа(форма);
            }
            finally
            {
                форма.stop();
                управляемаяФорма.Dispose();
            }
        }

        /// <summary>Starts the video server stand-in (admin with the given password; pro: its PRO mode), then the client of СФормой; the job gets the stand-in's address.</summary>
        internal static void СоСтендом(string парольСервера, Action<КлиентскаяФорма, IPAddress, VideoServer.Сервер> работа, bool pro = false)
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", парольСервера, 1, pro);
            стенд.Запустить();
            try
            {
                СФормой(форма =>
                {
                    var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
                    try { работа(форма, адрес, стенд); }
                    finally { форма.рабочийПроект?.RemoveServer(адрес); } // the client keeps a server it connected in the profile
                });
            }
            finally
            {
                стенд.Остановить();
            }
        }

        /// <summary>СоСтендом with the stand-in's camera 0 put into a cell (which connects the server).</summary>
        internal static void СКлиентом(string парольСервера, Action<КлиентскаяФорма, IPAddress> работа) =>
            СоСтендом(парольСервера, (форма, адрес, стенд) =>
            {
                ((IViewManager)форма).добавитьКамеруВВид(адрес, 0, null, true, null);
                работа(форма, адрес);
            });

        /// <remarks>With the address, only that server: the profile's views (shared ~/.config) name other tests' stand-ins,
        /// which may be up in another test process at the time and then become ready too.</remarks>
        internal static Сервер Готовый(КлиентскаяФорма форма, IPAddress адрес = null)
        {
            Сервер сервер = null;
            Assert.True(ЖдатьПока(() => (сервер = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().FirstOrDefault(с => с.Готов && (адрес == null || Equals(с.Host, адрес)))) != null),
                "the server did not become ready");
            return сервер;
        }

        /// <summary>The form shown with an archive view of two cells, the stand-in at the address connected and ready, its cameras
        /// (by number) put in the view, and the server's player with its days.</summary>
        internal static Сервер САрхивнымВидом(КлиентскаяФорма форма, IPAddress адрес, params int[] камеры)
        {
            форма.УправляемаяФорма.Show();
            ((IМенеджерВидов)форма).открытьВиртуальныйВид(new vi.ВидType(Domination.VideoOutput.GridType.RowsByColumns, "", false, 1, 2));
            форма.ДиспетчерСерверов.подключить(адрес);
            var сервер = Готовый(форма, адрес);
            foreach (var камера in камеры)
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, камера));
            Assert.True(ЖдатьПока(() => сервер.Плеер.ReadyToPlay && сервер.Плеер.DayList.Count > 0), "the player got no day list");
            return сервер;
        }

        /// <summary>A new temporary folder and a start ten minutes into the stand-in's recorded hour (the previous one, not taken
        /// at the hour's turn); the folder is removed after the job.</summary>
        internal static void ВПапкеВЗаписанномЧасе(string имя, Action<string, DateTime> работа)
        {
            var папка = System.IO.Path.Combine(System.IO.Path.GetTempPath(), имя + "-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(папка);
            while (DateTime.Now.Minute == 59 && DateTime.Now.Second >= 50)
                System.Threading.Thread.Sleep(100);
            var сейчас = DateTime.Now;
            try
            {
                работа(папка, new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 10, 0).AddHours(-1));
            }
            finally
            {
                try { System.IO.Directory.Delete(папка, true); } catch (System.IO.IOException) { }
            }
        }

        [Fact]
        public void TheClientLogsInToTheServerAndShowsItsCameraLive()
        {
            СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = Готовый(форма);
                Assert.Equal(2, сервер.Видеоустройства.Count);
                // the camera's own video connection is opened and subscribed: its frames are decoded one after another
                int кадров = 0;
                форма.СистемныеОбъекты.DecodersManager.ImageDecoded += (decoder, client, buffer) => кадров += client is Clients.IVideoClient в && в.SourceNo == 1 ? 1 : 0;
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 1));
                Assert.True(ЖдатьПока(() => кадров > 2), "the camera's live video was not decoded");
                ((IViewManager)форма).убратьКамеруИзВида(адрес, 1);
                Assert.Null(сервер.найтиВидеоКлиента(1));
            });
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheLogTellsIt()
        {
            СКлиентом("other", (форма, адрес) =>
            {
                var список = Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First();
                Assert.True(ЖдатьПока(() => список.Items.Cast<ListViewItem>().Any(i => i.SubItems[3].Text.Contains("не принял имя пользователя или пароль"))),
                    "the log does not tell the refused login");
                Assert.DoesNotContain(форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>(), с => с.Готов);
            });
        }

        [Fact]
        public void ACameraSettingChangedInTheClientIsReadBack()
        {
            СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = Готовый(форма);
                сервер.Видеоустройства[0].Яркость = 70;
                ЖдатьПока(() => false, 1000); // the change goes out before the link is dropped
                форма.ДиспетчерСерверов.отключить(сервер);
                форма.ДиспетчерСерверов.подключить(адрес);
                Assert.NotSame(сервер, сервер = Готовый(форма));
                Assert.Equal(70, сервер.Видеоустройства[0].Яркость);
            });
        }
    }
}
