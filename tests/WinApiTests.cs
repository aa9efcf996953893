using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// Real clicks (xdotool on the test's X display) on the controls whose Windows-API calls go to the stand-in
    /// (stubs/winapi): the programs' menu bar (ListViewEx MyMenu: its thread mouse hook) and the plate-recognition lists'
    /// drop-down editors (ListViewEx: IsChild, GetWindowRect, PostMessage of a click outside the editor).
    /// </summary>
    [Collection("MariaDB")]
    public class WinApiTests
    {
        internal static void Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        internal static void Щёлкнуть(Point p) => Xdotool($"mousemove {p.X} {p.Y} click 1");

        /// <summary>The steps run on a thread of their own (a click may open a modal loop on the UI thread, which
        /// pumps on); each waits for the state it needs, read on the UI thread.</summary>
        internal static void Сценарий(Control окно, Action<Func<Func<bool>, bool>> шаги)
        {
            Exception ошибка = null;
            var поток = new Thread(() =>
            {
                try
                {
                    шаги(условие =>
                    {
                        var часы = Stopwatch.StartNew();
                        while (!(bool)окно.Invoke(условие))
                        {
                            if (часы.ElapsedMilliseconds > 20000)
                                return false;
                            Thread.Sleep(100);
                        }
                        return true;
                    });
                }
                catch (Exception e) { ошибка = e; }
            });
            поток.Start();
            Assert.True(ClientStartTests.ЖдатьПока(() => !поток.IsAlive, 180000), "the steps did not end");
            if (ошибка != null)
                throw new Exception("step failed", ошибка);
        }

        internal static object Поле(object o, string имя) => o.GetType().GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>The program's form in its managed window: a click on the bar's "Проект" opens its submenu, a click
        /// on its first item ("Предустановки") opens the project's presets dialog.</summary>
        static void ПредустановкиИзМенюПроект(Func<УправляемаяФорма, главнаяФорма> создать)
        {
            var управляемаяФорма = new УправляемаяФорма { StartPosition = FormStartPosition.Manual, Location = Point.Empty };
            var форма = создать(управляемаяФорма);
            форма.Dock = DockStyle.Fill;
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.Show();
            try
            {
                форма.start("admin", "secret");
                var бар = (MyMenu.MyMenu)typeof(главнаяФорма).GetField("myMenu2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(форма);
                var проект = бар.PointToScreen(new Point(12, бар.Height / 2));
                Сценарий(управляемаяФорма, ждать =>
                {
                    Щёлкнуть(проект);
                    Assert.True(ждать(() => Поле(бар, "подменю") != null), "the submenu of Проект did not open");
                    Щёлкнуть(new Point(проект.X + 10, проект.Y + бар.Height / 2 + 10));
                    ВидеоКлиент.utils.Dialogs.СвойстваПроекта диалог = null;
                    Assert.True(ждать(() => (диалог = Application.OpenForms.OfType<ВидеоКлиент.utils.Dialogs.СвойстваПроекта>().FirstOrDefault(f => f.Visible)) != null),
                        "the presets dialog did not open");
                    управляемаяФорма.Invoke((Action)диалог.Close);
                    Assert.True(ждать(() => Поле(бар, "подменю") == null), "the submenu did not end");
                });
            }
            finally
            {
                форма.stop();
                управляемаяФорма.Dispose();
            }
        }

        [Fact]
        public void TheClientsMenuBarOpensProjectAndItsPresetsDialog() =>
            ПредустановкиИзМенюПроект(у => new КлиентскаяФорма(у, false, null, null));

        [Fact]
        public void TheConfiguratorsMenuBarOpensProjectAndItsPresetsDialog() =>
            ПредустановкиИзМенюПроект(у => new ConfiguratorForm(у, false, null, null));

        /// <summary>The recognition server's database as SQLSetup's demo install makes it, root logged in (FormDAAuthorisation).</summary>
        internal static void ВходВБазу()
        {
            AlrelinSQLSetupTests.FreshDatabase();
            // the demo start (no key: ErrorCheckerSDK) puts the demo install's passwords into the settings
            ConfigManager.Instance.SetDemoPasswords();
            DBRequester.SetOptionsForLocalhost(ConfigManager.Instance.Current);
            Assert.Equal(UserAuthorisationState.OK, UserRequester.GetAuthorisationState(new User("root", "masterkey"), false, out int id));
            AuthUserHelper.Instance.UserRights = UserRequester.GetUser(id);
        }

        static Point Центр(Control c) => c.PointToScreen(new Point(c.Width / 2, c.Height / 2));

        static Point Ячейка(ListView список, int строка, int столбец)
        {
            var r = список.GetItemRect(строка);
            int x = список.Columns.Cast<ColumnHeader>().Take(столбец).Sum(c => c.Width);
            return список.PointToScreen(new Point(x + 10, r.Y + r.Height / 2));
        }

        [Fact]
        public void TheCarsListAddsTwoCarsEditsANumberDeletesOneAndTheDatabaseHoldsThem()
        {
            ВходВБазу();
            using (var форма = new Alrelin.Auto.Controls.Lists.AutoOwnerEditingForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                форма.Show();
                var диалог = (Control)Поле(форма, "_control");
                var список = (ListViewEx.ListViewEx)Поле(диалог, "listView");
                Point добавить = Центр((Control)Поле(диалог, "buttonAddGroup")), сохранить = Центр((Control)Поле(диалог, "buttonSave")),
                    удалить = Центр((Control)Поле(диалог, "buttonDeleteGroup"));
                // the numbers are kept in Cyrillic (the editor turns the Latin look-alikes typed into them)
                Func<string[]> вБазе = () => CarOwnersRequester.GetAllDescriptions()?.Select(o => o.CarNo).OrderBy(n => n).ToArray() ?? new string[0];
                Сценарий(форма, ждать =>
                {
                    Control редактор = null;
                    Func<bool> редактируется = () => (редактор = список.Controls.Cast<Control>().FirstOrDefault(c => c.Visible)) != null;
                    Щёлкнуть(добавить);
                    Assert.True(ждать(редактируется), "adding a car opened no number editor");
                    Xdotool("type a123bc");
                    // the region's box of the editor: a click inside the editor goes on to it
                    Щёлкнуть((Point)форма.Invoke((Func<Point>)(() => Центр((Control)Поле(редактор, "textBoxRegion")))));
                    Xdotool("type 77");
                    Xdotool("key Return");
                    // Enter moves down: the next row's editor
                    Assert.True(ждать(() => список.Items.Count == 2 && редактируется()), "Enter did not open the next row");
                    Xdotool("type x777xx");
                    // a click outside the list ends the edit and is posted again: the second click saves
                    Щёлкнуть(сохранить);
                    Assert.True(ждать(() => !список.Editing), "the click outside did not end the edit");
                    Щёлкнуть(сохранить);
                    Assert.True(ждать(() => вБазе().SequenceEqual(new[] { "а123вс|77", "х777хх|77" })), "the two cars were not stored: " + string.Join(", ", вБазе()));
                    Щёлкнуть((Point)форма.Invoke((Func<Point>)(() => Ячейка(список, 0, 0))));
                    Assert.True(ждать(редактируется), "a click on the number opened no editor");
                    Xdotool("key ctrl+a");
                    Xdotool("type e555kx");
                    Щёлкнуть(сохранить);
                    Assert.True(ждать(() => !список.Editing), "the click outside did not end the edit");
                    Щёлкнуть(сохранить);
                    Assert.True(ждать(() => вБазе().SequenceEqual(new[] { "е555кх|77", "х777хх|77" })), "the edited number was not stored: " + string.Join(", ", вБазе()));
                    // the other car chosen (its number's editor left with Escape), deleted after the question is answered with its default "Yes"
                    Щёлкнуть((Point)форма.Invoke((Func<Point>)(() => Ячейка(список, 1, 0))));
                    Assert.True(ждать(редактируется), "a click on the number opened no editor");
                    Xdotool("key Escape");
                    Assert.True(ждать(() => !список.Editing), "Escape did not end the edit");
                    Щёлкнуть(удалить);
                    Assert.True(ждать(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Text == "Удаление автомобиля")),
                        "no question before the delete: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Text)));
                    Xdotool("key Return");
                    Assert.True(ждать(() => список.Items.Count == 1), "the car was not deleted from the list");
                    Щёлкнуть(сохранить);
                    Assert.True(ждать(() => вБазе().SequenceEqual(new[] { "е555кх|77" })), "the delete was not stored: " + string.Join(", ", вБазе()));
                });
            }
        }

        [Fact]
        public void TheGroupsAccessDropDownChoosesAValueThatIsStored()
        {
            ВходВБазу();
            ControlTests.СКонтролом((контрол, сервер) =>
            {
                // the main form hands its video control to the lists (the groups' macro editor)
                Alrelin.BL.Global.Global.IDominationControl = контрол;
                using (var форма = new Alrelin.Auto.Controls.Lists.GroupEditForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
                {
                    форма.Show();
                    var группы = (Control)Поле(форма, "_regCarsControl");
                    var список = (ListViewEx.ListViewEx)Поле(группы, "listView");
                    var сохранить = Центр((Control)Поле(группы, "buttonSave"));
                    Сценарий(форма, ждать =>
                    {
                        ComboBox выбор = null;
                        Щёлкнуть((Point)форма.Invoke((Func<Point>)(() => Ячейка(список, 0, 1))));
                        Assert.True(ждать(() => (выбор = список.Controls.Cast<Control>().Where(c => c.Visible).SelectMany(c => c.Controls.OfType<ComboBox>()).FirstOrDefault()) != null),
                            "the access cell opened no drop-down");
                        // the drop-down's list opens below the box (a window of its own over the list); its second line is "Доступ запрещен"
                        var (стрелка, строка) = ((Point, Point))форма.Invoke((Func<(Point, Point)>)(() => (
                            выбор.PointToScreen(new Point(выбор.Width - 6, выбор.Height / 2)), выбор.PointToScreen(new Point(20, выбор.Height + выбор.ItemHeight * 3 / 2)))));
                        Щёлкнуть(стрелка);
                        Assert.True(ждать(() => выбор.DroppedDown), "the drop-down did not open");
                        Щёлкнуть(строка);
                        Assert.True(ждать(() => выбор.Text == "Доступ запрещен"), "the choice was not taken: " + выбор.Text);
                        Щёлкнуть(сохранить);
                        Assert.True(ждать(() => !список.Editing), "the click outside did not end the edit");
                        Щёлкнуть(сохранить);
                        Assert.True(ждать(() => GroupsRequestor.GetAllDescription().Single().GroupAccess == Alrelin.BL.BD.Groups.VisibleAccess.Запрещен),
                            "the access was not stored");
                    });
                }
            });
        }
    }
}
