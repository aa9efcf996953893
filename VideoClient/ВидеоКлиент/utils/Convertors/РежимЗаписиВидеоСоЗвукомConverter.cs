/*
 * Shows the "Звук" property of a recording mode only when the audio input of the mode's camera is
 * switched on. In a multi-selection one switched-on input is enough, because the results are
 * joined with OR. The base properties are fetched once and either returned whole or filtered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
  internal class РежимЗаписиВидеоСоЗвукомConverter : СложныйОбъектConverter
  {
    public override PropertyDescriptorCollection GetProperties(
        System.ComponentModel.ITypeDescriptorContext context,
        object value,
        Attribute[] attributes)
    {
      // Starts false, so an empty collection or an Instance of any other kind hides Звук.
      bool включено_ли_ПБП = false;
      if (context.Instance is РежимРаботыВоВременнойЗоне)
      {
        // The video input must be a КамераСоЗвуком, otherwise the cast throws.
        включено_ли_ПБП = ((КамераСоЗвуком)((РежимРаботыВоВременнойЗоне)context.Instance).Видеовход).Аудиовход.Состояние == ВклВыклType.Вкл;
      }
      else if (context.Instance is System.Collections.ICollection)
      {
        System.Collections.ICollection инстанс = (System.Collections.ICollection)context.Instance;
        foreach (object o in инстанс)
        {
          КамераСоЗвуком cam = (КамераСоЗвуком)((РежимРаботыВоВременнойЗоне)o).Видеовход;
          включено_ли_ПБП |= cam.Аудиовход.Состояние == ВклВыклType.Вкл;
        }
      }

      // Отобразим свойство Звук, только если включен аудиовход
      PropertyDescriptorCollection bc = base.GetProperties(context, value, attributes);
      if (включено_ли_ПБП)
      {
        return bc;
      }

      // иначе скроем
      PropertyDescriptorCollection bc1 = new PropertyDescriptorCollection(null);
      foreach (MyPropertyDescriptor персистентныйАтрибут in bc)
      {
        // The flag is always false here, so only the name test filters.
        if (включено_ли_ПБП || персистентныйАтрибут.Name != "Звук")
        {
          bc1.Add(персистентныйАтрибут);
        }
      }
      return bc1;
    }
  }
}
