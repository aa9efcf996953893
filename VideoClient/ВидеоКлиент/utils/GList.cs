/*
 * Owner-drawn ComboBox and ListBox variants that render GListBoxItem entries with an optional
 * image, text colour and indentation. Both controls pass each item to the shared static
 * GComboBox.OnDrawItemBase. That method draws any other kind of object by its ToString and, for an
 * index outside the item list, draws the control's Text. Each control's ImageList is set by the
 * caller and passed to the renderer on every draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Элемент списка
	/// </summary>
    public class GListBoxItem
    {	
        private object tag = null;
        private string  _myText;
        private int     _myImageIndex;
        private Color color;			// цвет
        /// <summary>
        /// Indent level: each step is one image width, or 10 pixels when there is no image size.
        /// </summary>
        private int tab;
        /// <summary>
        /// Becomes true once a colour is given through the constructor or the Color setter; nothing
        /// sets it back to false.
        /// </summary>
        private bool сolorEnabled;

		public object Tag 
		{
			get{return tag;}
			set{tag = value;}
		}

		public int Tab // Отступ
		{
			get 
			{
				return tab;

			}	 
			set 
			{
				tab = value;
			}
		}

		public Color Color
		{
			get {return color;}
			set {color = value; сolorEnabled = true;}
		}

		public bool ColorEnabled
		{
			get {return сolorEnabled;}
		}

		public string Text 
		{
			get {return _myText;}
			set {_myText = value;}
		}
	
		public int ImageIndex 
		{
			get {return _myImageIndex;}
			set {_myImageIndex = value;}
		}

		/// <summary>
		/// An ImageIndex of -1 means no image, and the other constructors chain here with -1.
		/// </summary>
		public GListBoxItem(string text, int index) 
		{
            _myText = text;
            _myImageIndex = index;
		}

		public GListBoxItem(string text, Color color) : this(text, -1)
		{
			this.color = color;
			сolorEnabled = true;
		}

		public GListBoxItem(string text) : this(text, -1)
		{
		}

		public GListBoxItem() : this("")
		{
		}

		public override string ToString() 
		{
			return _myText;
		}
    }

    public class GComboBox : ComboBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
        	base.OnKeyDown (e);
        	// Return is checked after the base handler, so KeyDown subscribers run before
        	// EnterPressed.
        	if(e.KeyCode == Keys.Return)
                OnEnterPressed();
        }	

        public event EventHandler EnterPressed;

        protected void OnEnterPressed()
        {
            if (EnterPressed != null)
                EnterPressed(this, EventArgs.Empty);
        }

        private ImageList _myImageList;

        public ImageList ImageList
        {
            get { return _myImageList; }
            set { _myImageList = value; }
        }

        public GComboBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        public static void OnDrawItemBase(object _item, ImageList _myImageList, string defaultText, DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            Rectangle bounds = e.Bounds;
            Size imageSize = _myImageList == null ? new Size(0, 0) : _myImageList.ImageSize;
            
            if(_item is GListBoxItem)
            {
                GListBoxItem    item = ((GListBoxItem)_item);
                Brush        brush = new SolidBrush(item.ColorEnabled ? item.Color : e.ForeColor);
                
                // For example, 16-pixel images with Tab 2 give a 32-pixel indent, and no image
                // list with Tab 3 gives 30.
                int         widthMargin = (imageSize.Width == 0 ? 10 : imageSize.Width) * item.Tab;
                if (item.ImageIndex != -1)
                {
                    _myImageList.Draw(e.Graphics, widthMargin + bounds.Left, bounds.Top, item.ImageIndex);
                    // The text starts after the image, shifted right by the image width.
                    e.Graphics.DrawString(item.Text, e.Font, brush, widthMargin + bounds.Left + imageSize.Width, bounds.Top);
                }
                else
                {
                    e.Graphics.DrawString(item.Text, e.Font, brush, widthMargin + bounds.Left, bounds.Top);
                }
                brush.Dispose();
            }
            else
            {
                // Objects that are not GListBoxItem are drawn in the control's fore colour, with
                // no indent or image.
                Brush          brush = new SolidBrush(e.ForeColor);
                if (_item != null)
                    e.Graphics.DrawString(_item.ToString(), e.Font, brush, bounds.Left, bounds.Top);
                else
                    e.Graphics.DrawString(defaultText, e.Font, brush, bounds.Left, bounds.Top);
                brush.Dispose();
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // An out-of-range index such as -1 passes a null item, so the control's Text is drawn
            // instead.
            if (e.Index >= 0 && e.Index < this.Items.Count)
                OnDrawItemBase(this.Items[e.Index], _myImageList, this.Text, e);
            else
                OnDrawItemBase(null, _myImageList, this.Text, e);
            
            // The base call raises the DrawItem event after the custom drawing, so subscribers can
            // paint over it.
            base.OnDrawItem(e);
        }
    }

    public class GListBox : ListBox
    {
        private ImageList _myImageList;

        public ImageList ImageList 
        {
            get { return _myImageList; }
            set { _myImageList = value; }
        }

        public GListBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < this.Items.Count)
                GComboBox.OnDrawItemBase(this.Items[e.Index], _myImageList, this.Text, e);
            else
                GComboBox.OnDrawItemBase(null, _myImageList, this.Text, e);
            
            base.OnDrawItem(e);
        }
    }
}
