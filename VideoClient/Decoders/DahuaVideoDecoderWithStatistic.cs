/*
 * Video decoder that replaces frame stamps with times derived from the spacing of I-frames. For
 * player clients, processClientDecode measures the elapsed time and the frame count between
 * consecutive I-frames. In async mode it turns these into a per-frame gap for the frames that
 * follow. calculate_nStamp then adds that gap to a running time for each frame. When no gap can be
 * derived, both the stamp and the running time drop to zero.
 */
namespace Decoders
{
    public class DahuaVideoDecoderWithStatistic : DahuaAdaptiveVideoDecoder
    {
        private int IFrameTimegap;
        private int prevFrameCounter;
        private int framesBetweenIFrames;
        private int timegap;
        private int time;
        private long prevLastFrameTime;

        public DahuaVideoDecoderWithStatistic(uint port, IStopedDecodersController stopedDecodersController, vi.ILogSystem logSystem, vi.MemoryWatcher memoryWatcher)
			: base(port, stopedDecodersController, logSystem, memoryWatcher)
        { }

        protected override void processClientDecode(Connections.IStreamClient client)
        {
            bool іFrameRequired = true;
            if (client is Clients.IPlayer)
            {
                if (packetParser.PacketTypeHelper.IsIFrame(client.OutBuffer.PacketType))
                {
                    long lastFrameTime = client.LastFrameTime;
                    // The LastFrameTime difference between this I-frame and the previous one, and
                    // the frameCounter difference, give the span's duration and its number of
                    // frames.
                    IFrameTimegap = (int)(lastFrameTime - prevLastFrameTime);
                    prevLastFrameTime = lastFrameTime;
                    framesBetweenIFrames = frameCounter - prevFrameCounter;
                    prevFrameCounter = frameCounter;
                    іFrameRequired = false;
                }
                else if (workAsync)
                {
                    int framesCount = framesBetweenIFrames;
                    // Needs a previous I-frame gap and at least one frame within it; otherwise the stamp
                    // falls back to zero.
                    if (IFrameTimegap > 0 && framesCount > 0)
                    {
                        // Integer division: for example, 2000 ms between I-frames over 50 frames
                        // gives a gap of 40, so the stamps run 40, 80, 120 and so on.
                        timegap = framesCount != 0 ? IFrameTimegap / framesCount : 0;
                        іFrameRequired = false;
                    }
                }
            }
            // Non-player clients, sync mode, and async frames without a usable gap all end here;
            // an I-frame keeps whatever timegap was set before it.
            if (іFrameRequired)
            {
                timegap = 0;
            }

            base.processClientDecode(client);
        }

        protected override void calculate_nStamp(ref DahuaLib.FRAME_INFO pFrameInfo, int _frameCounter)
        {
            if (workAsync && timegap != 0)
            {
                time += timegap;
                pFrameInfo.nStamp = time;
            }
            else
                pFrameInfo.nStamp = time = 0;
        }

        public override void Clear()
        {
            // The running time restarts from zero, so stamps after a clear do not continue from
            // the old sequence.
            time = 0;
            base.Clear();
        }
    }
}
