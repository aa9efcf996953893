using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Frames from one key frame to the next. The value is an int, or, on a selection of
    /// cameras, an empty string where they differ and -1 where a camera has no such setting:
    /// both are shown empty.
    /// </summary>
    public class IFrameIntervalConverter : Int32Converter
    {
        protected virtual int[] Значения
        {
            get { return new[] { 1, 2, 5, 6, 10, 12, 25, 50, 100 }; }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && (value as string == string.Empty || value is int && (int)value < 0))
                return string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null && s.Trim().Length == 0)
                return null;
            return Math.Max(0, (int)base.ConvertFrom(context, culture, value));
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Значения);
        }
    }
}
