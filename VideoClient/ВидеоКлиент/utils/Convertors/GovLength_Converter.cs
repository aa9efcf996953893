namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Frames between key frames of a Garnelio camera in H264; 0 (left out of the URL) is the
    /// camera's default.
    /// </summary>
    public class GovLength_Converter : Garnelio_Компрессия_Converter
    {
        protected override int Максимум
        {
            get { return int.MaxValue; }
        }
    }
}
