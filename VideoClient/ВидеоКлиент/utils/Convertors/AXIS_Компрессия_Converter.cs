/*
 * Turns compression values into grid text and back: any negative int reads as "По умолчанию", and
 * typed text is clamped into -1..100. AXIS_FPS_Converter derives from it and reuses both
 * directions.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Compression of an AXIS camera: 0..100, -1 (left out of the URL) is the camera's default.
    /// </summary>
    public class AXIS_Компрессия_Converter : Int32Converter
    {
        public const string ПО_УМОЛЧАНИЮ = "По умолчанию";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Every negative value gets the default label, not only -1, so a stored -7 also reads
            // as default.
            if (destinationType == typeof(string) && value is int && (int)value < 0)
                return ПО_УМОЛЧАНИЮ;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null && (s.Trim().Length == 0 || s.Trim() == ПО_УМОЛЧАНИЮ))
                return -1;
            // Typed numbers are clamped rather than rejected: "150" gives 100 and "-5" gives -1,
            // while non-numeric text fails inside Int32Converter.
            return Math.Min(100, Math.Max(-1, (int)base.ConvertFrom(context, culture, value)));
        }
    }
}
