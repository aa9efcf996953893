namespace Alrelin.Auto.Core
{
    /// <summary>
    /// The recognizer's binarised plate image (384x96, 1 bit a pixel) with the plate's angle and
    /// the height of its symbols; null and zeros clear the picture.
    /// </summary>
    public delegate void BitmapHandler(byte[] binBitmap, int angle, int height);
}
