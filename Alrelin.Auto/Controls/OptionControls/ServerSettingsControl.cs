/*
 * Fills the address drop-down with the addresses IPFinder returns and selects the one saved in the
 * configuration. It also loads the server record for the application key and shows its outer IP.
 * When the owner calls AcceptChanges, a changed pair of addresses is written through
 * ServersRequester, and then the chosen address is saved to the configuration.
 */
using System;
using System.Windows.Forms;
using System.Net;

using Alrelin.BL.BD.Requests;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.BL.Utils;
using Alrelin.Extentions.Loging;

namespace Alrelin.Auto.Controls.OptionControls
{
    public partial class ServerSettingsControl : UserControl
    {
        /// <summary>
        /// Loaded once in the constructor; AcceptChanges compares the edited values against it to
        /// skip writing when nothing changed.
        /// </summary>
        private readonly RemoteServer _currentServer;

        public ServerSettingsControl()
        {
            Config config = ConfigManager.Instance.Current;
            InitializeComponent();

            foreach (string ipString in IPFinder.GetLocalInterNetworkIPAddresses())
                ServerAddressIPCheckBox.Items.Add(ipString);

            _currentServer = ServersRequester.GetServerByAppKey(config.ApplicationKey);
            String ip = config.LocalIpAddressListening;
            // If the saved address is null or not in the list, the first address is used; if the
            // list is empty, nothing is selected.
            if (ip != null && ServerAddressIPCheckBox.Items.Contains(ip))
                ServerAddressIPCheckBox.SelectedItem = ip;
            else if (ServerAddressIPCheckBox.Items.Count > 0)
                ServerAddressIPCheckBox.SelectedIndex = 0;
            OuterIpTextBox.Text = _currentServer.OuterIp;
        }

        internal void AcceptChanges()
        {
            // With an empty list SelectedItem is null, so returning here keeps the next line from
            // calling ToString on null.
            if (ServerAddressIPCheckBox.Items.Count == 0)
                return;

            string ip = ServerAddressIPCheckBox.SelectedItem.ToString();
            string outerIp = OuterIpTextBox.Text;

            if (ip == _currentServer.Ip && outerIp == _currentServer.OuterIp)
                return;

            IPAddress address;
            // Only the inner address is parsed; the outer IP text is sent as typed.
            if (IPAddress.TryParse(ip, out address))
                try
                {
                    ServersRequester.SetServer(ip, outerIp, _currentServer.Port, _currentServer.AppKey);

                    MessageBox.Show("IP-адрес был изменен, перезагрузите приложение, " +
                                    "чтобы изменения вступли в силу");
                     _currentServer.Ip = ip;
                    // Сохраним изменения в конфигурации
                    ConfigManager cf = ConfigManager.Instance;
                    // The configuration is saved only after SetServer succeeds, and an exception
                    // from either step is shown to the user and logged.
                    cf.Current.LocalIpAddressListening = ip;
                    cf.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка изменения IP-адреса");
                    Log.AddLog(ex);
                }
            else
            {
                MessageBox.Show(String.Format("Адрес {0} не является корректным IP-адресом", ip));
            }
        }
    }
}
