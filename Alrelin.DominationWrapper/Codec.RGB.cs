using Domination;

namespace Alrelin.DominationWrapper
{
    public abstract partial class Codec
    {
        /// <summary>
        /// Converts the image to 4-byte RGB rows through the control's image dispatcher
        /// (the one given to SetImageDispather), row by row at destPitch.
        /// </summary>
        public static unsafe void ConvertToRGB(ref ImageInfo2 image, void* destData, int destPitch)
        {
            fixed (byte* sourceData = image.data)
            {
                if (!_imageDisp.ConvertToColorModel(image.colorModel, sourceData, image.width, image.height, image.pitch,
                                                    ColorModel.RGB, destData, destPitch))
                {
                    Logger.Error("Цветовая модель {0} не переводится в RGB", image.colorModel);
                }
            }
        }
    }
}
