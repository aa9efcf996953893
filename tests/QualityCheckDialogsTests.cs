using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Threading;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Логика.ПроверкаHotSwap;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// Dialogs of the client that only the quality-check (QC) commands reach, from the client's start against the video
    /// server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class QualityCheckDialogsTests
    {
        /// <summary>
        /// ЖдатьПока that also runs the WPF dispatcher of the thread: the hot-swap check times its steps with
        /// DispatcherTimer, which Windows' message loop serves and Mono's WinForms loop does not.
        /// </summary>
        private static bool ЖдатьСДиспетчером(Func<bool> условие, int мс = 30000) => ЖдатьПока(() =>
        {
            var кадр = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => кадр.Continue = false));
            Dispatcher.PushFrame(кадр);
            return условие();
        }, мс);

        /// <summary>
        /// With the user's QC flag, the details of the server's disk list ("Дополнительно") offer the check of the
        /// hot-swap bays, whose first step switches off every bay but the first group on the server.
        /// </summary>
        [Fact]
        public void WithTheQcFlagTheDisksDetailsOpenTheHotSwapCheckWhichSwitchesOffTheBaysOutsideTheFirstGroup()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                форма.УправляемаяФорма.Show();
                // the server's disk list, as its row "Носители" opens it, while the QC flag is set
                // (the keys stay open: Mono's keys of one path share a handle, and closing one closes the client's settings key)
                var ключ = @"Software\" + StringConsts.TorlarexTitle + @"\" + StringConsts.DominationTitle;
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ключ).SetValue("OTK", 1);
                try { сервер.ПоказатьДиалогНосителей(); }
                finally { Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ключ, true).DeleteValue("OTK", false); }
                var список = Все(форма).OfType<ВинтыРасширенныйViewer>().Single();
                Все(список).OfType<Button>().Single(b => b.Name == "button_Advanced").PerformClick();
                РасширеннаяИнфаОВинтахДиалог подробно = null;
                Assert.True(ЖдатьПока(() => (подробно = Все(форма).OfType<РасширеннаяИнфаОВинтахДиалог>().FirstOrDefault()) != null), "the disks' details were not shown");

                Все(подробно).OfType<ListView>().Single().ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Проверка HotSwap").PerformClick();
                var проверка = Application.OpenForms.OfType<HotSwapVerifyForm>().Single();
                try
                {
                    // four bays: the groups are 1 | 2 | 3 | 4; the server's archive disks sit in bays 1 and 2
                    var кнопки = Все(проверка).OfType<Button>().ToList();
                    Assert.Equal(new[] { "Включить 2", "Включить 3", "Включить 4", "Отключить все кроме 1" },
                        кнопки.Select(b => b.Text).Where(t => t != "Включить все").OrderBy(t => t));
                    кнопки.Single(b => b.Text == "Отключить все кроме 1").PerformClick();
                    Assert.True(ЖдатьСДиспетчером(() => сервер.DiskInfo.Single(d => d.Index == 1).Enabled == 0), "the disk of bay 2 was not switched off");
                    Assert.Equal(1, сервер.DiskInfo.Single(d => d.Index == 0).Enabled);
                }
                finally { проверка.Dispose(); }
            });
        }
    }
}
