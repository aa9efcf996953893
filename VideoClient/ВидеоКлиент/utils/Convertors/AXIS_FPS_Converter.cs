using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Frame rate of an AXIS camera: 0..100 frames a second, -1 (left out of the URL) is the
    /// camera's default; the list offers the usual rates, any other may be typed.
    /// </summary>
    public class AXIS_FPS_Converter : AXIS_Компрессия_Converter
    {
        static readonly int[] скорости = { -1, 1, 2, 5, 10, 15, 20, 25, 30 };

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(скорости);
        }
    }
}
