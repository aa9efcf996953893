using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls
{
    /// <summary>A car's photo in a window of its own, scaled to the window.</summary>
    public class ImageForm : Form
    {
        public ImageForm(Image image)
        {
            PictureBox pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Image = image };
            Controls.Add(pictureBox);
            ClientSize = image != null ? image.Size : new Size(400, 300);
            StartPosition = FormStartPosition.Manual;
            Text = "Изображение";
        }
    }
}
