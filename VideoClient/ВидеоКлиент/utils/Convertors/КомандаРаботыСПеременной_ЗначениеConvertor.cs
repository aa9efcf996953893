/*
 * Renders the value of a variable-command argument by borrowing the string converter of the
 * property the argument points to. ConvertTo reads the command from the context instance and asks
 * getConverter for that property's converter and context. It then turns off rule-based
 * substitution where the converter supports it, and formats the stored value with that converter.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System;

namespace ВидеоКлиент.utils.Convertors {
    using Imp.Макросы;
    using Imp.ОбъектыНастройки;
    using MyMenu;

    public class КомандаРаботыСПеременной_ЗначениеConvertor : TypeConverter {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType) {
            if(destinationType != typeof(string)) return base.ConvertTo(context, culture, value, destinationType);

            КомандаРаботыСПеременной кр = (КомандаРаботыСПеременной)context.Instance;
            // The заменить and инкремент commands, and a null value, show as empty text.
            if(кр.Команда == (int) КомандаРаботыСПеременной.ENUM_CMD.заменить || кр.Команда == (int) КомандаРаботыСПеременной.ENUM_CMD.инкремент 
                || value == null) return string.Empty;

            ОбъектНастройки арг = (ОбъектНастройки)value;
            ITypeDescriptorContext propertyContext;
            TypeConverter converter = getConverter(арг.Instance, арг.PropertyName, out propertyContext);
            if (converter == null) return string.Empty;
            // With rules off, a converter such as КомпрессияConverter formats the stored value
            // instead of substituting its "Не изменять" text.
            if (converter is IConvertorСПравилами) {
                ((IConvertorСПравилами)converter).ОтменитьПравила();
            }
            // Formatting uses the application culture, not the culture passed in.
            var v = converter.ConvertTo( propertyContext, Application.CurrentCulture, арг.Value, typeof(string));
            return v;

        }

        /// <summary>
        /// Returns null, and the caller then shows empty text, when the property is not found, has
        /// no converter, or cannot convert to string.
        /// </summary>
        private static TypeConverter getConverter(Object instance, string propertyName, out ITypeDescriptorContext _context) {
            _context = null;
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(instance);
            if (props == null) return null;
            PropertyDescriptor property = props.Find(propertyName, false);
            if (property == null) return null;
            // The context carries the owning instance and property so the borrowed converter can
            // inspect them.
            _context = new ListViewEx.TypeDescriptorContext(instance, property, null);
            TypeConverter конвертор = property.Converter;
            if (конвертор == null) return null;
            // Only a plain EnumConverter is swapped for a myEnumConverter of the property type;
            // derived converters are kept.
            if (конвертор.GetType() == typeof(System.ComponentModel.EnumConverter))
                конвертор = new global::MyMenu.myEnumConverter(property.PropertyType);
            if (!конвертор.CanConvertTo(_context, typeof(String))) return null;
            return конвертор;
        }

    }
}
