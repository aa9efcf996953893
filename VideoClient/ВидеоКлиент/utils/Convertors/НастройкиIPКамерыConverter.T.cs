using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Stream settings of one camera make: besides the expanded properties, the URL may be typed
    /// into the row itself; it is parsed into new settings of the make for the edited camera.
    /// </summary>
    public class НастройкиIPКамерыConverter<T> : НастройкиIPКамерыConverter where T : НастройкиIPКамеры, new()
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var url = value as string;
            if (url == null)
                return base.ConvertFrom(context, culture, value);
            var настройки = new T();
            var камера = context?.Instance as IPКамера;
            if (камера == null)
            {
                var прежние = context?.PropertyDescriptor?.GetValue(context.Instance) as НастройкиIPКамеры;
                камера = прежние?.Камера;
            }
            настройки.Init(камера);
            if (!настройки.Parse(url.Trim()))
                throw new FormatException("Неверный формат URL: " + url);
            return настройки;
        }
    }
}
