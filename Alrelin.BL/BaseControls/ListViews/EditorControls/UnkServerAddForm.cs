using System;
using System.Net;
using System.Windows.Forms;
using Domination;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
    /// <summary>
    /// Asks for a video server that is not in the list (address and port); OK hands it on through
    /// HostNeeded and closes with Ok set, Cancel closes without it.
    /// </summary>
    public class UnkServerAddForm : Form
    {
        public event HostDelegate HostNeeded;

        private readonly TextBox _ip = new TextBox();
        private readonly NumericUpDown _port = new NumericUpDown();

        public bool Ok { get; private set; }

        public UnkServerAddForm()
        {
            Text = "Сервер";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(250, 90);

            Label ipLabel = new Label { Text = "Адрес" };
            ipLabel.SetBounds(8, 11, 60, 20);
            _ip.SetBounds(72, 8, 170, 21);
            Label portLabel = new Label { Text = "Порт" };
            portLabel.SetBounds(8, 38, 60, 20);
            _port.Maximum = ushort.MaxValue;
            _port.Value = 7000;
            _port.SetBounds(72, 35, 80, 21);

            Button ok = new Button { Text = "OK" };
            ok.SetBounds(86, 62, 75, 23);
            ok.Click += (s, e) => Accept();
            Button cancel = new Button { Text = "Отмена" };
            cancel.SetBounds(167, 62, 75, 23);
            cancel.Click += (s, e) => Close();
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { ipLabel, _ip, portLabel, _port, ok, cancel });
        }

        private void Accept()
        {
            IPAddress address;
            if (!IPAddress.TryParse(_ip.Text.Trim(), out address))
            {
                _ip.Focus();
                _ip.SelectAll();
                return;
            }
            HOST host = new HOST { ip = address.ToString(), port = (ushort)_port.Value };
            Ok = true;
            if (HostNeeded != null)
                HostNeeded(host);
            Close();
        }
    }
}
