/*
 * Scales source pixels of a given colour space into a caller-supplied buffer, returning success.
 */
using Codecs;

namespace Cells {
    public interface IStretcher {
        bool Stretch(int width, int height,
                     int sourcePitch, J_COLOR_SPACE colorSpace, byte[] sourceData,
                     int newWidth, int newHeigth, byte[] dstBuffer);
    }
}
