/*
 * Lets the operator edit one user's table of channel and view pairs in a grid, with the view
 * manager's views listed beside it, and on OK writes the table back through the shared client
 * options. The constructor records column 1 of every row before the grid can change it. On OK, the
 * entries for those recorded views are deleted for the user, each remaining complete row is
 * re-added, and the options are saved once.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AutoClient.Options.Config;
using Domination;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>
    /// The archive views of a user: which of the control's views opens for an event of each channel
    /// (ClientConfig's channel-view table).
    /// </summary>
    public class FormViewsOpt : Form
    {
        private readonly string _userName;
        private readonly DataTable _table;
        /// <summary>
        /// Column 1 values as they were when the form opened. On OK these are deleted for the user
        /// before the edited rows are added again.
        /// </summary>
        private readonly string[] _oldViews;

        public FormViewsOpt(IViewManager3 viewManager, string userName)
        {
            _userName = userName;
            _table = DCRClientOptions.Instance.Options.GetTable(userName);
            // Every row's column 1 must hold a string here, because a DBNull value would make the
            // cast throw.
            _oldViews = new string[_table.Rows.Count];
            for (int i = 0; i < _oldViews.Length; i++)
                _oldViews[i] = (string)_table.Rows[i][1];

            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, DataSource = _table, AllowUserToAddRows = true };
            ListBox views = new ListBox { Dock = DockStyle.Right, Width = 160 };
            // The list stays empty when there is no view manager or it has no views. It is only
            // shown and is not bound to the grid.
            if (viewManager != null && viewManager.Views != null)
                views.Items.AddRange(viewManager.Views);
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            Button ok = new Button { Text = "OK", Location = new Point(340, 6) };
            Button cancel = new Button { Text = "Отмена", Location = new Point(420, 6), DialogResult = DialogResult.Cancel };
            // OK has no DialogResult, so the form stays open until buttonOK_Click sets one.
            ok.Click += buttonOK_Click;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(grid);
            Controls.Add(views);
            Controls.Add(buttons);
            CancelButton = cancel;
            ClientSize = new Size(500, 300);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Виды архива: " + userName;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ClientConfig options = DCRClientOptions.Instance.Options;
            foreach (string view in _oldViews)
                options.DeleteViewCorr(view, _userName);
            foreach (DataRow row in _table.Rows)
            {
                // RowState is tested first because reading the fields of a deleted row throws.
                // Rows missing either column, such as a new row left half filled, are skipped.
                if (row.RowState == DataRowState.Deleted || row.IsNull(0) || row.IsNull(1))
                    continue;
                // A false result shows a warning naming column 0 as the channel. The loop then
                // goes on with the other rows.
                if (!options.AddCorrViewName((string)row[0], (string)row[1], _userName))
                    MessageBox.Show(this, string.Format("Канал \"{0}\" не найден", row[0]), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Runs once after all rows, even when some were rejected.
            DCRClientOptions.Instance.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
