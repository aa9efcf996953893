using System;

namespace ВидеоКлиент
{
    /// <summary>Sound output of the client (SoundManager), made by the host program (SoundWrapper).</summary>
    public interface ISoundWrapper
    {
        void SetVolume(int volume);
        short GetSegmentSize();
        void ChangeSegmentSize(IntPtr hWnd, short segmentSize, short frequency, short numChanels);
        unsafe void WriteWave(void* data, int size, bool realTime);
        void ClearBuffer();
    }
}
