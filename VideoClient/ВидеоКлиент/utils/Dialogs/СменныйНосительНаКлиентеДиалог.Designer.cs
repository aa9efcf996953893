using System;
using System.Windows.Forms;
using CommonControls;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	public partial class СменныйНосительНаКлиентеДиалог : ДиалогBase
	{

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.Button button_X;
		private System.Windows.Forms.GroupBox groupBox_Сменный;
		private System.Windows.Forms.Panel раскраска_СуткиСменный;
		private System.Windows.Forms.TrackBar trackBarСутки;
		private Раскраска раскраска_Сменный;
		private System.Windows.Forms.MonthCalendar календарь_Сменного;
		private System.Windows.Forms.GroupBox groupBox_НачалоСменный;
		private System.Windows.Forms.DateTimePicker dateTimePicker_НачалоСменный;
		private TimeControl timeControl_НачалоСменный;
		private System.Windows.Forms.GroupBox groupBox_КонецСменный;
		private System.Windows.Forms.DateTimePicker dateTimePicker_КонецСменный;
		private TimeControl timeControl_КонецСменный;
		private System.Windows.Forms.Button button_Mount;
		private System.Windows.Forms.GroupBox groupBox_Стационарный;
		private System.Windows.Forms.Panel раскраска_СуткиСтационарный;
		private System.Windows.Forms.TrackBar trackBarСутки1;
		private Раскраска раскраска_Стационарный;
		private System.Windows.Forms.MonthCalendar календарь_Стационарного;
		private System.Windows.Forms.GroupBox groupBox_НачалоСтационарный;
		private System.Windows.Forms.DateTimePicker dateTimePicker_НачалоСтационарный;
		private TimeControl timeControl_НачалоСтационарный;
		private System.Windows.Forms.GroupBox groupBox_КонецСтационарный;
		private System.Windows.Forms.DateTimePicker dateTimePicker_КонецСтационарный;
		private TimeControl timeControl_КонецСтационарный;
		private System.Windows.Forms.ComboBox comboBox_винты;
		private System.Windows.Forms.Button button_Перенести;
		private System.Windows.Forms.Button button_Копировать;
		private System.Windows.Forms.Button button_ВыборПапки;
		private System.Windows.Forms.Button button_УдалитьНаВинте;
		private System.Windows.Forms.Button button_УдалитьВХранилище;
		private System.Windows.Forms.CheckBox checkBox_Filter;
		private System.Windows.Forms.ComboBox comboBox_Хранилище;
		private System.Windows.Forms.Button button_ПостроитьОписание;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label label_По;
		private System.Windows.Forms.Label label_С;
		private GroupBox groupBox_ПостроениеОписания;
		private DateTimePicker dateTimePicker_ПостроитьОписаниеНачало;
		private DateTimePicker dateTimePicker_ПостроитьОписаниеКонец;
		private RadioButton radioButton_Добавить;
		private RadioButton radioButton_Перезаписать;
		private CheckBox checkBox_Интервал;
		private GroupBox groupBox_ИнтервалСканирования;
		private System.Windows.Forms.Label label_Text;

		/// <summary>
		/// Owns the drive and folder sources for this dialog; every button action goes through it,
		/// and Dispose releases both sources.
		/// </summary>
		private СменныйНосительНаКлиентеДиалог.Логика логика;
        internal СистемныеОбъекты системныеОбъекты;
        private ДиспетчерХранилищ диспетчерХранилищ;

		#region Дизайнер

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.groupBox_Сменный = new System.Windows.Forms.GroupBox();
			this.checkBox_Filter = new System.Windows.Forms.CheckBox();
			this.раскраска_СуткиСменный = new System.Windows.Forms.Panel();
			this.trackBarСутки = new System.Windows.Forms.TrackBar();
			this.раскраска_Сменный = new Раскраска();
			this.календарь_Сменного = new System.Windows.Forms.MonthCalendar();
			this.groupBox_НачалоСменный = new System.Windows.Forms.GroupBox();
			this.dateTimePicker_НачалоСменный = new System.Windows.Forms.DateTimePicker();
			this.timeControl_НачалоСменный = new TimeControl();
			this.groupBox_КонецСменный = new System.Windows.Forms.GroupBox();
			this.dateTimePicker_КонецСменный = new System.Windows.Forms.DateTimePicker();
			this.timeControl_КонецСменный = new TimeControl();
			this.button_Mount = new System.Windows.Forms.Button();
			this.comboBox_винты = new System.Windows.Forms.ComboBox();
			this.button_Копировать = new System.Windows.Forms.Button();
			this.button_Перенести = new System.Windows.Forms.Button();
			this.button_УдалитьНаВинте = new System.Windows.Forms.Button();
			this.groupBox_Стационарный = new System.Windows.Forms.GroupBox();
			this.groupBox_ПостроениеОписания = new System.Windows.Forms.GroupBox();
			this.checkBox_Интервал = new System.Windows.Forms.CheckBox();
			this.groupBox_ИнтервалСканирования = new System.Windows.Forms.GroupBox();
			this.label_С = new System.Windows.Forms.Label();
			this.dateTimePicker_ПостроитьОписаниеНачало = new System.Windows.Forms.DateTimePicker();
			this.dateTimePicker_ПостроитьОписаниеКонец = new System.Windows.Forms.DateTimePicker();
			this.label_По = new System.Windows.Forms.Label();
			this.button_ПостроитьОписание = new System.Windows.Forms.Button();
			this.radioButton_Добавить = new System.Windows.Forms.RadioButton();
			this.radioButton_Перезаписать = new System.Windows.Forms.RadioButton();
			this.comboBox_Хранилище = new System.Windows.Forms.ComboBox();
			this.button_УдалитьВХранилище = new System.Windows.Forms.Button();
			this.button_ВыборПапки = new System.Windows.Forms.Button();
			this.раскраска_СуткиСтационарный = new System.Windows.Forms.Panel();
			this.trackBarСутки1 = new System.Windows.Forms.TrackBar();
			this.раскраска_Стационарный = new Раскраска();
			this.календарь_Стационарного = new System.Windows.Forms.MonthCalendar();
			this.groupBox_НачалоСтационарный = new System.Windows.Forms.GroupBox();
			this.dateTimePicker_НачалоСтационарный = new System.Windows.Forms.DateTimePicker();
			this.timeControl_НачалоСтационарный = new TimeControl();
			this.groupBox_КонецСтационарный = new System.Windows.Forms.GroupBox();
			this.dateTimePicker_КонецСтационарный = new System.Windows.Forms.DateTimePicker();
			this.timeControl_КонецСтационарный = new TimeControl();
			this.button_X = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel_Подложка.SuspendLayout();
			this.groupBox_Сменный.SuspendLayout();
			this.раскраска_СуткиСменный.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarСутки)).BeginInit();
			this.groupBox_НачалоСменный.SuspendLayout();
			this.groupBox_КонецСменный.SuspendLayout();
			this.groupBox_Стационарный.SuspendLayout();
			this.groupBox_ПостроениеОписания.SuspendLayout();
			this.groupBox_ИнтервалСканирования.SuspendLayout();
			this.раскраска_СуткиСтационарный.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarСутки1)).BeginInit();
			this.groupBox_НачалоСтационарный.SuspendLayout();
			this.groupBox_КонецСтационарный.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.groupBox_Сменный);
			this.panel_Подложка.Controls.Add(this.groupBox_Стационарный);
			this.panel_Подложка.Controls.Add(this.button_X);
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(744, 456);
			this.panel_Подложка.TabIndex = 16;
			// 
			// groupBox_Сменный
			// 
			this.groupBox_Сменный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_Сменный.Controls.Add(this.checkBox_Filter);
			this.groupBox_Сменный.Controls.Add(this.раскраска_СуткиСменный);
			this.groupBox_Сменный.Controls.Add(this.раскраска_Сменный);
			this.groupBox_Сменный.Controls.Add(this.календарь_Сменного);
			this.groupBox_Сменный.Controls.Add(this.groupBox_НачалоСменный);
			this.groupBox_Сменный.Controls.Add(this.groupBox_КонецСменный);
			this.groupBox_Сменный.Controls.Add(this.button_Mount);
			this.groupBox_Сменный.Controls.Add(this.comboBox_винты);
			this.groupBox_Сменный.Controls.Add(this.button_Копировать);
			this.groupBox_Сменный.Controls.Add(this.button_Перенести);
			this.groupBox_Сменный.Controls.Add(this.button_УдалитьНаВинте);
			this.groupBox_Сменный.Location = new System.Drawing.Point(6, 32);
			this.groupBox_Сменный.Name = "groupBox_Сменный";
			this.groupBox_Сменный.Size = new System.Drawing.Size(728, 208);
			this.groupBox_Сменный.TabIndex = 30;
			this.groupBox_Сменный.TabStop = false;
			this.groupBox_Сменный.Text = "Сменный";
			// 
			// checkBox_Filter
			// 
			this.checkBox_Filter.Location = new System.Drawing.Point(16, 56);
			this.checkBox_Filter.Name = "checkBox_Filter";
			this.checkBox_Filter.Size = new System.Drawing.Size(232, 16);
			this.checkBox_Filter.TabIndex = 33;
			this.checkBox_Filter.Text = "Только совместимые устройства";
			this.checkBox_Filter.Visible = false;
			this.checkBox_Filter.CheckedChanged += new System.EventHandler(this.checkBox_Filter_CheckedChanged);
			// 
			// раскраска_СуткиСменный
			// 
			this.раскраска_СуткиСменный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.раскраска_СуткиСменный.BackColor = System.Drawing.SystemColors.Control;
			this.раскраска_СуткиСменный.Controls.Add(this.trackBarСутки);
			this.раскраска_СуткиСменный.Location = new System.Drawing.Point(16, 192);
			this.раскраска_СуткиСменный.Name = "раскраска_СуткиСменный";
			this.раскраска_СуткиСменный.Size = new System.Drawing.Size(704, 10);
			this.раскраска_СуткиСменный.TabIndex = 9;
			// 
			// trackBarСутки
			// 
			this.trackBarСутки.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.trackBarСутки.LargeChange = 1;
			this.trackBarСутки.Location = new System.Drawing.Point(-11, -1);
			this.trackBarСутки.Maximum = 24;
			this.trackBarСутки.Name = "trackBarСутки";
			this.trackBarСутки.Size = new System.Drawing.Size(726, 42);
			this.trackBarСутки.TabIndex = 0;
			this.trackBarСутки.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			// 
			// раскраска_Сменный
			// 
			this.раскраска_Сменный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.раскраска_Сменный.BackColor = System.Drawing.Color.Black;
			this.раскраска_Сменный.Location = new System.Drawing.Point(16, 184);
			this.раскраска_Сменный.Name = "раскраска_Сменный";
			this.раскраска_Сменный.Size = new System.Drawing.Size(704, 8);
			this.раскраска_Сменный.TabIndex = 6;
			this.раскраска_Сменный.КонецВыделения = System.TimeSpan.Parse("00:00:00");
			this.раскраска_Сменный.НачалоВыделения = System.TimeSpan.Parse("00:00:00");
			this.раскраска_Сменный.Выделение += new System.EventHandler(this.раскраска_Сменный_Выделение);
			// 
			// календарь_Сменного
			// 
			this.календарь_Сменного.Location = new System.Drawing.Point(256, 16);
			this.календарь_Сменного.MaxSelectionCount = 1;
			this.календарь_Сменного.Name = "календарь_Сменного";
			this.календарь_Сменного.ShowToday = false;
			this.календарь_Сменного.TabIndex = 29;
			this.календарь_Сменного.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.календарь_Сменного_DateSelected);
			// 
			// groupBox_НачалоСменный
			// 
			this.groupBox_НачалоСменный.Controls.Add(this.dateTimePicker_НачалоСменный);
			this.groupBox_НачалоСменный.Controls.Add(this.timeControl_НачалоСменный);
			this.groupBox_НачалоСменный.Location = new System.Drawing.Point(16, 64);
			this.groupBox_НачалоСменный.Name = "groupBox_НачалоСменный";
			this.groupBox_НачалоСменный.Size = new System.Drawing.Size(224, 40);
			this.groupBox_НачалоСменный.TabIndex = 20;
			this.groupBox_НачалоСменный.TabStop = false;
			this.groupBox_НачалоСменный.Text = "Начало";
			// 
			// dateTimePicker_НачалоСменный
			// 
			this.dateTimePicker_НачалоСменный.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePicker_НачалоСменный.Location = new System.Drawing.Point(8, 16);
			this.dateTimePicker_НачалоСменный.Name = "dateTimePicker_НачалоСменный";
			this.dateTimePicker_НачалоСменный.Size = new System.Drawing.Size(88, 20);
			this.dateTimePicker_НачалоСменный.TabIndex = 20;
			// 
			// timeControl_НачалоСменный
			// 
			this.timeControl_НачалоСменный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.timeControl_НачалоСменный.Location = new System.Drawing.Point(96, 16);
			this.timeControl_НачалоСменный.Name = "timeControl_НачалоСменный";
			this.timeControl_НачалоСменный.ReadOnly = false;
			this.timeControl_НачалоСменный.SecsEnabled = true;
			this.timeControl_НачалоСменный.Size = new System.Drawing.Size(120, 20);
			this.timeControl_НачалоСменный.TabIndex = 13;
			this.timeControl_НачалоСменный.Value = System.TimeSpan.Parse("00:00:01");
			this.timeControl_НачалоСменный.Минуты = 0;
			this.timeControl_НачалоСменный.Секунды = 1;
			this.timeControl_НачалоСменный.Часы = 0;
			this.timeControl_НачалоСменный.ValueChanged += new System.EventHandler(this.timeControl_НачалоСменный_ValueChanged);
			// 
			// groupBox_КонецСменный
			// 
			this.groupBox_КонецСменный.Controls.Add(this.dateTimePicker_КонецСменный);
			this.groupBox_КонецСменный.Controls.Add(this.timeControl_КонецСменный);
			this.groupBox_КонецСменный.Location = new System.Drawing.Point(16, 104);
			this.groupBox_КонецСменный.Name = "groupBox_КонецСменный";
			this.groupBox_КонецСменный.Size = new System.Drawing.Size(224, 40);
			this.groupBox_КонецСменный.TabIndex = 22;
			this.groupBox_КонецСменный.TabStop = false;
			this.groupBox_КонецСменный.Text = "Конец";
			// 
			// dateTimePicker_КонецСменный
			// 
			this.dateTimePicker_КонецСменный.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePicker_КонецСменный.Location = new System.Drawing.Point(8, 16);
			this.dateTimePicker_КонецСменный.Name = "dateTimePicker_КонецСменный";
			this.dateTimePicker_КонецСменный.Size = new System.Drawing.Size(88, 20);
			this.dateTimePicker_КонецСменный.TabIndex = 21;
			// 
			// timeControl_КонецСменный
			// 
			this.timeControl_КонецСменный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.timeControl_КонецСменный.Location = new System.Drawing.Point(96, 16);
			this.timeControl_КонецСменный.Name = "timeControl_КонецСменный";
			this.timeControl_КонецСменный.ReadOnly = false;
			this.timeControl_КонецСменный.SecsEnabled = true;
			this.timeControl_КонецСменный.Size = new System.Drawing.Size(120, 20);
			this.timeControl_КонецСменный.TabIndex = 12;
			this.timeControl_КонецСменный.Value = System.TimeSpan.Parse("00:00:01");
			this.timeControl_КонецСменный.Минуты = 0;
			this.timeControl_КонецСменный.Секунды = 1;
			this.timeControl_КонецСменный.Часы = 0;
			this.timeControl_КонецСменный.ValueChanged += new System.EventHandler(this.timeControl_КонецСменный_ValueChanged);
			// 
			// button_Mount
			// 
			this.button_Mount.Location = new System.Drawing.Point(152, 24);
			this.button_Mount.Name = "button_Mount";
			this.button_Mount.Size = new System.Drawing.Size(88, 23);
			this.button_Mount.TabIndex = 16;
			this.button_Mount.Text = "Подключить";
			this.toolTip.SetToolTip(this.button_Mount, "Подключение носителя.");
			this.button_Mount.Click += new System.EventHandler(this.button_Mount_Click);
			// 
			// comboBox_винты
			// 
			this.comboBox_винты.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_винты.Location = new System.Drawing.Point(16, 26);
			this.comboBox_винты.Name = "comboBox_винты";
			this.comboBox_винты.Size = new System.Drawing.Size(128, 21);
			this.comboBox_винты.TabIndex = 31;
			this.toolTip.SetToolTip(this.comboBox_винты, "Выбор сменного носителя.");
			this.comboBox_винты.SelectedIndexChanged += new System.EventHandler(this.comboBox_винты_SelectedIndexChanged);
			// 
			// button_Копировать
			// 
			this.button_Копировать.Enabled = false;
			this.button_Копировать.Location = new System.Drawing.Point(472, 40);
			this.button_Копировать.Name = "button_Копировать";
			this.button_Копировать.Size = new System.Drawing.Size(136, 23);
			this.button_Копировать.TabIndex = 32;
			this.button_Копировать.Text = "Копировать";
			this.toolTip.SetToolTip(this.button_Копировать, "Копировать записи в указанном временном интервале со сменного носителя в хранилище.");
			this.button_Копировать.Click += new System.EventHandler(this.button_Копировать_Click);
			// 
			// button_Перенести
			// 
			this.button_Перенести.Enabled = false;
			this.button_Перенести.Location = new System.Drawing.Point(472, 72);
			this.button_Перенести.Name = "button_Перенести";
			this.button_Перенести.Size = new System.Drawing.Size(136, 23);
			this.button_Перенести.TabIndex = 31;
			this.button_Перенести.Text = "Перенести";
			this.toolTip.SetToolTip(this.button_Перенести, "Перенести записи в указанном временном интервале со сменного носителя в хранилище.");
			this.button_Перенести.Click += new System.EventHandler(this.button_Перенести_Click);
			// 
			// button_УдалитьНаВинте
			// 
			this.button_УдалитьНаВинте.Enabled = false;
			this.button_УдалитьНаВинте.Location = new System.Drawing.Point(472, 104);
			this.button_УдалитьНаВинте.Name = "button_УдалитьНаВинте";
			this.button_УдалитьНаВинте.Size = new System.Drawing.Size(136, 23);
			this.button_УдалитьНаВинте.TabIndex = 15;
			this.button_УдалитьНаВинте.Text = "Удалить";
			this.toolTip.SetToolTip(this.button_УдалитьНаВинте, "Удалиь записи в указанном временном интервале со сменного носителя.");
			this.button_УдалитьНаВинте.Click += new System.EventHandler(this.button_УдалитьНаВинте_Click);
			// 
			// groupBox_Стационарный
			// 
			this.groupBox_Стационарный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_Стационарный.Controls.Add(this.groupBox_ПостроениеОписания);
			this.groupBox_Стационарный.Controls.Add(this.comboBox_Хранилище);
			this.groupBox_Стационарный.Controls.Add(this.button_УдалитьВХранилище);
			this.groupBox_Стационарный.Controls.Add(this.button_ВыборПапки);
			this.groupBox_Стационарный.Controls.Add(this.раскраска_СуткиСтационарный);
			this.groupBox_Стационарный.Controls.Add(this.раскраска_Стационарный);
			this.groupBox_Стационарный.Controls.Add(this.календарь_Стационарного);
			this.groupBox_Стационарный.Controls.Add(this.groupBox_НачалоСтационарный);
			this.groupBox_Стационарный.Controls.Add(this.groupBox_КонецСтационарный);
			this.groupBox_Стационарный.Location = new System.Drawing.Point(8, 248);
			this.groupBox_Стационарный.Name = "groupBox_Стационарный";
			this.groupBox_Стационарный.Size = new System.Drawing.Size(728, 200);
			this.groupBox_Стационарный.TabIndex = 29;
			this.groupBox_Стационарный.TabStop = false;
			this.groupBox_Стационарный.Text = "Стационарный";
			// 
			// groupBox_ПостроениеОписания
			// 
			this.groupBox_ПостроениеОписания.Controls.Add(this.checkBox_Интервал);
			this.groupBox_ПостроениеОписания.Controls.Add(this.groupBox_ИнтервалСканирования);
			this.groupBox_ПостроениеОписания.Controls.Add(this.button_ПостроитьОписание);
			this.groupBox_ПостроениеОписания.Controls.Add(this.radioButton_Добавить);
			this.groupBox_ПостроениеОписания.Controls.Add(this.radioButton_Перезаписать);
			this.groupBox_ПостроениеОписания.Location = new System.Drawing.Point(456, 40);
			this.groupBox_ПостроениеОписания.Name = "groupBox_ПостроениеОписания";
			this.groupBox_ПостроениеОписания.Size = new System.Drawing.Size(264, 152);
			this.groupBox_ПостроениеОписания.TabIndex = 39;
			this.groupBox_ПостроениеОписания.TabStop = false;
			this.groupBox_ПостроениеОписания.Text = "Автоматическое построение описания";
			this.toolTip.SetToolTip(this.groupBox_ПостроениеОписания, "Просмотр записей в указанном диапазоне и определение устройств, по которым имеются записи.");
			// 
			// checkBox_Интервал
			// 
			this.checkBox_Интервал.Location = new System.Drawing.Point(24, 16);
			this.checkBox_Интервал.Name = "checkBox_Интервал";
			this.checkBox_Интервал.Size = new System.Drawing.Size(208, 16);
			this.checkBox_Интервал.TabIndex = 46;
			this.checkBox_Интервал.Text = "Ограничить просмотр интервалом";
			this.checkBox_Интервал.CheckedChanged += new System.EventHandler(this.checkBox_Интервал_CheckedChanged);
			// 
			// groupBox_ИнтервалСканирования
			// 
			this.groupBox_ИнтервалСканирования.Controls.Add(this.label_С);
			this.groupBox_ИнтервалСканирования.Controls.Add(this.dateTimePicker_ПостроитьОписаниеНачало);
			this.groupBox_ИнтервалСканирования.Controls.Add(this.dateTimePicker_ПостроитьОписаниеКонец);
			this.groupBox_ИнтервалСканирования.Controls.Add(this.label_По);
			this.groupBox_ИнтервалСканирования.Enabled = false;
			this.groupBox_ИнтервалСканирования.Location = new System.Drawing.Point(8, 16);
			this.groupBox_ИнтервалСканирования.Name = "groupBox_ИнтервалСканирования";
			this.groupBox_ИнтервалСканирования.Size = new System.Drawing.Size(248, 56);
			this.groupBox_ИнтервалСканирования.TabIndex = 45;
			this.groupBox_ИнтервалСканирования.TabStop = false;
			this.groupBox_ИнтервалСканирования.Text = "             _";
			// 
			// label_С
			// 
			this.label_С.Location = new System.Drawing.Point(8, 28);
			this.label_С.Name = "label_С";
			this.label_С.Size = new System.Drawing.Size(16, 16);
			this.label_С.TabIndex = 41;
			this.label_С.Text = "С";
			// 
			// dateTimePicker_ПостроитьОписаниеНачало
			// 
			this.dateTimePicker_ПостроитьОписаниеНачало.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePicker_ПостроитьОписаниеНачало.Location = new System.Drawing.Point(32, 24);
			this.dateTimePicker_ПостроитьОписаниеНачало.Name = "dateTimePicker_ПостроитьОписаниеНачало";
			this.dateTimePicker_ПостроитьОписаниеНачало.Size = new System.Drawing.Size(88, 20);
			this.dateTimePicker_ПостроитьОписаниеНачало.TabIndex = 39;
			this.toolTip.SetToolTip(this.dateTimePicker_ПостроитьОписаниеНачало, "Начало диапазона просмотра записей.");
			// 
			// dateTimePicker_ПостроитьОписаниеКонец
			// 
			this.dateTimePicker_ПостроитьОписаниеКонец.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePicker_ПостроитьОписаниеКонец.Location = new System.Drawing.Point(152, 24);
			this.dateTimePicker_ПостроитьОписаниеКонец.Name = "dateTimePicker_ПостроитьОписаниеКонец";
			this.dateTimePicker_ПостроитьОписаниеКонец.Size = new System.Drawing.Size(88, 20);
			this.dateTimePicker_ПостроитьОписаниеКонец.TabIndex = 40;
			this.toolTip.SetToolTip(this.dateTimePicker_ПостроитьОписаниеКонец, "Конец диапазона просмотра записей.");
			// 
			// label_По
			// 
			this.label_По.Location = new System.Drawing.Point(128, 28);
			this.label_По.Name = "label_По";
			this.label_По.Size = new System.Drawing.Size(24, 16);
			this.label_По.TabIndex = 42;
			this.label_По.Text = "по";
			// 
			// button_ПостроитьОписание
			// 
			this.button_ПостроитьОписание.Enabled = false;
			this.button_ПостроитьОписание.Location = new System.Drawing.Point(24, 120);
			this.button_ПостроитьОписание.Name = "button_ПостроитьОписание";
			this.button_ПостроитьОписание.Size = new System.Drawing.Size(224, 23);
			this.button_ПостроитьОписание.TabIndex = 37;
			this.button_ПостроитьОписание.Text = "Построить описание";
			this.toolTip.SetToolTip(this.button_ПостроитьОписание, "Просмотр записей указанного хранилища в выбранном интервале и определение устройств, по которым велась запись, и времени начала/конца записей.");
			this.button_ПостроитьОписание.Click += new System.EventHandler(this.button_ПостроитьОписание_Click);
			// 
			// radioButton_Добавить
			// 
			this.radioButton_Добавить.Checked = true;
			this.radioButton_Добавить.Location = new System.Drawing.Point(16, 96);
			this.radioButton_Добавить.Name = "radioButton_Добавить";
			this.radioButton_Добавить.Size = new System.Drawing.Size(232, 24);
			this.radioButton_Добавить.TabIndex = 44;
			this.radioButton_Добавить.TabStop = true;
			this.radioButton_Добавить.Text = "Добавить к существующему описанию";
			this.toolTip.SetToolTip(this.radioButton_Добавить, "Новые устройства, записи за которые будут найдены в указанном диапазоне, будут добавлены к существующему описанию.");
			// 
			// radioButton_Перезаписать
			// 
			this.radioButton_Перезаписать.Location = new System.Drawing.Point(16, 72);
			this.radioButton_Перезаписать.Name = "radioButton_Перезаписать";
			this.radioButton_Перезаписать.Size = new System.Drawing.Size(240, 24);
			this.radioButton_Перезаписать.TabIndex = 43;
			this.radioButton_Перезаписать.Text = "Перезаписать существующее описание";
			this.toolTip.SetToolTip(this.radioButton_Перезаписать, "Текущее описание хранилища будет перезаписано");
			// 
			// comboBox_Хранилище
			// 
			this.comboBox_Хранилище.Location = new System.Drawing.Point(16, 48);
			this.comboBox_Хранилище.Name = "comboBox_Хранилище";
			this.comboBox_Хранилище.Size = new System.Drawing.Size(200, 21);
			this.comboBox_Хранилище.TabIndex = 36;
			this.toolTip.SetToolTip(this.comboBox_Хранилище, "Выбор хранилища из списка.");
			this.comboBox_Хранилище.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_Хранилище_KeyDown);
			// 
			// button_УдалитьВХранилище
			// 
			this.button_УдалитьВХранилище.Enabled = false;
			this.button_УдалитьВХранилище.Location = new System.Drawing.Point(16, 168);
			this.button_УдалитьВХранилище.Name = "button_УдалитьВХранилище";
			this.button_УдалитьВХранилище.Size = new System.Drawing.Size(200, 23);
			this.button_УдалитьВХранилище.TabIndex = 35;
			this.button_УдалитьВХранилище.Text = "Удалить";
			this.toolTip.SetToolTip(this.button_УдалитьВХранилище, "Удалиь записи в указанном временном интервале из хранилища.");
			this.button_УдалитьВХранилище.Click += new System.EventHandler(this.button_УдалитьВХранилище_Click);
			// 
			// button_ВыборПапки
			// 
			this.button_ВыборПапки.Location = new System.Drawing.Point(216, 49);
			this.button_ВыборПапки.Name = "button_ВыборПапки";
			this.button_ВыборПапки.Size = new System.Drawing.Size(22, 20);
			this.button_ВыборПапки.TabIndex = 34;
			this.button_ВыборПапки.Text = "...";
			this.toolTip.SetToolTip(this.button_ВыборПапки, "Выбор хранилища в дереве каталогов.");
			this.button_ВыборПапки.Click += new System.EventHandler(this.button_ВыборПапки_Click);
			// 
			// раскраска_СуткиСтационарный
			// 
			this.раскраска_СуткиСтационарный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.раскраска_СуткиСтационарный.BackColor = System.Drawing.SystemColors.Control;
			this.раскраска_СуткиСтационарный.Controls.Add(this.trackBarСутки1);
			this.раскраска_СуткиСтационарный.Location = new System.Drawing.Point(16, 24);
			this.раскраска_СуткиСтационарный.Name = "раскраска_СуткиСтационарный";
			this.раскраска_СуткиСтационарный.Size = new System.Drawing.Size(704, 10);
			this.раскраска_СуткиСтационарный.TabIndex = 32;
			// 
			// trackBarСутки1
			// 
			this.trackBarСутки1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.trackBarСутки1.LargeChange = 1;
			this.trackBarСутки1.Location = new System.Drawing.Point(-11, -1);
			this.trackBarСутки1.Maximum = 24;
			this.trackBarСутки1.Name = "trackBarСутки1";
			this.trackBarСутки1.Size = new System.Drawing.Size(726, 42);
			this.trackBarСутки1.TabIndex = 0;
			this.trackBarСутки1.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			// 
			// раскраска_Стационарный
			// 
			this.раскраска_Стационарный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.раскраска_Стационарный.BackColor = System.Drawing.Color.Black;
			this.раскраска_Стационарный.Location = new System.Drawing.Point(16, 16);
			this.раскраска_Стационарный.Name = "раскраска_Стационарный";
			this.раскраска_Стационарный.Size = new System.Drawing.Size(704, 8);
			this.раскраска_Стационарный.TabIndex = 5;
			this.раскраска_Стационарный.КонецВыделения = System.TimeSpan.Parse("00:00:00");
			this.раскраска_Стационарный.НачалоВыделения = System.TimeSpan.Parse("00:00:00");
			this.раскраска_Стационарный.Выделение += new System.EventHandler(this.раскраска_Стационарный_Выделение);
			// 
			// календарь_Стационарного
			// 
			this.календарь_Стационарного.Location = new System.Drawing.Point(256, 40);
			this.календарь_Стационарного.MaxSelectionCount = 1;
			this.календарь_Стационарного.Name = "календарь_Стационарного";
			this.календарь_Стационарного.ShowToday = false;
			this.календарь_Стационарного.TabIndex = 28;
			this.календарь_Стационарного.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.календарь_Стационарного_DateSelected);
			// 
			// groupBox_НачалоСтационарный
			// 
			this.groupBox_НачалоСтационарный.Controls.Add(this.dateTimePicker_НачалоСтационарный);
			this.groupBox_НачалоСтационарный.Controls.Add(this.timeControl_НачалоСтационарный);
			this.groupBox_НачалоСтационарный.Location = new System.Drawing.Point(16, 80);
			this.groupBox_НачалоСтационарный.Name = "groupBox_НачалоСтационарный";
			this.groupBox_НачалоСтационарный.Size = new System.Drawing.Size(224, 40);
			this.groupBox_НачалоСтационарный.TabIndex = 20;
			this.groupBox_НачалоСтационарный.TabStop = false;
			this.groupBox_НачалоСтационарный.Text = "Начало";
			// 
			// dateTimePicker_НачалоСтационарный
			// 
			this.dateTimePicker_НачалоСтационарный.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePicker_НачалоСтационарный.Location = new System.Drawing.Point(8, 16);
			this.dateTimePicker_НачалоСтационарный.Name = "dateTimePicker_НачалоСтационарный";
			this.dateTimePicker_НачалоСтационарный.Size = new System.Drawing.Size(88, 20);
			this.dateTimePicker_НачалоСтационарный.TabIndex = 20;
			// 
			// timeControl_НачалоСтационарный
			// 
			this.timeControl_НачалоСтационарный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.timeControl_НачалоСтационарный.Location = new System.Drawing.Point(96, 16);
			this.timeControl_НачалоСтационарный.Name = "timeControl_НачалоСтационарный";
			this.timeControl_НачалоСтационарный.ReadOnly = false;
			this.timeControl_НачалоСтационарный.SecsEnabled = true;
			this.timeControl_НачалоСтационарный.Size = new System.Drawing.Size(120, 20);
			this.timeControl_НачалоСтационарный.TabIndex = 13;
			this.timeControl_НачалоСтационарный.Value = System.TimeSpan.Parse("00:00:01");
			this.timeControl_НачалоСтационарный.Минуты = 0;
			this.timeControl_НачалоСтационарный.Секунды = 1;
			this.timeControl_НачалоСтационарный.Часы = 0;
			this.timeControl_НачалоСтационарный.ValueChanged += new System.EventHandler(this.timeControl_НачалоСтационарный_ValueChanged);
			// 
			// groupBox_КонецСтационарный
			// 
			this.groupBox_КонецСтационарный.Controls.Add(this.dateTimePicker_КонецСтационарный);
			this.groupBox_КонецСтационарный.Controls.Add(this.timeControl_КонецСтационарный);
			this.groupBox_КонецСтационарный.Location = new System.Drawing.Point(16, 120);
			this.groupBox_КонецСтационарный.Name = "groupBox_КонецСтационарный";
			this.groupBox_КонецСтационарный.Size = new System.Drawing.Size(224, 40);
			this.groupBox_КонецСтационарный.TabIndex = 22;
			this.groupBox_КонецСтационарный.TabStop = false;
			this.groupBox_КонецСтационарный.Text = "Конец";
			// 
			// dateTimePicker_КонецСтационарный
			// 
			this.dateTimePicker_КонецСтационарный.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePicker_КонецСтационарный.Location = new System.Drawing.Point(8, 16);
			this.dateTimePicker_КонецСтационарный.Name = "dateTimePicker_КонецСтационарный";
			this.dateTimePicker_КонецСтационарный.Size = new System.Drawing.Size(88, 20);
			this.dateTimePicker_КонецСтационарный.TabIndex = 21;
			// 
			// timeControl_КонецСтационарный
			// 
			this.timeControl_КонецСтационарный.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.timeControl_КонецСтационарный.Location = new System.Drawing.Point(96, 16);
			this.timeControl_КонецСтационарный.Name = "timeControl_КонецСтационарный";
			this.timeControl_КонецСтационарный.ReadOnly = false;
			this.timeControl_КонецСтационарный.SecsEnabled = true;
			this.timeControl_КонецСтационарный.Size = new System.Drawing.Size(120, 20);
			this.timeControl_КонецСтационарный.TabIndex = 12;
			this.timeControl_КонецСтационарный.Value = System.TimeSpan.Parse("00:00:01");
			this.timeControl_КонецСтационарный.Минуты = 0;
			this.timeControl_КонецСтационарный.Секунды = 1;
			this.timeControl_КонецСтационарный.Часы = 0;
			this.timeControl_КонецСтационарный.ValueChanged += new System.EventHandler(this.timeControl_КонецСтационарный_ValueChanged);
			// 
			// button_X
			// 
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(724, 0);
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
			this.label_Text.Size = new System.Drawing.Size(704, 16);
			this.label_Text.TabIndex = 13;
			this.label_Text.Text = "Сменный носитель";
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 8000;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 10;
			// 
			// СменныйНосительНаКлиентеДиалог
			// 
			this.Controls.Add(this.panel_Подложка);
			this.Name = "СменныйНосительНаКлиентеДиалог";
			this.Size = new System.Drawing.Size(744, 456);
			this.panel_Подложка.ResumeLayout(false);
			this.groupBox_Сменный.ResumeLayout(false);
			this.раскраска_СуткиСменный.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarСутки)).EndInit();
			this.groupBox_НачалоСменный.ResumeLayout(false);
			this.groupBox_КонецСменный.ResumeLayout(false);
			this.groupBox_Стационарный.ResumeLayout(false);
			this.groupBox_ПостроениеОписания.ResumeLayout(false);
			this.groupBox_ИнтервалСканирования.ResumeLayout(false);
			this.раскраска_СуткиСтационарный.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarСутки1)).EndInit();
			this.groupBox_НачалоСтационарный.ResumeLayout(false);
			this.groupBox_КонецСтационарный.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
