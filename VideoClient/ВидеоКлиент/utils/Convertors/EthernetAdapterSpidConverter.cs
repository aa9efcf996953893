using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Link speed of a network adapter of the server, in Mbit/s; 0 means no link.
    /// </summary>
    public class EthernetAdapterSpidConverter : TypeConverter
    {
        public static string Convert(int мбит)
        {
            if (мбит <= 0)
                return "нет подключения";
            return мбит >= 1000 && мбит % 1000 == 0 ? мбит / 1000 + " Гбит/с" : мбит + " Мбит/с";
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int)
                return Convert((int)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
