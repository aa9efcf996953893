/*
 * Recording-speed converters built on СкоростьЗаписиConverter that add an off state and two named
 * presets. Text is parsed into a period value, with −1 meaning off, and null, 0 or −1 display as
 * "Выкл". The FixedValues subclass shows every period from 1 to 989 as one of the two preset names
 * instead of its numeric text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
  public class СкоростьЗаписиConverter2 : СкоростьЗаписиConverter
  {
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        // "Все кадры" gives period 1, and "Только опорные" gives the period for 8 frames per
        // second. Any other text must have exactly two space-separated parts, which go to the base
        // parser.
        if (((string)value) == "Все кадры") return 1;
        if (((string)value) == "Только опорные") return ПеревестиСкоростьВ_КадрСекВПериод(8f);
        string[] part = ((string)value).Split(' ');
        if (part.Length != 2)
        {
          throw new Exception("Неверный формат записи.");
        }
        int res = 0;
        res = ПеревестиСкоростьВПериод(part[0], part[1]);
        // A zero period from the parser is turned into −1, the off marker.
        return res == 0 ? -1 : res;
      }
      else
      {
        return base.ConvertFrom(context, culture, value);
      }
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        if (value == null) return "Выкл";
        return период2string((int)value);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    private static string период2string(int value)
    {
      // Both −1 and 0 mean off; other periods use the base formatting.
      if (value == -1 || value == 0) return "Выкл";
      return СкоростьЗаписиConverter.период2string(value);
    }

  }



  public class СкоростьЗаписиConverterFixedValues : СкоростьЗаписиConverter2
  {
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        if (value == null) return "Выкл";

        int i = (int)value;
        // Example: 1 and 39 → "Все кадры"; 40 → "Только опорные"; 990 and zero or negative values
        // go straight to the base formatting, which skips the "Выкл" mapping.
        if (i > 0 && i < 990)
        {
          return i >= 40 ? "Только опорные" : "Все кадры";
        }

        return СкоростьЗаписиConverter.период2string(i);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
