namespace Alrelin.Auto.Controls.CarNoCorrection {
	partial class CarCorrectionPanel {
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox textBoxCarNo;
		private System.Windows.Forms.TextBox textBoxCarNoRegion;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panelControl;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Button buttonDel;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonList;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		private void InitializeComponent () {
			this.components = new System.ComponentModel.Container ();
			this.panel1 = new System.Windows.Forms.Panel ();
			this.buttonList = new System.Windows.Forms.Button ();
			this.panel2 = new System.Windows.Forms.Panel ();
			this.textBoxCarNoRegion = new System.Windows.Forms.TextBox ();
			this.textBoxCarNo = new System.Windows.Forms.TextBox ();
			this.panelControl = new System.Windows.Forms.Panel ();
			this.buttonSave = new System.Windows.Forms.Button ();
			this.labelInfo = new System.Windows.Forms.Label ();
			this.buttonDel = new System.Windows.Forms.Button ();
			this.panelButtons = new System.Windows.Forms.Panel ();
			this.toolTip1 = new System.Windows.Forms.ToolTip (this.components);
			this.panel1.SuspendLayout ();
			this.panelButtons.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// panel1
			// 
			this.panel1.Controls.Add (this.buttonList);
			this.panel1.Controls.Add (this.panel2);
			this.panel1.Controls.Add (this.textBoxCarNoRegion);
			this.panel1.Controls.Add (this.textBoxCarNo);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point (0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size (280, 44);
			this.panel1.TabIndex = 0;
			// 
			// buttonList
			// 
			this.buttonList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonList.Location = new System.Drawing.Point (176, 0);
			this.buttonList.Name = "buttonList";
			this.buttonList.Size = new System.Drawing.Size (32, 44);
			this.buttonList.TabIndex = 3;
			this.buttonList.Text = ">>";
			this.toolTip1.SetToolTip (this.buttonList, "Показать список возможных номеров");
			this.buttonList.Visible = false;
			this.buttonList.Click += new System.EventHandler (this.buttonList_Click);
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point (208, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size (8, 44);
			this.panel2.TabIndex = 2;
			// 
			// textBoxCarNoRegion
			// 
			this.textBoxCarNoRegion.Dock = System.Windows.Forms.DockStyle.Right;
			this.textBoxCarNoRegion.Font = new System.Drawing.Font ("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBoxCarNoRegion.Location = new System.Drawing.Point (216, 0);
			this.textBoxCarNoRegion.MaxLength = 3;
			this.textBoxCarNoRegion.Name = "textBoxCarNoRegion";
			this.textBoxCarNoRegion.Size = new System.Drawing.Size (64, 44);
			this.textBoxCarNoRegion.TabIndex = 4;
			this.textBoxCarNoRegion.Text = "**";
			this.textBoxCarNoRegion.KeyPress += new System.Windows.Forms.KeyPressEventHandler (this.textBoxRegion_KeyPress);
			this.textBoxCarNoRegion.TextChanged += new System.EventHandler (this.textBoxRegion_TextChanged);
			// 
			// textBoxCarNo
			// 
			this.textBoxCarNo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxCarNo.Font = new System.Drawing.Font ("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBoxCarNo.Location = new System.Drawing.Point (0, 0);
			this.textBoxCarNo.MaxLength = 8;
			this.textBoxCarNo.Name = "textBoxCarNo";
			this.textBoxCarNo.Size = new System.Drawing.Size (280, 44);
			this.textBoxCarNo.TabIndex = 2;
			this.textBoxCarNo.Text = "******";
			this.textBoxCarNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler (this.textBoxCarNo_KeyPress);
			this.textBoxCarNo.TextChanged += new System.EventHandler (this.textBoxCarNo_TextChanged);
			this.textBoxCarNo.Leave += new System.EventHandler (this.textBoxCarNo_Leave);
			this.textBoxCarNo.Enter += new System.EventHandler (this.textBoxCarNo_Enter);
			// 
			// panelControl
			// 
			this.panelControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl.Location = new System.Drawing.Point (0, 136);
			this.panelControl.Name = "panelControl";
			this.panelControl.Size = new System.Drawing.Size (280, 248);
			this.panelControl.TabIndex = 5;
			// 
			// buttonSave
			// 
			this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSave.BackColor = System.Drawing.SystemColors.Control;
			this.buttonSave.Location = new System.Drawing.Point (8, 64);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size (264, 48);
			this.buttonSave.TabIndex = 0;
			this.buttonSave.Text = "OK";
			this.buttonSave.Click += new System.EventHandler (this.buttonSave_Click);
			// 
			// labelInfo
			// 
			this.labelInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelInfo.Location = new System.Drawing.Point (0, 44);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size (280, 16);
			this.labelInfo.TabIndex = 2;
			// 
			// buttonDel
			// 
			this.buttonDel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDel.Location = new System.Drawing.Point (8, 112);
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.Size = new System.Drawing.Size (264, 23);
			this.buttonDel.TabIndex = 1;
			this.buttonDel.Text = "Удалить";
			this.buttonDel.Click += new System.EventHandler (this.buttonDel_Click);
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add (this.labelInfo);
			this.panelButtons.Controls.Add (this.panel1);
			this.panelButtons.Controls.Add (this.buttonSave);
			this.panelButtons.Controls.Add (this.buttonDel);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelButtons.Location = new System.Drawing.Point (0, 0);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size (280, 136);
			this.panelButtons.TabIndex = 4;
			// 
			// CarCorrectionPanel
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add (this.panelControl);
			this.Controls.Add (this.panelButtons);
			this.Name = "CarCorrectionPanel";
			this.Size = new System.Drawing.Size (280, 384);
			this.panel1.ResumeLayout (false);
			this.panelButtons.ResumeLayout (false);
			this.ResumeLayout (false);
		}
	}
}
