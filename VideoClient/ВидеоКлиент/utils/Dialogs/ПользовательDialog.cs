/*
 * A panel dialog for adding or editing a user. It holds the name, the password with its
 * confirmation, an access level from 1 to 101, a traffic limit in Mbit/s exposed in bytes, and a
 * network adapter restriction. The caller fills it through the public properties. Save checks the
 * name and then the password, sets dialogResult to OK and calls Закрыть; Отмена and X only close.
 * Each failed check logs an error event through logSystem and moves focus back to the bad box. The
 * confirmation box starts disabled and is enabled by any change to the password text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using commonUtils;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
    public class ПользовательDialog : ДиалогBase
    {
        /// <summary>
        /// Decimal megabit: 1,000,000 bits / 8 = 125000 bytes per second for each Mbit/s.
        /// </summary>
        private const int MBitsToBytes = 125000;

        public TextBox Подтверждение;
        private Label label2;
        private Label label3;
        private Label label1;
        public TextBox Пароль;
        private Button button_Сохранить;
        private Button button_Отмена;
        public TextBox имя;
        private Label label5;
        public NumericUpDown УровеньДоступа;
        private GroupBox groupBox1;
        private Label label_Text;
        private Panel panel_Подложка;
        private Button button_X;
        /// <summary>
        /// Set once in the constructor; only while it is true does проверкаПароляИПодтверждения
        /// reject an empty password.
        /// </summary>
        private bool Добавление;
        private Label label_tx_limit;
        private NumericUpDown numericUpDown_Tx_Limit;
        private ComboBox comboBox_NetworkAdapterRestriction;
        private Label label4;
        /// <summary>
        /// Receives every validation failure as an error event.
        /// </summary>
        private ILogSystem logSystem;

        public Int32 TxLimit
        {
            // 125000 bytes per Mbit/s: 2.5 in the spinner reads back as 312500; the cast truncates
            // any fraction of a byte.
            get { return (Int32)(numericUpDown_Tx_Limit.Value * MBitsToBytes); }
            // Division by the same factor restores the spinner value; a value above Maximum (1000,
            // i.e. 125000000) makes NumericUpDown throw.
            set { numericUpDown_Tx_Limit.Value = (Decimal)value / MBitsToBytes; }    
        }
        
        public Boolean TxLimitEnabled
        {
            get { return numericUpDown_Tx_Limit.Enabled; }
            set { numericUpDown_Tx_Limit.Enabled = value; }
        }

        /// <summary>
        /// One assignment hides or shows both the spinner and its label.
        /// </summary>
        public Boolean TxLimitVisible
        {
            get { return numericUpDown_Tx_Limit.Visible; }
            set { numericUpDown_Tx_Limit.Visible = label_tx_limit.Visible = value; }
        }

        /// <summary>
        /// Reads and writes the caption label inside the panel, not a window title.
        /// </summary>
        public String Text
        {
            get { return label_Text.Text; }
            set { label_Text.Text = value; }
        }
        public String Имя
        {
            get { return имя.Text; }
            set
            {
                // The password handler is detached while the name is set, so filling the form does
                // not enable the confirmation box by itself.
                EventHandler onThat = Пароль_TextChanged;
                Пароль.TextChanged -= onThat;

                имя.Text = value;

                Пароль.TextChanged += onThat;

                // The guest account gets a fixed name, password and access level; nothing here
                // enables them again.
                if (Имя.Equals("guest"))
                {
                    имя.Enabled = false;
                    Пароль.Enabled = false;
                    Подтверждение.Enabled = false;
                    УровеньДоступа.Enabled = false;
                }
            }
        }

        public bool имяEnabled
        {
            get { return имя.Enabled; }
            set { имя.Enabled = value; }
        }

        public Boolean ПарольEnabled
        {
            get { return Пароль.Enabled; }
            set { Пароль.Enabled = value; }
        }

        public Boolean ПодтверждениеEnabled
        {
            get { return Подтверждение.Enabled; }
            set { Подтверждение.Enabled = value; }
        }

        public bool УровеньДоступаEnabled
        {
            get { return УровеньДоступа.Enabled; }
            set { УровеньДоступа.Enabled = value; }
        }

        /// <summary>
        /// Write-only; true disables the restriction combo box and false enables it.
        /// </summary>
        public Boolean DisableNetworkAdaptersRestriction
        {
            set { comboBox_NetworkAdapterRestriction.Enabled = !value; }
        }

        public NetworkAdaptersRestriction NetworkAdaptersRestriction
        {
            get
            {
                // With no selection the restriction falls back to None, so a getter call before
                // any choice does not cast -1.
                if (comboBox_NetworkAdapterRestriction.SelectedIndex < 0)
                    return utils.NetworkAdaptersRestriction.None;
                else
                    return (NetworkAdaptersRestriction) comboBox_NetworkAdapterRestriction.SelectedIndex;
            }
            // Index and enum value are taken as equal, which holds while the list is filled in
            // Enum.GetValues order and values run 0, 1, 2 without gaps.
            set { comboBox_NetworkAdapterRestriction.SelectedIndex = (Int32)value; }
        }

        /// <summary>
        /// The flag and log are stored before InitializeComponent, and the Maximum and combo items
        /// are set after it, because the controls exist only once it has run.
        /// </summary>
        public ПользовательDialog(bool добавление, ILogSystem logSystem)
        {
            this.logSystem = logSystem;
            Добавление = добавление;
            InitializeComponent();

            // Cap of 1000 Mbit/s keeps TxLimit (1000 * 125000 = 125000000) inside Int32.
            numericUpDown_Tx_Limit.Maximum = 1000;
            // Each item is the description text of one enum value, in Enum.GetValues order; the
            // NetworkAdaptersRestriction property maps the selected index back to a value. Nothing
            // is selected at first.
            comboBox_NetworkAdapterRestriction.Items.AddRange(
                ((NetworkAdaptersRestriction[])Enum.GetValues(typeof(NetworkAdaptersRestriction)))
                .Select(item => commonUtils.Utils.GetEnumDescription(item))
                .ToArray());
        }

        /// <summary>
        /// Builds the control tree: every input sits in groupBox1 inside panel_Подложка, which
        /// fills the dialog. Подтверждение starts disabled. The access level runs from 1 to 101 and
        /// starts at 1. The traffic spinner shows one decimal place and steps by 0.1. Отмена and X
        /// share one Click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.Подтверждение = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.имя = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Пароль = new System.Windows.Forms.TextBox();
            this.button_Сохранить = new System.Windows.Forms.Button();
            this.button_Отмена = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.УровеньДоступа = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox_NetworkAdapterRestriction = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDown_Tx_Limit = new System.Windows.Forms.NumericUpDown();
            this.label_tx_limit = new System.Windows.Forms.Label();
            this.label_Text = new System.Windows.Forms.Label();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.button_X = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.УровеньДоступа)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Tx_Limit)).BeginInit();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // Подтверждение
            // 
            this.Подтверждение.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Подтверждение.Enabled = false;
            this.Подтверждение.Location = new System.Drawing.Point(133, 88);
            this.Подтверждение.Name = "Подтверждение";
            this.Подтверждение.PasswordChar = '*';
            this.Подтверждение.Size = new System.Drawing.Size(153, 20);
            this.Подтверждение.TabIndex = 2;
            this.Подтверждение.Validating += new System.ComponentModel.CancelEventHandler(this.Подтверждение_Validating);
            // 
            // label2
            // 
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(8, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 20;
            this.label2.Text = "Подтверждение";
            // 
            // имя
            // 
            this.имя.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.имя.Location = new System.Drawing.Point(133, 24);
            this.имя.Name = "имя";
            this.имя.Size = new System.Drawing.Size(153, 20);
            this.имя.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(8, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 16);
            this.label3.TabIndex = 18;
            this.label3.Text = "Имя";
            // 
            // label1
            // 
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(8, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 17;
            this.label1.Text = "Пароль";
            // 
            // Пароль
            // 
            this.Пароль.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Пароль.Location = new System.Drawing.Point(133, 56);
            this.Пароль.Name = "Пароль";
            this.Пароль.PasswordChar = '*';
            this.Пароль.Size = new System.Drawing.Size(153, 20);
            this.Пароль.TabIndex = 1;
            this.Пароль.TextChanged += new System.EventHandler(this.Пароль_TextChanged);
            // 
            // button_Сохранить
            // 
            this.button_Сохранить.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Сохранить.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Сохранить.Location = new System.Drawing.Point(151, 269);
            this.button_Сохранить.Name = "button_Сохранить";
            this.button_Сохранить.Size = new System.Drawing.Size(75, 23);
            this.button_Сохранить.TabIndex = 4;
            this.button_Сохранить.Text = "Сохранить";
            this.button_Сохранить.Click += new System.EventHandler(this.button_Сохранить_Click);
            // 
            // button_Отмена
            // 
            this.button_Отмена.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Отмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Отмена.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Отмена.Location = new System.Drawing.Point(231, 269);
            this.button_Отмена.Name = "button_Отмена";
            this.button_Отмена.Size = new System.Drawing.Size(75, 23);
            this.button_Отмена.TabIndex = 5;
            this.button_Отмена.Text = "Отмена";
            this.button_Отмена.Click += new System.EventHandler(this.button_Отмена_Click);
            // 
            // label5
            // 
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(8, 124);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 16);
            this.label5.TabIndex = 25;
            this.label5.Text = "Уровень доступа";
            // 
            // УровеньДоступа
            // 
            this.УровеньДоступа.Location = new System.Drawing.Point(134, 120);
            this.УровеньДоступа.Maximum = new decimal(new int[] {
            101,
            0,
            0,
            0});
            this.УровеньДоступа.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.УровеньДоступа.Name = "УровеньДоступа";
            this.УровеньДоступа.Size = new System.Drawing.Size(64, 20);
            this.УровеньДоступа.TabIndex = 26;
            this.УровеньДоступа.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.УровеньДоступа.Validating += new System.ComponentModel.CancelEventHandler(this.УровеньДоступа_Validating);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.comboBox_NetworkAdapterRestriction);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.numericUpDown_Tx_Limit);
            this.groupBox1.Controls.Add(this.label_tx_limit);
            this.groupBox1.Controls.Add(this.Подтверждение);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.Пароль);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.УровеньДоступа);
            this.groupBox1.Controls.Add(this.имя);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(6, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(294, 223);
            this.groupBox1.TabIndex = 27;
            this.groupBox1.TabStop = false;
            // 
            // comboBox_NetworkAdapterRestriction
            // 
            this.comboBox_NetworkAdapterRestriction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_NetworkAdapterRestriction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_NetworkAdapterRestriction.FormattingEnabled = true;
            this.comboBox_NetworkAdapterRestriction.Location = new System.Drawing.Point(134, 186);
            this.comboBox_NetworkAdapterRestriction.Name = "comboBox_NetworkAdapterRestriction";
            this.comboBox_NetworkAdapterRestriction.Size = new System.Drawing.Size(152, 21);
            this.comboBox_NetworkAdapterRestriction.TabIndex = 30;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 186);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(115, 23);
            this.label4.TabIndex = 29;
            this.label4.Text = "Сетевой интерфейс";
            // 
            // numericUpDown_Tx_Limit
            // 
            this.numericUpDown_Tx_Limit.DecimalPlaces = 1;
            this.numericUpDown_Tx_Limit.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown_Tx_Limit.Location = new System.Drawing.Point(133, 152);
            this.numericUpDown_Tx_Limit.Name = "numericUpDown_Tx_Limit";
            this.numericUpDown_Tx_Limit.Size = new System.Drawing.Size(64, 20);
            this.numericUpDown_Tx_Limit.TabIndex = 28;
            // 
            // label_tx_limit
            // 
            this.label_tx_limit.Location = new System.Drawing.Point(8, 154);
            this.label_tx_limit.Name = "label_tx_limit";
            this.label_tx_limit.Size = new System.Drawing.Size(259, 23);
            this.label_tx_limit.TabIndex = 27;
            this.label_tx_limit.Text = "Ограничение трафика                          Мбит/сек.";
            // 
            // label_Text
            // 
            this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Text.Location = new System.Drawing.Point(6, 8);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(280, 28);
            this.label_Text.TabIndex = 28;
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Controls.Add(this.button_Сохранить);
            this.panel_Подложка.Controls.Add(this.button_Отмена);
            this.panel_Подложка.Controls.Add(this.groupBox1);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(314, 301);
            this.panel_Подложка.TabIndex = 29;
            // 
            // button_X
            // 
            this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_X.Location = new System.Drawing.Point(290, 0);
            this.button_X.Name = "button_X";
            this.button_X.Size = new System.Drawing.Size(16, 16);
            this.button_X.TabIndex = 29;
            this.button_X.Text = "X";
            this.button_X.Click += new System.EventHandler(this.button_Отмена_Click);
            // 
            // ПользовательDialog
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel_Подложка);
            this.Name = "ПользовательDialog";
            this.Size = new System.Drawing.Size(314, 301);
            ((System.ComponentModel.ISupportInitialize)(this.УровеньДоступа)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Tx_Limit)).EndInit();
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Returns true when the password passes. It is called both from the confirmation box's
        /// Validating event and from Save. Either failure puts focus on Пароль, not on the
        /// confirmation box.
        /// </summary>
        bool проверкаПароляИПодтверждения()
        {
            // An empty password is refused only when adding; when editing it is accepted.
            if (Добавление && Пароль.Text.Trim() == string.Empty)
            {
                String Событие = "Пароль не может быть пустым или состоять только из пробелов.";
                logSystem.log_добавитьСобытие(new Событие(Событие, ТипСобытияEnum.Ошибка));
                Пароль.Focus();
                return false;
            }
            // The confirmation is compared only once the password has been typed in, which enables
            // the box; an untouched password skips the check.
            if (Подтверждение.Enabled
                && Подтверждение.Text != Пароль.Text)
            {
                String Событие = "Строки \"Пароль\" и \"Подтверждение\" не совпадают.";
                logSystem.log_добавитьСобытие(new Событие(Событие, ТипСобытияEnum.Ошибка));
                Пароль.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whitespace only counts as empty: "   " is logged as an error and focus goes to the name
        /// box.
        /// </summary>
        bool проверкаИмени()
        {
            if (имя.Text.Trim() == string.Empty)
            {
                String Событие = "Имя не может быть пустым или состоять только из пробелов.";
                logSystem.log_добавитьСобытие(new Событие(Событие, ТипСобытияEnum.Ошибка));
                имя.Focus();
                return false;
            }
            return true;
        }


        /// <summary>
        /// The result is ignored and e.Cancel is left false, so focus can still leave after a
        /// mismatch; the check only logs it and focuses Пароль.
        /// </summary>
        private void Подтверждение_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            проверкаПароляИПодтверждения();
        }

        private void button_Сохранить_Click(object sender, EventArgs e)
        {
            // While the confirmation box has focus, its Validating check runs as focus leaves and
            // the save is not done on this click.
            if (Подтверждение.Focused)
                return;

            // The && stops at the first failure. With an empty name and a mismatched password,
            // only the name error is logged on that click.
            if (проверкаИмени() && проверкаПароляИПодтверждения())
            {
                // Set before Закрыть so the caller can read the outcome once the panel is closed.
                dialogResult = DialogResult.OK;
                Закрыть();
            }
        }

        /// <summary>
        /// Any edit, even clearing the box, enables the confirmation box; nothing in this class
        /// disables it again.
        /// </summary>
        private void Пароль_TextChanged(object sender, EventArgs e)
        {
            Подтверждение.Enabled = true;
        }

        /// <summary>
        /// Shared by Отмена and X; no dialogResult is assigned here.
        /// </summary>
        private void button_Отмена_Click(object sender, EventArgs e)
        {
            Закрыть();
        }

        private void УровеньДоступа_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Text typed past the Minimum/Maximum range differs from Value; it is reset to Value
            // and focus is held so the user sees the corrected number.
            if (УровеньДоступа.Text != УровеньДоступа.Value.ToString())
            {
                УровеньДоступа.Text = УровеньДоступа.Value.ToString();
                e.Cancel = true;
            }
        }
    }
}
