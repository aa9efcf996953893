/*
 * Edits only the port of a NetAddress: the row shows the port number, and a typed number builds a
 * new address with the host of the address currently in the property.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Domination.Net;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The TCP port of a server's network address; a typed port keeps the host.
    /// </summary>
    public class NetAddressPortConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var адрес = value as NetAddress;
            if (destinationType == typeof(string) && адрес != null)
                return адрес.Port.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            // Non-numeric text makes int.Parse throw FormatException before the range check is
            // reached.
            int порт = int.Parse(s.Trim());
            // Only ports 1..65535 are accepted; 0 and 70000 are both rejected with a
            // FormatException that carries the typed text.
            if (порт <= 0 || порт > 65535)
                throw new FormatException("Неверный номер порта: " + s);
            var прежний = context?.PropertyDescriptor?.GetValue(context.Instance) as NetAddress;
            // With no context or no current address, the host is an empty string.
            return NetAddress.Create(прежний != null ? прежний.Host : string.Empty, порт);
        }
    }
}
