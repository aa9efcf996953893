namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The client's sound output: which audio input plays and which one the current view holds.
    /// </summary>
    public interface ISoundManager
    {
        IАудиоустройство АктивныйАудиоКанал { get; set; }
        IАудиоустройство ЗвукВВиде { get; set; }
        void установитьГромкость(int громкость);
        void звук_ClearBuffer(bool logErrors);
    }
}
