using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination;
using Xunit;
using ВидеоКлиент.Imp;

namespace Tests
{
    /// <summary>
    /// The operator client of the plate-recognition suite as its Main starts it: the main window, the embedded
    /// video control logged in under the stored login of the program, then the program's exit.
    /// </summary>
    [Collection("packetConsts")]
    public class AutoClientTests
    {
        const string Программа = "Domination АВТО Клиент";

        static DominationControl Контрол(Control c) => c as DominationControl ?? c.Controls.Cast<Control>().Select(Контрол).FirstOrDefault(x => x != null);

        [Fact]
        public void TheClientShowsItsWindowItsControlLogsInToTheVideoServerAndTheProgramExits()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            // "Входить автоматически" of the embedded control, kept under the host program's name.
            var настройки = new Настройки(Программа) { ПоследнийЛогин = "admin", ПоследнийПароль = "secret" };
            var сборка = typeof(Alrelin.AutoClient.ClientApp).Assembly;
            var формаТип = сборка.GetType("Alrelin.AutoClient.Controls.FormMain");
            var выход = формаТип.GetMethod("ExitApplication");
            var часы = System.Diagnostics.Stopwatch.StartNew();
            bool окноВидно = false, добавлен = false, вошёл = false;
            var таймер = new Timer { Interval = 100 };
            таймер.Tick += (s, e) =>
            {
                // The client's own boxes (no database configured here) are answered with Cancel.
                foreach (var окно in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                    окно.Close();
                var главное = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType() == формаТип);
                var контрол = главное == null ? null : Контрол(главное);
                окноВидно |= главное != null && главное.Visible;
                if (контрол?.ДиспетчерСерверов != null && !добавлен)
                    добавлен = контрол.addServer(new HOST { ip = "127.0.0.1", port = (ushort)стенд.Порт });
                вошёл |= контрол?.ДиспетчерСерверов?.Подключённые.OfType<Сервер>().Any(с => с.Готов) == true;
                // Closed only once FormMain.Start is over: it runs inside the window's creation and pumps messages, and a
                // form closed there is disposed inside its own CreateControl, which Mono then ends by running
                // OnCreateControl again on it (NullReferenceException in XplatUIX11.SetMenu).
                var запуск = главное != null && (bool)формаТип.GetField("_onStart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(главное);
                if (вошёл && !запуск || часы.ElapsedMilliseconds > 30000)
                {
                    таймер.Stop();
                    выход.Invoke(null, new object[] { null });
                }
            };
            таймер.Start();
            try
            {
                сборка.EntryPoint.Invoke(null, null);
            }
            finally
            {
                таймер.Dispose();
                настройки.ПоследнийПароль = null;
                стенд.Остановить();
            }
            Assert.True(окноВидно, "the main window was not shown");
            Assert.True(вошёл, "the control did not log in to the video server");
            Assert.DoesNotContain(Application.OpenForms.OfType<Form>(), f => f.GetType() == формаТип);
        }
    }
}
