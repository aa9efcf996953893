/*
 * Shows a code page as its number plus the encoding's name and reads it back from the number at
 * the front. This way the listed values, the shown text and a bare typed number all convert to the
 * same int.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A code page number with its encoding's name ("1251 - Кириллица (Windows)"); the list
    /// offers the Cyrillic ones and UTF-8, any other number may be typed.
    /// </summary>
    public class CodePageConverter : Int32Converter
    {
        static readonly int[] страницы = { 1251, 20866, 866, 28595, 65001 };

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int)
            {
                int страница = (int)value;
                try
                {
                    // Encoding.GetEncoding throws for a page the platform does not know, and the
                    // catch then shows the bare number.
                    return страница + " - " + Encoding.GetEncoding(страница).EncodingName;
                }
                catch (Exception)
                {
                    return страница.ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null)
                return int.Parse(new string(s.Trim().TakeWhile(char.IsDigit).ToArray()));
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Not exclusive, so numbers outside the list may be typed.
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Each listed page is displayed through ConvertTo with its encoding's name.
            return new StandardValuesCollection(страницы);
        }
    }
}
