/*
 * Drives the owners window, the export and import dialogs and the groups editor as WinForms
 * controls against a database schema rebuilt for each test, then checks what the owners and groups
 * tables hold. Each test calls UseDatabase, seeds cars through CarOwnersRequester where it needs
 * them, and pumps messages with Application.DoEvents so that shown forms handle their clicks.
 * Message boxes that a step raises are answered by a timer in Answering while the step runs on the
 * same thread. Private buttons are reached by reflection in Click, and the stored rows are read
 * back through the requesters once the windows are done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.Auto.Controls.Lists;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recognition server's owners window (Alrelin.Auto): its cars are exported to a file and imported
    /// back into the owners' table, its deletions and renames are stored only as the user saves them;
    /// the groups window keeps the default policy; against the MariaDB account of the Alrelin.BL tests.
    /// </summary>
    [Collection("AlrelinBL")]
    public class AnprTests : DBRequester
    {
        /// <summary>
        /// Every test drops and recreates this schema, so no row from an earlier test survives.
        /// </summary>
        private const string Db = "alrelin_bl_test";

        /// <summary>
        /// Leaves two group rows, default_policy first and the second group after it through
        /// auto_increment, and an empty owners table. It then reconnects with the schema as the
        /// connection's database.
        /// </summary>
        private static void UseDatabase()
        {
            SetOptions("127.0.0.1", 3306, "alrelin_bl", "alrelin_bl", "");
            // While the connection still names no test schema, every statement qualifies its table
            // with Db.
            ExecuteNonQueryCommand(new List<string>
            {
                "DROP DATABASE IF EXISTS " + Db,
                "CREATE DATABASE " + Db,
                // as SQLSetup's DBCreator creates them
                "CREATE TABLE " + Db + ".groups (id_group int unsigned primary key not null auto_increment, name_group varchar(256) not null, info varchar(4096) not null default '', save_image enum ('Y','N') not null default 'Y', access enum ('Y', 'N','I') not null default 'I' ,color bigint not null default -16777216, bleep varchar(1024) not null default '', macros varchar(1024) not null default '')",
                "INSERT INTO " + Db + ".groups(name_group) VALUES ('default_policy'), ('" + CodeString("Сотрудники") + "')",
                "CREATE TABLE " + Db + ".auto_owners (id int unsigned primary key not null auto_increment, carno varchar(128) not null unique, owner varchar(256), model varchar(256), mark varchar(256), group_id int unsigned not null, image longblob default null, color varchar(256) default null)",
            });
            // From here the requesters' unqualified queries reach the new schema's tables.
            SetOptions("127.0.0.1", 3306, "alrelin_bl", "alrelin_bl", Db);
        }

        /// <summary>
        /// Confirms a file dialog as a user would. The form must be shown and its messages pumped
        /// before the accept button is clicked. Messages are pumped again afterwards so that what
        /// the click posts is handled before the caller checks DialogResult.
        /// </summary>
        private static void Accept(CarFileDialogBase dialog, string file)
        {
            dialog.FileName = file;
            dialog.Show();
            Application.DoEvents();
            ((Button)dialog.AcceptButton).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Runs a step while the owners window's boxes are answered as the user does: Yes to the box whose
        /// caption is <paramref name="yes"/>, No to the others (a CarImportDialog takes <paramref name="import"/>).
        /// Returns the captions of the boxes met.</summary>
        private static List<string> Answering(string yes, string import, Action step)
        {
            var captions = new List<string>();
            // A WinForms timer ticks on this thread, so its handler runs only while the step pumps
            // messages, as a modal box or dialog does. A step that shows neither returns an empty
            // list.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Boxes are matched by their form type's name and only while visible. ToList
                // copies the set first because setting DialogResult closes a modal box, which
                // changes OpenForms during the loop.
                foreach (var box in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    captions.Add(box.Text);
                    // A null yes answers every box No, as in the duplicate-number test.
                    box.DialogResult = box.Text == yes ? DialogResult.Yes : DialogResult.No;
                }
                // A dialog whose file name already equals import is skipped, so a dialog given the
                // file is not clicked again on the next tick 100 ms later.
                foreach (var dialog in Application.OpenForms.OfType<CarImportDialog>().Where(f => f.Visible && f.FileName != import).ToList())
                {
                    dialog.FileName = import;
                    ((Button)dialog.AcceptButton).PerformClick();
                }
            };
            timer.Start();
            // The timer is disposed even when the step throws, so no later tick answers another
            // test's boxes.
            try { step(); }
            finally { timer.Dispose(); }
            return captions;
        }

        /// <summary>
        /// GetField returns null for a wrong name, and the cast then throws, which fails the test
        /// at the click rather than later.
        /// </summary>
        private static void Click(Control control, string button) =>
            ((Button)control.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control)).PerformClick();

        /// <summary>The owners window over two stored cars; the step works on it shown in a form.</summary>
        private static void InOwnersWindow(Action<AutoOwnersDialog> step)
        {
            // Both cars are stored in the second group before the window is built, so its list can
            // show them to Row.
            UseDatabase();
            CarOwnersRequester.AddCar(new AutoOwner(0, "а123вс|77", "Иванов", "Focus", "Ford", "Сотрудники", new byte[0], "синий"));
            CarOwnersRequester.AddCar(new AutoOwner(0, "в456ор|99", "Петров", "Logan", "Renault", "Сотрудники", new byte[0], "белый"));
            using (var form = new Form())
            {
                var dialog = new AutoOwnersDialog();
                // The owners dialog is a control, so it is hosted in a plain form and shown, and
                // messages are pumped before the step looks up rows.
                form.Controls.Add(dialog);
                form.Show();
                Application.DoEvents();
                // The form closes when the using block ends, so the callers check stored rows only
                // after the step.
                step(dialog);
            }
        }

        /// <summary>
        /// Single throws when the number is missing or listed twice, so a lost or doubled car fails
        /// the test here.
        /// </summary>
        private static AutoOwner Row(AutoOwnersDialog dialog, string carNo) =>
            dialog.ListView.Items.Cast<object>().OfType<AutoOwner>().Single(o => o.CarNo == carNo);

        [Fact]
        public void ACarRenamedOntoAnotherCarsNumberStaysStoredWhenTheUserDeclinesToSaveTheDuplicate()
        {
            InOwnersWindow(dialog =>
            {
                // the number edited in its cell: the row takes the changed car
                var row = Row(dialog, "в456ор|99");
                // Writing the row back through the indexer stands for a cell edit. The second car
                // now carries the first car's number, so Save meets a duplicate.
                row.CarNo = "а123вс|77";
                dialog.ListView.Items[dialog.ListView.Items.IndexOf(row)] = row;
                // With yes null, the one box, captioned about duplicate numbers, is answered No.
                var boxes = Answering(null, null, () => Click(dialog, "buttonSave"));
                Assert.Equal(new[] { "Дублирующиеся номера" }, boxes);
            });
            // Declining the save leaves both stored rows unchanged, each number still with its own
            // owner.
            Assert.Equal("Петров", CarOwnersRequester.GetOwner("в456ор|99").OwnerName);
            Assert.Equal("Иванов", CarOwnersRequester.GetOwner("а123вс|77").OwnerName);
        }

        [Fact]
        public void ACarDeletedBeforeAnImportStaysStoredAsTheReloadedListShowsIt()
        {
            // A fresh file name for each run, deleted in finally even when an assert fails.
            string file = Path.Combine(Path.GetTempPath(), "anpr-cars-" + Guid.NewGuid().ToString("N") + ".json");
            try
            {
                InOwnersWindow(dialog =>
                {
                    // The export writes a car the table does not hold, and the import below reads
                    // it back.
                    using (var export = new CarExportDialog(new[] { new AutoOwner(0, "с789тт|50", "Сидоров", "Lada", "Vesta", "Сотрудники", new byte[0], "серый") }))
                        Accept(export, file);
                    dialog.ListView.SelectedObject = Row(dialog, "в456ор|99");
                    // Only the deletion prompt gets Yes. Delete and import run in one step so that
                    // the timer fills the import dialog with the file when it opens.
                    Answering("Удаление автомобиля", file, () =>
                    {
                        Click(dialog, "buttonDeleteGroup");
                        Click(dialog, "importButton");
                    });
                    // The list reloaded by the import shows the deleted car again, and Save then
                    // stores it together with the imported car.
                    Assert.Equal("Петров", Row(dialog, "в456ор|99").OwnerName);
                    Click(dialog, "buttonSave");
                });
                Assert.Equal("Петров", CarOwnersRequester.GetOwner("в456ор|99").OwnerName);
                Assert.Equal("Сидоров", CarOwnersRequester.GetOwner("с789тт|50").OwnerName);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheDefaultPolicyGroupDeletedWithOtherGroupsStaysStored()
        {
            UseDatabase();
            List<string> boxes = null;
            // СКонтролом supplies a video control, which is set in the global before the group
            // form is built.
            ControlTests.СКонтролом((контрол, сервер) =>
            {
                // the main form hands its video control to the lists (the groups' macro editor)
                Alrelin.BL.Global.Global.IDominationControl = контрол;
                using (var form = new GroupEditForm())
                {
                    form.Show();
                    Application.DoEvents();
                    // The inner list control and its list view are private fields, read by
                    // reflection.
                    var control = (Control)form.GetType().GetField("_regCarsControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    var list = (ListViewEx.ListViewEx)control.GetType().GetField("listView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
                    // the groups sorted by name (a click on the column's header) until the default policy is not the first
                    // row, as the delete button is offered for a selection that starts with another group
                    for (int k = 0; k < 2 && ((Alrelin.BL.BD.Groups.GroupDescription)list.ListViewItems[0].Tag).IsDefaultGroup; k++)
                        typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new ColumnClickEventArgs(0) });
                    // Every group is selected, default policy included.
                    foreach (ListViewItem item in list.ListViewItems)
                        item.Selected = true;
                    Application.DoEvents();
                    // Only the first box, about deleting groups, gets Yes; the second, about the
                    // default policy, gets No, which keeps that group stored.
                    boxes = Answering("Удаление групп", null, () => Click(control, "buttonDeleteGroup"));
                    Click(control, "buttonSave");
                }
            });
            Assert.True(GroupsRequestor.IsGroupExist("default_policy"));
            Assert.False(GroupsRequestor.IsGroupExist("Сотрудники"));
            Assert.Equal(new[] { "Удаление групп", "Удаление политики по-умолчанию" }, boxes);
        }

        [Fact]
        public void OwnersCarsExportedToAFileComeBackIntoTheOwnersTable()
        {
            UseDatabase();
            string file = Path.Combine(Path.GetTempPath(), "anpr-cars-" + Guid.NewGuid().ToString("N") + ".json");
            try
            {
                var owner = new AutoOwner(0, "а123вс|77", "Иванов", "Focus", "Ford", "Сотрудники", new byte[0], "синий");
                using (var export = new CarExportDialog(new[] { owner }))
                {
                    // The export must close with OK before the file is used.
                    Accept(export, file);
                    Assert.Equal(DialogResult.OK, export.DialogResult);
                }
                // Export alone stores nothing: the number is absent until the import runs.
                Assert.True(CarOwnersRequester.GetOwner("а123вс|77").IsEmpty);

                using (var import = new CarImportDialog())
                {
                    // The import reads the same file, and every stored field is then compared with
                    // the exported owner.
                    Accept(import, file);
                    Assert.Equal(DialogResult.OK, import.DialogResult);
                }
                AutoOwner stored = CarOwnersRequester.GetOwner("а123вс|77");
                Assert.Equal("Иванов", stored.OwnerName);
                Assert.Equal("Ford", stored.Mark);
                Assert.Equal("Focus", stored.Model);
                Assert.Equal("Сотрудники", stored.Division);
                Assert.Equal("синий", stored.Color);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
