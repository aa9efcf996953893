/*
 * Runs the video client against a test video server through ClientStartTests.СоСтендом, opens a
 * one-cell archive view of camera 0, and drives its player panel. Click handlers are called
 * through reflection. One test plays, stops, opens and hides the export panel, then checks that
 * play still advances the players' list time. The other test exports six seconds with sound to an
 * AVI file and reads the sound stream's header straight from the file's bytes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Domination.VideoOutput;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The archive view's player after the export panel was shown and hidden, and the AVI export's sound
    /// rate; from the client's start against the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class ArchiveExportTests
    {
        /// <summary>
        /// Finds public and private instance fields. A wrong name gives a null FieldInfo and the
        /// call throws; a wrong T throws on the cast.
        /// </summary>
        internal static T Поле<T>(object o, string имя) =>
            (T)o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Calls Control.OnClick directly, so the button's Click handlers run without the
        /// visibility or enabled checks that PerformClick makes.
        /// </summary>
        internal static void Нажать(Control кнопка) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(кнопка, new object[] { EventArgs.Empty });

        /// <summary>An archive view with the stand-in's camera 0 in its cell, its player ready; the job gets the player's panel.</summary>
        static void ВАрхиве(Action<КлиентскаяФорма, Сервер, ПанельПроигрывателя> работа) => СоСтендом("secret", (форма, адрес, стенд) =>
        {
            // The form is shown before the view is opened and the server is connected.
            форма.УправляемаяФорма.Show();
            ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "Архив", false, 1, 1));
            форма.ДиспетчерСерверов.подключить(адрес);
            var сервер = Готовый(форма, адрес);
            Assert.Equal(ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
            // The job starts only once the player can play and lists at least one recorded day.
            Assert.True(ЖдатьПока(() => сервер.Плеер is Clients.IPlayer п && п.ReadyToPlay && п.DayList.Count > 0), "the player did not get its records");
            // Single fails unless the view holds exactly one player panel.
            работа(форма, сервер, Все(форма).OfType<ПанельПроигрывателя>().Single());
        });

        [Fact]
        public void ThePlayerPlaysAgainAfterTheExportPanelWasShownAndHidden()
        {
            ВАрхиве((форма, сервер, плеер) =>
            {
                var сейчас = DateTime.Now;
                // Seeks to half an hour before the current hour's start: at 14:20 the seek goes to
                // 13:30.
                плеер.установитьДату(new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 0, 0).AddMinutes(-30)); // the recorded hour
                var плееры = Поле<Clients.TPlayerList>(форма, "players");
                плеер.PerformButtonPlayClick();
                // Play counts as moving once the list's time exceeds this reading by more than one
                // second.
                var было = плееры.PlayTime;
                Assert.True(ЖдатьПока(() => плееры.PlayTime > было + 1), "the archive did not play");
                плеер.PerformButtonPlayClick(); // ■

                // The export panel is shown, and its "Плеер" button then returns to the player,
                // which must be visible again before play is checked.
                Нажать(Поле<Button>(плеер, "button_Export")); // "Э", then the panel's "Плеер"
                Нажать(Поле<Button>(Все(форма).OfType<ПанельЭкспорта>().Single(), "button_Плеер"));
                Assert.True(плеер.Visible);
                плеер.PerformButtonPlayClick();
                было = плееры.PlayTime;
                Assert.True(ЖдатьПока(() => плееры.PlayTime > было + 1), "the archive does not play after the export panel was hidden");
            });
        }

        [Fact]
        public void AnAviExportsSoundStreamHasTheRateAndLengthOfTheInterval()
        {
            var файл = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".avi");
            // Waits out the last ten seconds of an hour, so the hour read next is the one the
            // whole test runs in. At 14:37 the interval is 13:10:00 to 13:10:06.
            while (DateTime.Now.Minute == 59 && DateTime.Now.Second >= 50)
                System.Threading.Thread.Sleep(100);
            var сейчас = DateTime.Now;
            var начало = new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 10, 0).AddHours(-1); // in the recorded hour
            try
            {
                ВАрхиве((форма, сервер, плеер) =>
                {
                    // the microphone's recorded sound (8000 Hz G.711) chosen from its menu in the archive tree
                    var звук = (ЗвукВПлеере)сервер.Аудиоустройства.OfType<IАудиоустройство>().First().ОбъектВПлеере;
                    // The "Всё" command is run with the sound object as the tree's selection, as
                    // the context menu would run it.
                    звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Всё")
                        .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
                    // A condition that never holds makes this a 300 ms pause before the export
                    // panel opens.
                    ЖдатьПока(() => false, 300);
                    форма.menuItem_Экспорт_Click(форма, EventArgs.Empty);
                    var панель = Все(форма).OfType<ПанельЭкспорта>().Single();
                    ExportPanelTests.Экспортировать(панель, 1, начало, начало.AddSeconds(6), () => Поле<TextBox>(панель, "textBox_Файл_AVI").Text = файл); // AVI
                });

                var avi = File.ReadAllBytes(файл);
                // The first "auds" in the file is the sound stream header's type; the offsets
                // below count from it.
                int auds = Enumerable.Range(0, avi.Length - 4).First(i => Encoding.ASCII.GetString(avi, i, 4) == "auds");
                // Scale, rate and length sit 20, 24 and 32 bytes after that type. Length × scale /
                // rate gives seconds: 48000 at scale 1 and rate 8000 is 6 s.
                uint scale = BitConverter.ToUInt32(avi, auds + 20), rate = BitConverter.ToUInt32(avi, auds + 24), длина = BitConverter.ToUInt32(avi, auds + 32);
                // 10:00:00 to 10:00:06, its last second included (video frames need DirectDraw, which runs in a 32-bit process only)
                Assert.InRange(длина * (double)scale / rate, 6.0, 7.5);
            }
            finally
            {
                // The exported file is removed even when an assert fails.
                File.Delete(файл);
            }
        }
    }
}
