using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The server's SNMP trap row: "Вкл"/"Выкл" (the text SNMPTrapEditor selects by), or that the
    /// server has no SNMP; address and port below it.
    /// </summary>
    public class SnmpTrapSettingsConverter : СложныйОбъектConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var settings = value as SnmpTrapSettings;
            if (destinationType == typeof(string) && settings != null)
            {
                if (!settings.Exist)
                    return "[не поддерживается сервером]";
                return (settings.Enabled ? ВклВыклType.Вкл : ВклВыклType.Выкл).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
