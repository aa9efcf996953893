using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AppFramework.Core
{
    public abstract class BitmapHelper
    {
        #region FullSizedBitmapCloner

        /// <summary>
        /// клонирование битмапа: если пришёл битмап в полуразмере, то увеличивает его вдвое
        /// </summary>
        /// <returns> копию битматра со всеми метаданными</returns>
        public static Bitmap GetFullSizedBitmapCopy(Bitmap b)
        {
            if (b == null)
                return null;
            const int INT_WIDTH1 = 11 * 64;
            const int INT_WIDTH2 = 12 * 64;
            const int INT_HEIGHT_HALF = 288;
            if (((b.Width == INT_WIDTH1) || (b.Width == INT_WIDTH2)) &&
                (b.Height == INT_HEIGHT_HALF))
            {
                return new Bitmap(b, new Size(b.Width, b.Height*2));
            }
            return (Bitmap) b.Clone();
        }

        #endregion
    }
}
