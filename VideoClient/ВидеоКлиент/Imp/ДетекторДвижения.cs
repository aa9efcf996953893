/*
 * Motion detector: it owns bit 0x40 of every mask cell and keys its settings under
 * "preddetector.[zone].", taking its sensitivity from the first zone's zdiff entry.
 */
namespace ВидеоКлиент.Imp
{
    /// <summary>The motion (pre-)detector of a camera in a time zone.</summary>
    public class ДетекторДвижения : Детектор
    {
        public ДетекторДвижения(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }

        protected override byte бит
        {
            get { return 0x40; }
        }

        protected override string префикс
        {
            get { return "preddetector"; }
        }

        protected override string ключЧувствительности
        {
            get { return ключ("zdiff.[0]"); }
        }
    }
}
