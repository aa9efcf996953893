/*
 * Shows an Adam relay argument as "controller.pin", resolving both through the I/O devices of the
 * server that owns the КомандаАдам being edited. Anything it cannot resolve falls back to a
 * bracketed number.
 */
using System.ComponentModel;
using System.Globalization;
using System;

namespace ВидеоКлиент.utils.Convertors {
    using Imp;
    using Imp.Hardware;
    using ВидеоКлиент.Imp.Макросы;

    public class КомандаАдам_АргументConverter : TypeConverter {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                КомандаАдам.АргументStruct ас = (КомандаАдам.АргументStruct)value;
                // The context instance is cast to КомандаАдам, so this converter works only with a
                // context whose instance is one.
                Imp.Сервер svr= ((КомандаАдам)context.Instance).Сервер;
                Адам адам = null;
                IPin реле = null;
                if (svr.IODevices != null) {
                    адам = svr.IODevices.Контроллёры[ас.адрес] as Адам;
                    if (адам != null && адам.OutPins != null)
                        реле = адам.OutPins[ас.pin];
                }
                // With no matching controller at address 3, pin 5 shows as "[3].[5]".
                return (адам != null ? адам.ToString() : "[" + ас.адрес + "]") + "." +
                    (реле != null ? реле.ToString() : "[" + ас.pin + "]");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
