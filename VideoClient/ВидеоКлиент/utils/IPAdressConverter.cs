/*
 * Converts between IPAddress and its text for the property grid. Subclasses can change how an
 * address is shown; reading text back always uses IPAddress.Parse.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;

namespace ВидеоКлиент.utils
{
    /// <summary>
    /// An IP address as text; subclasses may show some addresses otherwise (ConvertTo(IPAddress)),
    /// the text is read back with IPAddress.Parse.
    /// </summary>
    public class IPAdressConverter : TypeConverter
    {
        protected virtual string ConvertTo(IPAddress addr)
        {
            return addr.ToString();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var addr = value as IPAddress;
            // Anything that is not an IPAddress converted to string is handled by the base
            // converter.
            if (destinationType == typeof(string) && addr != null)
                return ConvertTo(addr);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null)
                return IPAddress.Parse(s.Trim());
            return base.ConvertFrom(context, culture, value);
        }
    }
}
