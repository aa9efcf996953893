/*
 * Adjusts an ONVIF H.264 encoder configuration within the limits of the camera's reported options.
 * Each method reads VideoEncoderConfigurationOptions and writes a field of
 * VideoEncoderConfiguration, so both properties must be set first. Call order matters where one
 * value depends on another: SetGoodBitrate uses the resolution already set.
 */
using System.Linq;
using Onvif.Services;

namespace Onvif.OnvifInterfaces
{
    public class VideoEncoder : IVideoEncoder
    {
        public VideoEncoderConfiguration VideoEncoderConfiguration { get; set; }
        public VideoEncoderConfigurationOptions VideoEncoderConfigurationOptions { get; set; }

        public void SetQuality(int qualityPercent)
        {
            // Maps 0 to 100 linearly onto the camera's quality range and truncates the result.
            // Example: 75 with a range of 0 to 10 gives 7.5, stored as 7.
            var trueQuality = qualityPercent/100.0;
            var qualityRange = this.VideoEncoderConfigurationOptions.QualityRange;
            VideoEncoderConfiguration.Quality =
                (int) ((1 - trueQuality)*qualityRange.Min + (trueQuality)*qualityRange.Max);
        }

        /// <summary>
        /// The GOP length is set to the maximum frame rate, which gives one keyframe per second at
        /// full rate. If the camera cannot make the GOP that long, the maximum GOP is used instead.
        /// </summary>
        public void SetGOPTo1Second()
        {
            var h264Options = VideoEncoderConfigurationOptions.H264;

            if (h264Options.GovLengthRange.Max < h264Options.FrameRateRange.Max)
                VideoEncoderConfiguration.H264.GovLength = h264Options.GovLengthRange.Max;
            else
                VideoEncoderConfiguration.H264.GovLength = h264Options.FrameRateRange.Max;
        }

        public void SetMaxResolution()
        {
            // Picks the widest available resolution; First throws if the list is empty.
            VideoEncoderConfiguration.Resolution = VideoEncoderConfigurationOptions.H264.ResolutionsAvailable
                .OrderByDescending(res => res.Width).First();
        }

        public void SetGoodBitrate()
        {
            var width = VideoEncoderConfiguration.Resolution.Width;
            // The formula equals 3 × width − 500, so width 1920 gives 5260. When the options give
            // a bitrate range, the result is capped at 75% of its maximum, for example 3072 for a
            // maximum of 4096.
            int formulaBitrate = width*2 + (width - 500);
            if (VideoEncoderConfigurationOptions.Extension != null &&
                VideoEncoderConfigurationOptions.Extension.H264 != null &&
                VideoEncoderConfigurationOptions.Extension.H264.BitrateRange != null)
            {
                int maxBitrate = (int)(VideoEncoderConfigurationOptions.Extension.H264.BitrateRange.Max * 0.75);
                if (formulaBitrate > maxBitrate)
                    formulaBitrate = maxBitrate;
            }
            VideoEncoderConfiguration.RateControl.BitrateLimit = formulaBitrate;
        }

        public void SetSecondThreadLikeResolution()
        {
            // Chooses the narrowest resolution wider than 620, for example 640 from 320, 640 and
            // 1280. If none exists, the resolution is left unchanged.
            var lowRes = VideoEncoderConfigurationOptions.H264.ResolutionsAvailable
                .Where(res => res.Width > 620)
                .OrderBy(res => res.Width)
                .FirstOrDefault();

            if (lowRes != null)
            {
                VideoEncoderConfiguration.Resolution = lowRes;
// по умолчанию GOP и битрейт остается тем же
            }
        }


        public void SetMaxFrameRate()
        {
            VideoEncoderConfiguration.RateControl.FrameRateLimit = VideoEncoderConfigurationOptions.H264.FrameRateRange.Max;
        }
    }
}
