using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls
{
    /// <summary>The splash picture shown while the program loads or connects to its servers.</summary>
    public class DominationHeadForm : Form
    {
        public DominationHeadForm(Image image)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackgroundImage = image;
            ClientSize = image != null ? image.Size : new Size(400, 300);
        }
    }
}
