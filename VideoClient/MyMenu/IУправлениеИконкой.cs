using System.Drawing;
using System.Windows.Forms;

namespace MyMenu
{
    /// <summary>
    /// Управление кнопкой.
    /// </summary>
    public delegate void ButtonClickHandler(ColumnHeader sender, Point controlLocation);
}

namespace ListViewEx
{
    /// <summary>
    /// Управление иконкой.
    /// </summary>
    public interface IУправлениеИконкой
    {
        /// <summary>
        /// Index of the icon to draw for a cell.
        /// </summary>
        int ImageIndex { get; }
    }

    /// <summary>
    /// Управление цветом.
    /// </summary>
    public interface IУправлениеЦветом
    {
        /// <summary>
        /// Gives a cell colour, with defColor as the fallback to return when there is no other
        /// colour.
        /// </summary>
        Color getColor(Color defColor);
    }
}
