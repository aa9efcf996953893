using System;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The alarm detector of a PRO board: it also keeps the detector's fast frame rate
    /// ("detector.[зона].fastfps").
    /// </summary>
    public class ДетекторТревогиPRO : ДетекторТревоги
    {
        public ДетекторТревогиPRO(ДваДетектора дваДетектора) : base(дваДетектора)
        {
        }

        public int FastFPS
        {
            get { return дваДетектора.Видеовход.получитьНастройкуInt(ключ("fastfps")); }
            set { дваДетектора.Видеовход.изменитьНастройку(ключ("fastfps"), Math.Max(value, 0)); }
        }
    }
}
