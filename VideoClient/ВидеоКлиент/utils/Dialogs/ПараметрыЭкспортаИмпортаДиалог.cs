/*
 * Shows a dialog for choosing what an export or import of configuration copies, and writes the
 * choices back into the given Параметры object. The constructor fills the check boxes and one
 * checked list from those parameters and the server: a server row first, then one row per camera,
 * one per audio device, and an I/O row when the server version supports it. button_Click relies on
 * that same row order. It maps the rows back by position when OK is pressed, and any button then
 * closes the dialog.
 */
using System;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика.ИпортЭкспортКонфигурации;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Summary description for ПараметрыЭкспортаИмпортаДиалог.
    /// </summary>
    public class ПараметрыЭкспортаИмпортаДиалог : ДиалогBase
    {
        private System.Windows.Forms.Button buttonОтмена;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button button_X;
        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.GroupBox groupBox_Копировать;
        private System.Windows.Forms.CheckBox checkBox_копироватьИмена;
        private System.Windows.Forms.CheckBox checkBox_копироватьДетекторы;
        private System.Windows.Forms.CheckBox checkBox_МакросыСобытия;
        private System.Windows.Forms.Panel panel_Подложка;
        private System.Windows.Forms.GroupBox groupBox_Объекты;
        private System.Windows.Forms.CheckedListBox checkedListBox_Объекты;
        /// <summary>
        /// The camera and audio row counts are recorded while filling the list, so button_Click can
        /// find each group's rows by offset.
        /// </summary>
        private int числоКамер;
        private int числоЗвуков;
        private System.Windows.Forms.CheckBox checkBox_Пароли;
        private ВидеоКлиент.Логика.ИпортЭкспортКонфигурации.Параметры параметры;

        public string Заголовок
        {
            get
            {
                return label_Text.Text;
            }
            set
            {
                label_Text.Text = value;
            }
        }

        public ПараметрыЭкспортаИмпортаДиалог(ВидеоКлиент.Логика.ИпортЭкспортКонфигурации.Параметры параметры, ВидеоКлиент.Imp.Сервер сервер)
        {
            this.параметры = параметры;
            InitializeComponent();

            checkBox_копироватьИмена.Checked = параметры.КопироватьИмена;
            checkBox_копироватьДетекторы.Checked = параметры.КопироватьНастройкиДетекторов;

            // When the server version lacks macro support, the box is forced off and disabled, so
            // pressing OK writes false to both the macro and the event flag.
            if (сервер.Версия.ПоддерживаемМакросы)
            {
                checkBox_МакросыСобытия.Checked = параметры.КопироватьМакросы || параметры.КопироватьСобытия;
            }
            else
            {
                checkBox_МакросыСобытия.Checked = false;
                checkBox_МакросыСобытия.Enabled = false;
            }

            checkedListBox_Объекты.Items.Add("Сервер", параметры.КопироватьНастройкиСервера);

            // The read lock is held for the whole loop, so the row count matches the collection as
            // it was enumerated.
            using (vi.ReadLock.Lock(сервер.Видеоустройства.SyncRoot))
            {
                числоКамер = 0;
                foreach (ВидеоКлиент.Imp.Видеовход камера in сервер.Видеоустройства)
                {
                    // A row is checked from the stored flag at the device's ПорядковыйНомер; a
                    // device whose number is beyond the array, e.g. number 3 with a 2-element
                    // array, starts checked.
                    checkedListBox_Объекты.Items.Add(камера.ToString(), камера.ПорядковыйНомер < this.параметры.КопируемыеКамеры.Length ? this.параметры.КопируемыеКамеры[камера.ПорядковыйНомер] : true);
                    числоКамер++;
                }
            }
            using (vi.ReadLock.Lock(сервер.Аудиоустройства.SyncRoot))
            {
                числоЗвуков = 0;
                foreach (ВидеоКлиент.Imp.IАудиоустройство звук in сервер.Аудиоустройства)
                {
                    checkedListBox_Объекты.Items.Add(звук.ToString(), звук.ПорядковыйНомер < this.параметры.КопируемыеЗвуки.Length ? this.параметры.КопируемыеЗвуки[звук.ПорядковыйНомер] : true);
                    числоЗвуков++;
                }
            }

            // The I/O row is appended only here, so when present it is always the last row.
            if (сервер.Версия.ПоддерживаемВВодВывод)
            {
                checkedListBox_Объекты.Items.Add("Ввод/Вывод", параметры.КопироватьНастройкиУстройствВводаВывода);
            }
        }

        private void InitializeComponent()
        {
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.groupBox_Объекты = new System.Windows.Forms.GroupBox();
            this.checkedListBox_Объекты = new System.Windows.Forms.CheckedListBox();
            this.groupBox_Копировать = new System.Windows.Forms.GroupBox();
            this.checkBox_Пароли = new System.Windows.Forms.CheckBox();
            this.checkBox_МакросыСобытия = new System.Windows.Forms.CheckBox();
            this.checkBox_копироватьДетекторы = new System.Windows.Forms.CheckBox();
            this.checkBox_копироватьИмена = new System.Windows.Forms.CheckBox();
            this.buttonОтмена = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.button_X = new System.Windows.Forms.Button();
            this.label_Text = new System.Windows.Forms.Label();
            this.panel_Подложка.SuspendLayout();
            this.groupBox_Объекты.SuspendLayout();
            this.groupBox_Копировать.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.groupBox_Объекты);
            this.panel_Подложка.Controls.Add(this.groupBox_Копировать);
            this.panel_Подложка.Controls.Add(this.buttonОтмена);
            this.panel_Подложка.Controls.Add(this.buttonOK);
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(232, 304);
            this.panel_Подложка.TabIndex = 0;
            // 
            // groupBox_Объекты
            // 
            this.groupBox_Объекты.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Объекты.Controls.Add(this.checkedListBox_Объекты);
            this.groupBox_Объекты.Location = new System.Drawing.Point(8, 141);
            this.groupBox_Объекты.Name = "groupBox_Объекты";
            this.groupBox_Объекты.Size = new System.Drawing.Size(216, 123);
            this.groupBox_Объекты.TabIndex = 29;
            this.groupBox_Объекты.TabStop = false;
            this.groupBox_Объекты.Text = "Объекты";
            // 
            // checkedListBox_Объекты
            // 
            this.checkedListBox_Объекты.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox_Объекты.BackColor = System.Drawing.SystemColors.Control;
            this.checkedListBox_Объекты.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkedListBox_Объекты.CheckOnClick = true;
            this.checkedListBox_Объекты.Location = new System.Drawing.Point(8, 16);
            this.checkedListBox_Объекты.Name = "checkedListBox_Объекты";
            this.checkedListBox_Объекты.Size = new System.Drawing.Size(200, 90);
            this.checkedListBox_Объекты.TabIndex = 0;
            this.checkedListBox_Объекты.ThreeDCheckBoxes = true;
            // 
            // groupBox_Копировать
            // 
            this.groupBox_Копировать.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Копировать.Controls.Add(this.checkBox_Пароли);
            this.groupBox_Копировать.Controls.Add(this.checkBox_МакросыСобытия);
            this.groupBox_Копировать.Controls.Add(this.checkBox_копироватьДетекторы);
            this.groupBox_Копировать.Controls.Add(this.checkBox_копироватьИмена);
            this.groupBox_Копировать.Location = new System.Drawing.Point(8, 40);
            this.groupBox_Копировать.Name = "groupBox_Копировать";
            this.groupBox_Копировать.Size = new System.Drawing.Size(216, 95);
            this.groupBox_Копировать.TabIndex = 28;
            this.groupBox_Копировать.TabStop = false;
            this.groupBox_Копировать.Text = "Настройки";
            // 
            // checkBox_МакросыСобытия
            // 
            this.checkBox_МакросыСобытия.Location = new System.Drawing.Point(8, 48);
            this.checkBox_МакросыСобытия.Name = "checkBox_МакросыСобытия";
            this.checkBox_МакросыСобытия.Size = new System.Drawing.Size(136, 16);
            this.checkBox_МакросыСобытия.TabIndex = 2;
            this.checkBox_МакросыСобытия.Text = "Макросы/События";
            // 
            // checkBox_копироватьДетекторы
            // 
            this.checkBox_копироватьДетекторы.Location = new System.Drawing.Point(8, 32);
            this.checkBox_копироватьДетекторы.Name = "checkBox_копироватьДетекторы";
            this.checkBox_копироватьДетекторы.Size = new System.Drawing.Size(104, 16);
            this.checkBox_копироватьДетекторы.TabIndex = 1;
            this.checkBox_копироватьДетекторы.Text = "Детекторы";
            // 
            // checkBox_копироватьИмена
            // 
            this.checkBox_копироватьИмена.Location = new System.Drawing.Point(8, 16);
            this.checkBox_копироватьИмена.Name = "checkBox_копироватьИмена";
            this.checkBox_копироватьИмена.Size = new System.Drawing.Size(88, 16);
            this.checkBox_копироватьИмена.TabIndex = 0;
            this.checkBox_копироватьИмена.Text = "Имена";
            // 
            // buttonОтмена
            // 
            this.buttonОтмена.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonОтмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonОтмена.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonОтмена.Location = new System.Drawing.Point(152, 272);
            this.buttonОтмена.Name = "buttonОтмена";
            this.buttonОтмена.Size = new System.Drawing.Size(75, 23);
            this.buttonОтмена.TabIndex = 25;
            this.buttonОтмена.Text = "Отмена";
            this.buttonОтмена.Click += button_Click;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(72, 272);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 24;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += button_Click;
            // 
            // button_X
            // 
            this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_X.Location = new System.Drawing.Point(212, 0);
            this.button_X.Name = "button_X";
            this.button_X.Size = new System.Drawing.Size(16, 16);
            this.button_X.TabIndex = 27;
            this.button_X.Text = "X";
            this.button_X.Click += button_Click;
            // 
            // label_Text
            // 
            this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Text.Location = new System.Drawing.Point(0, 8);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(208, 28);
            this.label_Text.TabIndex = 26;
            this.label_Text.Text = "Настройка";
            this.label_Text.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // checkBox_Пароли
            // 
            this.checkBox_Пароли.AutoSize = true;
            this.checkBox_Пароли.Location = new System.Drawing.Point(8, 64);
            this.checkBox_Пароли.Name = "checkBox_Пароли";
            this.checkBox_Пароли.Size = new System.Drawing.Size(64, 17);
            this.checkBox_Пароли.TabIndex = 3;
            this.checkBox_Пароли.Text = "Пароли ip-камер";
            this.checkBox_Пароли.UseVisualStyleBackColor = true;
            // 
            // ПараметрыЭкспортаИмпортаДиалог
            // 
            this.Controls.Add(this.panel_Подложка);
            this.Name = "ПараметрыЭкспортаИмпортаДиалог";
            this.Size = new System.Drawing.Size(232, 304);
            this.panel_Подложка.ResumeLayout(false);
            this.groupBox_Объекты.ResumeLayout(false);
            this.groupBox_Копировать.ResumeLayout(false);
            this.groupBox_Копировать.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Shared by OK, Отмена and X. It records the pressed button's DialogResult, and only OK
        /// copies the controls back into параметры.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            dialogResult = button.DialogResult;
            if (dialogResult == DialogResult.OK)
            {
                параметры.КопироватьИмена = checkBox_копироватьИмена.Checked;
                параметры.КопироватьНастройкиДетекторов = checkBox_копироватьДетекторы.Checked;
                // One check box drives both the macro flag and the event flag.
                параметры.КопироватьМакросы = checkBox_МакросыСобытия.Checked;
                параметры.КопироватьСобытия = checkBox_МакросыСобытия.Checked;
                параметры.КопироватьПароли = checkBox_Пароли.Checked;
                параметры.КопироватьНастройкиСервера = checkedListBox_Объекты.GetItemChecked(0);

                // The arrays are rebuilt at the current counts, indexed by list position rather
                // than by each device's ПорядковыйНомер.
                параметры.КопируемыеКамеры = new bool[числоКамер];
                for (int i = 0; i < числоКамер; i++)
                {
                    параметры.КопируемыеКамеры[i] = checkedListBox_Объекты.GetItemChecked(1 + i);
                }

                параметры.КопируемыеЗвуки = new bool[числоЗвуков];
                for (int i = 0; i < числоЗвуков; i++)
                {
                    // Sound rows follow the camera rows; with 2 cameras the first sound is row 3.
                    параметры.КопируемыеЗвуки[i] = checkedListBox_Объекты.GetItemChecked(1 + числоКамер + i);
                }

                int итогоКопируемыхЭлементов = 1 + числоКамер + числоЗвуков;
                // The list has a row after the devices only when the I/O row was added. E.g. 2
                // cameras and 1 sound give 4 rows before it, so a count of 5 means row 4 is I/O;
                // otherwise its flag keeps its previous value.
                if(checkedListBox_Объекты.Items.Count >= итогоКопируемыхЭлементов + 1)
                {
                    параметры.КопироватьНастройкиУстройствВводаВывода = checkedListBox_Объекты.GetItemChecked(итогоКопируемыхЭлементов);
                }
            }
            Закрыть();
        }
    }
}
