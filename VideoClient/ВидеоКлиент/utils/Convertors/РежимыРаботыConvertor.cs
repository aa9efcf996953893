using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The modes of all time zones: one row a zone, named after the zone (the element's text),
    /// in the order of the zones.
    /// </summary>
    public class РежимыРаботыConvertor : ArrayConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Array)
                return string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var элементы = base.GetProperties(context, value, attributes);
            var массив = value as Array;
            if (элементы == null || массив == null)
                return элементы;
            var result = new PropertyDescriptorCollection(null);
            for (int i = 0; i < элементы.Count && i < массив.Length; i++)
                result.Add(new MyArrayPropDesc(элементы[i], массив.GetValue(i)));
            return result;
        }
    }
}
