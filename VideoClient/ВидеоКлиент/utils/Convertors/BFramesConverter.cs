namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// B-frames between two reference frames; shown as the key frame interval is.
    /// </summary>
    public class BFramesConverter : IFrameIntervalConverter
    {
        protected override int[] Значения
        {
            get { return new[] { 0, 1, 2, 3 }; }
        }
    }
}
