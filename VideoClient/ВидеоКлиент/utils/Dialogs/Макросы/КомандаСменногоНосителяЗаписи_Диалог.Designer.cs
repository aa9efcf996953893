namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    partial class КомандаСменногоНосителяЗаписи_Диалог
    {
        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox_Конец = new System.Windows.Forms.GroupBox();
            this.dateTimePicker_Конец = new System.Windows.Forms.DateTimePicker();
            this.timeControl_End = new ВидеоКлиент.utils.TimeControl();
            this.groupBox_Начало = new System.Windows.Forms.GroupBox();
            this.dateTimePicker_Начало = new System.Windows.Forms.DateTimePicker();
            this.timeControl_Begin = new ВидеоКлиент.utils.TimeControl();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.groupBox_Конец.SuspendLayout();
            this.groupBox_Начало.SuspendLayout();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_Конец
            // 
            this.groupBox_Конец.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Конец.Controls.Add(this.dateTimePicker_Конец);
            this.groupBox_Конец.Controls.Add(this.timeControl_End);
            this.groupBox_Конец.Location = new System.Drawing.Point(2, 40);
            this.groupBox_Конец.Name = "groupBox_Конец";
            this.groupBox_Конец.Size = new System.Drawing.Size(232, 40);
            this.groupBox_Конец.TabIndex = 24;
            this.groupBox_Конец.TabStop = false;
            this.groupBox_Конец.Text = "Конец";
            // 
            // dateTimePicker_Конец
            // 
            this.dateTimePicker_Конец.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dateTimePicker_Конец.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker_Конец.Location = new System.Drawing.Point(8, 16);
            this.dateTimePicker_Конец.MinDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker_Конец.Name = "dateTimePicker_Конец";
            this.dateTimePicker_Конец.Size = new System.Drawing.Size(96, 20);
            this.dateTimePicker_Конец.TabIndex = 21;
            // 
            // timeControl_End
            // 
            this.timeControl_End.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.timeControl_End.Location = new System.Drawing.Point(104, 16);
            this.timeControl_End.Name = "timeControl_End";
            this.timeControl_End.ReadOnly = false;
            this.timeControl_End.SecsEnabled = true;
            this.timeControl_End.Size = new System.Drawing.Size(120, 20);
            this.timeControl_End.TabIndex = 12;
            this.timeControl_End.Value = System.TimeSpan.Parse("00:00:01");
            this.timeControl_End.Минуты = 0;
            this.timeControl_End.Секунды = 1;
            this.timeControl_End.Часы = 0;
            // 
            // groupBox_Начало
            // 
            this.groupBox_Начало.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Начало.Controls.Add(this.dateTimePicker_Начало);
            this.groupBox_Начало.Controls.Add(this.timeControl_Begin);
            this.groupBox_Начало.Location = new System.Drawing.Point(2, 0);
            this.groupBox_Начало.Name = "groupBox_Начало";
            this.groupBox_Начало.Size = new System.Drawing.Size(232, 40);
            this.groupBox_Начало.TabIndex = 23;
            this.groupBox_Начало.TabStop = false;
            this.groupBox_Начало.Text = "Начало";
            // 
            // dateTimePicker_Начало
            // 
            this.dateTimePicker_Начало.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dateTimePicker_Начало.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker_Начало.Location = new System.Drawing.Point(8, 16);
            this.dateTimePicker_Начало.MinDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker_Начало.Name = "dateTimePicker_Начало";
            this.dateTimePicker_Начало.Size = new System.Drawing.Size(96, 20);
            this.dateTimePicker_Начало.TabIndex = 20;
            // 
            // timeControl_Begin
            // 
            this.timeControl_Begin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.timeControl_Begin.Location = new System.Drawing.Point(104, 16);
            this.timeControl_Begin.Name = "timeControl_Begin";
            this.timeControl_Begin.ReadOnly = false;
            this.timeControl_Begin.SecsEnabled = true;
            this.timeControl_Begin.Size = new System.Drawing.Size(120, 20);
            this.timeControl_Begin.TabIndex = 13;
            this.timeControl_Begin.Value = System.TimeSpan.Parse("00:00:00");
            this.timeControl_Begin.Минуты = 0;
            this.timeControl_Begin.Секунды = 0;
            this.timeControl_Begin.Часы = 0;
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.groupBox_Начало);
            this.panel_Подложка.Controls.Add(this.groupBox_Конец);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(240, 88);
            this.panel_Подложка.TabIndex = 25;
            // 
            // КомандаСменногоНосителяЗаписи_Диалог
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel_Подложка);
            this.Name = "КомандаСменногоНосителяЗаписи_Диалог";
            this.Size = new System.Drawing.Size(240, 88);
            this.groupBox_Конец.ResumeLayout(false);
            this.groupBox_Начало.ResumeLayout(false);
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox_Конец;
        private System.Windows.Forms.DateTimePicker dateTimePicker_Конец;
        private TimeControl timeControl_End;
        private System.Windows.Forms.GroupBox groupBox_Начало;
        private System.Windows.Forms.DateTimePicker dateTimePicker_Начало;
        private System.Windows.Forms.Panel panel_Подложка;
        private TimeControl timeControl_Begin;


    }
}
