/*
 * Shows the server's settings as three tab pages in a modal dialog and stores them only when OK is
 * pressed. The constructor creates each page once and keeps it in a field, so the OK handler calls
 * AcceptChanges on the same instances the operator edited. Cancel, Esc or closing the window calls
 * no AcceptChanges, so nothing is stored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.Auto.Controls.OptionControls;

namespace Alrelin.Auto.Controls
{
    /// <summary>
    /// The recognition server's settings: its addresses, the automatic login to the video servers
    /// and the clients' options; OK accepts every page.
    /// </summary>
    public class OptionForm : Form
    {
        private readonly ServerSettingsControl _serverSettings;
        private readonly AutoEnterOptionsControl _autoEnterOptions;
        private readonly ClientOptionsControl _clientOptions;

        public OptionForm(User dominationUser)
        {
            _serverSettings = new ServerSettingsControl { Dock = DockStyle.Fill };
            _autoEnterOptions = new AutoEnterOptionsControl(dominationUser) { Dock = DockStyle.Fill };
            _clientOptions = new ClientOptionsControl { Dock = DockStyle.Fill };

            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(Page("Сервер", _serverSettings));
            tabs.TabPages.Add(Page("Вход в систему", _autoEnterOptions));
            tabs.TabPages.Add(Page("Клиенты", _clientOptions));

            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            // Both buttons take their x from the default width and are anchored right, so they
            // keep their distance from the right edge on resize: OK at 520 - 168 = 352, Cancel at
            // 520 - 84 = 436.
            Button ok = new Button { Text = "OK", Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(ClientSizeDefault.Width - 168, 6) };
            Button cancel = new Button { Text = "Отмена", Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(ClientSizeDefault.Width - 84, 6), DialogResult = DialogResult.Cancel };
            ok.Click += buttonOK_Click;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);

            ClientSize = ClientSizeDefault;
            Controls.Add(tabs);
            // The panel is added after the tabs, so WinForms docks it to the bottom first and the
            // tab control fills the rest.
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Настройки";
        }

        private static readonly Size ClientSizeDefault = new Size(520, 420);

        private static TabPage Page(string text, Control control)
        {
            TabPage page = new TabPage(text);
            page.Controls.Add(control);
            return page;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Each page saves its own values; if one throws, DialogResult is never set, the dialog
            // stays open, and the pages before it are already saved.
            _serverSettings.AcceptChanges();
            _autoEnterOptions.AcceptChanges();
            _clientOptions.AcceptChanges();
            DialogResult = DialogResult.OK;
        }
    }
}
