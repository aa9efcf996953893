/*
 * Holds a rectangle in a control's client coordinates, with an emptiness check and a conversion to
 * System.Drawing.Rectangle.
 */
using System.Drawing;

namespace Domination.Drawing
{
    /// <summary>
    /// A rectangle in the client coordinates of a control (see ClientCoords).
    /// </summary>
    public struct ClientRectangle
    {
        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }

        public ClientRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public bool IsEmpty
        {
            // A zero or negative side counts as empty, so a 0x10 or -5x10 rectangle is empty.
            get { return Width <= 0 || Height <= 0; }
        }

        public Rectangle ToRectangle()
        {
            // Copies the fields unchanged, without normalizing negative sizes.
            return new Rectangle(X, Y, Width, Height);
        }
    }
}
