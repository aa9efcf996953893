using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The server's analytics row: "Вкл"/"Выкл" as ServerAnalyticsEditor switches it; camera,
    /// module and face sizes below it.
    /// </summary>
    public class ServerAnalyticsSettingsConverter : СложныйОбъектConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var settings = value as ServerAnalyticsSettings;
            if (destinationType == typeof(string) && settings != null)
                return (settings.Enabled ? ВклВыклType.Вкл : ВклВыклType.Выкл).ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
