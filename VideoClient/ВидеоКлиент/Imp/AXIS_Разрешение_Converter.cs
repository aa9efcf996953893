/*
 * Supplies the fixed list of resolutions offered for AXIS camera settings in a property grid, and
 * maps between the stored value and its display text. GetStandardValues looks at what the grid is
 * editing: a collection of НастройкиAXIS, one НастройкиAXIS, or anything else. From that it picks
 * one of the string arrays built once by the static constructor. Every list starts with an empty
 * string, which ConvertTo shows as "По умолчанию" and ConvertFrom turns back into an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
 /// <summary>
 /// Класс-конвертор для свойства разрешения камер AXIS
 /// </summary>
 public class AXIS_Разрешение_Converter : TypeConverter
 {
  /// <summary>
  /// Filled once by the static constructor; each GetStandardValues call returns one of these
  /// arrays, chosen by camera model.
  /// </summary>
  private static readonly string[] stdValuesAXIS223;
  private static readonly string[] stdValuesAXIS211;
  private static readonly string[] stdValuesAXIS207;
  private static readonly string[] stdValuesAXIS207MW_206;
  private static readonly string[] stdValuesAXIS_Поворотная;

  public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
  {
   // Only strings get the default-text mapping; other values go to the base converter.
   if (value is string)
   {
    if ((string)value == String.Empty)
    {
     return "По умолчанию";
    }
    else
    {
     return value.ToString();
    }
   }
   return base.ConvertTo (context, culture, value, destinationType);
  }

  public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
  {
   return true;
  }

  /// <summary>
  /// Exclusive means the grid allows only the listed values, not free text.
  /// </summary>
  public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
  {
   return true;
  }

  public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
  {

   #region Установки начальных переменных

   // Неизвестная_Jpeg serves as the "no model seen yet" marker for the loop below.
   vi.IPCamModelType model = vi.IPCamModelType.Неизвестная_Jpeg;
   bool много_разных_подымоделей = false;

   #endregion /// Установки начальных переменных

   #region Определение подтипа AXIS - камер

   #region Для случая, когда несколько камер была выделены
   // With several cameras selected, the model-specific list is used only when all of them share
   // one sub-model; otherwise the 223 list is shown. For example, a 206 and a 207MW both count as
   // 207MW and get the 207MW_206 list, while a 211M with a 207 sets the flag and gets the 223
   // list.
   if (context.Instance is System.Collections.ICollection)
   {
    foreach (НастройкиAXIS конфигурация in (System.Collections.ICollection)context.Instance)
    {
     //смотрим - у всех ли камер свойство будет одинаково-разрешённым.
     vi.IPCamModelType текущийТипAXISCamera = конфигурация.Камера.Model;
     if (текущийТипAXISCamera == vi.IPCamModelType.AXIS_206)
     {
      текущийТипAXISCamera = vi.IPCamModelType.AXIS_207MW;
     }

     if (model == vi.IPCamModelType.Неизвестная_Jpeg)
     { //первая камера задаёт ожидаемый тип
      model = текущийТипAXISCamera;
      continue;
     }
     //если не первая камера, то проверим ещё раз - не подходит ли она по типу тоже.
     if (model == текущийТипAXISCamera) continue;//всё ОК, тип камеры по-прежнему соответствует ожиданиям

     //Значит, значения может быть различными для выбранных камер, значит - не обрабатываем их все.
     много_разных_подымоделей = true;
     // One mismatch is enough, so the rest of the selection is not checked.
     break;
    }
   }
   #endregion
   #region Для случая, когда только одна камера была выделена
   else if (context.Instance is НастройкиAXIS)
   {
    model = ((ВидеоКлиент.Imp.НастройкиAXIS)context.Instance).Камера.Model;
   }
   #endregion
   #region Для случая, когда камера вообще не была выделена
   else
   {
    // Without an AXIS settings object, the flag forces the 223 list.
    model = vi.IPCamModelType.AXIS_223M;
    много_разных_подымоделей = true;
   }
   #endregion

   #endregion

   #region Обработка выбранных камер(по общим правилам, фиксированным)

   //По умолчанию - список значений разрешения для 223-й модели
   string[] стандартныеЗначенияСписка = AXIS_Разрешение_Converter.stdValuesAXIS223;
   if (!много_разных_подымоделей)
   {
    switch (model)
    {
     // Garnelio_Vision and AXIS_206 keep the 223 list; a lone 206 reaches this switch unmapped.
     case vi.IPCamModelType.Garnelio_Vision:
     case vi.IPCamModelType.AXIS_206:
      break;
     case vi.IPCamModelType.AXIS_211M:
      стандартныеЗначенияСписка = AXIS_Разрешение_Converter.stdValuesAXIS211;
      break;
     case vi.IPCamModelType.AXIS_207:
      стандартныеЗначенияСписка = AXIS_Разрешение_Converter.stdValuesAXIS207;
      break;
     case vi.IPCamModelType.AXIS_207MW:
      стандартныеЗначенияСписка = AXIS_Разрешение_Converter.stdValuesAXIS207MW_206;
      break;
     // PTZ cameras get the same list as the 207.
     case vi.IPCamModelType.AXIS_PTZ:
      стандартныеЗначенияСписка = AXIS_Разрешение_Converter.stdValuesAXIS207;
      break;
    }
   }

   #endregion

   return new TypeConverter.StandardValuesCollection(стандартныеЗначенияСписка);
  }

  public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
  {
   if (sourceType == typeof(string)) return true;
   return base.CanConvertFrom (context, sourceType);
  }

  /// <summary>
  /// Any exception while reading value, such as from a null value, is swallowed and the int -1 is
  /// returned instead of a string.
  /// </summary>
  public override object  ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
  {
   try
   {
    if (value.ToString() == "По умолчанию")
    {
     return String.Empty;
    }
    else
    {
     return value.ToString();
    }
   }
   catch
   {
   }
   return -1;
  }

  /// <summary>
  /// Each array begins with the empty default entry at index 0.
  /// </summary>
  static AXIS_Разрешение_Converter()
  {
   string[] стандартныеЗначенияСписка_AXIS223 = 
   {
    "",//По умолчанию
    "1600x1200",
    "1280x960",
    "800x600",
    "640x480",
    "480x360",
    "320x240"};

   string[] стандартныеЗначенияСписка_AXIS211 = 
   {
    "",//По умолчанию
    "1280x1024",
    "800x600",
    "640x480",
    "480x360",
    "320x240"};

   string[] стандартныеЗначенияСписка_AXIS207 = 
   {
    "",//По умолчанию
    "640x480",
    "480x360",
    "320x240"};

   string[] стандартныеЗначенияСписка_AXIS207MW_206 = 
    {
     "",//По умолчанию
     "1280x1024",
     "1280x960",
     "640x480"};
   string[] стандартныеЗначенияСписка_AXIS_Поворотная = 
    { 
     ""  ,//По умолчанию
     "352x288",
     "640x480",
     "704x288",
     "704x576"};

   stdValuesAXIS223 = стандартныеЗначенияСписка_AXIS223;
   stdValuesAXIS211 = стандартныеЗначенияСписка_AXIS211;
   stdValuesAXIS207 = стандартныеЗначенияСписка_AXIS207;
   stdValuesAXIS207MW_206 = стандартныеЗначенияСписка_AXIS207MW_206;
   stdValuesAXIS_Поворотная = стандартныеЗначенияСписка_AXIS_Поворотная;
  }
 }
}
