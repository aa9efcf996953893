using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The frame size of a stream as "width x height"; an empty size is not known yet.
    /// </summary>
    public class Статистика_Разрешение_Converter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Size)
            {
                var size = (Size)value;
                return size.IsEmpty ? "<определяется>" : size.Width + "x" + size.Height;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
