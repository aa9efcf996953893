/*
 * A base panel dialog for rebuilding a storage's description. It shows the storage folder, an
 * optional date interval, and a choice between overwriting and appending. Build gets a mechanism
 * from the subclass factory method and runs it on the calling thread with the chosen dates and
 * mode. It then refreshes the storage and closes. ПостроитьОписаниеХранилищаДиалог supplies the
 * storage mechanism, and its static Вызвать shows the dialog as a side dialog.
 */
using System;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика.ПодключениеВинта;
using Domination.Net;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Base dialog for rebuilding a storage description; subclasses pick the mechanism that does
    /// the scan.
    /// </summary>
    public abstract class ПостроитьОписаниеДиалог : ДиалогBase
    {
        private Panel panel_Подложка;
        private Button button_X;
        private Label label_Text;
        private Label label_С;
        private RadioButton radioButton_Добавить;
        private RadioButton radioButton_Перезаписать;
        private GroupBox groupBox_ИнтервалСканирования;
        private Button button_Построить;
        private Label label_Путь;
        private DateTimePicker dateTimePicker_Начало;
        private DateTimePicker dateTimePicker_Конец;
        private CheckBox checkBox_Интервал;
        private Label label_По;
        /// <summary>
        /// Protected so subclasses and their mechanisms can use the storage, log and manager given
        /// to the constructor.
        /// </summary>
        protected Хранилище хранилище;
        protected ILogSystem logSystem;
        protected IДиалогManager диалогManager;

        private void InitializeComponent()
        {
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.checkBox_Интервал = new System.Windows.Forms.CheckBox();
            this.label_Путь = new System.Windows.Forms.Label();
            this.radioButton_Добавить = new System.Windows.Forms.RadioButton();
            this.radioButton_Перезаписать = new System.Windows.Forms.RadioButton();
            this.button_X = new System.Windows.Forms.Button();
            this.label_Text = new System.Windows.Forms.Label();
            this.groupBox_ИнтервалСканирования = new System.Windows.Forms.GroupBox();
            this.label_По = new System.Windows.Forms.Label();
            this.label_С = new System.Windows.Forms.Label();
            this.dateTimePicker_Начало = new System.Windows.Forms.DateTimePicker();
            this.dateTimePicker_Конец = new System.Windows.Forms.DateTimePicker();
            this.button_Построить = new System.Windows.Forms.Button();
            this.panel_Подложка.SuspendLayout();
            this.groupBox_ИнтервалСканирования.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.checkBox_Интервал);
            this.panel_Подложка.Controls.Add(this.label_Путь);
            this.panel_Подложка.Controls.Add(this.radioButton_Добавить);
            this.panel_Подложка.Controls.Add(this.radioButton_Перезаписать);
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Controls.Add(this.groupBox_ИнтервалСканирования);
            this.panel_Подложка.Controls.Add(this.button_Построить);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(272, 224);
            this.panel_Подложка.TabIndex = 16;
            // 
            // checkBox_Интервал
            // 
            this.checkBox_Интервал.Location = new System.Drawing.Point(24, 72);
            this.checkBox_Интервал.Name = "checkBox_Интервал";
            this.checkBox_Интервал.Size = new System.Drawing.Size(208, 16);
            this.checkBox_Интервал.TabIndex = 28;
            this.checkBox_Интервал.Text = "Ограничить просмотр интервалом";
            this.checkBox_Интервал.CheckedChanged += new System.EventHandler(this.checkBox_Интервал_CheckedChanged);
            // 
            // label_Путь
            // 
            this.label_Путь.Location = new System.Drawing.Point(8, 24);
            this.label_Путь.Name = "label_Путь";
            this.label_Путь.Size = new System.Drawing.Size(240, 40);
            this.label_Путь.TabIndex = 27;
            // 
            // radioButton_Добавить
            // 
            this.radioButton_Добавить.Checked = true;
            this.radioButton_Добавить.Location = new System.Drawing.Point(16, 160);
            this.radioButton_Добавить.Name = "radioButton_Добавить";
            this.radioButton_Добавить.Size = new System.Drawing.Size(248, 24);
            this.radioButton_Добавить.TabIndex = 26;
            this.radioButton_Добавить.TabStop = true;
            this.radioButton_Добавить.Text = "Добавить к существующему описанию";
            // 
            // radioButton_Перезаписать
            // 
            this.radioButton_Перезаписать.Location = new System.Drawing.Point(16, 136);
            this.radioButton_Перезаписать.Name = "radioButton_Перезаписать";
            this.radioButton_Перезаписать.Size = new System.Drawing.Size(248, 24);
            this.radioButton_Перезаписать.TabIndex = 25;
            this.radioButton_Перезаписать.Text = "Перезаписать существующее описание";
            // 
            // button_X
            // 
            this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_X.Location = new System.Drawing.Point(252, 0);
            this.button_X.Name = "button_X";
            this.button_X.Size = new System.Drawing.Size(16, 16);
            this.button_X.TabIndex = 14;
            this.button_X.Text = "X";
            this.button_X.Click += new System.EventHandler(this.button_X_Click);
            // 
            // label_Text
            // 
            this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Text.Location = new System.Drawing.Point(8, 8);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(240, 16);
            this.label_Text.TabIndex = 13;
            this.label_Text.Text = "Построение описания для";
            // 
            // groupBox_ИнтервалСканирования
            // 
            this.groupBox_ИнтервалСканирования.Controls.Add(this.label_По);
            this.groupBox_ИнтервалСканирования.Controls.Add(this.label_С);
            this.groupBox_ИнтервалСканирования.Controls.Add(this.dateTimePicker_Начало);
            this.groupBox_ИнтервалСканирования.Controls.Add(this.dateTimePicker_Конец);
            this.groupBox_ИнтервалСканирования.Enabled = false;
            this.groupBox_ИнтервалСканирования.Location = new System.Drawing.Point(8, 72);
            this.groupBox_ИнтервалСканирования.Name = "groupBox_ИнтервалСканирования";
            this.groupBox_ИнтервалСканирования.Size = new System.Drawing.Size(256, 56);
            this.groupBox_ИнтервалСканирования.TabIndex = 23;
            this.groupBox_ИнтервалСканирования.TabStop = false;
            this.groupBox_ИнтервалСканирования.Text = "             _";
            // 
            // label_По
            // 
            this.label_По.Location = new System.Drawing.Point(136, 28);
            this.label_По.Name = "label_По";
            this.label_По.Size = new System.Drawing.Size(24, 16);
            this.label_По.TabIndex = 22;
            this.label_По.Text = "по";
            // 
            // label_С
            // 
            this.label_С.Location = new System.Drawing.Point(16, 28);
            this.label_С.Name = "label_С";
            this.label_С.Size = new System.Drawing.Size(16, 16);
            this.label_С.TabIndex = 21;
            this.label_С.Text = "С";
            // 
            // dateTimePicker_Начало
            // 
            this.dateTimePicker_Начало.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker_Начало.Location = new System.Drawing.Point(40, 24);
            this.dateTimePicker_Начало.Name = "dateTimePicker_Начало";
            this.dateTimePicker_Начало.Size = new System.Drawing.Size(88, 20);
            this.dateTimePicker_Начало.TabIndex = 20;
            // 
            // dateTimePicker_Конец
            // 
            this.dateTimePicker_Конец.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker_Конец.Location = new System.Drawing.Point(160, 24);
            this.dateTimePicker_Конец.Name = "dateTimePicker_Конец";
            this.dateTimePicker_Конец.Size = new System.Drawing.Size(88, 20);
            this.dateTimePicker_Конец.TabIndex = 21;
            // 
            // button_Построить
            // 
            this.button_Построить.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Построить.Location = new System.Drawing.Point(6, 192);
            this.button_Построить.Name = "button_Построить";
            this.button_Построить.Size = new System.Drawing.Size(256, 23);
            this.button_Построить.TabIndex = 12;
            this.button_Построить.Text = "Построить";
            this.button_Построить.Click += new System.EventHandler(this.button_Построить_Click);
            // 
            // ПостроитьОписаниеДиалог
            // 
            this.Controls.Add(this.panel_Подложка);
            this.Name = "ПостроитьОписаниеДиалог";
            this.Size = new System.Drawing.Size(272, 224);
            this.panel_Подложка.ResumeLayout(false);
            this.groupBox_ИнтервалСканирования.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The fields are assigned before InitializeComponent; the label and pickers are filled
        /// after it, because those controls exist only once it has run.
        /// </summary>
        public ПостроитьОписаниеДиалог(Хранилище хранилище, ILogSystem logSystem, IДиалогManager диалогManager)
        {
            this.хранилище = хранилище;
            this.logSystem = logSystem;
            this.диалогManager = диалогManager;

            InitializeComponent();
            label_Путь.Text = хранилище.Папка.ToString();
            // An extremum date stored for the storage is replaced by today, since the picker
            // cannot show such a value.
            dateTimePicker_Начало.Value = хранилище.ДатаС.IsExtremumValue() ? DateTime.Now : хранилище.ДатаС;
            dateTimePicker_Конец.Value = хранилище.ДатаПо.IsExtremumValue() ? DateTime.Now : хранилище.ДатаПо;
        }

        /// <summary>
        /// Called on every Build click, so each build gets a new mechanism, built from this dialog,
        /// the log and the storage folder.
        /// </summary>
        protected abstract МеханизмПостроенияОписания new_МеханизмПостроенияОписания(ПостроитьОписаниеДиалог диалог, ILogSystem logSystem, PathString path);

        private void button_Построить_Click(object sender, EventArgs e)
        {
            var мп = new_МеханизмПостроенияОписания(this, logSystem, хранилище.Папка);

            // построитьОписание runs inside this handler, so the button stays disabled until it
            // returns.
            button_Построить.Enabled = false;
            // Without a chosen interval the whole date range from MinValue to MaxValue is scanned.
            DateTime date_from = DateTime.MinValue.Date, date_to = DateTime.MaxValue.Date;
            if (checkBox_Интервал.Checked)
            {
                // Only the date part is passed; the time of day in the pickers is dropped.
                date_from = dateTimePicker_Начало.Value.Date;
                date_to = dateTimePicker_Конец.Value.Date;
            }
            // Checked overwrite replaces the existing description, otherwise the scan appends to
            // it.
            мп.построитьОписание(date_from, date_to, radioButton_Перезаписать.Checked);
            button_Построить.Enabled = true;

            // The storage is refreshed after the build so it reflects the new description before
            // the dialog closes.
            хранилище.Обновить();

            Закрыть();
        }

        private void button_X_Click(object sender, EventArgs e)
        {
            Закрыть();
        }

        /// <summary>
        /// Only turns the interval group on or off; the pickers are read only when the box is
        /// checked.
        /// </summary>
        private void checkBox_Интервал_CheckedChanged(object sender, EventArgs e)
        {
            groupBox_ИнтервалСканирования.Enabled = checkBox_Интервал.Checked;
        }
    }

    /// <summary>
    /// The concrete dialog whose builds use МеханизмПостроенияОписанияХранилища.
    /// </summary>
    public class ПостроитьОписаниеХранилищаДиалог : ПостроитьОписаниеДиалог
    {
        public ПостроитьОписаниеХранилищаДиалог(Хранилище хранилище, ILogSystem logSystem, IДиалогManager диалогManager)
            : base(хранилище, logSystem, диалогManager)
        {

        }

        protected override МеханизмПостроенияОписания new_МеханизмПостроенияОписания(ПостроитьОписаниеДиалог диалог, ILogSystem logSystem, PathString path)
        {
            return new МеханизмПостроенияОписанияХранилища(диалог, logSystem, path);
        }

        /// <summary>
        /// The entry point: it creates the dialog for the given storage and hands it to the manager
        /// as a side dialog.
        /// </summary>
        static public void Вызвать(Хранилище хранилище, ILogSystem logSystem, IДиалогManager диалогManager)
        {
            var dlg = new ПостроитьОписаниеХранилищаДиалог(хранилище, logSystem, диалогManager);
            // The manager is also kept in Tag for code that reaches the dialog through it.
            dlg.Tag = диалогManager;
            // The side-dialog close callback only closes the panel; results come from the build
            // itself.
            диалогManager.показатьДиалогСбоку(dlg, (s, m) => { m.закрытьДиалогСбоку(); });
        }

    }
}
