/*
 * Wraps a sound.Sound playback object behind ISoundWrapper. The constructor creates it from a
 * window handle and segment size, frequency and channel settings. Each other method forwards to
 * it, and when the field is null they do nothing or return 0 instead. Dispose releases the object.
 */
using System;
using sound;
using ВидеоКлиент;

namespace ExportPanel
{
    public class SoundWrapper : ISoundWrapper, IDisposable
    {
        private sound.Sound _sound;

        public void Dispose()
        {
            _sound.Dispose();
        }

        public SoundWrapper(IntPtr hWnd, short segmentSize, short frequency, short numChanels)
        {
            _sound = new sound.Sound(hWnd, segmentSize, frequency, numChanels);
        }

        public void SetVolume(int volume)
        {
            _sound?.SetVolume(volume);
        }

        public short GetSegmentSize()
        {
            return _sound?.GetSegmentSize() ?? 0;
        }

        public void ChangeSegmentSize(IntPtr hWnd, short segmentSize, short frequency, short numChanels)
        {
            _sound?.ChangeSegmentSize(hWnd, segmentSize, frequency, numChanels);
        }

        /// <summary>
        /// The pointer and size go to Sound.WriteWave unchanged, and this method checks neither of
        /// them.
        /// </summary>
        public unsafe void WriteWave(void* data, int size, bool realTime)
        {
            _sound?.WriteWave(data, size, realTime);
        }

        public void ClearBuffer()
        {
            _sound?.ClearBuffer();
        }

        /// <summary>
        /// A null left operand, or one holding no Sound, equals only null; otherwise only the same
        /// instance is equal, so a wrapper on the right compared with null on the left is false.
        /// </summary>
        public static bool operator ==(SoundWrapper x, SoundWrapper y)
        {
            if (x is null || x._sound is null)
            {
                return y is null;
            }

            return ReferenceEquals(x, y);
        }

        public static bool operator !=(SoundWrapper x, SoundWrapper y)
        {
            return !(x == y);
        }
    }
}
