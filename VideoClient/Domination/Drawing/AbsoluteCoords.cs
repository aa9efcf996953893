/*
 * Screen-absolute pixel position, built from raw values, from a Point, or from a mouse event whose
 * client position is mapped through a conversion the caller passes, such as a control's
 * PointToScreen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Domination.Drawing
{
    public struct AbsoluteCoords
    {
        public static readonly AbsoluteCoords Empty = new AbsoluteCoords(0, 0);
        public int X { get; private set; }
        public int Y { get; private set; }

        /// <summary>
        /// True for (0, 0), so a real point at the screen origin also reads as empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return X == 0 && Y == 0; }
        }

        public AbsoluteCoords(int x, int y) : this()
        {
            X = x;
            Y = y;
        }

        public AbsoluteCoords(Point point)
            : this(point.X, point.Y)
        {
        }

        public static AbsoluteCoords CreateFromArgs(System.Func<Point, Point> pointToScreen, MouseEventArgs args)
        {
            var screenLocation = pointToScreen(new Point(args.X, args.Y));
            return new AbsoluteCoords {X = screenLocation.X, Y = screenLocation.Y };
        }

        public Point ToPoint()
        {
            return new Point(X, Y);
        }
    }
}
