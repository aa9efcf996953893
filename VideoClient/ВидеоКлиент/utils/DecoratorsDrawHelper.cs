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

		/// <summary>A red cross over the node's image: the object is off or not connected.</summary>
		public void DrawX(TreeNode node, Graphics g)
		{
			var иконка = imageList != null ? imageList.ImageSize.Width : 16;
			var x = node.Bounds.Left - иконка - 2;
			var y = node.Bounds.Top + (node.Bounds.Height - иконка) / 2;
			using (var pen = new Pen(Color.Red, 2))
			{
				g.DrawLine(pen, x + 2, y + 2, x + иконка - 2, y + иконка - 2);
				g.DrawLine(pen, x + иконка - 2, y + 2, x + 2, y + иконка - 2);
			}
		}

		/// <summary>A dot at the top of the node's image: the sound of this object is played.</summary>
		public void DrawActivity(TreeNode node, Graphics g)
		{
			DrawMark(node, g, синий, false);
		}

		/// <summary>A dot at the top left of the node's image: the server is reached through a
		/// tunnel, or is a gateway with tunnels.</summary>
		public void DrawTunnel(TreeNode node, Graphics g)
		{
			DrawMark(node, g, красный, true);
		}

		/// <summary>A dot at the top left of the node's image: the server was found in the network
		/// and is not in the project yet.</summary>
		public void DrawFound(TreeNode node, Graphics g)
		{
			DrawMark(node, g, зелёный, true);
		}

		private void DrawMark(TreeNode node, Graphics g, Brush brush, bool слева)
		{
			var иконка = imageList != null ? imageList.ImageSize.Width : 16;
			var x = слева ? node.Bounds.Left - иконка - 2 : node.Bounds.Left - размер - 2;
			g.FillEllipse(brush, x, node.Bounds.Top, размер, размер);
		}

		public void Dispose()
		{
			зелёный.Dispose();
			синий.Dispose();
			красный.Dispose();
		}
	}
}
