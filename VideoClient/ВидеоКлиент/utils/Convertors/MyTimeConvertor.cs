using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// A time of day kept as a TimeSpan: typed as "ЧЧ:ММ" (or hours alone), read modulo a day.
    /// </summary>
    public class MyTimeConvertor : TimeSpanConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = (value as string)?.Trim();
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            var части = s.Split(':');
            int часы = int.Parse(части[0]);
            int минуты = части.Length > 1 ? int.Parse(части[1]) : 0;
            if (минуты < 0 || минуты > 59 || часы < 0)
                throw new FormatException("Неверное время: " + s);
            return TimeSpan.FromMinutes((часы * 60 + минуты) % (24 * 60));
        }
    }
}
