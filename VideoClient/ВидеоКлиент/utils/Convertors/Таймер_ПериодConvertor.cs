/*
 * Shows and parses a timer period kept as an int number of days in a property grid. 0 appears as a
 * fixed every-day phrase and other values as an "every N days" phrase, and the values 0 through 6
 * are offered as the only choices.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The period of a timer event in days (0..6, the server keeps it modulo 7): 0 is every day.
    /// </summary>
    public class Таймер_ПериодConvertor : Int32Converter
    {
        const string КАЖДЫЙ_ДЕНЬ = "каждый день";

        public static string convert2string(int дней)
        {
            // Example: 3 becomes "раз в 3 дн.". ConvertFrom reads that back by keeping only its
            // digits.
            return дней == 0 ? КАЖДЫЙ_ДЕНЬ : "раз в " + дней + " дн.";
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int)
                return convert2string((int)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = (value as string)?.Trim();
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            if (s == КАЖДЫЙ_ДЕНЬ)
                return 0;
            // Digits are collected from anywhere in the text, so "раз в 12 дн." gives 12. Text
            // with no digits leaves an empty string, and int.Parse then throws FormatException.
            return int.Parse(new string(s.Where(char.IsDigit).ToArray()));
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Enumerable.Range(0, 7).ToArray());
        }
    }
}
