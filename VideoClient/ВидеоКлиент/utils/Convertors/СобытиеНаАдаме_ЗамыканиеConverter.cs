using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The contacts an Adam event waits for, as ВыборПиновДиалог sets them: bits 0..6 are inputs
    /// 1..7, bits 8..15 outputs 1..8; the bit 16 places higher is the state waited for
    /// (1 closed). Example: 0x10001 is "Вход 1: замкнут".
    /// </summary>
    public class СобытиеНаАдаме_ЗамыканиеConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int)
            {
                int args = (int)value;
                var контакты = new List<string>();
                for (int i = 0; i < 16; i++)
                {
                    if (i == 7 || (args & (1 << i)) == 0)
                        continue;
                    string имя = i < 8 ? "Вход " + (i + 1) : "Выход " + (i - 7);
                    контакты.Add(имя + ": " + ((args & (0x10000 << i)) != 0 ? "замкнут" : "разомкнут"));
                }
                return контакты.Count == 0 ? "[нет]" : string.Join(", ", контакты);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
