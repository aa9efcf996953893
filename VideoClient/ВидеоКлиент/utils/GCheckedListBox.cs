using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Список с флажками, элементы которого рисуются как в GListBox (картинка, отступ, цвет).
	/// </summary>
	public class GCheckedListBox : CheckedListBox
	{
		private ImageList _myImageList;

		public ImageList ImageList
		{
			get { return _myImageList; }
			set { _myImageList = value; }
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				base.OnDrawItem(e);
				return;
			}
			e.DrawBackground();
			// The check box first, then the item as GListBox draws it, to the right of the box.
			int box = e.Bounds.Height - 2;
			ControlPaint.DrawCheckBox(e.Graphics, new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + 1, box, box),
				GetItemChecked(e.Index) ? ButtonState.Checked : ButtonState.Normal);
			var bounds = new Rectangle(e.Bounds.Left + box + 3, e.Bounds.Top, e.Bounds.Width - box - 3, e.Bounds.Height);
			GComboBox.OnDrawItemBase(Items[e.Index], _myImageList, Text,
				new DrawItemEventArgs(e.Graphics, e.Font, bounds, e.Index, e.State, e.ForeColor, e.BackColor));
		}
	}
}
