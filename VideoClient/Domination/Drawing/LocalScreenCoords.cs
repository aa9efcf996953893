/*
 * Position measured from a given screen origin rather than from the desktop's, converting to and
 * from AbsoluteCoords by subtracting or adding that origin.
 */
using System.Drawing;

namespace Domination.Drawing
{
    public struct LocalScreenCoords
    {
        public int X { get; }
        public int Y { get; }

        public LocalScreenCoords(Point point)
            : this(point.X, point.Y)
        {
            
        }

        public LocalScreenCoords(int x, int y) : this()
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Example: origin (1920, 0) and absolute (2000, 100) give (80, 100); ToScreenCoords with
        /// the same origin gives (2000, 100) back.
        /// </summary>
        public static LocalScreenCoords CreateFrom(Point screenLocation, AbsoluteCoords location)
        {
            return new LocalScreenCoords(location.X - screenLocation.X, location.Y - screenLocation.Y);
        }

        public AbsoluteCoords ToScreenCoords(Point screenLocation)
        {
            return new AbsoluteCoords(X + screenLocation.X, Y + screenLocation.Y);
        }

        public Point ToPoint()
        {
            return new Point(X, Y);
        }
    }
}
