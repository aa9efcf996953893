/*
 * A compact control for a recording rate given as a value plus a unit, either к/с or к/м. For к/с
 * the value is picked from the list of allowed integers passed to the constructor; for к/м it is
 * set in a counter. Both editors fill the same space and only one is visible. Switching units
 * swaps them and carries the value across, and Значение reads the editor for the unit currently
 * selected.
 */
namespace ВидеоКлиент.utils.Dialogs;

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

public class СкоростьЗаписиDialog : System.Windows.Forms.UserControl {
	protected System.Windows.Forms.ComboBox ЗначениеComboBox;
	protected System.Windows.Forms.NumericUpDown ЗначениеUpDown;
	protected System.Windows.Forms.ComboBox ЕдиницыComboBox;

	private System.ComponentModel.Container components = null;

	private int[] допустимыеЗначения;

	public string Единицы
	{
		get
		{
			return ЕдиницыComboBox.Text;
		}
		set
		{
			ЕдиницыComboBox.Text = value;
		}
	}

	/// <summary>
	/// The к/м branch goes through NumericUpDown.Value, so a number outside 0..59 throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public int Значение
	{
		get
		{
			if (Единицы == "к/с")
				return int.Parse(ЗначениеComboBox.Text);
			else
				return (int)ЗначениеUpDown.Value;
		}
		set
		{
			if (Единицы == "к/с")
				ЗначениеComboBox.Text = value.ToString();
			else
				ЗначениеUpDown.Value = value;
		}
	}


	// Конструктор для инициализации
	public СкоростьЗаписиDialog (int[] допустимыеЗначения)
	{
		this.допустимыеЗначения = допустимыеЗначения;

		// Обязательный вызов для конструктора
		InitializeComponent ();
		

		// These items must exist before the unit is selected below, because selecting fires
		// Единицы_SelectedIndexChanged, which reads Items[0]; an empty array makes that read
		// throw.
		foreach (int i in допустимыеЗначения)
			ЗначениеComboBox.Items.Add (i.ToString ());

		ЕдиницыComboBox.Items.AddRange (new object[] { "к/с", "к/м" });
		ЕдиницыComboBox.SelectedIndex = 0;
		ЗначениеComboBox.SelectedIndex = 0;
	}

	// Освободить все используемые ресурсы
	protected override void Dispose( bool disposing ) {
		if( disposing )
			if (components != null) 
				components.Dispose();
		base.Dispose( disposing );
	}

	// Обязательный метод для поддержки конструктора - изменять 
	// содержимое данного метода при помощи редактора кода
	private void InitializeComponent () {
		this.ЕдиницыComboBox = new System.Windows.Forms.ComboBox();
		this.ЗначениеComboBox = new System.Windows.Forms.ComboBox();
		this.ЗначениеUpDown = new System.Windows.Forms.NumericUpDown();
		((System.ComponentModel.ISupportInitialize)(this.ЗначениеUpDown)).BeginInit();
		this.SuspendLayout();
		// 
		// ЕдиницыComboBox
		// 
		this.ЕдиницыComboBox.Dock = System.Windows.Forms.DockStyle.Right;
		this.ЕдиницыComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ЕдиницыComboBox.Location = new System.Drawing.Point(72, 0);
		this.ЕдиницыComboBox.Name = "ЕдиницыComboBox";
		this.ЕдиницыComboBox.Size = new System.Drawing.Size(64, 21);
		this.ЕдиницыComboBox.TabIndex = 2;
		this.ЕдиницыComboBox.SelectedIndexChanged += new System.EventHandler(this.Единицы_SelectedIndexChanged);
		// 
		// ЗначениеComboBox
		// 
		this.ЗначениеComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
		this.ЗначениеComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ЗначениеComboBox.Location = new System.Drawing.Point(0, 0);
		this.ЗначениеComboBox.MaxDropDownItems = 10;
		this.ЗначениеComboBox.Name = "ЗначениеComboBox";
		this.ЗначениеComboBox.Size = new System.Drawing.Size(72, 21);
		this.ЗначениеComboBox.TabIndex = 0;
		// 
		// ЗначениеUpDown
		// 
		this.ЗначениеUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
		this.ЗначениеUpDown.Location = new System.Drawing.Point(0, 0);
		this.ЗначениеUpDown.Maximum = new System.Decimal(new int[] {
            59,
            0,
            0,
            0});
		this.ЗначениеUpDown.Name = "ЗначениеUpDown";
		this.ЗначениеUpDown.Size = new System.Drawing.Size(72, 20);
		this.ЗначениеUpDown.TabIndex = 3;
		this.ЗначениеUpDown.Visible = false;
		// 
		// СкоростьЗаписиDialog
		// 
		this.Controls.Add(this.ЗначениеComboBox);
		this.Controls.Add(this.ЗначениеUpDown);
		this.Controls.Add(this.ЕдиницыComboBox);
		this.Name = "СкоростьЗаписиDialog";
		this.Size = new System.Drawing.Size(136, 21);
		((System.ComponentModel.ISupportInitialize)(this.ЗначениеUpDown)).EndInit();
		this.ResumeLayout(false);

	}
	protected override void OnSizeChanged(EventArgs e)
	{
		base.OnSizeChanged (e);
		// Keeps the control exactly as tall as the value combo box, so only its width can be
		// changed from outside.
		if (Height != ЗначениеComboBox.Height)
			Height = ЗначениеComboBox.Height;
	}

	private void Единицы_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Switching to к/м copies the listed rate into the counter.
		if (Единицы == "к/м")
		{
			ЗначениеComboBox.Visible = false;
			ЗначениеUpDown.Visible = true;
			try
			{
				// A listed rate above the counter's maximum of 59 makes this assignment throw; the
				// empty catch then leaves the counter at its previous value, e.g. rate 60 after
				// counter 12 keeps 12.
				ЗначениеUpDown.Value = int.Parse(ЗначениеComboBox.Text);
			}
			catch{}
		}
		else
		{
			ЗначениеComboBox.Visible = true;
			ЗначениеUpDown.Visible = false;
			// Takes the largest listed rate not above the counter, e.g. list 1, 5, 10, 25 and
			// counter 7 gives 5. Below the first rate, the first rate is used.
			string new_item = (string)ЗначениеComboBox.Items[0];
			// The loop stops at the first item larger than the counter, so the result follows the
			// rule above only when допустимыеЗначения is in ascending order.
			foreach (string item in ЗначениеComboBox.Items)
			{
				if ((int)ЗначениеUpDown.Value == int.Parse(item))
				{
					new_item = item;
					break;
				}
				if ((int)ЗначениеUpDown.Value < int.Parse(item))
					break;
				else
					new_item = item;
			}
			ЗначениеComboBox.Text = new_item; 
		}
	}
}
