/*
 * Formats an integer traffic value as grid text, with a placeholder for negative values. Other
 * conversions go to TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
	public class ТрафикConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                // The cast throws InvalidCastException for a value that is not an int.
                return Convert((int)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public static string Convert(int value)
        {
            if (value < 0)
            {
                return "<определяется>";
            }
            // Integer division by 128, then by 1024 from 10240 upward: 1280000 gives 10000 and
            // "10000 Кбит/с", 1310720 gives 10240 and "10 Мбит/с", and 1400000 gives 10937,
            // truncated to "10 Мбит/с".
            int vcTraffic = value / 128;
            if (vcTraffic < 1024 * 10)
                return vcTraffic.ToString() + " Кбит/с";
            else
                return (vcTraffic / 1024).ToString() + " Мбит/с";
        }
    }
}
