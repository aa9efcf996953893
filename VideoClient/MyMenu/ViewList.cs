using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs;

namespace MyMenu
{
	/// <summary>
	/// A drop-down list of values under a cell: as wide as the column, as high as its items
	/// (at most ten rows); it closes when it loses focus.
	/// </summary>
	public class ViewList : ВыпадающийДиалогBase
	{
		protected ListBox listBox;

		public ViewList(ArrayList data)
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			listBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
			listBox.DataSource = data;
			Controls.Add(listBox);
		}

		public ViewList(ArrayList data, string DisplayMember) : this(data)
		{
			listBox.DisplayMember = DisplayMember;
		}

		protected override Size calcSize(int column_width)
		{
			int rows = listBox.Items.Count < 1 ? 1 : (listBox.Items.Count > 10 ? 10 : listBox.Items.Count);
			return new Size(column_width, rows * listBox.ItemHeight + 4);
		}
	}
}
