/*
 * Shows a Вэрс argument as the controller followed by the loops selected in its bit mask. It uses
 * names from the server's I/O devices when the controller is found, and bracketed numbers
 * otherwise.
 */
using System.ComponentModel;
using System.Globalization;
using System;

namespace ВидеоКлиент.utils.Convertors {
    using Imp;
    using Imp.Hardware;
    using ВидеоКлиент.Imp.Макросы;

    public class КомандаВэрс_АргументConverter : TypeConverter {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                Imp.Сервер svr = ((КомандаВэрс)context.Instance).Сервер;
                КомандаВэрс.АргументStruct ас = (КомандаВэрс.АргументStruct)value;
                Вэрс вэрс = null;
                if (svr.IODevices != null ) 
                    вэрс = svr.IODevices.Контроллёры[ас.адрес]as Вэрс;
                String ret = вэрс != null ? вэрс.ToString() : "[" + ас.адрес + "]";
                ret += " : ";

                int bit = 1;
                // Only the low 24 bits are read, and bit i selects loop i; mask 5 (bits 0 and 2)
                // lists loops 0 and 2, or "[0], [2]" without a controller.
                for (int i = 0; i < 24; i++) {
                    if ((ас.маскаШлейфов & bit) != 0) {
                        ret += вэрс != null ? вэрс[i].ToString() : "[" + i + "]";
                        ret += ", ";
                    }
                    bit <<= 1;
                }
                // Trims the trailing separator; an empty mask leaves just the controller text
                // followed by " :".
                return ret.TrimEnd(',',' ');

            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
