using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The name of a view of the project; an empty name is shown as ИмяВидаEditor lists it, as
    /// no view ("[нет]").
    /// </summary>
    public class ИмяВидаConverter : StringConverter
    {
        public const string НЕТ = "[нет]";
        public const string ВИРТУАЛЬНЫЙ = "[виртуальный]";

        /// <summary>
        /// What an empty name means for the object being edited.
        /// </summary>
        protected virtual string ИмяПоУмолчанию(ITypeDescriptorContext context)
        {
            return НЕТ;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && (value == null || value as string == string.Empty))
                return ИмяПоУмолчанию(context);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == НЕТ || s == ВИРТУАЛЬНЫЙ)
                return string.Empty;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
