using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The mode of one time zone: the row says "Сейчас" for the zone in effect, its settings
    /// below it.
    /// </summary>
    public class РежимРаботыВоВременнойЗонеConverter : СложныйОбъектConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var режим = value as IРежимРаботыВоВременнойЗоне;
            if (destinationType == typeof(string) && режим != null)
                return режим.ИндикаторТекущейЗоны;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
