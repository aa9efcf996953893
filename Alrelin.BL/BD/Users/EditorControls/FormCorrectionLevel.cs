/*
 * Lets the operator turn correction on for one user by choosing a level from a drop-down list
 * built in code. The list holds each CorrectionStatus other than Disallow whose description title
 * is not empty, shown by that title; picking one shows its description below. Only closing with OK
 * writes the chosen status into the wrapper, which rewrites the status part of the shared flags
 * value and keeps its info part.
 */
using System;
using System.Windows.Forms;
using Alrelin.BL.BD.Channels;

namespace Alrelin.BL.BD.Users.EditorControls
{
    /// <summary>
    /// Dialog that turns a user's correction on: the operator picks the correction level (the
    /// levels above "no correction", with their titles) and OK writes it into the settings.
    /// </summary>
    public class FormCorrectionLevel : Form
    {
        private readonly CorrectionSettingsWrapper _settings;
        private readonly ComboBox _levels = new ComboBox();
        private readonly Label _description = new Label();

        /// <summary>
        /// Wraps a status so the combo box shows its title through ToString.
        /// </summary>
        private class Level
        {
            public CorrectionStatus Status;
            public override string ToString() { return EnumDescriptionAttribute.GetAttribute(Status).Title; }
        }

        public FormCorrectionLevel(CorrectionSettingsWrapper settings)
        {
            _settings = settings;
            Text = "Уровень коррекции";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(360, 130);

            _levels.DropDownStyle = ComboBoxStyle.DropDownList;
            _levels.SetBounds(12, 12, 336, 21);
            foreach (CorrectionStatus st in Enum.GetValues(typeof(CorrectionStatus)))
                if (st != CorrectionStatus.Disallow && EnumDescriptionAttribute.GetAttribute(st).Title != string.Empty)
                    _levels.Items.Add(new Level { Status = st });
            _levels.SelectedIndexChanged += (s, e) =>
                _description.Text = EnumDescriptionAttribute.GetAttribute(((Level)_levels.SelectedItem).Status).Description;
            _description.SetBounds(12, 40, 336, 44);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(192, 95, 75, 23);
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(273, 95, 75, 23);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { _levels, _description, ok, cancel });
            // Set after the handler is attached, so the description fills in as soon as the dialog
            // opens. Setting index 0 throws if no status passed the filter.
            _levels.SelectedIndex = 0;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // DialogResult comes from the button pressed. Cancel, Escape or the close box leave
            // the settings as they were.
            if (DialogResult == DialogResult.OK)
                _settings.CorrectionStatus = ((Level)_levels.SelectedItem).Status;
            base.OnFormClosing(e);
        }
    }
}
