/*
 * Lets the user choose which columns the real-time report table shows and whether new report rows
 * are marked with their group colour. The constructor copies the stored settings from the
 * ProjectOptions singleton into the check boxes. buttonOK_Click copies the check boxes back into a
 * new settings object, stores it, saves the project options and closes the dialog. Cancel closes
 * through its DialogResult without saving anything.
 */
using System;
using System.Windows.Forms;
using System.Resources;

namespace Alrelin.AutoClient.Controls
{
	public class OptionsRealTimeViewForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox checkBoxModel;
		private System.Windows.Forms.CheckBox checkBoxMark;
		private System.Windows.Forms.CheckBox checkBoxGroup;
		private System.Windows.Forms.CheckBox checkBoxOwner;
		private System.Windows.Forms.CheckBox checkBoxDirection;
		private System.Windows.Forms.CheckBox checkBoxChannel;
		private System.Windows.Forms.CheckBox checkBoxTime;
		private System.Windows.Forms.CheckBox checkBoxCarNo;
		private System.Windows.Forms.CheckBox checkBoxAllow;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.CheckBox checkBoxNeedColor;
		private System.Windows.Forms.Button buttonCancel;

		public OptionsRealTimeViewForm()
		{
			InitializeComponent();
			
			Options.RealTimeViewTableOptionsStorage options = Options.ProjectOptions.Instance.RealTimeTableColumnsViewOptions.Value;
			checkBoxAllow.Checked = options.Allow;
			// The stored CarNo value is ignored and the box is always checked; InitializeComponent
			// disables it, so the user cannot clear it and OK always saves CarNo as true.
			checkBoxCarNo.Checked = true;
			checkBoxTime.Checked = options.Time;
			checkBoxChannel.Checked = options.Channel;
			checkBoxDirection.Checked = options.Direction;
			checkBoxOwner.Checked = options.Owner;
			checkBoxGroup.Checked = options.Group;
			checkBoxMark.Checked = options.Mark;
			checkBoxModel.Checked = options.Model;
			checkBoxNeedColor.Checked = options.NeedColor;
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionsRealTimeViewForm));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkBoxModel = new System.Windows.Forms.CheckBox();
			this.checkBoxMark = new System.Windows.Forms.CheckBox();
			this.checkBoxGroup = new System.Windows.Forms.CheckBox();
			this.checkBoxOwner = new System.Windows.Forms.CheckBox();
			this.checkBoxDirection = new System.Windows.Forms.CheckBox();
			this.checkBoxChannel = new System.Windows.Forms.CheckBox();
			this.checkBoxTime = new System.Windows.Forms.CheckBox();
			this.checkBoxCarNo = new System.Windows.Forms.CheckBox();
			this.checkBoxAllow = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.checkBoxNeedColor = new System.Windows.Forms.CheckBox();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(128, 320);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 10;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(224, 320);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 11;
			this.buttonCancel.Text = "Отмена";
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.checkBoxModel);
			this.panel1.Controls.Add(this.checkBoxMark);
			this.panel1.Controls.Add(this.checkBoxGroup);
			this.panel1.Controls.Add(this.checkBoxOwner);
			this.panel1.Controls.Add(this.checkBoxDirection);
			this.panel1.Controls.Add(this.checkBoxChannel);
			this.panel1.Controls.Add(this.checkBoxTime);
			this.panel1.Controls.Add(this.checkBoxCarNo);
			this.panel1.Controls.Add(this.checkBoxAllow);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Location = new System.Drawing.Point(32, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(264, 184);
			this.panel1.TabIndex = 12;
			// 
			// checkBoxModel
			// 
			this.checkBoxModel.Location = new System.Drawing.Point(128, 128);
			this.checkBoxModel.Name = "checkBoxModel";
			this.checkBoxModel.TabIndex = 19;
			this.checkBoxModel.Text = "Модель";
			// 
			// checkBoxMark
			// 
			this.checkBoxMark.Location = new System.Drawing.Point(128, 104);
			this.checkBoxMark.Name = "checkBoxMark";
			this.checkBoxMark.TabIndex = 18;
			this.checkBoxMark.Text = "Марка";
			// 
			// checkBoxGroup
			// 
			this.checkBoxGroup.Location = new System.Drawing.Point(128, 80);
			this.checkBoxGroup.Name = "checkBoxGroup";
			this.checkBoxGroup.TabIndex = 17;
			this.checkBoxGroup.Text = "Группа";
			// 
			// checkBoxOwner
			// 
			this.checkBoxOwner.Location = new System.Drawing.Point(128, 56);
			this.checkBoxOwner.Name = "checkBoxOwner";
			this.checkBoxOwner.TabIndex = 16;
			this.checkBoxOwner.Text = "Владелец";
			// 
			// checkBoxDirection
			// 
			this.checkBoxDirection.Location = new System.Drawing.Point(16, 152);
			this.checkBoxDirection.Name = "checkBoxDirection";
			this.checkBoxDirection.TabIndex = 15;
			this.checkBoxDirection.Text = "Направление";
			// 
			// checkBoxChannel
			// 
			this.checkBoxChannel.Location = new System.Drawing.Point(16, 128);
			this.checkBoxChannel.Name = "checkBoxChannel";
			this.checkBoxChannel.TabIndex = 14;
			this.checkBoxChannel.Text = "Канал";
			// 
			// checkBoxTime
			// 
			this.checkBoxTime.Location = new System.Drawing.Point(16, 104);
			this.checkBoxTime.Name = "checkBoxTime";
			this.checkBoxTime.TabIndex = 13;
			this.checkBoxTime.Text = "Время";
			// 
			// checkBoxCarNo
			// 
			this.checkBoxCarNo.Checked = true;
			this.checkBoxCarNo.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCarNo.Enabled = false;
			this.checkBoxCarNo.Location = new System.Drawing.Point(16, 80);
			this.checkBoxCarNo.Name = "checkBoxCarNo";
			this.checkBoxCarNo.TabIndex = 12;
			this.checkBoxCarNo.Text = "Номер";
			// 
			// checkBoxAllow
			// 
			this.checkBoxAllow.Location = new System.Drawing.Point(16, 56);
			this.checkBoxAllow.Name = "checkBoxAllow";
			this.checkBoxAllow.TabIndex = 11;
			this.checkBoxAllow.Text = "Доступ";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 40);
			this.label1.TabIndex = 10;
			this.label1.Text = "Выберите столбцы, которые необходимо отображать в виде реального времени";
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.checkBoxNeedColor);
			this.panel2.Location = new System.Drawing.Point(40, 208);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(256, 88);
			this.panel2.TabIndex = 13;
			// 
			// checkBoxNeedColor
			// 
			this.checkBoxNeedColor.Location = new System.Drawing.Point(16, 24);
			this.checkBoxNeedColor.Name = "checkBoxNeedColor";
			this.checkBoxNeedColor.Size = new System.Drawing.Size(224, 40);
			this.checkBoxNeedColor.TabIndex = 0;
			this.checkBoxNeedColor.Text = "Обозначать новые строки отчета цветом группы";
			// 
			// OptionsRealTimeViewForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(326, 362);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsRealTimeViewForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Настройка таблицы отчета реального времени";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// A new storage object is built instead of editing the loaded one, so every column
			// flag the dialog manages has to be assigned below.
			Options.RealTimeViewTableOptionsStorage options = new Alrelin.AutoClient.Options.RealTimeViewTableOptionsStorage(null);
			options.Allow = checkBoxAllow.Checked;
			options.CarNo = checkBoxCarNo.Checked;
			options.Time = checkBoxTime.Checked;
			options.Channel = checkBoxChannel.Checked;
			options.Direction = checkBoxDirection.Checked;
			options.Owner = checkBoxOwner.Checked;
			options.Group = checkBoxGroup.Checked;
			options.Mark = checkBoxMark.Checked;
			options.Model = checkBoxModel.Checked;
			options.NeedColor = checkBoxNeedColor.Checked;
			// Assign the new settings before calling Save, so the saved options include them.
			Options.ProjectOptions.Instance.RealTimeTableColumnsViewOptions.Value = options;
			Options.ProjectOptions.Instance.Save();
			// Setting DialogResult closes the modal dialog and reports OK to the caller.
			DialogResult = DialogResult.OK;
		}
	}
}
