/*
 * Rotates a decoded frame by a quarter or half turn into one reused result buffer. The source
 * stays read-locked and the result write-locked while the copy runs. Planar YUV and grayscale
 * frames are turned plane by plane at 1 byte per sample, and any other color space at 4 bytes per
 * pixel. Transform returns the source itself when no turn is set, or when a 4:2:2 frame would need
 * a quarter turn. Callers may therefore get back either buffer, and the result is overwritten by
 * the next call.
 */
using Buffers;
using Codecs;
using Domination.VideoOutput;
using vi;

namespace Cells
{
    /// <summary>
    /// Turns a decoded frame by 90, 180 or 270 degrees into a buffer of its own (each plane of a
    /// planar frame, or the 4-byte pixels of RGB).
    /// </summary>
    public class ImageTransformer
    {
        /// <summary>
        /// Every call writes into this same buffer, so a frame returned from Transform stays valid
        /// only until Transform runs again; its Sync_Root is write-locked while it is filled.
        /// </summary>
        private readonly TBitmapBuffer result = new TBitmapBuffer();

        public ImageTransformationType Transformation { get; set; }

        public TBitmapBuffer Transform(TBitmapBuffer source)
        {
            if (Transformation == ImageTransformationType.NoTransformation)
                return source;
            using (ImmediatelyReadLock.Lock(source.Sync_Root))
            using (ImmediatelyWriteLock.Lock(result.Sync_Root))
            {
                int w = source.Width, h = source.Height;
                // Any transformation other than Rotation180 swaps width and height, so a 640x480
                // frame becomes 480x640 in SetResolution below.
                bool quarter = Transformation != ImageTransformationType.Rotation180;
                J_COLOR_SPACE colorSpace = source.ColorSpace;
                // 4:2:2 chroma can't be turned by a quarter into 4:2:2; the frame stays as it is
                if (quarter && colorSpace == J_COLOR_SPACE.JCS_YUVH2V1)
                    return source;
                result.SetResolution(quarter ? h : w, quarter ? w : h, colorSpace);
                switch (colorSpace)
                {
                    case J_COLOR_SPACE.JCS_GRAYSCALE:
                        rotate(source.data, 0, result.data, 0, w, h, 1);
                        break;
                    case J_COLOR_SPACE.JCS_YUVH2V2:
                    case J_COLOR_SPACE.JCS_IYUV:
                        rotate(source.data, 0, result.data, 0, w, h, 1);
                        // One 4:2:0 chroma plane is a quarter of the luma plane. For 640x480 that
                        // is 320*240 = 76800 bytes, so U starts at 307200 and V at 384000.
                        // Swapping w and h gives the same products, so these offsets hold in the
                        // result as well.
                        int chroma = (w / 2) * (h / 2);
                        rotate(source.data, w * h, result.data, w * h, w / 2, h / 2, 1);
                        rotate(source.data, w * h + chroma, result.data, w * h + chroma, w / 2, h / 2, 1);
                        break;
                    case J_COLOR_SPACE.JCS_YUVH2V1:
                        rotate(source.data, 0, result.data, 0, w, h, 1);
                        // Only the 180 turn reaches this case, because quarter turns of 4:2:2
                        // returned above; each chroma plane is w/2 wide and full height, at
                        // offsets w*h and w*h + (w/2)*h.
                        rotate(source.data, w * h, result.data, w * h, w / 2, h, 1);
                        rotate(source.data, w * h + (w / 2) * h, result.data, w * h + (w / 2) * h, w / 2, h, 1);
                        break;
                    default:
                        // Every other color space is copied as 4-byte pixels over the whole w x h
                        // frame.
                        rotate(source.data, 0, result.data, 0, w, h, 4);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a plane of w x h pixels of pixelSize bytes clockwise by the transformation.
        /// </summary>
        private void rotate(byte[] src, int srcOffset, byte[] dst, int dstOffset, int w, int h, int pixelSize)
        {
            // Each source pixel (x, y) goes to (dx, dy) in a destination row dw pixels wide. For
            // Rotation90 with w=4 and h=2, pixel (0,0) gets dx=1, dy=0, dw=2 and lands at pixel 1
            // of the first row.
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int dx, dy, dw;
                    switch (Transformation)
                    {
                        case ImageTransformationType.Rotation90:
                            dx = h - 1 - y; dy = x; dw = h;
                            break;
                        case ImageTransformationType.Rotation270:
                            dx = y; dy = w - 1 - x; dw = h;
                            break;
                        // Rotation180 and any other value mirror both axes and keep the row width
                        // w, so pixel (0,0) of a 4x2 plane goes to (3,1).
                        default:
                            dx = w - 1 - x; dy = h - 1 - y; dw = w;
                            break;
                    }
                    int s = srcOffset + (y * w + x) * pixelSize;
                    int d = dstOffset + (dy * dw + dx) * pixelSize;
                    for (int i = 0; i < pixelSize; i++)
                        dst[d + i] = src[s + i];
                }
        }
    }
}
