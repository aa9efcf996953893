/*
 * Declares an encoder configuration and its options, both from the service types, with methods
 * that adjust quality, GOP length, resolution, bitrate and frame rate.
 */
using Onvif.OnvifInterfaces;

namespace Onvif.OnvifInterfaces
{
    public interface IVideoEncoder
    {
        Services.VideoEncoderConfiguration VideoEncoderConfiguration { get; set; }
        Services.VideoEncoderConfigurationOptions VideoEncoderConfigurationOptions { get; set; }

        void SetQuality(int quality);
        void SetGOPTo1Second();
        void SetMaxResolution();
        void SetGoodBitrate();
        void SetSecondThreadLikeResolution();
        void SetMaxFrameRate();
    }
}
