using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The name of a device stand-in: with no name of its own, the name it shows in the tree
    /// ("Вход 1", "Выход 2").
    /// </summary>
    public class ИмяЗаглушкиConvertor : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value == null && context?.Instance != null)
                return context.Instance.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
