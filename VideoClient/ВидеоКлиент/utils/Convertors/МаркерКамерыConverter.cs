/*
 * Turns a source marker into the display text "server.camera", looking the server up by the
 * marker's Host.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Convertors
{
 /// <summary>
 /// Класс-конвертор, который распознаёт Маркер камеры, и показывает её полностью, то есть
 /// Сервер.Камера
 /// </summary>
 public class МаркерКамерыConverter : TypeConverter
 {
  public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
  {
   // Null values and non-string targets go to the base converter.
   if (destinationType == typeof(string) && value != null)
   {
    String ретвал = "";
    vi.МаркерИсточника маркерИсточника = (vi.МаркерИсточника)value;

    ВидеоКлиент.Imp.Сервер сервер = МаркерConverter.getСервер(context, маркерИсточника.Host);

    // With no matching server, the text falls back to host and number, e.g. Host "cam1" and Номер
    // 2 give "cam1.[2]".
    if (сервер == null)
    {
     ретвал += маркерИсточника.Host;
     ретвал = ретвал + ".[" + маркерИсточника.Номер + "]";
     return ретвал;
    }

    ретвал += сервер;

    ретвал += '.';
    var камера = сервер.Видеоустройства[маркерИсточника.Номер];
    // A server without a device at that number yields "<server>.[нет]".
    if (камера == null)
    {
     ретвал += "[нет]";
    }
    else ретвал += камера;
    return ретвал;
   }
   return base.ConvertTo(context, culture, value, destinationType);
  }
 }
}
