/*
 * Lets the user pick a color for a list cell from a drop-down of swatch images. The constructor
 * draws one bordered swatch per palette color and adds a combo item pointing at it, so each item,
 * image and palette entry share one index. LoadColor selects the matching entry. A color not in
 * the palette is first appended to the palette, the images and the items. SelectedColor maps the
 * selected item back to a color through its image index, except after Escape, when it returns the
 * original color.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework.BaseControls;
using ListViewEx;
using GListBoxItem = ВидеоКлиент.utils.GListBoxItem;
using GComboBox = ВидеоКлиент.utils.GComboBox;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
	public class ColorEditorControl : ListViewExControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		GComboBox comboBox_ЦветТитров;

		ImageList imageList_Цвета;


		/// <summary>
		/// Its indexes must stay in step with the image list and the combo items. It grows by one
		/// for each unlisted color that is loaded.
		/// </summary>
		private Color[] стандартныеЦветаТитров = new[] 
		                                         	{
		                                         		Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0),
		                                         		Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 0),
		                                         		Color.FromArgb(0, 255, 255), Color.FromArgb(255, 0, 255),
		                                         		Color.FromArgb(255, 255, 255), Color.FromArgb(0, 0, 0),
                                                        Color.LightGreen,  Color.BlueViolet, Color.DodgerBlue, 
                                                        Color.DarkGreen,  Color.Sienna, Color.Gray, Color.Teal
		                                         	};



		/// <summary>
		/// Used as both the swatch height and the combo item height.
		/// </summary>
		private const int defaultImageHeight = 13;





		private int определитьИндексПоЦвету( Color цвет )
		{
			for( int i = 0; i < стандартныеЦветаТитров.Length; i ++ )
			{
				// Only R, G and B are compared, so a color that differs only in alpha still
				// matches a palette entry.
				if( стандартныеЦветаТитров[ i ].R == цвет.R &&
					стандартныеЦветаТитров[ i ].G == цвет.G &&
					стандартныеЦветаТитров[ i ].B == цвет.B )
				{
					return i;
				}
			}

			// пытаемся нарисовать картинку
			var imageBounds = new Rectangle( 0, 0, imageList_Цвета.ImageSize.Width, imageList_Цвета.ImageSize.Height );
			var image = new Bitmap( imageBounds.Width, imageBounds.Height );
			var gr = Graphics.FromImage( image );
			// The swatch is drawn opaque from the RGB parts, while the palette keeps the color as
			// passed.
			var brush = new SolidBrush( Color.FromArgb( цвет.R, цвет.G, цвет.B ) );
			gr.FillRectangle( brush, imageBounds );
			gr.DrawRectangle( Pens.Black, imageBounds );
			brush.Dispose();
			gr.Dispose();

			// The new index equals the current image count. With the 15-entry palette, an unlisted
			// color becomes index 15 and the palette grows to 16 entries. Loading the same color
			// again finds it, so it is not added twice.
			var newImageIndex = imageList_Цвета.Images.Count;
			imageList_Цвета.Images.Add( image );

			comboBox_ЦветТитров.Items.Add( new GListBoxItem( string.Empty, newImageIndex ) );

			var tmp = new Color[ стандартныеЦветаТитров.Length + 1 ];
			стандартныеЦветаТитров.CopyTo( tmp, 0 );
			tmp[ newImageIndex ] = цвет;
			стандартныеЦветаТитров = tmp;

			return newImageIndex;

		}









		public Color SelectedColor
		{
			get
			{
				if( _escHandled )
				{
					return _oldColor;
				}
				// The image index doubles as the palette index.
				var i = ( (GListBoxItem)comboBox_ЦветТитров.SelectedItem ).ImageIndex;
				return стандартныеЦветаТитров[ i ];
			}
		}





		private Color _oldColor;
		/// <summary>
		/// Set by Escape; makes SelectedColor report the original color whatever is selected.
		/// </summary>
		private bool _escHandled;

		public ColorEditorControl( Color oldColor )
		{
			InitializeComponent();

			this._oldColor = oldColor;

			// images
			imageList_Цвета = new ImageList();
			// Swatches are as wide as the control, whose size InitializeComponent has already set.
			imageList_Цвета.ImageSize = new Size( Width, defaultImageHeight );
			imageList_Цвета.TransparentColor = Color.Transparent;

			comboBox_ЦветТитров = new GComboBox();
			comboBox_ЦветТитров.Anchor = ( (
				(AnchorStyles)( ( AnchorStyles.Top | AnchorStyles.Left ) | AnchorStyles.Right ) ) );
			comboBox_ЦветТитров.DrawMode = DrawMode.OwnerDrawFixed;
			comboBox_ЦветТитров.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox_ЦветТитров.ImageList = imageList_Цвета;
			comboBox_ЦветТитров.ItemHeight = defaultImageHeight;
			comboBox_ЦветТитров.Location = new Point( 0, 0 );
			comboBox_ЦветТитров.Name = "comboBox_ЦветТитров";
			comboBox_ЦветТитров.Size = new Size( Width, defaultImageHeight );
			comboBox_ЦветТитров.TabIndex = 0;
			comboBox_ЦветТитров.Dock = DockStyle.Fill;
			comboBox_ЦветТитров.KeyDown += comboBox_ЦветТитров_KeyDown;
			Controls.Add( comboBox_ЦветТитров );

			// загружаем цвета
			int width = imageList_Цвета.ImageSize.Width;
			int height = imageList_Цвета.ImageSize.Height;
			for( int i = 0; i < стандартныеЦветаТитров.Length; i ++ )
			{
				Bitmap image = new Bitmap( width, height );
				using( var gr = Graphics.FromImage( image ) )
				{
					var brush = new SolidBrush( стандартныеЦветаТитров[ i ] );
					var bounds = new Rectangle( 0, 0, width, height );
					gr.FillRectangle( brush, bounds );
					gr.DrawRectangle( Pens.Black, bounds );
					brush.Dispose();
				}

				imageList_Цвета.Images.Add( image );
				comboBox_ЦветТитров.Items.Add( new GListBoxItem( string.Empty, i ) );
			}
			// Runs only after all palette images exist, because the lookup may append to them.
			LoadColor( oldColor );
		}


		public void LoadColor( Color color )
		{
			comboBox_ЦветТитров.SelectedIndex = определитьИндексПоЦвету( color );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ColorEditorControl
			// 
			this.Name = "ColorEditorControl";
			this.Size = new System.Drawing.Size( 176, 24 );
		}
		#endregion

		private void comboBox_ЦветТитров_KeyDown( object sender, KeyEventArgs e )
		{
			// KeyCode ignores modifiers, so Shift+Enter also moves down.
			switch( e.KeyCode )
			{
				case Keys.Return:
					this.ToSide( Direction.Down );
					break;
				case Keys.Escape:
					this.ToSide( Direction.Stop );
					// The flag is set after ToSide returns, so a read of SelectedColor during that
					// call still sees the selection.
					_escHandled = true;
					break;
			}
		}
	}
}
