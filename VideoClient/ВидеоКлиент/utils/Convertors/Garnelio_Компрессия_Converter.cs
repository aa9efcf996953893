/*
 * Converts a value whose 0 is the camera default and whose ceiling is set by the virtual Максимум.
 * The derived converters for frame rate, key frame interval and downsampling reuse both directions
 * and change only the ceiling and the list.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Compression of a Garnelio camera: 1..21, 0 is the camera's default (written as 11).
    /// </summary>
    public class Garnelio_Компрессия_Converter : Int32Converter
    {
        public const string ПО_УМОЛЧАНИЮ = "По умолчанию";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Zero and any negative value show the default label.
            if (destinationType == typeof(string) && value is int && (int)value <= 0)
                return ПО_УМОЛЧАНИЮ;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null && (s.Trim().Length == 0 || s.Trim() == ПО_УМОЛЧАНИЮ))
                return 0;
            // Clamps into 0..Максимум: with the ceiling of 21, "30" gives 21 and "-3" gives 0.
            return Math.Max(0, Math.Min(Максимум, (int)base.ConvertFrom(context, culture, value)));
        }

        protected virtual int Максимум
        {
            // Derived converters override this with 25, 100 or int.MaxValue.
            get { return 21; }
        }
    }
}
