using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// An optional value: no value is shown as "по умолчанию" (what the receiving side uses
    /// then), and an empty or that text clears it.
    /// </summary>
    public class MyNullableConverter<T> : NullableConverter where T : struct
    {
        public const string ПО_УМОЛЧАНИЮ = "по умолчанию";

        public MyNullableConverter()
            : base(typeof(T?))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value == null)
                return ПО_УМОЛЧАНИЮ;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null && (s.Trim().Length == 0 || s.Trim() == ПО_УМОЛЧАНИЮ))
                return null;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
