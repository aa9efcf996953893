/*
 * Pixel position relative to a control's client area; ToScreen turns it into screen-absolute
 * coordinates through whatever conversion the caller passes, such as that control's PointToScreen.
 */
using System.Drawing;

namespace Domination.Drawing
{
    public struct ClientCoords
    {
        public int X { get; }
        public int Y { get; }

        public ClientCoords(int x, int y)
        {
            X = x;
            Y = y;
        }

        public ClientCoords(Point point) : this()
        {
            X = point.X;
            Y = point.Y;
        }

        public Point ToPoint()
        {
            return new Point(X, Y);
        }

        public AbsoluteCoords ToScreen(System.Func<Point, Point> pointToScreen)
        {
            return new AbsoluteCoords(pointToScreen(new Point(X, Y)));
        }
    }
}
