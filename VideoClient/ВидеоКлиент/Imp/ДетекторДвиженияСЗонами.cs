namespace ВидеоКлиент.Imp
{
    /// <summary>The motion detector of a board with named detector zones (the current zone is the two detectors').</summary>
    public class ДетекторДвиженияСЗонами : ДетекторДвижения
    {
        public ДетекторДвиженияСЗонами(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }
    }
}
