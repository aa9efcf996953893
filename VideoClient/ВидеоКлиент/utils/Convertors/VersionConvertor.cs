/*
 * Shows a server version whose Major is below 1 as the fixed label "Неизвестная версия". Every
 * other version and target type is handled by the default TypeConverter.
 */
using System;
using vi;
using System.ComponentModel;
using System.Globalization;
namespace ВидеоКлиент.utils.Convertors
{
    public class VersionConvertor : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // When converting to string, a non-null value must be a ВерсияСервера, or the cast
            // throws.
            if (destinationType == typeof(string) && value != null && ((ВерсияСервера)value).Major < 1)
            {
                return "Неизвестная версия";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
