/*
 * Two enum converters that show quality as a frame size. The first keeps the enum's own names
 * internally but displays Низкое and Среднее as "768x288" and Высокое as "768x576", and parses
 * those texts back. Its drop-down is narrowed to a per-mode list only when every edited mode
 * reports РазрешениеПолямиКадрами. The second maps the enum's numeric value by position onto a
 * fixed table of frame sizes and clamps out-of-range numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
  public class РежимРаботы_РазрешениеConvertor : MyMenu.myEnumConverter
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the РежимРаботы_РазрешениеConvertor class.
    /// </summary>
    public РежимРаботы_РазрешениеConvertor(
      Type type
      )
      : base(type)
    {
    }
    #endregion

    #region Constants
    private const string НИЗКОЕ = "Низкое";
    private const string СРЕДНЕЕ = "Среднее";
    private const string ВЫСОКОЕ = "Высокое";
    /// <summary>
    /// ПОЛЯМИ and КАДРАМИ are public because they are the texts ConvertTo shows and ConvertFrom
    /// accepts.
    /// </summary>
    public const string ПОЛЯМИ = "768x288";
    public const string КАДРАМИ = "768x576";
    private const string НЕ_ИЗМЕНЯТЬ = "Не изменять";
    #endregion

    #region Methods
    /// <summary>
    /// Gets a collection of standard values for the data type.
    /// </summary>
    /// <param name="context">context</param>
    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // Starts true, so an Instance that is neither a collection nor a КачествоBase leaves режим
      // null and ends at the base list.
      bool все_режимы_разрешение_полями_кадрами = true;
      ВидеоКлиент.Imp.КачествоBase режим = null;
      if (context.Instance is System.Collections.ICollection)
      {
        System.Collections.ICollection инстанс = (System.Collections.ICollection)context.Instance;
        // Each item is cast to КачествоBase. On success, режим is the last item, so the per-mode
        // list follows that item's type.
        foreach (ВидеоКлиент.Imp.КачествоBase o in инстанс)
        {
          режим = o;
          if (!o.РазрешениеПолямиКадрами)
          {
            все_режимы_разрешение_полями_кадрами = false;
            break;
          }
        }
      }
      else if (context.Instance is ВидеоКлиент.Imp.КачествоBase)
      {
        режим = (ВидеоКлиент.Imp.КачествоBase)context.Instance;
        все_режимы_разрешение_полями_кадрами = режим.РазрешениеПолямиКадрами;
      }

      if (!все_режимы_разрешение_полями_кадрами)
      {
        // если разрешение и метод сжатия хоть одного режима не поименованы
        // то выводим стандартные enum'ы
        return base.GetStandardValues(context);
      }

      // The Постоянно list omits Не_изменять. No list offers Низкое, which would display the same
      // "768x288" text as Среднее.
      if (режим is ВидеоКлиент.Imp.КачествоПостоянно)
      {
        return new TypeConverter.StandardValuesCollection(stdValuesДляПостоянно); // стандартные 
      }
      else if (режим is ВидеоКлиент.Imp.КачествоДвижение)
      {
        return new TypeConverter.StandardValuesCollection(stdValuesДляДвижения);
      }
      else if (режим is ВидеоКлиент.Imp.КачествоТревога)
      {
        return new TypeConverter.StandardValuesCollection(stdValuesДляТревоги);
      }
      else
      {
        return base.GetStandardValues(context);
      }
    }

    public override object ConvertTo(
      System.ComponentModel.ITypeDescriptorContext context,
      System.Globalization.CultureInfo culture,
      object value,
      Type destinationType)
    {
      // The base produces the enum's text first, and only its string results are remapped. Any
      // text that matches none of the names passes through unchanged.
      object result = base.ConvertTo(context, culture, value, destinationType);
      if (destinationType != typeof(System.String))
      {
        return result;
      }
      if (НЕ_ИЗМЕНЯТЬ.CompareTo(result) == 0)
      {
        return result;
      }
      else if (НИЗКОЕ.CompareTo(result) == 0)
      {
        // Example: Низкое and Среднее both display as "768x288", and Высокое displays as
        // "768x576".
        return ПОЛЯМИ;
      }
      else if (СРЕДНЕЕ.CompareTo(result) == 0)
      {
        return ПОЛЯМИ;
      }
      else if (ВЫСОКОЕ.CompareTo(result) == 0)
      {
        return КАДРАМИ;
      }
      else
      {
        return result;
      }
    }

    public override object ConvertFrom(
      ITypeDescriptorContext context,
      System.Globalization.CultureInfo culture,
      object value)
    {
      // "768x288" parses as Среднее and never as Низкое, so a Низкое value that is shown and then
      // read back becomes Среднее. Unmatched text is left for the base to parse.
      if (value != null)
      {
        if (value.ToString() == ПОЛЯМИ)
        {
          value = СРЕДНЕЕ;
        }
        else if (value.ToString() == КАДРАМИ)
        {
          value = ВЫСОКОЕ;
        }
      }
      return base.ConvertFrom(context, culture, value);
    }
    #endregion

    /// <summary>
    /// These arrays are wrapped in a new StandardValuesCollection on each GetStandardValues call.
    /// </summary>
    private КачествоПостоянноеType[] stdValuesДляПостоянно = 
      new КачествоПостоянноеType[] { КачествоПостоянноеType.Среднее, КачествоПостоянноеType.Высокое };
    private КачествоДвижениеType[] stdValuesДляДвижения =
      new КачествоДвижениеType[] { КачествоДвижениеType.Не_изменять, КачествоДвижениеType.Среднее, КачествоДвижениеType.Высокое };
    private КачествоТревогаType[] stdValuesДляТревоги =
      new КачествоТревогаType[] { КачествоТревогаType.Не_изменять, КачествоТревогаType.Среднее, КачествоТревогаType.Высокое };
  }  


  /// <summary>
  /// Converts by position in a fixed table of frame-size strings rather than by enum names.
  /// </summary>
  public class РежимРаботы_РазрешениеPROConvertor : EnumConverter
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the РежимРаботы_РазрешениеPROConvertor class.
    /// </summary>
    public РежимРаботы_РазрешениеPROConvertor(
      Type type
      )
      : base(type)
    {
    }
    #endregion

    #region Methods
    public override object ConvertTo(ITypeDescriptorContext context,
      System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType != typeof(string))
      {
        return base.ConvertTo(context, culture, value, destinationType);
      }

      // Example: null gives 0 → "352x288"; 2 → "704x288"; 7 is clamped to 3 → "704x576"; −1 is
      // clamped to 0.
      int idx = (value != null ? (int)value : 0);
      idx = Math.Max(0, Math.Min(values.Length - 1, idx));
      return values[idx];
    }

    public override object ConvertFrom(ITypeDescriptorContext context,
      System.Globalization.CultureInfo culture, object value)
    {
      if (!(value is string))
      {
        return base.ConvertFrom(context, culture, value);
      }

      // The search starts at 1, so "352x288" matches index 1; text matching no entry returns
      // Низкое.
      for (int i = 1; i < values.Length; ++i)
      {
        if (values[i] == (string)value)
        {
          return (КачествоПостоянноеType)i;
        }
      }
      return КачествоПостоянноеType.Низкое;
    }

    #endregion

    /// <summary>
    /// Indices 0 and 1 share one text, so the display cannot tell them apart, and parsing that text
    /// returns index 1.
    /// </summary>
    private static readonly string[] values = new string[] {
        "352x288", "352x288", "704x288", "704x576",
    };
    private const string _352x288 = "352x288";
    private const string _704x288 = "704x288";
    private const string _704x576 = "704x576";
  }
}
