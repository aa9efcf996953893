using System;
using System.ComponentModel;
using System.Globalization;
using vi;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A recording speed as VideoStreamSpeed shows it ("25 к/с", "10 к/м", "максимум"); typed
    /// text in the same form is read back.
    /// </summary>
    public class VideoStreamSpeedConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = (value as string)?.Trim();
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            if (s == "максимум")
                return VideoStreamSpeed.MaxValue;
            // As ToSpeedString writes it: frames a minute "к/м", frames a second "к/с"; a bare
            // number is a gap in ms (VideoStreamSpeed.Parse).
            if (s.EndsWith("к/м"))
                return new VideoStreamSpeed(float.Parse(s.Substring(0, s.Length - 3).Trim(), CultureInfo.InvariantCulture) / 60f);
            if (s.EndsWith("к/с") || s.EndsWith("к/c"))
                return new VideoStreamSpeed(float.Parse(s.Substring(0, s.Length - 3).Trim(), CultureInfo.InvariantCulture));
            return VideoStreamSpeed.Parse(s);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is VideoStreamSpeed)
                return ((VideoStreamSpeed)value).ToSpeedString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
