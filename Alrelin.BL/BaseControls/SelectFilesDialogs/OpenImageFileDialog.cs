
/*
 * Image-file variant of MyOpenFileDialog: it passes a list of image-extension patterns to the base
 * constructor and loads its layout and texts from resources.
 */
namespace Alrelin.BL.BaseControls.SelectFilesDialogs
{
	/// <summary>
	/// Диалог выбора файлов изображений *.jpg, *.jpeg, *.gif, *.png, *.tiff, *.emp, *.bmp. 
	/// </summary>
	public class OpenImageFileDialog : MyOpenFileDialog
	{
		/// <summary>
		/// конструктор.
		/// </summary>
		public OpenImageFileDialog() : base(
			"*.jpg|*.jpeg|*.gif|*.png|*.tiff|*.emp|*.bmp", null)
		{
			InitializeComponent();
		}
		/// <summary>
		/// освобождение ресурсов. 
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer container is released only on explicit disposal, before the base class
			// disposes its own parts.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OpenImageFileDialog));
			this.panel_Подложка.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_X
			// 
			this.button_X.Name = "button_X";
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.Name = "panel_Подложка";
			// 
			// label_Text
			// 
			this.label_Text.Name = "label_Text";
			// 
			// comboBox
			// 
			this.comboBox.Name = "comboBox";
			// 
			// button_OK
			// 
			this.button_OK.Location = ((System.Drawing.Point)(resources.GetObject("button_OK.Location")));
			this.button_OK.Name = "button_OK";
			this.button_OK.Visible = ((bool)(resources.GetObject("button_OK.Visible")));
			// 
			// button_Отмена
			// 
			this.button_Отмена.Location = ((System.Drawing.Point)(resources.GetObject("button_Отмена.Location")));
			this.button_Отмена.Name = "button_Отмена";
			this.button_Отмена.Text = resources.GetString("button_Отмена.Text");
			this.button_Отмена.Visible = ((bool)(resources.GetObject("button_Отмена.Visible")));
			// 
			// listView
			// 
			this.listView.Name = "listView";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			// 
			// OpenImageFileDialog
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "OpenImageFileDialog";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
