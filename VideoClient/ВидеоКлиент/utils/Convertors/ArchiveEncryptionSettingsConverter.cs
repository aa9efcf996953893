using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The server's archive encryption row: "Вкл"/"Выкл" as the server's flag says (the editor
    /// offers "Выкл" while it is on), the password below it.
    /// </summary>
    public class ArchiveEncryptionSettingsConverter : СложныйОбъектConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var settings = value as ArchiveEncryptionSettings;
            if (destinationType == typeof(string) && settings != null)
                return (settings.Enabled ? ВклВыклType.Вкл : ВклВыклType.Выкл).ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
