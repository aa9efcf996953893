/*
 * Edits only the host of a NetAddress: the row shows the host, and typed text builds a new address
 * that takes its port from the address currently in the property.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Domination.Net;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The host part of a server's network address; a typed host keeps the port.
    /// </summary>
    public class NetAddressHostConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var адрес = value as NetAddress;
            if (destinationType == typeof(string) && адрес != null)
                return адрес.Host;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Declaring string as a source lets the grid accept typing in the row.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            // The current address is read through the property descriptor of the object being
            // edited; without a context, a descriptor or an address, the port becomes 0.
            var прежний = context?.PropertyDescriptor?.GetValue(context.Instance) as NetAddress;
            // Only the surrounding spaces are removed from the typed host.
            return NetAddress.Create(s.Trim(), прежний != null ? прежний.Port : 0);
        }
    }
}
