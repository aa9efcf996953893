using System.Linq;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A memory quota of the player, in bytes; shown and read as the disk quota, with the usual
    /// memory sizes in the list.
    /// </summary>
    public class КвотаПамятиConverter : КвотаConverter
    {
        protected override ulong[] Значения
        {
            get { return new ulong[] { 0, 64, 128, 256, 512, 1024, 2048 }.Select(м => м * МБАЙТ).ToArray(); }
        }
    }
}
