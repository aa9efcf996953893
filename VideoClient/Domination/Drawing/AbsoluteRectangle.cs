namespace Domination.Drawing
{
    /// <summary>
    /// A rectangle in absolute (screen) coordinates, or in a grid the caller scales it to
    /// (see МеханизмУправленияПодчинённойПоворотнойКамерой.GetRelativeCoords).
    /// </summary>
    public struct AbsoluteRectangle
    {
        public static readonly AbsoluteRectangle Empty = new AbsoluteRectangle();

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }

        public AbsoluteRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int Left { get { return X; } }
        public int Top { get { return Y; } }
        public int Right { get { return X + Width; } }
        public int Bottom { get { return Y + Height; } }
    }
}
