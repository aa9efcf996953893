/*
 * Shows the Boolean value of a Вэрс command as the ПОСТАВИТЬ text for true and the СНЯТЬ text for
 * false.
 */
using System.ComponentModel;
using System.Globalization;
using System;

namespace ВидеоКлиент.utils.Convertors {
    public class КомандаВэрс_ЗначениеConverter : TypeConverter {
        public const string ПОСТАВИТЬ = "Поставить на дежурство";
        public const string СНЯТЬ = "Снять с дежурства";
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                // A non-Boolean value throws on this cast.
                Boolean Поставить = (Boolean)value;
                if (!Поставить) return СНЯТЬ;
                return ПОСТАВИТЬ;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
