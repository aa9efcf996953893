using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ListViewEx;
using Xunit;

namespace Tests
{
    /// <summary>The joined ListViewEx: a click on a cell opens the cell's editor, and an editor that moves
    /// down from the last row asks the list for a new row (the in-cell editing of the plate-recognition lists).</summary>
    [CollectionDefinition("ListViewEx", DisableParallelization = true)]
    public class ListViewExCollection { }

    /// <summary>Windows of the list run alone: Mono's WinForms is not safe beside other tests' windows.</summary>
    [Collection("ListViewEx")]
    public class ListViewExTests
    {
        public class Row
        {
            [Editor(typeof(DownEditor), typeof(UITypeEditor))]
            public string Name { get; set; }
            public string Note { get; set; }
            public Row Parent { get; set; }
        }

        /// <summary>An in-cell editor: types a value, then Enter moves down (ToSide(Direction.Down)).</summary>
        public class DownEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.DropDown; }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                var control = new EnterControl();
                // CloseDropDown ends the edit even if the list missed the move, so a broken rule fails and does not hang.
                control.HandleCreated += (s, e) => control.BeginInvoke((Action)(() => { control.Enter(); service.CloseDropDown(); }));
                service.DropDownControl(control);
                return control.Value;
            }
        }

        public class EnterControl : ListViewExControl
        {
            public string Value;
            public void Enter() { Value = "edited"; ToSide(Direction.Down); }
        }

        /// <summary>Like the suite's owners and groups lists: a new row is added when the list asks for one.</summary>
        public class NewRowList : ListViewEx.ListViewEx
        {
            protected override void OnNewItem() { Items.Add(new Row()); }
        }

        /// <summary>A list of one column, "Имя", shown on the form given.</summary>
        static NewRowList Shown(Form form)
        {
            var list = new NewRowList { Dock = DockStyle.Fill, View = View.Details };
            list.Columns.Add(new ColumnHeaderEx { Text = "Имя", PropertyName = "Name", Width = 100 });
            form.Controls.Add(list);
            form.Show();
            return list;
        }

        [Fact]
        public void ClickOnACellEditsItAndMovingDownFromTheLastRowAddsARow()
        {
            using (var form = new Form())
            {
                var list = Shown(form);
                var row = new Row { Name = "old" };
                list.Items.Add(row);

                list.OnSubItemClicked((ListViewExItem)list.ListViewItems[0], 0);
                for (int i = 0; i < 20 && list.ListViewItems.Count < 2; i++)
                    Application.DoEvents();

                Assert.Equal("edited", row.Name);
                Assert.Equal("edited", ((ListViewExItem)list.ListViewItems[0]).SubItems[0].Text);
                Assert.Equal(2, list.ListViewItems.Count);
            }
        }

        [Fact]
        public void AnUnsetPropertyWithoutAnEditorShowsAnEmptyCell()
        {
            using (var form = new Form())
            {
                var list = Shown(form);
                list.Columns.Add(new ColumnHeaderEx { Text = "Заметка", PropertyName = "Note", Width = 100 });
                list.Columns.Add(new ColumnHeaderEx { Text = "Заметка выше", PropertyName = "Parent.Note", Width = 100 });
                list.Items.Add(new Row { Name = "old" });

                Assert.Equal("", ((ListViewExItem)list.ListViewItems[0]).SubItems[1].Text);
                Assert.Equal("", ((ListViewExItem)list.ListViewItems[0]).SubItems[2].Text);
            }
        }

        [Fact]
        public void RowsStayWhenTheWindowIsMadeAnew()
        {
            using (var form = new Form())
            {
                var list = Shown(form);
                list.Items.Add(new Row { Name = "old" });

                // the form makes its window anew, and the list's with it
                form.ShowInTaskbar = false;
                Application.DoEvents();

                Assert.True(list.IsHandleCreated);
                Assert.Equal(1, list.ListViewItems.Count);
            }
        }
    }
}
