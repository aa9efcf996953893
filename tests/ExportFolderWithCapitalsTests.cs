using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// An export into a new folder whose path has capitals ("Создать папку ?" → Yes) keeps its names file and its
    /// segments in that one folder, which "L" then attaches with its camera, and the camera plays (Domination's PathString lowered
    /// every path, for Windows: here the lowered path named another folder, where the engine wrote the segments).
    /// </summary>
    [Collection("packetConsts")]
    public class ExportFolderWithCapitalsTests
    {
        [Fact]
        public void AnExportIntoANewFolderWithCapitalsStaysInThatFolderWhichTheLButtonAttachesAndPlays()
        {
            ВПапкеВЗаписанномЧасе("capitals-export", (корень, начало) =>
            {
                var папка = Path.Combine(корень, "vB", "exp4");
                var да = new Timer { Interval = 100 };
                да.Tick += (s, e) =>
                {
                    foreach (var окно in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.Text == "Создать папку ?").ToList())
                        окно.DialogResult = DialogResult.Yes;
                };
                да.Start();
                try { ExportedStorageTests.ЭкспортИзАрхивногоВидаВПапкуИИгра(папка, начало); }
                finally { да.Dispose(); }
                Assert.True(File.Exists(Path.Combine(папка, "info.xml")), "no names file in the folder");
                var файлы = Directory.GetFiles(корень, "*", SearchOption.AllDirectories);
                Assert.Contains(файлы, ф => Path.GetDirectoryName(ф) != папка);
                Assert.All(файлы, ф => Assert.StartsWith(папка + Path.DirectorySeparatorChar, ф));
            });
        }
    }
}
