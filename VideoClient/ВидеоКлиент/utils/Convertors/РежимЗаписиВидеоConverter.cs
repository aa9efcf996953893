/*
 * Builds the sub-properties shown for a recording mode and removes "Движение" when the recording
 * video input is an IPКамера. In a multi-selection, one mode with an IP camera is enough to remove
 * it for all. Otherwise the base converter's collection is returned as it is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
  public class РежимЗаписиВидеоConverter : СложныйОбъектConverter
  {
    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(
        System.ComponentModel.ITypeDescriptorContext context, 
        object value, 
        Attribute[] attributes) 
    {
      PropertyDescriptorCollection bc = base.GetProperties(context, value, attributes);
      bool доступно_движение = true;
      // The flag stays true when Instance is neither a single mode nor a collection, so nothing is
      // removed.
      if (context.Instance is РежимРаботыВоВременнойЗоне)
      {
        доступно_движение = !(((РежимРаботыВоВременнойЗоне)context.Instance).Видеовход is IPКамера);
      }
      else if (context.Instance is System.Collections.ICollection)
      {
        System.Collections.ICollection инстанс = (System.Collections.ICollection)context.Instance;
        foreach (object o in инстанс)
        {
          // Each element is cast directly, so a collection holding anything other than
          // РежимРаботыВоВременнойЗоне throws.
          РежимРаботыВоВременнойЗоне режим = (РежимРаботыВоВременнойЗоне)o;
          if (режим.Видеовход is IPКамера)
          {
            доступно_движение = false;
            break;
          }
        }
      }

      // Если записывающим видеовходом является IPКамера. То уберем свойство Движение
      if (!доступно_движение)
      {
        PropertyDescriptorCollection bc1 = new PropertyDescriptorCollection(null);
        foreach (MyPropertyDescriptor персистентныйАтрибут in bc)
        {
          // The flag is always false inside this branch, so only the name test decides.
          if (доступно_движение || персистентныйАтрибут.Name != "Движение")
          {
            bc1.Add(персистентныйАтрибут);
          }
        }
        return bc1;
      }
      else
      {
        return bc;
      }        
    }
  }
}
