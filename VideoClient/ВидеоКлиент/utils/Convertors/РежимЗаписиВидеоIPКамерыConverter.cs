/*
 * Shows the "Звук" property of an IP-camera recording mode only when
 * IPCamModelHelper.IsCamWithSound accepts the camera's model, its server's version, protocol and
 * description. In a multi-selection every camera must pass. A new filtered collection is always
 * built, even when nothing is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
  public class РежимЗаписиВидеоIPКамерыConverter : СложныйОбъектConverter
  {
    public override PropertyDescriptorCollection GetProperties(
        System.ComponentModel.ITypeDescriptorContext context,
        object value,
        Attribute[] attributes)
    {
      PropertyDescriptorCollection bc = base.GetProperties(context, value, attributes);
      bool звукВозможен = true;
      // Отобразим свойство Звук, только если камера поддерживает звук и ее прошивка тоже
      if (context.Instance is РежимРаботыВоВременнойIPКамер)
      {
        // Видеовход is cast to IPКамера without a check, so any other input type throws.
        IPКамера cam = (IPКамера)((РежимРаботыВоВременнойIPКамер)context.Instance).Видеовход;
        звукВозможен = vi.IPCamModelHelper.IsCamWithSound(cam.Model, cam.Сервер.Версия, cam.Протокол, cam.Description);
      }
      else if (context.Instance is System.Collections.ICollection)
      {
        System.Collections.ICollection инстанс = (System.Collections.ICollection)context.Instance;
        foreach (object o in инстанс)
        {
          IPКамера cam = (IPКамера)((РежимРаботыВоВременнойIPКамер)o).Видеовход;
          // The &= starting from true means one camera without sound hides Звук for the whole
          // selection, while an empty collection keeps it.
          звукВозможен &= vi.IPCamModelHelper.IsCamWithSound(cam.Model, cam.Сервер.Версия, cam.Протокол, cam.Description);
        }
      }

      PropertyDescriptorCollection bc1 = new PropertyDescriptorCollection(null);
      foreach (MyPropertyDescriptor персистентныйАтрибут in bc)
      {
        if (звукВозможен || персистентныйАтрибут.Name != "Звук")
        {
          bc1.Add(персистентныйАтрибут);
        }
      }
      return bc1;
    }
  }
}
