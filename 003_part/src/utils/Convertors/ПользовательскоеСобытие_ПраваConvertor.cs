using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The access level a user event needs: shown as the other rights are, "?" above the level of
    /// the current user (Права.ToString).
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
    }
}
