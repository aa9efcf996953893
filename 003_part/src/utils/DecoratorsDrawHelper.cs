using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Draws the marks beside a node of the objects tree: the filter marks of an archive source
	/// (coloured squares) and the sound mark of a camera with sound.
	/// </summary>
	public class DecoratorsDrawHelper : IDisposable
	{
		private readonly ImageList imageList;
		private readonly int размер;
		private readonly Brush зелёный = new SolidBrush(Color.LimeGreen);
		private readonly Brush синий = new SolidBrush(Color.RoyalBlue);
		private readonly Brush красный = new SolidBrush(Color.Red);

		public DecoratorsDrawHelper(ImageList imageList, int itemHeight)
		{
			this.imageList = imageList;
			размер = Math.Max(4, itemHeight / 3);
		}

		/// <summary>The filter marks right of the node's text.</summary>
		public void DrawFilters(TreeNode node, Graphics g, FilterDecorators filters)
		{
			if (filters == FilterDecorators.Ничего)
				return;
			var x = node.Bounds.Right + 2;
			var y = node.Bounds.Top + (node.Bounds.Height - размер) / 2;
			if ((filters & FilterDecorators.ФильтрВсёЗелёное) != 0)
			{
				g.FillRectangle(зелёный, x, y, 3 * размер, размер);
				return;
			}
			if ((filters & FilterDecorators.ФильтрЧастьКрасный) != 0)
				g.FillRectangle(красный, x, y, размер, размер);
			if ((filters & FilterDecorators.ФильтрЧастьСиний) != 0)
				g.FillRectangle(синий, x + размер, y, размер, размер);
			if ((filters & (FilterDecorators.ФильтрЧастьЗелёный | FilterDecorators.ФильтрЗвукаНаКамереЗелёный)) != 0)
				g.FillRectangle(зелёный, x + 2 * размер, y, размер, размер);
		}

		/// <summary>The sound mark at the node's image: the camera's sound is on.</summary>
		public void DrawSecondarySound(TreeNode node, Graphics g)
		{
			var иконка = imageList != null ? imageList.ImageSize.Width : 16;
			var x = node.Bounds.Left - иконка / 2;
			var y = node.Bounds.Bottom - размер;
			g.FillEllipse(зелёный, x, y, размер, размер);
		}

		public void Dispose()
		{
			зелёный.Dispose();
			синий.Dispose();
			красный.Dispose();
		}
	}
}
