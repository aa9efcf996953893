using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A pan/tilt or zoom step that the client carries out itself (digital PTZ) in place of the
    /// camera: the kind, the direction code and the speed as the PTZ commands take them.
    /// </summary>
    public class КоммандаПрограммногоPTZ
    {
        public КоммандаПрограммногоPTZ(КоммандаПрограммногоPTZType тип, int направление, int скорость)
        {
            Тип = тип;
            Направление = направление;
            Скорость = скорость;
        }

        public КоммандаПрограммногоPTZType Тип { get; private set; }
        public int Направление { get; private set; }
        public int Скорость { get; private set; }
    }
}
