/*
 * A borderless, topmost drop-down with one counter limited to 1..64; whenever it closes, including
 * when the base class closes it on losing focus, it reports the counter through
 * выбранаНоваяПозиция.
 */
namespace ВидеоКлиент.utils.Dialogs;

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

public class ВыборПредпозицииДиалог : ВыпадающийДиалогBase
{
	private System.Windows.Forms.NumericUpDown numericUpDown;
	public event выбранаНоваяПозицияHandler выбранаНоваяПозиция;

	public int Предпозиция
	{
		get
		{
			return (int)numericUpDown.Value;
		}
		set
		{
			// Values outside 1..64 are ignored and the previous value stays.
			if (value >= numericUpDown.Minimum && value <= numericUpDown.Maximum)
				numericUpDown.Value = value;
		}
	}

	public ВыборПредпозицииДиалог ()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		this.numericUpDown = new System.Windows.Forms.NumericUpDown();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
		this.SuspendLayout();
		// 
		// numericUpDown
		// 
		this.numericUpDown.Location = new System.Drawing.Point(0, 0);
		this.numericUpDown.Maximum = new System.Decimal(new int[] {
            64,
            0,
            0,
            0});
		this.numericUpDown.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
		this.numericUpDown.Name = "numericUpDown";
		this.numericUpDown.Size = new System.Drawing.Size(64, 20);
		this.numericUpDown.TabIndex = 0;
		this.numericUpDown.Value = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
		// 
		// ВыборПредпозицииДиалог
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(64, 20);
		this.Controls.Add(this.numericUpDown);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.MinimumSize = new System.Drawing.Size(64, 20);
		this.Name = "ВыборПредпозицииДиалог";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		this.Text = "ВыборПредпозиции";
		this.TopMost = true;
		((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
		this.ResumeLayout(false);

	}

	protected override void OnClosed(EventArgs e)
	{
		base.OnClosed (e);
		if (выбранаНоваяПозиция != null)
			выбранаНоваяПозиция(this, Предпозиция);
	}

}
