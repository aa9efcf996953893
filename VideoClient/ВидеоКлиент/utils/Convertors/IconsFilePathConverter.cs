using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using vi.VideoPanel.Titles;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The icon of a state in the titles: the file's name, or that the built-in icon is used.
    /// </summary>
    public class IconsFilePathConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var icon = value as IconKey;
            if (destinationType == typeof(string) && icon != null)
                return string.IsNullOrEmpty(icon.Path) ? "По умолчанию" : Path.GetFileName(icon.Path);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
