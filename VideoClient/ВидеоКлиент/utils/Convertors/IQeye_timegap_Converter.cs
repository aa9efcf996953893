/*
 * Shows the pause as a culture-formatted number followed by " с", and parses it back whether a
 * comma or a dot separates the fraction. Zero or less is shown as the default label.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Pause between pushed frames of an IQeye camera ("snap=spush[gap]"), in seconds with a
    /// fraction; 0 (nothing after "spush") is the camera's own pace.
    /// </summary>
    public class IQeye_timegap_Converter : SingleConverter
    {
        const string ПО_УМОЛЧАНИЮ = "По умолчанию";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is float)
            {
                float пауза = (float)value;
                // For example, 0.5 in a Russian culture reads as "0,5 с".
                return пауза <= 0f ? ПО_УМОЛЧАНИЮ : пауза.ToString(culture ?? CultureInfo.CurrentCulture) + " с";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null)
            {
                if (s.Trim() == ПО_УМОЛЧАНИЮ)
                    return 0f;
                // Strips every Cyrillic "с", so the unit suffix added by ConvertTo is dropped
                // before parsing: "0,5 с" becomes "0,5".
                s = s.Replace("с", "").Trim();
                // Empty text, or the unit alone, resets to the camera's own pace.
                if (s.Length == 0)
                    return 0f;
                // Commas become dots, so both "0,5" and "0.5" parse as 0.5 under the invariant
                // culture. Negatives are raised to 0, and other text makes float.Parse throw
                // FormatException.
                return Math.Max(0f, float.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture));
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
