/*
 * A modal list of the existing group names. On OK it raises GroupChanged with the selected name
 * and closes, and the subscriber moves the cars.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.Lists
{
    /// <summary>Choice of the group the selected owners' cars move to (GroupChanged gives its name).</summary>
    public class GroupNameDialogForm : Form
    {
        public delegate void GroupChangedHandler(string groupName);

        public event GroupChangedHandler GroupChanged;

        private readonly ComboBox _groups;

        public GroupNameDialogForm()
        {
            // DropDownList lets the operator pick only names read from the groups table and never
            // type a new one.
            _groups = new ComboBox { Location = new Point(8, 8), Size = new Size(264, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            string[] names = GroupsRequestor.GroupsName();
            if (names != null)
                _groups.Items.AddRange(names);
            // The first group is preselected; with no groups nothing is selected, and OK then
            // raises no event.
            if (_groups.Items.Count > 0)
                _groups.SelectedIndex = 0;
            var ok = new Button { Text = "OK", Location = new Point(116, 40) };
            var cancel = new Button { Text = "Отмена", Location = new Point(196, 40), DialogResult = DialogResult.Cancel };
            ok.Click += delegate
            {
                // The event runs before DialogResult is set, so the subscriber works while this
                // dialog is still open.
                if (_groups.SelectedItem != null && GroupChanged != null)
                    GroupChanged((string)_groups.SelectedItem);
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { _groups, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(280, 72);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Перенос в группу";
        }
    }
}
