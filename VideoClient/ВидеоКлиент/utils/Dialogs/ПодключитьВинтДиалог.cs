/*
 * Lets the user choose one device from a drop-down list. The constructor stores the devices and
 * the filter, then runs the checkbox handler once to fill the list. That checkbox starts hidden
 * and unchecked, so the full list is shown unless it is made visible and ticked. OK, Cancel and X
 * store their button's DialogResult and close.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ВидеоКлиент.utils.Dialogs
{
	public class ПодключитьВинтДиалог : CommonControls.Dialogs.ДиалогBase
	{
		#region **************************************** Поля

		private System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.Button button_X;
		private Label label1;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Отмена;
		private System.Windows.Forms.GroupBox groupBox;
		private CheckBox checkBox_Filter;
		private ComboBox comboBox_винты;

		/// <summary>
		/// Full device list, enumerated again on every refill.
		/// </summary>
		private readonly IEnumerable<СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle> устройства;
		private readonly FilterDelegate фильтрСовместимыхУстройств;

		#endregion **************************************** Поля
		#region **************************************** дизайнерский код

		/// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		void InitializeComponent()
		{
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.checkBox_Filter = new System.Windows.Forms.CheckBox();
			this.button_X = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Отмена = new System.Windows.Forms.Button();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.comboBox_винты = new System.Windows.Forms.ComboBox();
			this.panel_Подложка.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.checkBox_Filter);
			this.panel_Подложка.Controls.Add(this.button_X);
			this.panel_Подложка.Controls.Add(this.label1);
			this.panel_Подложка.Controls.Add(this.button_OK);
			this.panel_Подложка.Controls.Add(this.button_Отмена);
			this.panel_Подложка.Controls.Add(this.groupBox);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(264, 128);
			this.panel_Подложка.TabIndex = 14;
			// 
			// checkBox_Filter
			// 
			this.checkBox_Filter.Anchor =
			    ((System.Windows.Forms.AnchorStyles)
			     (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBox_Filter.Location = new System.Drawing.Point(16, 80);
			this.checkBox_Filter.Name = "checkBox_Filter";
			this.checkBox_Filter.Size = new System.Drawing.Size(232, 16);
			this.checkBox_Filter.TabIndex = 15;
			this.checkBox_Filter.Text = "Только совместимые устройства";
			this.checkBox_Filter.Visible = false;
			this.checkBox_Filter.CheckedChanged += new System.EventHandler(this.checkBox_Filter_CheckedChanged);
			// 
			// button_X
			// 
			this.button_X.Anchor =
			    ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_X.Font =
			    new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(244, 0);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(16, 16);
			this.button_X.TabIndex = 14;
			this.button_X.Text = "X";
			this.button_X.Click += new System.EventHandler(this.button_Click);
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(24, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(216, 16);
			this.label1.TabIndex = 13;
			this.label1.Text = "Подключение внешнего носителя";
			// 
			// button_OK
			// 
			this.button_OK.Anchor =
			    ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_OK.Location = new System.Drawing.Point(96, 96);
			this.button_OK.Name = "button_OK";
			this.button_OK.TabIndex = 12;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_Click);
			// 
			// button_Отмена
			// 
			this.button_Отмена.Anchor =
			    ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Отмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Отмена.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_Отмена.Location = new System.Drawing.Point(176, 96);
			this.button_Отмена.Name = "button_Отмена";
			this.button_Отмена.TabIndex = 11;
			this.button_Отмена.Text = "Cancel";
			this.button_Отмена.Click += new System.EventHandler(this.button_Click);
			// 
			// groupBox
			// 
			this.groupBox.Anchor =

			    ((System.Windows.Forms.AnchorStyles)
			     (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox.Controls.Add(this.comboBox_винты);
			this.groupBox.Location = new System.Drawing.Point(5, 32);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(250, 42);
			this.groupBox.TabIndex = 10;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Устройство";
			// 
			// comboBox_винты
			// 
			this.comboBox_винты.Anchor =
			    ((System.Windows.Forms.AnchorStyles)
			     (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_винты.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_винты.Location = new System.Drawing.Point(8, 16);
			this.comboBox_винты.Name = "comboBox_винты";
			this.comboBox_винты.Size = new System.Drawing.Size(232, 21);
			this.comboBox_винты.TabIndex = 0;
			// 
			// ПодключитьВинтДиалог
			// 
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ПодключитьВинтДиалог";
			this.Size = new System.Drawing.Size(264, 128);
			this.panel_Подложка.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion **************************************** дизайнерский код
		#region **************************************** конструктор и вспомогательные методы

		public СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle ВыбранноеУстройство
		{
			get { return (СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle) comboBox_винты.SelectedItem; }
		}

		public ПодключитьВинтДиалог(IEnumerable<СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle> устройства,
		                            FilterDelegate фильтрСовместимыхУстройств)
		{
			//
			// Обязательно для поддержки конструктора форм Windows.Forms
			//
			InitializeComponent();

			this.устройства = устройства;
			this.фильтрСовместимыхУстройств = фильтрСовместимыхУстройств;

			checkBox_Filter_CheckedChanged(checkBox_Filter, EventArgs.Empty);
		}

		#endregion **************************************** конструктор и вспомогательные методы

		private void button_Click(object sender, System.EventArgs e)
		{
			// Each button carries its own result in DialogResult, so this one handler serves all
			// three.
			dialogResult = ((Button) sender).DialogResult;
			Закрыть();
		}

		private void checkBox_Filter_CheckedChanged(object sender, EventArgs e)
		{
			// Rebuilds the list from scratch. When ticked, the list comes from the filter
			// delegate's output; when unticked, it holds all devices. The first item is selected
			// if there is any, so a toggle drops the earlier choice.
			comboBox_винты.Items.Clear();

			foreach (СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle a in
				checkBox_Filter.Checked ?
					фильтрСовместимыхУстройств(устройства) : устройства)
				comboBox_винты.Items.Add(a);

			if (comboBox_винты.Items.Count > 0)
				comboBox_винты.SelectedIndex = 0;
		}

		/// <summary>
		/// Takes the full device list and returns the subset shown while the filter box is ticked.
		/// </summary>
		public delegate IEnumerable<СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle> FilterDelegate(
			IEnumerable<СменныйНосительНаКлиентеДиалог.HddDescriptionWithTitle> collection);
	}
}
