/*
 * Holds the selections for configuration export and import, which the parameters dialog edits.
 * Fixed boolean properties carry attributes for display name, category, description, order and a
 * yes/no converter. The per-camera and per-sound flag arrays are exposed as extra dynamic
 * properties through получитьДополнительныеСвойства; each generated descriptor reads and writes
 * one element of its array. Export and import have separate default presets, and some derived
 * flags depend on server capability set by the exporter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ВидеоКлиент.utils.Convertors;
using commonUtils;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Логика.ИпортЭкспортКонфигурации
{
  [TypeConverter(typeof(СложныйОбъектConverter))]
  public class Параметры : IОбъектСДополнительнымиСвойствами
  {
    #region Конвертеры ХАКи

    /// <summary>
    /// Exists only to host the static factory and the descriptor type for camera flags.
    /// </summary>
    private class КамераTypeConverterХак : TypeConverter
    {
      /// <summary>
      /// Создаёт PropertyDescriptor для указанного номера камеры
      /// </summary>
      public static PropertyDescriptor создатьPropertyDescriptor(int index)
      {
        return new КамераPropertyDescriptor(index);
      }

      #region Внутренние классы

      /// <summary>
      /// Bound to one array index; GetValue and SetValue go straight to копируемыеКамеры[index] of
      /// the Параметры instance passed in.
      /// </summary>
      private class КамераPropertyDescriptor : SimplePropertyDescriptor
      {
        int index;

        #region Переопределённые методы

        public override object GetValue(object component)
        {
          Параметры объект = (Параметры)component;
          return объект.копируемыеКамеры[index];
        }

        public override void SetValue(object component, object value)
        {
          Параметры объект = (Параметры)component;
          объект.копируемыеКамеры[index] = (bool)value;
        }

        #endregion

        /// <summary>
        /// Index 0 gives the property name "Камера1" and the display name "Камера 1".
        /// </summary>
        public КамераPropertyDescriptor(int index)
          : base(typeof(Параметры), "Камера" + (index + 1), typeof(int), создатьАтрибуты(index))
        {
          this.index = index;
        }

        private static Attribute[] создатьАтрибуты(int index)
        {
          // The order is index + 1, so camera 0 sorts at 1 within the "Объекты" category.
          Attribute[] attributes = new Attribute[]
                              {
                                new DisplayNameAttribute("Камера " + (index + 1)),
                                new CategoryAttribute("Объекты"),
                                new DescriptionAttribute("Определяет, будет ли скопирована камера."),
                                new ПорядокAttribute(index + 1),
                                new TypeConverterAttribute(typeof(ДаНетConverter))
                              };
          return attributes;
        }
      }

      #endregion
    }

    private class ЗвукTypeConverterХак : TypeConverter
    {
      /// <summary>
      /// Создаёт PropertyDescriptor для указанного номера звука
      /// </summary>
      public static PropertyDescriptor создатьPropertyDescriptor(int index)
      {
        return new ЗвукPropertyDescriptor(index);
      }

      #region Внутренние классы

      /// <summary>
      /// Same pattern as the camera descriptor, but it targets копируемыеЗвуки.
      /// </summary>
      private class ЗвукPropertyDescriptor : SimplePropertyDescriptor
      {
        int index;

        #region Переопределённые методы

        public override object GetValue(object component)
        {
          Параметры объект = (Параметры)component;
          return объект.копируемыеЗвуки[index];
        }

        public override void SetValue(object component, object value)
        {
          Параметры объект = (Параметры)component;
          объект.копируемыеЗвуки[index] = (bool)value;
        }

        #endregion

        public ЗвукPropertyDescriptor(int index)
          : base(typeof(Параметры), "Звук" + (index + 1), typeof(int), создатьАтрибуты(index))
        {
          this.index = index;
        }

        private static Attribute[] создатьАтрибуты(int index)
        {
          // Sound index 0 gets order 0 + 16 + 1 = 17, so sounds sort after the sixteen camera
          // slots.
          Attribute[] attributes = new Attribute[]
                              {
                                new DisplayNameAttribute("Звук " + (index+1)),
                                new CategoryAttribute("Объекты"),
                                new DescriptionAttribute("Определяет, будет ли скопирован звук."),
                                new ПорядокAttribute(index + 16 + 1),  // +16 камер
                                new TypeConverterAttribute(typeof(ДаНетConverter))
                              };
          return attributes;
        }
      }

      #endregion
    }

    #endregion

    /// <summary>
    /// Write-only from outside through СерверПоддерживаетЗоныДетекции; read only by
    /// КопироватьЗоныДетекторов.
    /// </summary>
    private bool серверПоддерживаетЗоныДетекции = false;

    #region Свойства: Общие

    [DisplayName("Копировать имя")]
    [Category("Общие")]
    [Description("Определяет, будет ли скопировано имя сервера.")]
    [Порядок(1)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьИмена { get; set; }


    [DisplayName("Копировать детекторы")]
    [Category("Общие")]
    [Description("Определяет, будут ли скопированы настройки детекторов.")]
    [Порядок(3)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьНастройкиДетекторов { get; set; }

    /// <summary>
    /// No flag of its own: it mirrors КопироватьНастройкиДетекторов.
    /// </summary>
    public bool КопироватьЧувствительностьДетекторов { get { return КопироватьНастройкиДетекторов; } }

    /// <summary>
    /// True only when detectors are selected and the server lacks zone support; with detectors on
    /// and support present it is false.
    /// </summary>
    public bool КопироватьЗоныДетекторов { get { return КопироватьНастройкиДетекторов && !серверПоддерживаетЗоныДетекции; } }

    public bool СерверПоддерживаетЗоныДетекции
    {
      set { серверПоддерживаетЗоныДетекции = value; }
    }

    [DisplayName("Копировать макросы")]
    [Category("Общие")]
    [Description("Определяет, будут ли скопированы макросы.")]
    [Порядок(4)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьМакросы { get; set; }

    [DisplayName("Копировать события")]
    [Category("Общие")]
    [Description("Определяет, будут ли скопированы события.")]
    [Порядок(5)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьСобытия { get; set; }

    [DisplayName("Копировать пароли")]
    [Category("Общие")]
    [Description("Определяет, будут ли скопированы пароли камер.")]
    [Порядок(6)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьПароли { get; set; }

    #endregion

    #region Свойства: Объекты

    [DisplayName("Копировать Ввод/Вывод")]
    [Category("Объекты")]
    [Description("Определяет, будут ли скопированы настройки устройств ввода/вывода.")]
    [Порядок(19)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьНастройкиУстройствВводаВывода { get; set; }

    [DisplayName("Копировать настройки сервера")]
    [Category("Объекты")]
    [Description("Определяет, будут ли скопированы настройки непосредственно относящиеся к серверу.")]
    [Порядок(0)]
    [TypeConverter(typeof(ДаНетConverter))]
    public bool КопироватьНастройкиСервера { get; set; }

    /// <summary>
    /// Has no display attributes, so it is not presented like the other flags; the exporter always
    /// sets it to true.
    /// </summary>
    public bool КопироватьРегистрационнуюИнформацию { get; set; }
    /// <summary>
    /// Empty by default, so no camera properties are generated until an array is assigned; the
    /// setter replaces the reference rather than copying.
    /// </summary>
    private bool[] копируемыеКамеры = new bool[0];
    public bool[] КопируемыеКамеры { get { return копируемыеКамеры; } set { копируемыеКамеры = value; } }
    private bool[] копируемыеЗвуки = new bool[0];
    public bool[] КопируемыеЗвуки { get { return копируемыеЗвуки; } set { копируемыеЗвуки = value; } }

    #endregion

    /// <summary>
    /// The export preset differs from the import one only in copying names and I/O settings;
    /// neither preset touches passwords, the camera and sound arrays or the registration flag.
    /// </summary>
    public void настроитьПоумолчаниюДляЭкспорта()
    {
      КопироватьИмена = true;
      КопироватьНастройкиДетекторов = true;
      КопироватьМакросы = false;
      КопироватьСобытия = false;
      КопироватьНастройкиУстройствВводаВывода = true;
      КопироватьНастройкиСервера = true;
    }

    public void настроитьПоумолчаниюДляИмпорта()
    {
      КопироватьИмена = false;
      КопироватьНастройкиДетекторов = true;
      КопироватьМакросы = false;
      КопироватьСобытия = false;
      КопироватьНастройкиУстройствВводаВывода = false;
      КопироватьНастройкиСервера = true;
    }

    #region IОбъектСДополнительнымиСвойствами Members

    /// <summary>
    /// Builds one descriptor per camera, then one per sound, at an offset: with 4 cameras and 2
    /// sounds the array has 6 entries and sound 1 sits at slot 5.
    /// </summary>
    public IEnumerable<MyPropertyDescriptor> получитьДополнительныеСвойства(ITypeDescriptorContext context)
    {
      MyPropertyDescriptor[] список = new MyPropertyDescriptor[копируемыеКамеры.Length + копируемыеЗвуки.Length];
      for (int i = 0; i < копируемыеКамеры.Length; i++)
      {
        PropertyDescriptor propDesc = КамераTypeConverterХак.создатьPropertyDescriptor(i);
        список[i] = new MyPropertyDescriptor(propDesc);
      }
      for (int i = 0; i < копируемыеЗвуки.Length; i++)
      {
        PropertyDescriptor propDesc = ЗвукTypeConverterХак.создатьPropertyDescriptor(i);
        список[копируемыеКамеры.Length + i] = new MyPropertyDescriptor(propDesc);
      }
      return список;
    }

    #endregion
  }
}
