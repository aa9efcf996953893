/*
 * Extends the optional-value converter with Russian yes/no labels; null still goes to the base
 * class, which shows and accepts its default text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// An optional switch: "Да", "Нет" or "по умолчанию", all three in the list.
    /// </summary>
    public class MyBoolNullableConverter : MyNullableConverter<bool>
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A bool? that holds a value boxes as a plain bool, so true and false land here while
            // null falls through to the base.
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? "Да" : "Нет";
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = (value as string)?.Trim();
            if (s == "Да")
                return true;
            if (s == "Нет")
                return false;
            // In the base, empty text and "по умолчанию" become null, and any other text goes to
            // NullableConverter.
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive, so the grid offers only these three values as a list, with no free
            // typing.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Each entry is shown through ConvertTo as "по умолчанию", "Да" or "Нет".
            return new StandardValuesCollection(new bool?[] { null, true, false });
        }
    }
}
