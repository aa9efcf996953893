using System;
using System.ComponentModel;
using System.Globalization;
using packetParser;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// What the server does with an event that comes while the macro of the previous one still
    /// runs: start the macro anew, drop the event, or queue it.
    /// </summary>
    public class ПоведениеConverter : EnumConverter
    {
        static readonly string[] тексты = { "Перезапускать макрос", "Пропускать событие", "Ставить в очередь" };

        public ПоведениеConverter()
            : base(typeof(EEventBehaviour))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is EEventBehaviour)
            {
                int i = (int)(EEventBehaviour)value;
                if (i >= 0 && i < тексты.Length)
                    return тексты[i];
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            int i = Array.IndexOf(тексты, value as string);
            if (i >= 0)
                return (EEventBehaviour)i;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
