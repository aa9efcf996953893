namespace ВидеоКлиент.Imp
{
    /// <summary>The alarm detector of a board whose field has no named zones.</summary>
    public class ДетекторТревогиБезЗон : ДетекторТревоги
    {
        public ДетекторТревогиБезЗон(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }
    }
}
