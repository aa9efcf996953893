/*
 * Pairs an integer id with a color kept as a packed ARGB integer. The Color property and the
 * constructors convert between Color and that integer. The id can be given as an int or a
 * ColorEnum.
 */
using System.Drawing;

namespace Alrelin.BL.BD.Colors
{
    public struct DBColor
    {
        public int id;
        public int argbColor;

        public Color Color
        {
            get { return Color.FromArgb(argbColor); }
            set { argbColor = value.ToArgb(); }
        }

        public DBColor(int id, int argbColor) { this.id = id; this.argbColor = argbColor; }
        public DBColor(int id, Color color) : this(id, color.ToArgb()) { }
        public DBColor(ColorEnum id, int argbColor) : this((int)id, argbColor) { }
        public DBColor(ColorEnum id, Color color) : this((int)id, color.ToArgb()) { }
    }
}
