namespace ВидеоКлиент.Imp
{
    /// <summary>The alarm detector of a Dahua board (a PRO alarm detector with its fast frame rate).</summary>
    public class ДетекторТревогиDahua : ДетекторТревогиPRO
    {
        public ДетекторТревогиDahua(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }
    }
}
