using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Two drop-down lists side by side (e.g. a controller and one of its pins) for a drop-down
	/// editor of the property grid.
	/// </summary>
	public class ДваComboBoxа : UserControl
	{
		public ComboBox comboBox1;
		public ComboBox comboBox2;

		public ДваComboBoxа()
		{
			comboBox1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Left, Width = 100 };
			comboBox2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
			Controls.Add(comboBox2);
			Controls.Add(comboBox1);
			Size = new System.Drawing.Size(200, comboBox1.Height);
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			comboBox1.Width = Width / 2;
		}
	}
}
