/*
 * Owner-drawn menu items that carry extra appearance settings (image list, highlight style,
 * shortcut flag, image index, symbol and its colour) and hand sizing and painting to a MenuHelper.
 * Setting OwnerDraw makes the menu system call OnMeasureItem for the item's size and OnDrawItem
 * for each paint, and both pass their Graphics on to the helper built in the constructor. MenuData
 * groups some of the settings so a designer shows them as one expandable property.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

namespace TALVORIA.Windows.Forms
{
	public class MenuData
	{
		[DefaultValue(null)]
		[Category("Appearance")]
		public ImageList ImageList { get { return  _imageList; } set { _imageList = value; }}
		private ImageList _imageList;

		[DefaultValue(typeof(HighlightStyle), "Simple")]
		[Category("Appearance")]
		public HighlightStyle HighlightStyle { get { return  _highlightStyle; } set { _highlightStyle = value; }}
		private HighlightStyle _highlightStyle;

		[DefaultValue(true)]
		[Category("Appearance")]
		public bool ShortCuts { get { return  _shortCuts; } set { _shortCuts = value; }}
		private bool _shortCuts = true;
	}

	public class MenuItemEx : MenuItem, IMenuData
	{
		#region Ctor
		/// <summary>
		/// Every other constructor chains here. _menuData already exists from its field
		/// initializer, so it can take the image list before MenuHelper is built from the same
		/// list.
		/// </summary>
		public MenuItemEx(string text, string tag, ImageList imageList)
		{
			Text = text;
			_tag = tag;
			OwnerDraw = true; 
			_menuData.ImageList = imageList;
			menuHelper = new MenuHelper(this, this, imageList); 
		}

		public MenuItemEx(ImageList imageList) : this(string.Empty, string.Empty, imageList)
		{
		}

		public MenuItemEx(string text, ImageList imageList) : this(text, string.Empty, imageList)
		{
		}

		public MenuItemEx(string text, EventHandler handler, ImageList imageList) : this(text, imageList)
		{
			Click += handler;
		}
		#endregion

		private MenuHelper menuHelper;
		public object Tag { get { return _tag; } set { _tag = value; } }
		private object _tag;

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		public MenuData MenuData { get { return _menuData; } set { _menuData = value; } }
		private MenuData _menuData = new MenuData();

		/// <summary>
		/// Изображение для данного элемента меню из ImageList. 
		/// </summary>
		[Category("Appearance")]
		public int ImageIndex { get { return _imageIndex; } set { _imageIndex = value; }}
		private int _imageIndex;

		[Category("Appearance")]
		public string Symbol { get { return _symbol; } set { _symbol = value; }}
		private string _symbol;

		[Category("Appearance")]
		public Color SymbolColor { get { return this.color; } set { this.color = value; }}
		private Color color;

		public void Invalidate()
		{
			// Flips Enabled and flips it back, so the value ends where it started; only the two
			// property writes happen.
			Enabled = !Enabled;
			Enabled = !Enabled;
		}

		protected override void OnMeasureItem(System.Windows.Forms.MeasureItemEventArgs e)
		{
			base.OnMeasureItem(e);
			e.ItemHeight = menuHelper.CalcHeight(e.Graphics);
			e.ItemWidth = menuHelper.CalcWidth(e.Graphics);
		}

		protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
		{
			base.OnDrawItem (e);
			// DrawItemState is a flag set, and the item counts as selected whenever the Selected
			// bit is among the flags.
			bool selected = (e.State & DrawItemState.Selected) > 0;
			// The background is painted first so that the separator, or the text and the image
			// picked by ImageIndex (read at draw time), lands on top of it.
			menuHelper.DrawBackground(e.Bounds, selected, e.Graphics);
			if (menuHelper.IsSeperator())
				menuHelper.DrawSeperator(e.Bounds, e.Graphics);
			else
				menuHelper.DrawMenu(e.Bounds, selected, ImageIndex, e.Graphics);
		}
	}
}
