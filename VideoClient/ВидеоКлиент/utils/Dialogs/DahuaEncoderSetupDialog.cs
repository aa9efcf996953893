/*
 * Works out how an encoder's 16 channels map onto the server's IP-camera slots, starting at a
 * given slot, and shows the result before the user commits. The constructor copies the parameters
 * into fields and only then calls ChannelsCountSetup, which reads them all. That method computes
 * the number of channels to use, the number of slots to add and the names of existing cameras to
 * be reconfigured, and writes them to the summary label. These results are computed once, so
 * editing the text boxes changes only the strings passed on. The add button checks that the IP
 * parses, then hands the counts, first slot and credentials to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
    public class DahuaEncoderSetupDialog : ДиалогBase
    {
        /// <summary>
        /// Кол-во камер на энкодере
        /// </summary>
        private const Int32 ChannelsCount = 16;

        /// <summary>
        /// Zero-based index of the server slot that receives the encoder's first channel.
        /// </summary>
        private readonly Int32 _firstChannelNumber;

        /// <summary>
        /// Channels that fit between the first slot and the server maximum; at most 16.
        /// </summary>
        private Int32 _channelsCountToBeUsed;

        /// <summary>
        /// Slots the server must gain to hold the channels; zero when none are added.
        /// </summary>
        private int _countOfAddedCameras;

        private readonly List<String> _cameras;

        private readonly Int32 _ipCamsMaxCount;

        private readonly Int32 _ipCamsCount;


        /// <summary>
        /// Called with this dialog, the number of cameras to add, channels to use, first slot,
        /// login, password and IP text.
        /// </summary>
        private readonly Action<DahuaEncoderSetupDialog,int, int, int, string, string, string> _addEncoder;

        private IContainer components;
        private Label TextLabel;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Button CloseButton;
        public Button AddEncoderButton;
        private TextBox IPTextBox;
        private TextBox loginTextBox;
        private TextBox PasswordTextBox;
        public Label resumeLabel;

        /// <summary>
        /// Диалог
        /// </summary>
        /// <param name="parametres">параметры диалога: метод addEncoder, камеры сервера, максимальное число IP-камер в сервере,
        /// индекс первого номера камеры в списке ip камер сервера для объединения, IP, логин и пароль энкодера</param>
        public DahuaEncoderSetupDialog(ServiceTypes.DahuaEncoderSetupDialogParams<DahuaEncoderSetupDialog> parametres)
        {
            InitializeComponent();
            _addEncoder = parametres.AddEncoder;
            _cameras = parametres.Cameras.ToList();
            _ipCamsCount = _cameras.Count;
            _ipCamsMaxCount = parametres.IpCamsMaxCount;
            _firstChannelNumber = parametres.FirstChannelNumber;
            IPTextBox.Text = parametres.IpAddress;
            loginTextBox.Text = parametres.Login;
            PasswordTextBox.Text = parametres.Password;
            AddEncoderButton.Enabled = true;

            ChannelsCountSetup();
        }

        /// <summary>
        /// Подсчитать используемые каналы и показать
        /// </summary>
        private void ChannelsCountSetup()
        {
            // изначально каналов 16
            int channelsCount = ChannelsCount;
            bool needReboot = false;
            bool encoderCamsExceedsLimit = false;
            // Starts at 16 and is cut when the range would pass the last slot. With a maximum of
            // 32 and first slot 24, 16 + 24 = 40 exceeds 31, so 31 - 24 + 1 = 8 channels are used,
            // covering slots 24 to 31.
            _channelsCountToBeUsed = channelsCount;
            // конец каналов, вышедших за границу камер сервера
            Int32 channelsUpperLimit = _ipCamsMaxCount - 1;
            // если предыдущая изначальная камера + конец каналов, вышедших за границу камер сервера больше конца каналов, вышедших за границу камер сервера
            if (channelsCount + _firstChannelNumber > channelsUpperLimit)
            {
                // то каналы вышли за границу
                encoderCamsExceedsLimit = true;
                // число используемых каналов = конец каналов, вышедших за границу камер сервера - предыдущая изначальная камера + 1
                _channelsCountToBeUsed = channelsUpperLimit - _firstChannelNumber + 1;
            }
            // Slots are added only when the channel range reaches past the existing cameras and
            // the server is still below its maximum.
            _countOfAddedCameras = 0;
            // если каналы энкодера выходят за число камер сервера и в сервер ещё можно добавить камеры,
            // то камеры будут добавлены, а сервер перезагружен
            if ((_firstChannelNumber + channelsCount > _ipCamsCount) && _ipCamsCount < _ipCamsMaxCount)
            {
                needReboot = true;
                // максимальное число IP-камер в сервере - кол-во IP-камер в сервере
                Int32 totalCamerasCountToBeAdded = _ipCamsMaxCount - _ipCamsCount;
                // With 20 existing cameras and a maximum of 32: if the range was cut, the whole
                // gap of 32 - 20 = 12 is added; otherwise only the overhang is added, so first
                // slot 10 gives 10 + 16 - 20 = 6.
                if (encoderCamsExceedsLimit)
                {
                    _countOfAddedCameras = totalCamerasCountToBeAdded;
                }
                else
                {
                    _countOfAddedCameras = _firstChannelNumber + channelsCount - _ipCamsCount;
                }
            }

            // если каналов больше, чем максимальное число IP-камер в сервере,
            // то используем разницу между этим числом и предыдущей изначальной камерой
            if (channelsCount + _firstChannelNumber > _ipCamsMaxCount)
            {
                // Fires only when 16 + first slot is strictly above the maximum, giving the same
                // maximum minus first slot. When 16 + first equals the maximum the count stays 16,
                // and the added count matches either way, because maximum - existing equals first
                // + 16 - existing.
                encoderCamsExceedsLimit = true;
                _channelsCountToBeUsed = _ipCamsMaxCount - _firstChannelNumber;
            }

            // выбираем склонение слова канал
            string kanal = "каналов";
            // Plural form: 1 gets "канал", 2 to 4 get "канала", and every other count, including
            // 16, gets "каналов".
            if (_channelsCountToBeUsed == 1)
            {
                kanal = "канал";
            }
            if ((_channelsCountToBeUsed >= 2) && (_channelsCountToBeUsed <= 4))
            {
                kanal = "канала";
            }
            // получаем человекочитаемую строчку
            string channelsText = string.Format("{0} {1}", _channelsCountToBeUsed, kanal);

            // The list covers only slots below the existing camera count, since higher slots are
            // new. First slot 10 with 20 cameras lists slots 10 to 19; first slot 24 gives an
            // empty list.
            string channelsForReplace = "";
            // для перезаписываемых каналов формируем список их названий
            for (int i = _firstChannelNumber; i < Math.Min((_firstChannelNumber + _channelsCountToBeUsed), _ipCamsCount); i++)
            {
                if (i != _firstChannelNumber)
                    channelsForReplace += ", ";
                channelsForReplace += _cameras[i];

            }
            
            resumeLabel.Text = @"Будет использовано " + channelsText + @" на видеосервере.";
            resumeLabel.Text += Environment.NewLine;
            resumeLabel.Text += "Будут перенастроены следующие каналы: " + channelsForReplace + ".";
            // The reboot line appears only when slots are being added.
            if (needReboot)
            {
                resumeLabel.Text += Environment.NewLine;
                resumeLabel.Text += string.Format("Сервер будет перезагружен, будет добавлено каналов: {0}", _countOfAddedCameras);
            }

            // The hint about starting from the last cameras is shown only when all 16 channels
            // fit.
            if (_channelsCountToBeUsed == channelsCount)
            {
                resumeLabel.Text += Environment.NewLine;
                resumeLabel.Text += "Если нужно использовать не все каналы энкодера, то подключение необходимо начинать с последних камер в соответствии с количеством подключаемых каналов";
            }

            AddEncoderButton.Enabled = true;
        }

        private void AddEncoderClick(object sender, EventArgs e)
        {
            IPAddress ipAddress;
            // Text that is not a valid IPv4 or IPv6 address stops here with a message, and the
            // callback is not called.
            if (!IPAddress.TryParse(IPTextBox.Text, out ipAddress))
            {
                System.Windows.MessageBox.Show(@"Укажите корректный IP");
                return;
            }

            _addEncoder?.Invoke(this,
                _countOfAddedCameras,
                _channelsCountToBeUsed,
                _firstChannelNumber, 
                loginTextBox.Text, 
                PasswordTextBox.Text, 
                IPTextBox.Text);
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            Закрыть();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            TextLabel = new Label();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            resumeLabel = new Label();
            AddEncoderButton = new Button();
            CloseButton = new Button();
            IPTextBox = new TextBox();
            loginTextBox = new TextBox();
            PasswordTextBox = new TextBox();
            SuspendLayout();
            // 
            // TextLabel
            // 
            TextLabel.AutoSize = true;
            TextLabel.BackColor = SystemColors.ControlLightLight;
            TextLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 204);
            TextLabel.Location = new Point(13, 14);
            TextLabel.Name = "TextLabel";
            TextLabel.Size = new Size(223, 13);
            TextLabel.TabIndex = 1;
            TextLabel.Text = "Подключение видеоэнкодера Dahua";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = SystemColors.ControlLightLight;
            label1.Location = new Point(13, 49);
            label1.Name = "label1";
            label1.Size = new Size(137, 13);
            label1.TabIndex = 4;
            label1.Text = "Кол-во каналов энкодера";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = SystemColors.ControlLightLight;
            label2.Location = new Point(253, 49);
            label2.Name = "label2";
            label2.Size = new Size(19, 13);
            label2.TabIndex = 5;
            label2.Text = "16";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(13, 72);
            label3.Name = "label3";
            label3.Size = new Size(17, 13);
            label3.TabIndex = 6;
            label3.Text = "IP";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(13, 94);
            label4.Name = "label4";
            label4.Size = new Size(38, 13);
            label4.TabIndex = 7;
            label4.Text = "Логин";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(13, 116);
            label5.Name = "label5";
            label5.Size = new Size(45, 13);
            label5.TabIndex = 8;
            label5.Text = "Пароль";
            // 
            // resumeLabel
            // 
            resumeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resumeLabel.Location = new Point(13, 147);
            resumeLabel.Name = "resumeLabel";
            resumeLabel.Size = new Size(324, 93);
            resumeLabel.TabIndex = 9;
            // 
            // AddEncoderButton
            // 
            AddEncoderButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AddEncoderButton.Enabled = false;
            AddEncoderButton.Location = new Point(106, 252);
            AddEncoderButton.Name = "AddEncoderButton";
            AddEncoderButton.Size = new Size(154, 23);
            AddEncoderButton.TabIndex = 10;
            AddEncoderButton.Text = "Добавить энкодер";
            AddEncoderButton.UseVisualStyleBackColor = true;
            AddEncoderButton.Click += AddEncoderClick;
            // 
            // CloseButton
            // 
            CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CloseButton.Location = new Point(266, 252);
            CloseButton.Name = "CloseButton";
            CloseButton.Size = new Size(75, 23);
            CloseButton.TabIndex = 11;
            CloseButton.Text = "Закрыть";
            CloseButton.UseVisualStyleBackColor = true;
            CloseButton.Click += CloseButtonClick;
            // 
            // IPTextBox
            // 
            IPTextBox.Location = new Point(253, 69);
            IPTextBox.Name = "IPTextBox";
            IPTextBox.Size = new Size(88, 20);
            IPTextBox.TabIndex = 12;
            // 
            // loginTextBox
            // 
            loginTextBox.Location = new Point(253, 91);
            loginTextBox.Name = "loginTextBox";
            loginTextBox.Size = new Size(88, 20);
            loginTextBox.TabIndex = 13;
            loginTextBox.Text = "admin";
            // 
            // PasswordTextBox
            // 
            PasswordTextBox.Location = new Point(253, 113);
            PasswordTextBox.Name = "PasswordTextBox";
            PasswordTextBox.Size = new Size(88, 20);
            PasswordTextBox.TabIndex = 14;
            // 
            // DahuaEncoderSetupDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLightLight;
            Controls.Add(PasswordTextBox);
            Controls.Add(loginTextBox);
            Controls.Add(IPTextBox);
            Controls.Add(CloseButton);
            Controls.Add(AddEncoderButton);
            Controls.Add(resumeLabel);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(TextLabel);
            Name = "DahuaEncoderSetupDialog";
            ((Control)this).Size = new Size(351, 278);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
