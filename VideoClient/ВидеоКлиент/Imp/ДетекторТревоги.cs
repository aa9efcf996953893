namespace ВидеоКлиент.Imp
{
    /// <summary>The alarm detector of a camera in a time zone.</summary>
    public class ДетекторТревоги : Детектор
    {
        public ДетекторТревоги(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }

        protected override byte бит
        {
            get { return 0x80; }
        }

        protected override string префикс
        {
            get { return "detector"; }
        }
    }
}
