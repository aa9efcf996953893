namespace ВидеоКлиент
{
    /// <summary>The WAV writer an export panel holds (ExportPanel.записьWAV).</summary>
    public unsafe interface IЗаписьWAV
    {
        void PushWave(void* data, uint size, uint time, uint samplesPerSec);
        void закончить();
    }
}
