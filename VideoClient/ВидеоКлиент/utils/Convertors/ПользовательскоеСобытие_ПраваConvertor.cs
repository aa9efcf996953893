using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The access level a user event needs: shown as the other rights are, "?" above the level of
    /// the current user (Права.ToString); chosen from the levels 1 up to the user's own (the events
    /// list drops a user event above it).
    /// </summary>
    public class ПользовательскоеСобытие_ПраваConvertor : Int32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var объект = context?.Instance as IОбъектСУровнемДоступа;
            if (destinationType == typeof(string) && value is int && объект != null)
                return (int)value <= объект.Уровень_доступа ? value.ToString() : "?";
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var объект = context?.Instance as IОбъектСУровнемДоступа;
            return new StandardValuesCollection(Enumerable.Range(1, объект != null ? объект.Уровень_доступа : 0).ToArray());
        }
    }
}
