/*
 * Each test opens the "Сохранить для..." dialog through a helper that shows the client's window
 * and clicks the menu item, then either sets the dialog's name and presses OK or reaches a file
 * dialog by real clicks. A saved profile is checked by loading its XML and reading the root
 * element's name, and every file written is deleted in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using static Tests.ClientStartTests;
using static Tests.WinApiTests;

namespace Tests
{
    /// <summary>
    /// Проект → "Сохранить для...": the profile saved under a typed name (the login's list offers it), under a file
    /// chosen through "&lt;Обзор...&gt;" of the name's drop-down, and an empty name refused (real clicks with xdotool).
    /// </summary>
    [Collection("packetConsts")]
    public class ProfileSaveAsTests
    {
        /// <summary>
        /// Reads a private instance field by reflection; a wrong name makes GetField return null,
        /// so the GetValue call throws.
        /// </summary>
        static T Поле<T>(object o, string имя) => (T)o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>The client's window shown at the screen's top left, Проект → "Сохранить для..." chosen: its dialog at the side.</summary>
        static ПрофильSaveAsDialog СохранитьДля(КлиентскаяФорма форма)
        {
            // Fixed bounds at the screen's top left keep the points that later tests turn into
            // real clicks at known places on screen.
            форма.УправляемаяФорма.SetBounds(0, 0, 1280, 1000);
            форма.УправляемаяФорма.Show();
            Поле<MenuItem>(форма, "menuItem_СохранитьКак").PerformClick();
            // Single throws unless exactly one such dialog is open, so a dialog left over from an
            // earlier call also fails the test.
            return Все(форма).OfType<ПрофильSaveAsDialog>().Single();
        }

        /// <summary>The drop-down's arrow clicked (in a step of Сценарий): its list opens.</summary>
        static void Раскрыть(ComboBox список, Func<Func<bool>, bool> ждать)
        {
            // The point lies 6 px in from the right edge at mid-height; for a 200x24 box it is
            // (194, 12). PointToScreen runs through Invoke on the control's own thread.
            Щёлкнуть((Point)список.Invoke((Func<Point>)(() => список.PointToScreen(new Point(список.Width - 6, список.Height / 2)))));
            Assert.True(ждать(() => список.DroppedDown), "the drop-down did not open");
        }

        [Fact]
        public void ProfilesSavedUnderTypedNamesLieBesideTheOthersAndTheLoginOffersThem()
        {
            var имена = new[] { "operator1", "smena2" };
            СФормой(форма =>
            {
                try
                {
                    foreach (var имя in имена)
                    {
                        var диалог = СохранитьДля(форма);
                        Поле<ComboBox>(диалог, "имя").Text = имя;
                        Поле<Button>(диалог, "buttonOK").PerformClick();
                        // The name typed becomes the file's name in the application data folder.
                        Assert.Equal("Проект", System.Xml.Linq.XDocument.Load(Path.Combine(Helpers.AppDataPath, имя + ".xml")).Root.Name.LocalName);
                    }
                    using (var вход = new ВходDialog(Поле<Настройки>(форма, "настройки")) { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
                    {
                        вход.Show();
                        var список = Поле<ComboBox>(вход, "имя");
                        Сценарий(вход, ждать => Раскрыть(список, ждать));
                        // Checks that every saved name is among the login list's items; other
                        // profiles may be listed too.
                        Assert.Subset(список.Items.Cast<string>().ToHashSet(), имена.ToHashSet());
                    }
                }
                finally
                {
                    // Deleting in finally means a failed assertion leaves no extra profiles behind
                    // for later logins to offer.
                    foreach (var имя in имена)
                        File.Delete(Path.Combine(Helpers.AppDataPath, имя + ".xml"));
                }
            });
        }

        [Fact]
        public void AnEmptyNameIsRefusedWithItsMessage()
        {
            СФормой(форма =>
            {
                var диалог = СохранитьДля(форма);
                Поле<Button>(диалог, "buttonOK").PerformClick();
                Assert.Contains("Не задано имя", ConfigurationExportTests.Журнал(форма));
                // The refused name leaves the same dialog open instead of closing it.
                Assert.Same(диалог, Все(форма).OfType<ПрофильSaveAsDialog>().Single());
            });
        }

        [Fact]
        public void BrowseReachedByClicksSavesTheProfileToTheChosenFile()
        {
            // A Guid in "N" form gives a fresh name, so File.Exists turns true only once this save
            // has written the file.
            var файл = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid().ToString("N") + ".xml");
            СФормой(форма =>
            {
                var список = Поле<ComboBox>(СохранитьДля(форма), "имя");
                try
                {
                    Сценарий(форма.УправляемаяФорма, ждать =>
                    {
                        Раскрыть(список, ждать);
                        // Clicks the centre of the list's last item, just below the box. With
                        // height 24, item height 16 and 3 items, y = 24 + 48 - 8 = 64.
                        Щёлкнуть((Point)форма.Invoke((Func<Point>)(() => список.PointToScreen(new Point(20, список.Height + список.ItemHeight * список.Items.Count - список.ItemHeight / 2)))));
                        Assert.True(ждать(() => Application.OpenForms.OfType<Form>().Any(f => f.Visible && f.Text == "Сохранить профиль")), "<Обзор...> opened no file dialog");
                        // The keystrokes go to whichever window has focus, which should be the
                        // file dialog that was just waited for.
                        Xdotool("type --delay 20 " + файл);
                        Xdotool("key Return");
                        // The save finishes after the dialog closes, so the test polls for the
                        // file.
                        Assert.True(ждать(() => File.Exists(файл)), "the profile was not saved to the chosen file");
                    });
                    Assert.Equal("Проект", System.Xml.Linq.XDocument.Load(файл).Root.Name.LocalName);
                }
                finally
                {
                    File.Delete(файл);
                }
            });
        }
    }
}
