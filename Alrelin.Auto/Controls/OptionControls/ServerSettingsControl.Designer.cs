namespace Alrelin.Auto.Controls.OptionControls
{
    partial class ServerSettingsControl
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.IP_AddressGroupBox = new System.Windows.Forms.GroupBox();
            this.outerIpLabel = new System.Windows.Forms.Label();
            this.OuterIpTextBox = new System.Windows.Forms.TextBox();
            this.ServerAddressIPCheckBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.rt_port = new System.Windows.Forms.NumericUpDown();
            this.l_port = new System.Windows.Forms.NumericUpDown();
            this.rt_portLabel = new System.Windows.Forms.Label();
            this.l_portLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.IP_AddressGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rt_port)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.l_port)).BeginInit();
            this.SuspendLayout();
            // 
            // IP_AddressGroupBox
            // 
            this.IP_AddressGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.IP_AddressGroupBox.Controls.Add(this.outerIpLabel);
            this.IP_AddressGroupBox.Controls.Add(this.OuterIpTextBox);
            this.IP_AddressGroupBox.Controls.Add(this.ServerAddressIPCheckBox);
            this.IP_AddressGroupBox.Controls.Add(this.label3);
            this.IP_AddressGroupBox.Controls.Add(this.label2);
            this.IP_AddressGroupBox.Controls.Add(this.rt_port);
            this.IP_AddressGroupBox.Controls.Add(this.l_port);
            this.IP_AddressGroupBox.Controls.Add(this.rt_portLabel);
            this.IP_AddressGroupBox.Controls.Add(this.l_portLabel);
            this.IP_AddressGroupBox.Controls.Add(this.label1);
            this.IP_AddressGroupBox.Location = new System.Drawing.Point(9, 12);
            this.IP_AddressGroupBox.Name = "IP_AddressGroupBox";
            this.IP_AddressGroupBox.Size = new System.Drawing.Size(312, 203);
            this.IP_AddressGroupBox.TabIndex = 0;
            this.IP_AddressGroupBox.TabStop = false;
            this.IP_AddressGroupBox.Text = "Назначение портов сервера *";
            // 
            // outerIpLabel
            // 
            this.outerIpLabel.AutoSize = true;
            this.outerIpLabel.Location = new System.Drawing.Point(15, 73);
            this.outerIpLabel.Name = "outerIpLabel";
            this.outerIpLabel.Size = new System.Drawing.Size(143, 13);
            this.outerIpLabel.TabIndex = 4;
            this.outerIpLabel.Text = "Внешний IP-адрес сервера";
            // 
            // OuterIpTextBox
            // 
            this.OuterIpTextBox.Location = new System.Drawing.Point(177, 73);
            this.OuterIpTextBox.Name = "OuterIpTextBox";
            this.OuterIpTextBox.Size = new System.Drawing.Size(126, 20);
            this.OuterIpTextBox.TabIndex = 3;
            // 
            // ServerAddressIPCheckBox
            // 
            this.ServerAddressIPCheckBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ServerAddressIPCheckBox.FormattingEnabled = true;
            this.ServerAddressIPCheckBox.Location = new System.Drawing.Point(177, 25);
            this.ServerAddressIPCheckBox.Name = "ServerAddressIPCheckBox";
            this.ServerAddressIPCheckBox.Size = new System.Drawing.Size(127, 21);
            this.ServerAddressIPCheckBox.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 178);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "  программы";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 165);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(250, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "* Изменения вступят в силу после перезапуска";
            // 
            // rt_port
            // 
            this.rt_port.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rt_port.Enabled = false;
            this.rt_port.Location = new System.Drawing.Point(177, 132);
            this.rt_port.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.rt_port.Name = "rt_port";
            this.rt_port.Size = new System.Drawing.Size(126, 20);
            this.rt_port.TabIndex = 2;
            this.rt_port.Value = new decimal(new int[] {
            3308,
            0,
            0,
            0});
            // 
            // l_port
            // 
            this.l_port.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.l_port.Enabled = false;
            this.l_port.Location = new System.Drawing.Point(177, 106);
            this.l_port.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.l_port.Name = "l_port";
            this.l_port.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.l_port.Size = new System.Drawing.Size(126, 20);
            this.l_port.TabIndex = 2;
            this.l_port.Value = new decimal(new int[] {
            3307,
            0,
            0,
            0});
            // 
            // rt_portLabel
            // 
            this.rt_portLabel.AutoSize = true;
            this.rt_portLabel.Location = new System.Drawing.Point(15, 132);
            this.rt_portLabel.Name = "rt_portLabel";
            this.rt_portLabel.Size = new System.Drawing.Size(135, 13);
            this.rt_portLabel.TabIndex = 0;
            this.rt_portLabel.Text = "Порт реального времени";
            // 
            // l_portLabel
            // 
            this.l_portLabel.AutoSize = true;
            this.l_portLabel.Location = new System.Drawing.Point(15, 106);
            this.l_portLabel.Name = "l_portLabel";
            this.l_portLabel.Size = new System.Drawing.Size(139, 13);
            this.l_portLabel.TabIndex = 0;
            this.l_portLabel.Text = "Слушающий порт сервера";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 39);
            this.label1.TabIndex = 0;
            this.label1.Text = "Внутренний IP-адрес\n\rсервера для удаленного\n\rподключения клиентов";
            // 
            // ServerSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.IP_AddressGroupBox);
            this.Name = "ServerSettingsControl";
            this.Size = new System.Drawing.Size(329, 232);
            this.IP_AddressGroupBox.ResumeLayout(false);
            this.IP_AddressGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rt_port)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.l_port)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox IP_AddressGroupBox;
        private System.Windows.Forms.NumericUpDown l_port;
        private System.Windows.Forms.Label l_portLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown rt_port;
        private System.Windows.Forms.Label rt_portLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox ServerAddressIPCheckBox;
        private System.Windows.Forms.TextBox OuterIpTextBox;
        private System.Windows.Forms.Label outerIpLabel;
    }
}
