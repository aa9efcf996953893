/*
 * Converts a byte count for the property grid. ConvertTo shows 0 as "нет" and any other value in
 * whole Гбайт or Мбайт, and ConvertFrom reads that text back into bytes. The dropdown list comes
 * from Значения, which a subclass overrides to offer other sizes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A quota on the export disk, in bytes, shown in Мбайт/Гбайт; 0 is no quota. The list
    /// (КвотаНаДискеEditor) offers the usual sizes.
    /// </summary>
    public class КвотаConverter : UInt64Converter
    {
        protected const ulong МБАЙТ = 1024UL * 1024;
        protected const ulong ГБАЙТ = 1024UL * МБАЙТ;
        const string НЕТ = "нет";

        protected virtual ulong[] Значения
        {
            // The array is built anew on each read: 0 (no quota), then 1 to 500 Гбайт in bytes.
            // For example, 5 becomes 5 × 1 073 741 824 = 5 368 709 120.
            get { return new ulong[] { 0, 1, 2, 5, 10, 20, 50, 100, 200, 500 }.Select(г => г * ГБАЙТ).ToArray(); }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ulong)
            {
                ulong байт = (ulong)value;
                if (байт == 0)
                    return НЕТ;
                // An exact multiple of ГБАЙТ shows as Гбайт, and anything else as whole megabytes
                // with the remainder dropped. For example, 1 610 612 736 bytes (1.5 Гбайт) shows
                // as "1536 Мбайт".
                return байт % ГБАЙТ == 0 ? байт / ГБАЙТ + " Гбайт" : байт / МБАЙТ + " Мбайт";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = (value as string)?.Trim();
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            // Both "нет" and blank text read back as no quota.
            if (s == НЕТ || s.Length == 0)
                return 0UL;
            // The unit is taken from the suffix, and text with no known suffix is read as plain
            // bytes.
            ulong множитель = s.EndsWith("Гбайт") ? ГБАЙТ : s.EndsWith("Мбайт") ? МБАЙТ : 1;
            // Only the leading digits are parsed, so "1536 Мбайт" gives 1536 × МБАЙТ. Text that
            // does not start with a digit leaves an empty string, and ulong.Parse throws
            // FormatException.
            return ulong.Parse(new string(s.TakeWhile(char.IsDigit).ToArray())) * множитель;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Значения);
        }
    }
}
