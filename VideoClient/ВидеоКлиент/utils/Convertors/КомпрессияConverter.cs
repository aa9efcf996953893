/*
 * Offers compression levels -4 to 4 as drop-down choices. It shows "Не изменять" instead of a
 * number when the edited object, or all edited objects, have РазрешениеНеИзменять set, or when the
 * value is the -5 marker. Through IConvertorСПравилами a caller can turn off the object-based
 * substitution for one converter instance, which leaves only the marker check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using commonUtils;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors {
    public class КомпрессияConverter : TypeConverter, IConvertorСПравилами {

        public static int[] значения = new int[] { 
            -4, -3, -2, -1, 0, 
            1, 2, 3, 4
        };
        /// <summary>
        /// Marker value just below the -4..4 range; it is shown as "Не изменять".
        /// </summary>
        public const int НеИзменятьValue = -5;

        private const string НЕ_ИЗМЕНЯТЬ = "Не изменять";

        private ArrayList values;
        private bool безПравил;

        public КомпрессияConverter() {
            // The ArrayList gets its own copy of значения when the converter is created.
            values = new ArrayList(значения);
        }

        public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context) {
            // No drop-down is offered while the value is not meant to change.
            if (ситуацияНеИзменять(context)) return false;
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            return new StandardValuesCollection(values);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType) {
            if (destinationType == typeof(System.String)) {
                // After ОтменитьПравила, only the -5 marker still produces "Не изменять".
                if (ситуацияНеИзменять(context) && !безПравил) return НЕ_ИЗМЕНЯТЬ;
                // The value must be a boxed int here, otherwise the cast throws.
                if(value != null && (int) value == НеИзменятьValue)
                    return НЕ_ИЗМЕНЯТЬ;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,object value) {
            // Strings are parsed as integers, so "-2" gives -2, while the "Не изменять" text
            // throws a FormatException.
            if(value is string)
                return Int32.Parse((string) value);
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// For one object, its own flag decides. For a collection the answer is true only when
        /// every matching item has the flag set to true: true,true gives true and true,false gives
        /// false. With no matching items, or a null context, the result is false.
        /// </summary>
        public static bool ситуацияНеИзменять(ITypeDescriptorContext context) {
            if (context != null) {
                if (context.Instance is ЗависимыеКомпрессияИРазрешение)
                    return ((ЗависимыеКомпрессияИРазрешение)context.Instance).РазрешениеНеИзменять;
                if (context.Instance is ICollection) {
                    Boolean isSetted = false;
                    Boolean значение = false;
                    foreach (Object item in (ICollection)context.Instance) {
                        ЗависимыеКомпрессияИРазрешение затем = item as ЗависимыеКомпрессияИРазрешение;
                        if (затем != null) {
                            if (!isSetted) {
                                isSetted = true;
                                значение = затем.РазрешениеНеИзменять;
                            } else if (затем.РазрешениеНеИзменять != значение) {
                                return false;
                            }
                        }
                    }
                    if (isSetted)
                        return значение;
                }
            }
            return false;
        }

        /// <summary>
        /// Once set, the flag stays for the lifetime of this converter instance.
        /// </summary>
        void IConvertorСПравилами.ОтменитьПравила() {
            безПравил = true;
        }

    }
}
