/*
 * Renders a Права value as text for a property grid, combining the object's access level with one
 * yes/no permission read from that same object. Each subclass supplies the permission through
 * разрешено: connect, configure, play back or control. When several objects are edited together,
 * the text is shown only if every object yields the same string; otherwise the cell is blank. Any
 * other conversion goes to the base TypeConverter.
 */
using System;
using System.Globalization;

using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
  public abstract class ПраваConvertor : System.ComponentModel.TypeConverter
  {
    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // context is read without a null check, so a string conversion with a non-null value needs a
      // non-null context.
      if ((destinationType == typeof(System.String)) && (value != null))
      {
        Права права = (Права)value;
        // In a multi-selection the grid passes the array of selected objects as Instance, and each
        // element is cast to IДоступ.
        if (context.Instance is System.Array)
        {
          string result = String.Empty;
          foreach (object o in (System.Array)context.Instance)
          {
            IОбъектСУровнемДоступа obj = ((IДоступ)o).Объект;
            // An item whose text is empty counts as not yet set, so the next item's text becomes
            // the value to match.
            if (result == String.Empty)
            {
              result = права.ToString(obj.Уровень_доступа, разрешено(obj));
            }
            else 
            {
              if (result != права.ToString(obj.Уровень_доступа, разрешено(obj)))
              {
                // A blank result stops the grid from showing one object's rights as though they
                // applied to all of them.
                return String.Empty;  
              }  
            }
          }
          return result;
        }
        else if (context.Instance is IДоступ)
        {
          IОбъектСУровнемДоступа obj = ((IДоступ)context.Instance).Объект;
          int уровеньДоступа = obj.Уровень_доступа;
          return права.ToString(уровеньДоступа, разрешено(obj));
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Picks which permission flag of the object goes into the displayed text.
    /// </summary>
    protected abstract bool разрешено(ВидеоКлиент.Imp.IОбъектСУровнемДоступа объект);
  }

  public class ПраваПодключенияConvertor : ПраваConvertor
  {
    protected override bool разрешено(ВидеоКлиент.Imp.IОбъектСУровнемДоступа объект)
    {
      return объект.МожемПодключиться;
    }
  }


  public class ПраваНастройкиConvertor : ПраваConvertor
  {
    protected override bool разрешено(ВидеоКлиент.Imp.IОбъектСУровнемДоступа объект)
    {
      return объект.МожемНастраивать;
    }
  }


  public class ПраваВоспроизведенияConvertor : ПраваConvertor
  {
    protected override bool разрешено(ВидеоКлиент.Imp.IОбъектСУровнемДоступа объект)
    {
      return объект.МожемВоспроизводить;      
    }
  }


  public class ПраваУправленияConvertor : ПраваConvertor
  {
    protected override bool разрешено(ВидеоКлиент.Imp.IОбъектСУровнемДоступа объект)
    {
      return объект.МожемУправлять;
    }
  }
}
