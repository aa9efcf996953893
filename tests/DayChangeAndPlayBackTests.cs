using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// An archive view of the stand-in's camera 1; after the calendar went to a day without records
    /// and back, ► plays from the time the panel shows (the records' start it moved to, not the time played before); ◄ run to
    /// the record's start leaves the panel stopped.
    /// </summary>
    [Collection("packetConsts")]
    public class DayChangeAndPlayBackTests
    {
        /// <summary>An archive view of the stand-in's (pro: the PRO stand-in's) camera 1; the job gets the player's panel, the players' list and the record's start.</summary>
        internal static void ВАрхивномВиде(Action<ПанельПроигрывателя, Clients.TPlayerList, DateTime> работа, bool pro = false) => СоСтендом("secret", (форма, адрес, стенд) =>
        {
            САрхивнымВидом(форма, адрес, 1);
            ЖдатьПока(() => false, 300);
            работа(Все(форма).OfType<ПанельПроигрывателя>().Single(), Поле<Clients.TPlayerList>(форма, "players"), стенд.КонецАрхива.AddHours(-1));
        }, pro);

        internal static DateTime Время(Clients.TPlayerList плееры) => Utils.TimeConverter.timeIndex2time(плееры.PlayTime);

        /// <summary>The day chosen in the calendar's drop-down, as the user does; its records' list is awaited.</summary>
        static void ВыбратьДень(ПанельПроигрывателя плеер, DateTime день)
        {
            var выбор = Все((Control)плеер.Календарь).OfType<DateTimePicker>().Single();
            typeof(DateTimePicker).GetMethod("OnDropDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(выбор, new object[] { EventArgs.Empty });
            выбор.Value = день;
            ЖдатьПока(() => false, 1500);
        }

        [Fact]
        public void AfterADayChangeBackToTheRecordsDayPlayStartsAtTheTimeShown()
        {
            ВАрхивномВиде((плеер, плееры, начало) =>
            {
                плеер.установитьДату(начало.AddMinutes(20));
                плеер.PerformButtonPlayClick();
                Assert.True(ЖдатьПока(() => Время(плееры) > начало.AddMinutes(20).AddSeconds(1)), "the archive did not play");
                плеер.PerformButtonPlayClick(); // ■
                ЖдатьПока(() => false, 2500); // the list drops what comes, then stands at the time it shows
                ВыбратьДень(плеер, начало.Date.AddDays(-1));
                ВыбратьДень(плеер, начало.Date);
                var показано = Поле<Label>(плеер, "время");
                Assert.True(ЖдатьПока(() => показано.Text == начало.ToString("HH:mm:ss"), 3000), "the panel shows " + показано.Text);
                плеер.PerformButtonPlayClick();
                ЖдатьПока(() => false, 3000);
                Assert.InRange(Время(плееры), начало.AddSeconds(1), начало.AddSeconds(5));
            });
        }

        [Fact]
        public void PlayBackRunToTheRecordsStartLeavesThePanelStoppedAndANewPlayBackStarts()
        {
            ВАрхивномВиде((плеер, плееры, начало) =>
            {
                for (int раз = 0; раз < 2; раз++)
                {
                    плеер.установитьДату(начало.AddSeconds(3));
                    плеер.PerformButtonPlayBackClick(); // ◄
                    Assert.True(плеер.IsPlayingBack);
                    Assert.True(ЖдатьПока(() => !плеер.IsPlayingBack, 10000), "the panel still plays back at " + Время(плееры));
                    Assert.Equal(new[] { "◄", "►" }, new[] { плеер.button_PlayBack.Text, плеер.PlayButton.Text });
                    // back at the record's start (where the player stopped, once the stop's flush is over)
                    Assert.True(ЖдатьПока(() => Время(плееры) >= начало && Время(плееры) <= начало.AddSeconds(1), 3000), "the players' list stands at " + Время(плееры));
                }
            });
        }
    }
}
