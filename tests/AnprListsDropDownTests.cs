/*
 * Drives two of the recognition server's list editors with real pointer clicks on a shown form,
 * checking that a value picked from a cell's drop-down counts as a change that Save stores. Each
 * test logs into the database, seeds one row, shows the editing form and passes the list, the
 * column title, the Save button and a database check to ВыбратьКнопкой. That helper runs its steps
 * in Сценарий, reading each screen point on the form's thread before clicking, and waits for each
 * visible result before the next click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Xunit;
using static Tests.WinApiTests;

namespace Tests
{
    /// <summary>
    /// A value chosen with a cell's drop-down button (») of the recognition server's lists is a change: the toolbar's
    /// Save is enabled and stores it (real clicks with xdotool, the database of SQLSetup's demo install).
    /// </summary>
    [Collection("MariaDB")]
    public class AnprListsDropDownTests
    {
        /// <summary>The » of the first row's cell clicked, the second line of its drop-down chosen, then Save clicked
        /// (the first click ends the edit).</summary>
        static void ВыбратьКнопкой(Form форма, ListViewEx.ListViewEx список, string столбец, Control сохранить, Func<bool> сохранено)
        {
            // Wraps a reader so that it runs on the form's thread through Invoke, because the
            // scenario's thread must not touch the controls directly; each wrapped reader is
            // called at once with the trailing ().
            Func<T> наФорме<T>(Func<T> f) => () => (T)форма.Invoke(f);
            Сценарий(форма, ждать =>
            {
                Щёлкнуть(наФорме(() =>
                {
                    var r = список.GetSubItemBounds(список.ListViewItems[0], список.Columns.Cast<ColumnHeader>().Single(c => c.Text == столбец).Index);
                    // Half a row height in from the cell's right edge and at its middle height,
                    // where the » sits: for Right 200, Y 40 and Height 20 the point is (190, 50).
                    return список.PointToScreen(new Point(r.Right - r.Height / 2, r.Y + r.Height / 2));
                })());
                ComboBox выбор = null;
                // The editor is the first ComboBox inside any visible child of the list; it is
                // polled until it appears and then kept for the next clicks.
                Assert.True(ждать(() => (выбор = список.Controls.Cast<Control>().Where(c => c.Visible).SelectMany(c => c.Controls.OfType<ComboBox>()).FirstOrDefault()) != null),
                    "the drop-down button opened no editor");
                Щёлкнуть(наФорме(() => выбор.PointToScreen(new Point(выбор.Width - 6, выбор.Height / 2)))());
                Assert.True(ждать(() => выбор.DroppedDown), "the drop-down did not open");
                // Twenty pixels in and one and a half item heights below the combo's bottom is the
                // middle of the list's second line: for Height 21 and ItemHeight 16 the click
                // lands at y = 21 + 24 = 45.
                Щёлкнуть(наФорме(() => выбор.PointToScreen(new Point(20, выбор.Height + выбор.ItemHeight * 3 / 2)))());
                Assert.True(ждать(() => выбор.SelectedIndex == 1), "the choice was not taken: " + выбор.Text);
                var кнопка = наФорме(() => сохранить.PointToScreen(new Point(сохранить.Width / 2, сохранить.Height / 2)))();
                Щёлкнуть(кнопка);
                // The first click outside the list only ends the edit; the same point is clicked
                // again to reach Save.
                Assert.True(ждать(() => !список.Editing), "the click outside did not end the edit");
                Щёлкнуть(кнопка);
                Assert.True(ждать(сохранено), "the toolbar's Save did not store the choice (Save enabled: " + наФорме(() => сохранить.Enabled)() + ")");
            });
        }

        [Fact]
        public void ACarsColourChosenWithTheDropDownButtonIsSavedByTheToolbarsSave()
        {
            ВходВБазу();
            CarOwnersRequester.AddCar(new AutoOwner(0, "а123вс|77", null, null, null, null, null, null));
            // a colour given before: the editor's list offers it after "[новый]"
            DBPreHelper.Instance.AddColor("red");
            // A fixed position at the screen's origin keeps the form where the pointer clicks can
            // reach it.
            using (var форма = new Alrelin.Auto.Controls.Lists.AutoOwnerEditingForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                форма.Show();
                var диалог = (Control)Поле(форма, "_control");
                // Done once the car's colour reads back as the colour added above, the second line
                // of the editor's list.
                ВыбратьКнопкой(форма, (ListViewEx.ListViewEx)Поле(диалог, "listView"), "Цвет", (Control)Поле(диалог, "buttonSave"),
                    () => CarOwnersRequester.GetOwner("а123вс|77").Color == "red");
            }
        }

        [Fact]
        public void AGroupsAccessChosenWithTheDropDownButtonIsSavedByTheToolbarsSave()
        {
            ВходВБазу();
            ControlTests.СКонтролом((контрол, сервер) =>
            {
                // The group editor needs the control the helper supplies, set globally before the
                // form is built.
                Alrelin.BL.Global.Global.IDominationControl = контрол;
                using (var форма = new Alrelin.Auto.Controls.Lists.GroupEditForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
                {
                    форма.Show();
                    var группы = (Control)Поле(форма, "_regCarsControl");
                    ВыбратьКнопкой(форма, (ListViewEx.ListViewEx)Поле(группы, "listView"), "Доступ", (Control)Поле(группы, "buttonSave"),
                        () => GroupsRequestor.GetAllDescription().Single().GroupAccess == Alrelin.BL.BD.Groups.VisibleAccess.Запрещен);
                }
            });
        }
    }
}
