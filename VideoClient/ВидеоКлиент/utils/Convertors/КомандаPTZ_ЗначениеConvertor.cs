/*
 * Shows a PTZ macro argument as one line with its position, lock and priority; for example,
 * position 2, lock true and priority 5 give "Поз.=2 Блок.=True Важность=5".
 */
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Макросы;

namespace ВидеоКлиент.utils.Convertors {
    using System.ComponentModel;
    using System.Globalization;

    public class КомандаPTZ_ЗначениеConvertor : TypeConverter {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == typeof(string) && value != null) {
                АргументPTZ ар = (АргументPTZ)value;
                return string.Format("Поз.={0} Блок.={1} Важность={2}", ар.Позиция, ар.Блокировка, ар.Приоритет);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
