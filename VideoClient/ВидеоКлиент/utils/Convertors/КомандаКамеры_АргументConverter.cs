/*
 * Shows a camera macro argument, an int device id, as the name of the matching video input of the
 * command's server.
 */
using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors {
    using Imp.Макросы;
    using Imp;
    using System.Globalization;
    using System;

    public class КомандаКамеры_АргументConverter : TypeConverter {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                int id = (int)value;
                Видеовход видеовход = ((КомандаКамеры)context.Instance).Сервер.Видеоустройства[id];
                // A null lookup result yields an error text instead of the id.
                if (видеовход != null)
                    return видеовход.ToString() ;
                return "Неправильный аргумент";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
