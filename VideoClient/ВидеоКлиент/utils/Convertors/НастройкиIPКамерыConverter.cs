/*
 * Returns the base converter's property descriptors, marking every one read-only unless every
 * edited object is an IPКамера whose Состояние is Выкл.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
 /// <summary>
 /// Позволяет редактировать настройки IP-Камер, только когда все выбранные камеры выключены
 /// </summary>
 public class НастройкиIPКамерыConverter : СложныйОбъектConverter
 {
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
  {
   PropertyDescriptorCollection входящиеДескрипторы = base.GetProperties(context, value, attributes);

   // Starts true, so an instance that is neither an IPКамера nor a collection, or an empty
   // collection, leaves the properties editable.
   bool fSelectedCamerasNegativeState = true;
   if (context.Instance is ВидеоКлиент.Imp.IPКамера)
   {
    ВидеоКлиент.Imp.IPКамера edited = (ВидеоКлиент.Imp.IPКамера)context.Instance;
    fSelectedCamerasNegativeState = (edited.Состояние == ВклВыклType.Выкл);
   }
   else if (context.Instance is System.Collections.ICollection)
   {
    foreach (ВидеоКлиент.Imp.Видеовход камера in (System.Collections.ICollection)context.Instance)
    {
     IPКамера edited = камера as IPКамера;
     if (edited != null)
     {
      fSelectedCamerasNegativeState &= (edited.Состояние == ВклВыклType.Выкл);
     }
     else
     {
      // Any selected video input that is not an IPКамера makes all properties read-only.
      fSelectedCamerasNegativeState = false;
      break;
     }
    }
   }

   PropertyDescriptorCollection r = new PropertyDescriptorCollection(null);
   // Each incoming descriptor is cast to MyPropertyDescriptor, whose ReadOnly can be set.
   foreach (MyPropertyDescriptor s in входящиеДескрипторы)
   {
    if (!fSelectedCamerasNegativeState)
    {
     s.ReadOnly = true;
    }
    r.Add(s);
   }
   return r;
  }
 }
}
