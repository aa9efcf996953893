/*
 * Shows a small fixed dialog for editing the shared client options' image folder, which can be
 * typed or picked with a folder browser. OK writes the text into DCRClientOptions.Instance, saves
 * it and closes, while Cancel closes without touching the options.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AutoClient.Options.Config;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>The folder the client saves cars' screenshots to (ClientConfig.ImageFolder).</summary>
    public class FormScreenFolderOpt : Form
    {
        /// <summary>
        /// Seeded with the current option value when the form is built, then read back when OK is
        /// clicked.
        /// </summary>
        private readonly TextBox _folder;

        public FormScreenFolderOpt()
        {
            Label label = new Label { Text = "Папка снимков:", Location = new Point(8, 12), Size = new Size(96, 16) };
            _folder = new TextBox { Location = new Point(104, 8), Size = new Size(240, 20), Text = DCRClientOptions.Instance.Options.ImageFolder };
            Button browse = new Button { Text = "...", Location = new Point(348, 7), Size = new Size(28, 22) };
            browse.Click += delegate
            {
                // The browser opens at whatever path is typed now, and only a confirmed choice
                // replaces the text.
                using (FolderBrowserDialog fb = new FolderBrowserDialog { SelectedPath = _folder.Text })
                    if (fb.ShowDialog(this) == DialogResult.OK)
                        _folder.Text = fb.SelectedPath;
            };
            Button ok = new Button { Text = "OK", Location = new Point(220, 40) };
            Button cancel = new Button { Text = "Отмена", Location = new Point(300, 40), DialogResult = DialogResult.Cancel };
            // OK has no preset DialogResult, so the form closes only when this handler sets it
            // after saving.
            ok.Click += delegate
            {
                DCRClientOptions.Instance.Options.ImageFolder = _folder.Text;
                DCRClientOptions.Instance.Save();
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { label, _folder, browse, ok, cancel });
            // Enter runs OK's save handler and Escape acts as Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(384, 72);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Папка для снимков";
        }
    }
}
