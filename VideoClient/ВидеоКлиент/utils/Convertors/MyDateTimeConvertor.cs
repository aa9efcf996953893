/*
 * Shows a DateTime in a property grid as its short date and long time, separated by two spaces,
 * and replaces DateTime.MinValue and MaxValue with a fixed placeholder text. All other conversions
 * go to DateTimeConverter.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors
{
    public class MyDateTimeConvertor : DateTimeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var dt = (DateTime)value;
                if (dt.CompareTo(DateTime.MinValue) == 0 ||
                    dt.CompareTo(DateTime.MaxValue) == 0)
                    return "не определено";
                else
                    return dt.ToShortDateString() + "  " + dt.ToLongTimeString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
