using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Client logic that nothing started: a server's settings exported to a file and imported back
    /// (the inspector's context menu), the return to the first view when the archive is idle, the
    /// archive view that plays by itself, the debug commands (camera diagnostics, threads).
    /// </summary>
    [Collection("packetConsts")]
    public class CfgxTests
    {
        /// <summary>The button's click as the user gives it (PerformClick needs a shown window).</summary>
        static void Нажать(Control диалог, string текст) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Все(диалог).OfType<Button>().First(b => b.Text == текст), new object[] { EventArgs.Empty });

        static T Диалог<T>(Control форма) where T : Control
        {
            T диалог = null;
            Assert.True(ЖдатьПока(() => (диалог = Все(форма).OfType<T>().FirstOrDefault(d => d.Parent != null)) != null), typeof(T).Name + " was not shown");
            return диалог;
        }

        static string Журнал(Control форма) => string.Join("; ", Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First()
            .Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));

        static void Команда(КлиентскаяФорма форма, IОбъектВДереве объект, string название)
        {
            var меню = форма.СистемныеОбъекты.ObjectsInspector.ПолучитьКонтекстноеменю(new[] { объект });
            меню.MenuItems.Cast<MenuItem>().SelectMany(m => new[] { m }.Concat(m.MenuItems.Cast<MenuItem>()))
                .Single(m => m.Text == название).PerformClick();
        }

        [Fact]
        public void AServersExportedSettingsAreImportedBackAndTheFilterKeepsTheNetworkOut()
        {
            // a folder of its own: the file dialogs list the folder they open
            var папка = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cfgx-" + Guid.NewGuid().ToString("N"))).FullName;
            var файл = Path.Combine(папка, "server.cfg");
            try
            {
                СКлиентом("secret", (форма, адрес) =>
                {
                    var сервер = Готовый(форма);
                    var яркость = сервер.Видеоустройства[0].Яркость;
                    Команда(форма, сервер, "Экспорт настроек");
                    var сохранение = Диалог<SaveDialog>(форма);
                    сохранение.FileName = файл;
                    Нажать(сохранение, "OK");
                    Нажать(Диалог<ПараметрыЭкспортаИмпортаДиалог>(форма), "OK");
                    Assert.True(File.Exists(файл), "no file was written: " + Журнал(форма));
                    var текст = File.ReadAllText(файл);
                    Assert.Contains("имя=\"video.input.[0].brightness\"", текст);
                    Assert.Contains("имя=\"server.caption.text\"", текст);
                    // the filter keeps the server's network, identity and users out
                    Assert.DoesNotContain("имя=\"server.port\"", текст);
                    Assert.DoesNotContain("имя=\"server.ip\"", текст);
                    Assert.DoesNotContain("имя=\"server.id\"", текст);
                    Assert.DoesNotContain("имя=\"security.", текст);

                    сервер.Видеоустройства[0].Яркость = яркость == 70 ? 30 : 70;
                    Команда(форма, сервер, "Импорт настроек");
                    var выбор = Диалог<ВыборФайлаДиалог>(форма);
                    Assert.NotEqual(IntPtr.Zero, Все(выбор).OfType<ListView>().First().Handle); // Mono's list keeps a selection only with its window
                    выбор.FileName = файл;
                    Assert.Equal(файл, выбор.FileName);
                    Нажать(выбор, "OK");
                    Нажать(Диалог<ПараметрыЭкспортаИмпортаДиалог>(форма), "OK");
                    ЖдатьПока(() => false, 1000); // the settings go out before the link is dropped
                    форма.ДиспетчерСерверов.отключить(сервер);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    Assert.NotSame(сервер, сервер = Готовый(форма));
                    Assert.Equal(яркость, сервер.Видеоустройства[0].Яркость);
                });
            }
            finally
            {
                Directory.Delete(папка, true);
            }
        }
    }
}
