namespace ВидеоКлиент.Imp
{
    /// <summary>The motion detector of a board whose field has no named zones.</summary>
    public class ДетекторДвиженияБезЗон : ДетекторДвижения
    {
        public ДетекторДвиженияБезЗон(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }
    }
}
