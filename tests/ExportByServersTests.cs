using System.IO;
using System.Linq;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.utils.Convertors;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// An export to storages "По серверам" asks for the server's export path while it has none, and with the
    /// path set in the server's player writes the minute's segments beside its names file; the folder attached by "L" plays
    /// (the panel put each server's writer under the player's host, the frames looked it up by the host's text: none wrote).
    /// </summary>
    [Collection("packetConsts")]
    public class ExportByServersTests
    {
        [Fact]
        public void AnExportByServersWritesTheMinuteIntoTheServersPathWhichTheLButtonAttachesAndPlays()
        {
            ВПапкеВЗаписанномЧасе("export-by-servers", (папка, начало) =>
            {
                ExportedStorageTests.ЭкспортИзАрхивногоВидаВПапкуИИгра(папка, начало, 60, (экспорт, сервер) =>
                {
                    Assert.True(Поле<RadioButton>(экспорт, "radioButton_разбивкаПоСерверам").Checked);
                    Нажать(Поле<Button>(экспорт, "button_Экспортировать"));
                    Assert.False(экспорт.ИдётЭкспорт);
                    Assert.Contains("Не задан путь экспорта для сервера \"" + сервер.Плеер + "\"", ExportPanelTests.Журнал((Control)экспорт.LogSystem));
                    сервер.Плеер.ПутьЭкспорта = new PathString(папка);
                });
                Assert.True(File.Exists(Path.Combine(папка, "info.xml")), "no names file");
                // the segments (each with its "_" file) in their day's folder hold the minute
                var сегменты = Directory.GetFiles(папка, "*", SearchOption.AllDirectories).Where(ф => File.Exists(ф + "_"))
                    .Select(ф => vi.StorageSegmentDescriptor.Parse(Path.GetFileName(ф))).ToList();
                uint с0 = (uint)ВремяConverter.time2timeIndex(начало);
                Assert.NotEmpty(сегменты);
                Assert.InRange(сегменты.Min(с => с.Index), с0, с0 + 1);
                Assert.InRange(сегменты.Max(с => с.Index + с.Duration), с0 + 58, с0 + 61);
            });
        }
    }
}
