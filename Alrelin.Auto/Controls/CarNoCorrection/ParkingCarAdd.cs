/*
 * A modal dialog for entering or editing a parked car's registration number, region, entry channel
 * and entry time. The add constructor lists only the channels the user may add to and preselects
 * the one remembered from an earlier OK. The edit constructor splits a stored "number|region"
 * string into the two boxes and locks the channel and time. Key and text handlers filter input and
 * move focus between the number and region boxes. On OK the joined number is validated, checked
 * for uniqueness through the supplied callback and checked against the current time before
 * DialogResult is set; the caller then reads CarInfo and ChannelName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mirivio.Extentions.Configuration;

namespace Alrelin.Auto.Controls.CarNoCorrection
{
    public class ParkingCarAdd : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance: the next add dialog preselects the channel
        /// picked at the last OK while the combo box was enabled.
        /// </summary>
        private static int _s_LastChannelIndex;

        /// <summary>
        /// Must return true when the given (lower-cased) number is not yet in the list.
        /// </summary>
        public delegate bool IsCarNoUniqueHandler(string carNo);

        private readonly Alrelin.AppFramework.BaseControls.DateTimeControl _control;
        public IsCarNoUniqueHandler _Callback;
        /// <summary>
        /// Null in add mode; in edit mode it holds the original string, so OK skips the uniqueness
        /// check while the number equals it.
        /// </summary>
        private string _oldCarNo;
        private IServerConfig _config;

        public ParkingCarAdd(IsCarNoUniqueHandler Callback)
        {
            InitializeComponent();

            _config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;

            _control = new Alrelin.AppFramework.BaseControls.DateTimeControl(DateTime.MinValue, DateTime.MaxValue, true, true);
            _control.SetTime(DateTime.Now);
            panel1.Controls.Add(_control);

            string[] channels = BL.BD.Requests.ChannelsRequester.AllChannelNames();
            // Items follow the filtered order, not channel numbers: if only channels 1 and 3 are
            // allowed, they become items 0 and 1.
            for (int i = 0; i < _config.MaxChannelCount; ++i)
                if (BL.BD.AuthUserHelper.Instance.UserRights.ParkingAddEnabled(i))
                    comboBoxChannels.Items.Add(channels[i]);
            // Falls back to the first item when the remembered position is past the end of this
            // user's list.
            if (_s_LastChannelIndex < comboBoxChannels.Items.Count)
                comboBoxChannels.SelectedIndex = _s_LastChannelIndex;
            else
                comboBoxChannels.SelectedIndex = 0;

            _Callback = Callback;
            _oldCarNo = null;
        }

        public ParkingCarAdd(string carNo, DateTime time, string channel, IsCarNoUniqueHandler Callback)
        {
            InitializeComponent();

            _control = new Alrelin.AppFramework.BaseControls.DateTimeControl(DateTime.MinValue, DateTime.MaxValue, true, true);
            _control.SetTime(time);
            panel1.Controls.Add(_control);

            string[] channels = BL.BD.Requests.ChannelsRequester.AllChannelNames();
            comboBoxChannels.Items.AddRange(channels);
            // With items loaded and DropDownList style, assigning Text selects the item with that
            // name.
            comboBoxChannels.Text = channel;
            comboBoxChannels.Enabled = false;
            // Disabling the panel also makes buttonOK_Click skip the future-time check.
            panel1.Enabled = false;

            // Splits at the first '|': "A123BC|77" gives "A123BC" and "77"; with no '|' the whole
            // string goes to the number box and the region keeps its designer text.
            int index = carNo.IndexOf('|');
            if (index == -1) textBoxCarNo.Text = carNo;
            else
            {
                textBoxCarNo.Text = carNo.Substring(0, index);
                textBoxRegion.Text = carNo.Substring(index + 1);
            }

            Text = "Редактирование номера";

            _Callback = Callback;
            _oldCarNo = carNo;
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows
        private void InitializeComponent()
        {
            this.textBoxCarNo = new System.Windows.Forms.TextBox();
            this.textBoxRegion = new System.Windows.Forms.TextBox();
            this.comboBoxChannels = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxCarNo
            // 
            this.textBoxCarNo.Location = new System.Drawing.Point(16, 24);
            this.textBoxCarNo.MaxLength = 8;
            this.textBoxCarNo.Name = "textBoxCarNo";
            this.textBoxCarNo.Size = new System.Drawing.Size(80, 20);
            this.textBoxCarNo.TabIndex = 0;
            this.textBoxCarNo.Text = "******";
            this.textBoxCarNo.KeyDown += textBoxCarNo_KeyDown;
            this.textBoxCarNo.KeyPress += textBoxCarNo_KeyPress;
            this.textBoxCarNo.TextChanged += textBoxCarNo_TextChanged;
            // 
            // textBoxRegion
            // 
            this.textBoxRegion.Location = new System.Drawing.Point(104, 24);
            this.textBoxRegion.MaxLength = 3;
            this.textBoxRegion.Name = "textBoxRegion";
            this.textBoxRegion.Size = new System.Drawing.Size(40, 20);
            this.textBoxRegion.TabIndex = 1;
            this.textBoxRegion.Text = "**";
            this.textBoxRegion.KeyDown += textBoxRegion_KeyDown;
            this.textBoxRegion.KeyPress += textBoxRegion_KeyPress;
            // 
            // comboBoxChannels
            // 
            this.comboBoxChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxChannels.Location = new System.Drawing.Point(16, 72);
            this.comboBoxChannels.Name = "comboBoxChannels";
            this.comboBoxChannels.Size = new System.Drawing.Size(128, 21);
            this.comboBoxChannels.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(16, 120);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(144, 56);
            this.panel1.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(32, 192);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(112, 192);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Отмена";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Регистрационный номер";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Канал въезда";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 16);
            this.label3.TabIndex = 8;
            this.label3.Text = "Время въезда";
            // 
            // ParkingCarAdd
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(194, 223);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.comboBoxChannels);
            this.Controls.Add(this.textBoxRegion);
            this.Controls.Add(this.textBoxCarNo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParkingCarAdd";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Добавление автомобиля";
            this.ResumeLayout(false);
        }

        #endregion
        #endregion

        private TextBox textBoxCarNo;
        private TextBox textBoxRegion;
        private ComboBox comboBoxChannels;
        private Panel panel1;
        private Button buttonOK;
        private Button buttonCancel;

        private Label label1;
        private Label label2;
        private Label label3;

        /// <summary>
        /// Always inserts '|', even when the region is empty: "A123BC" and "" give "A123BC|".
        /// </summary>
        public string GetCarno()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(textBoxCarNo.Text);
            sb.Append('|');
            sb.Append(textBoxRegion.Text);
            return sb.ToString();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string carNo = GetCarno();

            // Only add mode records the channel, because edit mode disables the combo box.
            if (comboBoxChannels.Enabled)
                _s_LastChannelIndex = comboBoxChannels.SelectedIndex;

            if (!BL.BD.CarDescription.IsNumberCorrect(carNo))
            {
                MessageBox.Show("Автомобильный номер указан неверно", Alrelin.AppFramework.App.Name,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The callback is called only for a new or changed number, and it receives the number
            // in lower case.
            if (_oldCarNo != carNo && !_Callback(carNo.ToLower()))
            {
                MessageBox.Show("Указанный номер уже находится в списке", Alrelin.AppFramework.App.Name,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (panel1.Enabled && _control.GetTime() > DateTime.Now)
            {
                MessageBox.Show("Указанный момент времени еще не наступил", Alrelin.AppFramework.App.Name,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Setting DialogResult closes the modal form; each earlier return leaves the dialog
            // open for correction.
            DialogResult = DialogResult.OK;
        }

        public Alrelin.BL.BD.Requests.ParkingRequester.CarInfo CarInfo
        {
            get
            {
                // The channel passed is the combo box SelectedIndex; the other numeric arguments
                // are fixed zeros.
                return new BL.BD.Requests.ParkingRequester.CarInfo(0, 0, GetCarno(), _control.GetTime(),
                    comboBoxChannels.SelectedIndex, 0, BL.BD.Access.ДоступРазрешен); 
            }
        }

        public string ChannelName
        {
            get { return comboBoxChannels.Text; }
        }

        private void textBoxCarNo_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The character is upper-cased before the check, so lower-case letters pass;
            // textBoxCarNo_TextChanged then upper-cases the text.
            if (!BL.BaseControls.TextBoxCarChecker.CheckSymbol(char.ToUpper(e.KeyChar)))
            {
                Alrelin.BL.WinApi.Beeper.Beep();
                e.Handled = true;
            }
        }

        private void textBoxRegion_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 8 is Backspace and 27 is Esc; these and Enter pass along with digits.
            if (!char.IsDigit(e.KeyChar) &&
                e.KeyChar != 8 && e.KeyChar != (char)Keys.Enter && e.KeyChar != 27 /*Esc*/)
            {
                // When the whole non-empty region is selected, a rejected key clears the box and
                // returns without setting Handled or beeping.
                if (textBoxRegion.SelectedText == textBoxRegion.Text && textBoxRegion.Text != "")
                {
                    textBoxRegion.Text = "";
                    return;
                }

                Alrelin.BL.WinApi.Beeper.Beep();
                e.Handled = true;
            }
        }

        private void textBoxCarNo_TextChanged(object sender, EventArgs e)
        {
            // Re-invokes itself on the control's UI thread when raised from another thread.
            if (textBoxCarNo.InvokeRequired)
            {
                EventHandler d = new EventHandler(textBoxCarNo_TextChanged);
                Invoke(d, new object[] { sender, e });
                return;
            }

            // The caret position is saved because assigning Text moves it.
            int tx = textBoxCarNo.SelectionStart;
            string t = BL.BD.Requests.DBRequester.DataBaseStrToStr(textBoxCarNo.Text.ToUpper());
            // Text is assigned only when normalisation changed it; that assignment raises
            // TextChanged again, which then finds equal text and stops.
            if (textBoxCarNo.Text != t)
            {
                textBoxCarNo.Text = t;
                if (tx != -1) textBoxCarNo.SelectionStart = tx;
                textBoxCarNo.Focus();
            }
        }

        private void textBoxCarNo_KeyDown(object sender, KeyEventArgs e)
        {
            Keys k = e.KeyData;
            if (k == Keys.Enter)
            {
                // Enter with fewer than 5 number characters or fewer than 2 region digits beeps;
                // if only the region is short, focus also moves to it.
                if (textBoxCarNo.TextLength < 5 || textBoxRegion.TextLength < 2)
                {
                    if (textBoxCarNo.TextLength >= 5)
                    {
                        textBoxRegion.Focus();
                        textBoxRegion.SelectAll();
                    }
                    Alrelin.BL.WinApi.Beeper.Beep();
                }
            }
            else if (k == Keys.Right)
            {
                // Right arrow at the end of the number jumps into the region with its text
                // selected.
                if (textBoxCarNo.SelectionStart == textBoxCarNo.TextLength)
                {
                    textBoxRegion.Focus();
                    textBoxRegion.SelectAll();
                }
            }
        }

        private void textBoxRegion_KeyDown(object sender, KeyEventArgs e)
        {
            Keys k = e.KeyData;
            if (k == Keys.Enter)
            {
                if (textBoxCarNo.TextLength < 5 || textBoxRegion.TextLength < 2)
                {
                    // Mirror of the number box: if only the number is short, focus returns to it.
                    if (textBoxRegion.TextLength >= 2)
                    {
                        textBoxCarNo.Focus();
                        textBoxCarNo.SelectAll();
                    }
                    Alrelin.BL.WinApi.Beeper.Beep();
                }
            }
            else if (k == Keys.Left)
            {
                // Left arrow at the start of the region jumps back to the number with its text
                // selected.
                if (textBoxRegion.SelectionStart == 0)
                {
                    textBoxCarNo.Focus();
                    textBoxCarNo.SelectAll();
                }
            }
        }
    }
}
