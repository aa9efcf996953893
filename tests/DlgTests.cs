using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs.События;
using ВидеоКлиент.utils.Editors;

namespace Tests
{
    /// <summary>Controls of the client's dialogs and property editors, used as the first commit's editors and dialogs use them.</summary>
    [Collection("ListViewEx")]
    public class DlgTests
    {
        private class Названия : IНазванияЗонДетектора
        {
            public string this[int i] { get { return "Зона " + (i + 1); } }
            public int Count { get { return 3; } }
        }

        /// <summary>Plays the user in a drop-down editor: acts on the control the editor shows.</summary>
        private class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            private readonly Action<Control> user;
            public EditorService(Action<Control> user) { this.user = user; }
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
            public void DropDownControl(Control control) { user(control); }
            public void CloseDropDown() { }
            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
        }

        [Fact]
        public void ВремяEditor_returns_the_time_set_in_its_drop_down()
        {
            var editor = new ВремяEditor();
            var service = new EditorService(control =>
            {
                var time = (TimeControl)control;
                Assert.Equal(TimeSpan.FromMinutes(90), time.Value);
                time.Часы = 23;
                time.Секунды = 15;
            });
            Assert.Equal(new TimeSpan(23, 30, 15), editor.EditValue(null, service, TimeSpan.FromMinutes(90)));
        }

        [Fact]
        public void Camera_event_keeps_the_zones_given_and_takes_a_zone_the_user_checks()
        {
            using (var dialog = new АргументыСобытияДляКамерыДиалог(new Названия()))
            {
                dialog.Зоны = 5;
                Assert.Equal(5u, dialog.Зоны);
                var picker = (ВыборЗонДетектораДиалог)FindPicker(dialog);
                uint reported = 0;
                picker.ЗоныИзменены += (sender, зоны) => reported = зоны;
                picker.SetItemChecked(1, true);
                Assert.Equal(7u, reported);
                Assert.Equal(7u, dialog.Зоны);
            }
        }

        private static object FindPicker(Control dialog)
        {
            foreach (Control c in dialog.Controls)
                if (c is ComboBoxСЛюбойХренью)
                    return ((ComboBoxСЛюбойХренью)c).Хрень;
            throw new InvalidOperationException("no zone box");
        }

        [Fact]
        public void Time_of_day_outside_a_day_is_refused()
        {
            var time = new TimeControl();
            Assert.Throws<ArgumentOutOfRangeException>(() => time.Value = TimeSpan.FromHours(25));
            Assert.Equal(TimeSpan.Zero, time.Value);
        }
    }
}
