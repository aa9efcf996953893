using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// A WAV export into a folder that does not exist (the writer opens its file at the first sound, on the players'
    /// list's thread) ends as the panel's other writers' errors do, with the client up; a WAV export to a good path right after it
    /// writes its interval.
    /// </summary>
    [Collection("packetConsts")]
    public class WavExportMissingFolderTests
    {
        [Fact]
        public void AWavExportIntoAMissingFolderEndsWithAnErrorRowAndTheNextExportWritesItsFile()
        {
            ВПапкеВЗаписанномЧасе("wav-missing-folder", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var экспорт = ProCameraSoundTests.ПанельВидаСоЗвуком(форма, адрес);
                var нет = Path.Combine(папка, "nodir");
                ExportPanelTests.Экспортировать(экспорт, 2, начало, начало.AddSeconds(5),
                    () => ArchiveExportTests.Поле<TextBox>(экспорт, "textBox_File_WAV").Text = Path.Combine(нет, "x.wav"));
                Assert.Contains(ExportPanelTests.Журнал(форма), с => с.StartsWith("Ошибка экспорта в wav-файл :Ошибка открытия файла"));
                Assert.False(Directory.Exists(нет));

                ЖдатьПока(() => false, 3000); // (the player's flush after the export before)
                var файл = Path.Combine(папка, "x.wav");
                ExportPanelTests.Экспортировать(экспорт, 2, начало, начало.AddSeconds(5),
                    () => ArchiveExportTests.Поле<TextBox>(экспорт, "textBox_File_WAV").Text = файл);
                var wav = File.ReadAllBytes(файл);
                Assert.InRange(BitConverter.ToInt32(wav, 40), 2 * BitConverter.ToInt32(wav, 24) * 4, 2 * BitConverter.ToInt32(wav, 24) * 7);
            }));
        }
    }
}
