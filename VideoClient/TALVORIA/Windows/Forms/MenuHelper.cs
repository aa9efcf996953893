/*
 * Sizes and paints one owner-drawn menu item for a MenuItem, its IMenuData and a fallback
 * ImageList. The owner calls CalcHeight and CalcWidth while measuring. While drawing it calls
 * DrawBackground and then either DrawSeperator or DrawMenu, using IsSeperator to choose. Widths
 * and drawing share the constants ImageWidth and Padding, so the left column that DrawMenu fills
 * with an image, symbol or check is the one CalcWidth reserved. The shortcut text is added to the
 * width and drawn only when MenuData.ShortCuts is set and the item has a shortcut.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TALVORIA.Windows.Forms
{
	/// <summary>How the selected item of an owner-drawn menu is highlighted.</summary>
	public enum HighlightStyle
	{
		Simple,
	}

	/// <summary>What an owner-drawn menu item tells its helper: its image list and look.</summary>
	public interface IMenuData
	{
		MenuData MenuData { get; set; }

		string Symbol { get; set; }

		Color SymbolColor { get; set; }
	}

	/// <summary>
	/// Measures and draws an owner-drawn menu item: its image (or symbol), its text and shortcut,
	/// the highlight of the selected item and the separator line.
	/// </summary>
	public class MenuHelper
	{
		private const int ImageWidth = 20;
		private const int Padding = 4;

		private readonly MenuItem item;
		private readonly IMenuData data;
		private readonly ImageList imageList;

		public MenuHelper(MenuItem item, IMenuData data, ImageList imageList)
		{
			this.item = item;
			this.data = data;
			this.imageList = imageList;
		}

		public bool IsSeperator()
		{
			// A caption of exactly "-" is what marks an item as a separator line.
			return item.Text == "-";
		}

		public int CalcHeight(Graphics graphics)
		{
			if (IsSeperator())
				return 2 * Padding + 1;
			// Measuring "Wg" covers both a tall capital and a descender, so the height does not
			// depend on the item's own text.
			var textHeight = (int)graphics.MeasureString("Wg", SystemInformation.MenuFont).Height;
			var imageHeight = imageList != null ? imageList.ImageSize.Height : 0;
			// The taller of text and image, plus Padding. For example, text 15 and image 16 give
			// 16 + 4 = 20.
			return System.Math.Max(textHeight, imageHeight) + Padding;
		}

		public int CalcWidth(Graphics graphics)
		{
			// The image column, padding on both sides and the caption; a null Text counts as
			// empty.
			var width = ImageWidth + 2 * Padding + (int)graphics.MeasureString(item.Text ?? string.Empty, SystemInformation.MenuFont).Width;
			if (data.MenuData.ShortCuts && item.Shortcut != Shortcut.None)
				width += 2 * Padding + (int)graphics.MeasureString(ShortcutText(), SystemInformation.MenuFont).Width;
			return width;
		}

		public void DrawBackground(Rectangle bounds, bool selected, Graphics graphics)
		{
			// A disabled item is never highlighted, even when selected.
			graphics.FillRectangle(selected && item.Enabled ? SystemBrushes.Highlight : SystemBrushes.Menu, bounds);
		}

		public void DrawSeperator(Rectangle bounds, Graphics graphics)
		{
			var y = bounds.Top + bounds.Height / 2;
			graphics.DrawLine(SystemPens.ControlDark, bounds.Left + ImageWidth, y, bounds.Right - Padding, y);
		}

		public void DrawMenu(Rectangle bounds, bool selected, int imageIndex, Graphics graphics)
		{
			// The image list in MenuData, when set, wins over the one given to the constructor.
			var images = data.MenuData.ImageList ?? imageList;
			// A symbol replaces the image, and the check glyph appears only when there is neither
			// a symbol nor an image for a valid index.
			if (!string.IsNullOrEmpty(data.Symbol))
			{
				using (var brush = new SolidBrush(data.SymbolColor))
					graphics.DrawString(data.Symbol, SystemInformation.MenuFont, brush, bounds.Left + 2, bounds.Top + 2);
			}
			else if (images != null && imageIndex >= 0 && imageIndex < images.Images.Count)
				images.Draw(graphics, bounds.Left + 2, bounds.Top + (bounds.Height - images.ImageSize.Height) / 2, imageIndex);
			else if (item.Checked)
				ControlPaint.DrawMenuGlyph(graphics, bounds.Left + 2, bounds.Top + 2, ImageWidth - 4, bounds.Height - 4, MenuGlyph.Checkmark);

			// Disabled wins over selected, so a disabled item stays grey under the highlight.
			var textBrush = !item.Enabled ? SystemBrushes.GrayText : selected ? SystemBrushes.HighlightText : SystemBrushes.MenuText;
			var textBounds = new RectangleF(bounds.Left + ImageWidth + Padding, bounds.Top, bounds.Width - ImageWidth - 2 * Padding, bounds.Height);
			using (var format = new StringFormat { LineAlignment = StringAlignment.Center, HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show })
			{
				graphics.DrawString(item.Text, SystemInformation.MenuFont, textBrush, textBounds, format);
				if (data.MenuData.ShortCuts && item.Shortcut != Shortcut.None)
				{
					// The shortcut is drawn in the same rectangle as the caption, but
					// right-aligned, so it lands at the far edge.
					format.Alignment = StringAlignment.Far;
					graphics.DrawString(ShortcutText(), SystemInformation.MenuFont, textBrush, textBounds, format);
				}
			}
		}

		private string ShortcutText()
		{
			// Uses the Keys type converter to turn the shortcut value into its display text.
			return TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)item.Shortcut);
		}
	}
}
