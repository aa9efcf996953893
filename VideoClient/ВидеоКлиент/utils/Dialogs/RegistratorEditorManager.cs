using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Side dialog that adds an encoder to a server: the encoder's address and account and how many
    /// of its channels to use, starting at the chosen camera. It shows which cameras will be
    /// retuned and how many camera slots the server must add (it is rebooted then), and hands
    /// (slots to add, channels to tune, login, password, address) to the caller, who locks the
    /// dialog while the server reloads and reports progress in resumeLabel.
    /// </summary>
    public class RegistratorEditorManager : CommonControls.Dialogs.ДиалогBase
    {
        private static readonly int[] ЧислаКаналов = { 1, 2, 4, 8, 16, 32 };

        private readonly List<string> _channels;
        private readonly int _maxChannels;
        private readonly int _firstChannelNumber;
        private readonly Action<int, int, string, string, string> _addRegistrator;
        private int _countToAdd;
        private int _countToUse;

        public ComboBox comboBoxChannelsCount;
        public Button OK;
        public Label resumeLabel;
        private Button buttonClose;
        private TextBox textBoxIP;
        private TextBox textBoxLogin;
        private TextBox textBoxPassword;

        /// <param name="channels">names of the server's video inputs</param>
        /// <param name="maxChannels">the most video inputs the server takes</param>
        /// <param name="firstChannelNumber">the camera the encoder's first channel goes to</param>
        /// <param name="addRegistrator">(slots to add, channels to tune, login, password, address)</param>
        public RegistratorEditorManager(List<string> channels, int maxChannels, int firstChannelNumber, string ip,
            string login, string pass, Action<int, int, string, string, string> addRegistrator)
        {
            _channels = channels;
            _maxChannels = maxChannels;
            _firstChannelNumber = firstChannelNumber;
            _addRegistrator = addRegistrator;
            InitializeComponent();
            textBoxIP.Text = ip;
            textBoxLogin.Text = login;
            textBoxPassword.Text = pass;
            comboBoxChannelsCount.SelectedItem = 4;
        }

        private void InitializeComponent()
        {
            Size = new Size(300, 330);
            int y = 8;
            textBoxIP = ДобавитьПоле("IP-адрес энкодера", ref y);
            textBoxLogin = ДобавитьПоле("Пользователь", ref y);
            textBoxPassword = ДобавитьПоле("Пароль", ref y);
            textBoxPassword.UseSystemPasswordChar = true;
            Controls.Add(new Label { Text = "Число каналов энкодера", Location = new Point(8, y), AutoSize = true });
            comboBoxChannelsCount = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(8, y + 18), Width = 120 };
            foreach (var число in ЧислаКаналов)
                comboBoxChannelsCount.Items.Add(число);
            comboBoxChannelsCount.SelectedIndexChanged += (s, e) => ПосчитатьКаналы();
            Controls.Add(comboBoxChannelsCount);
            y += 48;
            resumeLabel = new Label { Location = new Point(8, y), Size = new Size(280, 120) };
            Controls.Add(resumeLabel);
            OK = new Button { Text = "Добавить", Location = new Point(8, y + 128), Width = 90 };
            OK.Click += (s, e) => Добавить();
            buttonClose = new Button { Text = "Закрыть", Location = new Point(110, y + 128), Width = 90 };
            buttonClose.Click += (s, e) => Закрыть();
            Controls.Add(OK);
            Controls.Add(buttonClose);
        }

        private TextBox ДобавитьПоле(string подпись, ref int y)
        {
            Controls.Add(new Label { Text = подпись, Location = new Point(8, y), AutoSize = true });
            var поле = new TextBox { Location = new Point(8, y + 18), Width = 200 };
            Controls.Add(поле);
            y += 48;
            return поле;
        }

        /// <summary>
        /// Channels that fit between the first camera and the server's limit are used; slots the
        /// server lacks for them are added.
        /// </summary>
        private void ПосчитатьКаналы()
        {
            int каналов = (int)comboBoxChannelsCount.SelectedItem;
            _countToUse = Math.Max(0, Math.Min(каналов, _maxChannels - _firstChannelNumber));
            _countToAdd = Math.Max(0, _firstChannelNumber + _countToUse - _channels.Count);

            var перенастраиваемые = new List<string>();
            for (int i = _firstChannelNumber; i < Math.Min(_firstChannelNumber + _countToUse, _channels.Count); i++)
                перенастраиваемые.Add(_channels[i]);

            resumeLabel.Text = string.Format("Будет использовано каналов на видеосервере: {0}.", _countToUse)
                + Environment.NewLine + "Будут перенастроены следующие каналы: " + string.Join(", ", перенастраиваемые) + ".";
            if (_countToAdd > 0)
                resumeLabel.Text += Environment.NewLine + string.Format("Сервер будет перезагружен, будет добавлено каналов: {0}", _countToAdd);
            OK.Enabled = _countToUse > 0;
        }

        private void Добавить()
        {
            IPAddress адрес;
            if (!IPAddress.TryParse(textBoxIP.Text, out адрес))
            {
                resumeLabel.Text = "Укажите корректный IP";
                return;
            }

            _addRegistrator?.Invoke(_countToAdd, _countToUse, textBoxLogin.Text, textBoxPassword.Text, textBoxIP.Text);
        }
    }
}
