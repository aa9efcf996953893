using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.Auto.Controls.Lists;
using Alrelin.BL.BD.Requests;
using Alrelin.AppFramework;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;
using static Tests.AnprChannelsTests;

namespace Tests
{
    /// <summary>
    /// The recognition server (as AnprChannelsTests runs it): Списки -> Автомобили…, a new car left without a number
    /// (Escape in its number cell) is refused with the program's box and its row goes; the list and the program go on,
    /// and a correct car added after it is saved.
    /// </summary>
    [Collection("MariaDB")]
    public class AnprCarsListTests
    {
        [Fact]
        public void ANewCarWithoutANumberGoesAndACorrectOneAddedAfterItIsSaved()
        {
            // a channel stored: else the main window opens in the channels' choice, its lists shut
            var стенд = AnprRecParamsTests.СКаналом();
            var conf = ConfigManager.Instance.Current;
            var boxes = new List<string>();
            int step = 0, rows = -1, rowsAfter = -1, ticks = 0;
            var timer = new Timer { Interval = 200 };
            // a click as the user's: the button's press and release posted to its window (the message loop hands an exception
            // of its handler to the program's own handler)
            var msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            var post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
            Action<Control> click = c =>
            {
                foreach (int m in new[] { 0x201, 0x202 })
                    post.Invoke(null, new object[] { c.Handle, Enum.ToObject(msg, m), (IntPtr)(m == 0x201 ? 1 : 0), (IntPtr)(5 << 16 | 5) });
            };
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList();
                var box = forms.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    boxes.Add(AnprPrograms.Field<string>(box, "msgbox_text"));
                    box.Close();
                    return;
                }
                var form = forms.OfType<AutoOwnerEditingForm>().FirstOrDefault();
                if (form == null)
                    return;
                var dialog = Field<AutoOwnersDialog>(form, "_control");
                var list = dialog.ListView;
                var add = Field<Button>(dialog, "buttonAddGroup");
                Func<string, TextBox> cell = name => Field<TextBox>(Field<Control>(list, "_editingControl", typeof(ListViewEx.ListViewEx)), name);
                if (++ticks > 100)
                {
                    timer.Stop();
                    form.Close();
                    return;
                }
                switch (step)
                {
                    case 0:
                        rows = list.Items.Count;
                        step++;
                        click(add);
                        break;
                    case 1:
                        // Escape in the new row's number cell
                        if (!list.Editing)
                            break;
                        step++;
                        Call(cell("textBoxCarNo"), typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.Escape));
                        break;
                    case 2:
                        // the box was answered: another new car, its number typed and taken
                        if (boxes.Count == 0 || list.Editing)
                            break;
                        rowsAfter = list.Items.Count;
                        step++;
                        click(add);
                        break;
                    case 3:
                        if (!list.Editing)
                            break;
                        step++;
                        cell("textBoxCarNo").Text = "А123ВС";
                        cell("textBoxRegion").Text = "77";
                        list.EndEditing(true);
                        break;
                    case 4:
                        if (list.Editing)
                            break;
                        step++;
                        click(Field<Button>(dialog, "buttonSave"));
                        break;
                    case 5:
                        step++;
                        timer.Stop();
                        form.Close();
                        break;
                }
            };
            try
            {
                Assert.Null(Run(main =>
                {
                    // Списки -> Автомобили…
                    var cars = Field<MenuItem>(main, "menuItemCarsList");
                    if (!cars.Enabled)
                        return false;
                    timer.Start();
                    cars.PerformClick();
                    return true;
                }));
            }
            finally
            {
                timer.Dispose();
                стенд.Остановить();
            }
            Assert.Equal(new[] { "Номер некоректен" }, boxes);
            Assert.Equal(rows, rowsAfter);
            Assert.Equal(6, step);
            // the car as the server reads it back (the database keeps numbers in lower case)
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            Assert.Contains("А123ВС|77", CarOwnersRequester.GetAllDescriptions().Select(o => o.CarNo.ToUpper()));
        }
    }
}
