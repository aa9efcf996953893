/*
 * Parses a binary statistics record for one camera channel into immutable main-stream and
 * substream values: fps, gov, width, height, and optional key-frame and delta-frame traffic.
 */
using System;

namespace vi
{
    public class VideoStreamStatistic
    {
        public int Fps { get; }
        public int Gov { get; }
        public int Width { get; }
        public int Height { get; }
        public int? TrafficKeyFrames { get; }
        public int? TrafficDeltaFrames { get; }

        public VideoStreamStatistic(int fps, int gov, int width, int height, int? trafficKeyFrames, int? trafficDeltaFrames)
        {
            Fps = fps;
            Gov = gov;
            Width = width;
            Height = height;
            TrafficKeyFrames = trafficKeyFrames;
            TrafficDeltaFrames = trafficDeltaFrames;
        }
    }

    public class CameraStatistic
    {
        public int ChannelID { get; }
        public VideoStreamStatistic Main { get; }
        public VideoStreamStatistic Sub { get; }

        public CameraStatistic(int channelId, VideoStreamStatistic main, VideoStreamStatistic sub)
        {
            ChannelID = channelId;
            Main = main;
            Sub = sub;
        }

        /// <summary>
        /// Byte 1 holds the channel, and bytes 4 to 7 hold fps and gov for main then sub. Int16
        /// values at offsets 8, 10, 12 and 14 hold main width, sub width, main height and sub
        /// height, in machine byte order as BitConverter reads them. Bytes 0, 2 and 3 are not read.
        /// The record needs at least 16 bytes.
        /// </summary>
        public static CameraStatistic Read(byte[] data)
        {
            var channelId = data[1];
            var fpsMain = data[4];
            var fpsSub = data[5];
            var govMain = data[6];
            var govSub = data[7];
            var widthMain = BitConverter.ToInt16(data, 8);
            var widthSub = BitConverter.ToInt16(data, 10);
            var heigthMain = BitConverter.ToInt16(data, 12);
            var heigthSub = BitConverter.ToInt16(data, 14);
            int? trafficKeyFramesMain = null;
            int? trafficKeyFramesSub = null;
            int? trafficDeltaFramesMain = null;
            int? trafficDeltaFramesSub = null;
            // Any record longer than 16 bytes is read as carrying four Int32 traffic values at
            // offsets 16 to 28, so it must then be at least 32 bytes long. Shorter records leave
            // every traffic value null.
            if (data.Length > 16)
            {
                trafficKeyFramesMain = BitConverter.ToInt32(data, 16);
                trafficKeyFramesSub = BitConverter.ToInt32(data, 20);
                trafficDeltaFramesMain = BitConverter.ToInt32(data, 24);
                trafficDeltaFramesSub = BitConverter.ToInt32(data, 28);
            }

            return new CameraStatistic(
                channelId,
                new VideoStreamStatistic(fpsMain, govMain, widthMain, heigthMain, trafficKeyFramesMain, trafficDeltaFramesMain),
                new VideoStreamStatistic(fpsSub, govSub, widthSub, heigthSub, trafficKeyFramesSub, trafficDeltaFramesSub));
        }
    }
}
