using System.ComponentModel;
using System.Linq;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Frame rate of a Garnelio camera in MJPEG: 1..25 frames a second, 0 (left out of the URL)
    /// is the camera's default.
    /// </summary>
    public class Garnelio_FPS_Converter : Garnelio_Компрессия_Converter
    {
        protected override int Максимум
        {
            get { return 25; }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Enumerable.Range(0, Максимум + 1).ToArray());
        }
    }
}
