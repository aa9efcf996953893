namespace ВидеоКлиент.Логика.ПроверкаHotSwap
{
	partial class HotSwapVerifyForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Step2 = new System.Windows.Forms.Button();
			this.Step3 = new System.Windows.Forms.Button();
			this.Step4 = new System.Windows.Forms.Button();
			this.EnableAllDisks = new System.Windows.Forms.Button();
			this.HDDsPictureBox = new System.Windows.Forms.PictureBox();
			this.DisableAllWithout1611 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.HDDsPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// Step2
			// 
			this.Step2.Location = new System.Drawing.Point(9, 41);
			this.Step2.Name = "Step2";
			this.Step2.Size = new System.Drawing.Size(238, 22);
			this.Step2.TabIndex = 1;
			this.Step2.Tag = "1";
			this.Step2.Text = "Включить 2,7,12";
			this.Step2.UseVisualStyleBackColor = true;
			this.Step2.Click += new System.EventHandler(this.Step_Click);
			// 
			// Step3
			// 
			this.Step3.Location = new System.Drawing.Point(9, 70);
			this.Step3.Name = "Step3";
			this.Step3.Size = new System.Drawing.Size(238, 22);
			this.Step3.TabIndex = 2;
			this.Step3.Tag = "2";
			this.Step3.Text = "Включить 3, 8, 9 ";
			this.Step3.UseVisualStyleBackColor = true;
			this.Step3.Click += new System.EventHandler(this.Step_Click);
			// 
			// Step4
			// 
			this.Step4.Location = new System.Drawing.Point(9, 99);
			this.Step4.Name = "Step4";
			this.Step4.Size = new System.Drawing.Size(238, 22);
			this.Step4.TabIndex = 3;
			this.Step4.Tag = "3";
			this.Step4.Text = "Включить 4, 5, 10";
			this.Step4.UseVisualStyleBackColor = true;
			this.Step4.Click += new System.EventHandler(this.Step_Click);
			// 
			// EnableAllDisks
			// 
			this.EnableAllDisks.Location = new System.Drawing.Point(9, 128);
			this.EnableAllDisks.Name = "EnableAllDisks";
			this.EnableAllDisks.Size = new System.Drawing.Size(238, 22);
			this.EnableAllDisks.TabIndex = 4;
			this.EnableAllDisks.Text = "Включить все";
			this.EnableAllDisks.UseVisualStyleBackColor = true;
			this.EnableAllDisks.Click += new System.EventHandler(this.EnableAllHDDs_Click);
			// 
			// HDDsPictureBox
			// 
			this.HDDsPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.HDDsPictureBox.Location = new System.Drawing.Point(256, 14);
			this.HDDsPictureBox.Name = "HDDsPictureBox";
			this.HDDsPictureBox.Size = new System.Drawing.Size(397, 136);
			this.HDDsPictureBox.TabIndex = 5;
			this.HDDsPictureBox.TabStop = false;
			// 
			// DisableAllWithout1611
			// 
			this.DisableAllWithout1611.Location = new System.Drawing.Point(9, 12);
			this.DisableAllWithout1611.Name = "DisableAllWithout1611";
			this.DisableAllWithout1611.Size = new System.Drawing.Size(238, 23);
			this.DisableAllWithout1611.TabIndex = 6;
			this.DisableAllWithout1611.Text = "Отключить все кроме 1,6,11";
			this.DisableAllWithout1611.UseVisualStyleBackColor = true;
			this.DisableAllWithout1611.Click += new System.EventHandler(this.DisableAllHDDExcept_Click);
			// 
			// HotSwapVerifyForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(663, 161);
			this.Controls.Add(this.DisableAllWithout1611);
			this.Controls.Add(this.HDDsPictureBox);
			this.Controls.Add(this.EnableAllDisks);
			this.Controls.Add(this.Step4);
			this.Controls.Add(this.Step3);
			this.Controls.Add(this.Step2);
			this.Name = "HotSwapVerifyForm";
			this.Text = "HotSwapVerifyForm";
			((System.ComponentModel.ISupportInitialize)(this.HDDsPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button Step2;
		private System.Windows.Forms.Button Step3;
		private System.Windows.Forms.Button Step4;
		private System.Windows.Forms.Button EnableAllDisks;
		private System.Windows.Forms.PictureBox HDDsPictureBox;
		private System.Windows.Forms.Button DisableAllWithout1611;
	}
}
