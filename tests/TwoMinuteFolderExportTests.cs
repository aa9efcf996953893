using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.utils.Convertors;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// A two-minute interval of an archive view with both cameras exported into one folder storage: the export
    /// ends with its names file and segment, its progress bar and time label set on the panel's thread up to the end.
    /// </summary>
    [Collection("packetConsts")]
    public class TwoMinuteFolderExportTests
    {
        [Fact]
        public void ATwoMinuteExportIntoAFolderEndsWithItsFilesAndItsProgressAtTheEnd()
        {
            ВПапкеВЗаписанномЧасе("folder-export", (папка, начало) =>
            {
                var конец = начало.AddMinutes(2);
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    var экспорт = ExportPanelTests.ПанельВида(форма, адрес, 0, 1);
                    var прогресс = Поле<ProgressBar>(экспорт, "progressBar");
                    var метка = Поле<Label>(экспорт, "КонтрольПоВремени");
                    int дошёл = 0, чужих = 0;
                    var показано = TimeSpan.Zero;
                    метка.TextChanged += (s, e) =>
                    {
                        чужих += метка.InvokeRequired ? 1 : 0;
                        дошёл = Math.Max(дошёл, прогресс.Value);
                        if (TimeSpan.TryParse(метка.Text, out var t) && t > показано)
                            показано = t;
                    };
                    ExportPanelTests.Экспортировать(экспорт, 0, начало, конец, () =>
                    {
                        Поле<RadioButton>(экспорт, "radioButton_вОднуПапку").Checked = true;
                        Поле<TextBox>(экспорт, "textBox_ПутьЭкспортаВида").Text = папка;
                    }, 240000);
                    Assert.True(чужих == 0, "the time label was set " + чужих + " times off the panel's thread");
                    Assert.InRange(дошёл, ВремяConverter.time2timeIndex(конец) - 2, ВремяConverter.time2timeIndex(конец));
                    Assert.InRange(показано, конец.TimeOfDay.Add(TimeSpan.FromSeconds(-2)), конец.TimeOfDay);
                    Assert.True(File.Exists(Path.Combine(папка, "info.xml")), "no names file");
                    // the segment closed in its day's folder, no file left half-written
                    var сегменты = Directory.GetFiles(папка, "*", SearchOption.AllDirectories).Where(ф => Path.GetDirectoryName(ф) != папка).Select(Path.GetFileName).ToList();
                    Assert.NotEmpty(сегменты);
                    Assert.DoesNotContain(сегменты, ф => ф.StartsWith(".writing"));
                    // the client goes on: back in the player, the archive plays
                    Нажать(Поле<Button>(экспорт, "button_Плеер"));
                    var плееры = Поле<Clients.TPlayerList>(форма, "players");
                    Все(форма).OfType<ПанельПроигрывателя>().Single().PerformButtonPlayClick();
                    var было = плееры.PlayTime;
                    Assert.True(ЖдатьПока(() => плееры.PlayTime > было + 1), "the archive does not play after the export");
                });
            });
        }
    }
}
