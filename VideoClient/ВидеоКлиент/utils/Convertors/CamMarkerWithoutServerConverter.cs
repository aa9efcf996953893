using System;
using System.ComponentModel;
using System.Globalization;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A camera marker of a server's own setting: only the camera's name (the server is the one
    /// being edited), or its number while the camera is not known.
    /// </summary>
    public class CamMarkerWithoutServerConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && (value == null || value is МаркерИсточника))
            {
                var маркер = (МаркерИсточника)value;
                if (маркер.IsNullOrEmpty())
                    return МаркерConverter.НЕТ;
                var камера = МаркерConverter.найтиОбъект(context, маркер);
                if (камера == null || камера is IНеподключённыйСервер)
                    return "[" + маркер.Номер + "]";
                return камера.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
