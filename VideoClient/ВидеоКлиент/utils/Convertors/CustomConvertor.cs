using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

using Utils;
using vi;
using SizeConverter = Utils.SizeConverter;

namespace ВидеоКлиент.utils.Convertors 
{
	/// <summary>
	/// Shows a traffic value in KB/s, or in MB/s once it reaches 10240 KB/s.
	/// </summary>
	public class ТрафикMbConverter : TypeConverter
	{

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
		{
			if (destinationType == typeof(string) && value != null) 
			{
				// The cast assumes the property is an int; any other boxed type throws here.
				return convert((int)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public static string convert(int value)
		{
			int khz = value;
			// A negative value means the rate is not known yet, so a placeholder is shown instead
			// of a number.
			if (khz < 0)
				return "<определяется>";
			// The input is treated as bytes per second, and integer division truncates. For
			// example, 5000000 becomes 4882 KB/s, and 20000000 becomes 19531 KB, which is shown as
			// 19 MB/s.
			khz /= 1024;
			if (khz < 10240)
				return khz + " Кбайт/с";
			else
				return khz / 1024 + " Мбайт/с";		
		}
	}

	public class РазмерConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
		{
			if (destinationType == typeof(string) && value != null) 
			{
				// Types other than int, uint, long and ulong stay 0 and are shown as a zero size.
				long int64 = 0;
				if (value is int) int64 = (int)value;
				else if (value is uint) int64 = (uint)value;
				else if (value is long) int64 = (long)value;
				else if (value is ulong) int64 = (long)(ulong)value;
				return convert(int64);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public static string convert(long value)
		{
			return SizeConverter.convert((ulong)value);
		}

		public static string convert(ulong value)
		{
			return SizeConverter.convert(value);
		}
	}

	/// <summary>
	/// Maps a device volume in the range -128..0 to a percentage 0..100 and back.
	/// </summary>
	public class VolumeConverter : TypeConverter
	{
		/// <summary>
		/// There are 128 device units across 100 percent.
		/// </summary>
		private const double единицВПроценте = 1.28;

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null) 
			{
				return int2volume((int)value) + "%";
			}

			return base.ConvertTo(value: value, destinationType: destinationType, context: context, culture: culture);
		}

		public static int int2volume(int value)
		{
			// Out-of-range input is clamped first, so the result always stays within 0..100.
			value = Math.Max(val1: value, val2: -128);
			value = Math.Min(val1: value, val2: 0);
			// For example, -64 gives 64 / 1.28 = 50, -128 gives 0, and 0 gives 100.
			return (int)((value - -128d) / единицВПроценте);
		}
		public static int volume2int(int volume)
		{
			// The percentage is clamped to 0..100, so the result stays within -128..0.
			volume = Math.Max(volume, 0);
			volume = Math.Min(volume, 100);
			// For example, 50 gives 50 * 1.28 - 128 = -64. The cast truncates toward zero, so 33
			// gives -85.76, which becomes -85.
			return (int)(volume * единицВПроценте + -128d);
		}
	}

	public class АудиовходConverter: СложныйОбъектConverter
	{
		/// <summary>
		/// Показывает свойство "Громкость" только для серверов версии, поддерживающей отслеживание громкости микрофона.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection descriptors = base.GetProperties(context, value, attributes);

			// Определяем, поддерживается ли данной версией сервера слежение за громкостью микрофона
			bool громкостьПоддерживается = true;
			// A single device decides by its own server's version.
			if (context.Instance is Imp.IАудиоустройство)				
				громкостьПоддерживается = ((Imp.IСерверПлеера)((Imp.IАудиоустройство)context.Instance).Сервер).Версия.ПоддерживаемГромкость;
			else if (context.Instance is ICollection)
				foreach (Object item in (ICollection) context.Instance) 
				{
					// For a multi-selection, one device on an unsupporting server hides volume for
					// the whole selection.
					if (!((Imp.IСерверПлеера)((Imp.IАудиоустройство)item).Сервер).Версия.ПоддерживаемГромкость)
					{
						громкостьПоддерживается = false;
						break;
					}
				}

			// При необходимости отбираем свойства
			if (!громкостьПоддерживается)
			{
				PropertyDescriptorCollection filteredDescriptors = new PropertyDescriptorCollection(null);
				// Properties are matched by display name, so renaming the displayed caption of the
				// volume property breaks this filter.
				foreach (MyPropertyDescriptor property in descriptors)
					if (property.DisplayName != "Громкость")
						filteredDescriptors.Add(property);
				return filteredDescriptors;
			}

			return descriptors;
		}
	}

	[Serializable, AttributeUsage(AttributeTargets.Method)]
	public class БезопасностьМетодаAttribute : Attribute
	{
		/// <summary>
		/// When no rights are given, the default requires both connection and configuration rights.
		/// </summary>
		protected ВидыПрав зависимость = ВидыПрав.Подключение | ВидыПрав.Настройка;

		public ВидыПрав Зависимость
		{
			get { return зависимость; }
			set { зависимость = value; }
		}

		public БезопасностьМетодаAttribute(ВидыПрав зависимость)
		{
			this.зависимость = зависимость;
		}
	}

	public class Безопасность_ПодключениеAttribute : БезопасностьМетодаAttribute
	{
		public Безопасность_ПодключениеAttribute() : base(ВидыПрав.Подключение) { }
	}

	public class Безопасность_НастройкаAttribute : БезопасностьМетодаAttribute
	{
		public Безопасность_НастройкаAttribute() : base(ВидыПрав.Подключение | ВидыПрав.Настройка) { }
	}

	public class Безопасность_УправлениеAttribute : БезопасностьМетодаAttribute
	{
		public Безопасность_УправлениеAttribute() : base(ВидыПрав.Подключение | ВидыПрав.Управление) { }
	}

	public class Безопасность_ПроектAttribute : БезопасностьМетодаAttribute
	{
		public Безопасность_ПроектAttribute() : base(ВидыПрав.Проект) { }
	}

	/// <summary>
	/// Задаёт для свойства требуемые привилегии доступа к объекту, который свойство содержит.
	/// По умолчанию - привилегии на редактирование объекта.
	/// </summary>
	[Serializable, AttributeUsage(AttributeTargets.Property)]
	public class БезопасностьСвойстваAttribute : Attribute
	{
		/// <summary>
		/// When no rights are given, the default is the rights for editing the object.
		/// </summary>
		protected ВидыПрав зависимость = ВидыПрав.Подключение | ВидыПрав.Настройка;
		private ВидыПрав оставлятьВидимыми;
		private ВидыПрав оставлятьРедактируемыми;
		/// <summary>
		/// 0 means the rule binds to the root object.
		/// </summary>
		private int индексОбъектаВКомпозиции = 0;

		public ВидыПрав Зависимость
		{
			get { return зависимость; }
			set { зависимость = value; }
		}
		/// <summary>
		/// Когда в Зависимость включены какие-то права, мы магическим образом превращаем свойство в "невидимое" только
		/// если права не включают указанных в ОставлятьВидимыми. Например, атрибут 
		///     [Безопасность(ВидыПрав.Архива, ОставлятьВидимыми = ВидыПрав.Подключение)]
		/// приводит к тому, что свойство становится невидимым при видеонаблюдении (но не в архиве).
		/// </summary>
		public ВидыПрав ОставлятьВидимыми
		{
			get { return оставлятьВидимыми; }
			set { оставлятьВидимыми = value; }
		}
		/// <summary>
		/// Когда в Зависимость включены какие-то права, мы магическим образом превращаем свойство в "нередактируемое" только
		/// если права не включают указанных в ОставлятьРедактируемыми. Например, атрибут 
		///     [Безопасность(ВидыПрав.Архива, ОставлятьРедактируемыми = ВидыПрав.Подключение)]
		/// приводит к тому, что свойство становится нередактируемым при видеонаблюдении (но не в архиве).
		/// </summary>
		public ВидыПрав ОставлятьРедактируемыми
		{
			get { return оставлятьРедактируемыми; }
			set { оставлятьРедактируемыми = value; }
		}

		/// <summary>
		/// Если свойство находится внутри композиции
		/// например:
		///    ПараметрыВидео
		///       /     \
		///  Скорость   Качество
		/// то атрибут [Безопасность сам добавляется к "ПараметрыВидео"
		/// "подцепиться" к более глубокому объекту он не может.
		/// Количество подобных комбинаций растёт очень быстро что не позволяет обеспечить удобство
		/// и приводит к дублированию кода.
		/// 
		/// Поле ИндексОбъектаВКомпозиции указыет в какой вложенности находится объект, за который
		/// необходимо "подцепиться" атрибуту [Безопасность]
		///  0 - означает корневой объект (текущее поведение по умолчанию)
		///  1 - ПараметрыВидео
		/// </summary>
		public int ИндексОбъектаВКомпозиции
		{
			get { return индексОбъектаВКомпозиции; }
			set { индексОбъектаВКомпозиции = value; }
		}

	}

	public class СвойствоВидимоПриНехваткеПравНастройки : БезопасностьСвойстваAttribute
	{
		public СвойствоВидимоПриНехваткеПравНастройки() 
		{
			ОставлятьВидимыми = ВидыПрав.Настройка;
		}
	}

	public class СвойствоРедактируемоПриНехваткеПравНастройки : БезопасностьСвойстваAttribute
	{
		public СвойствоРедактируемоПриНехваткеПравНастройки() 
		{
			// Editable implies visible, so both masks are set.
			ОставлятьВидимыми = ВидыПрав.Настройка;
			ОставлятьРедактируемыми = ВидыПрав.Настройка;
		}
	}

	public class СвойствоАрхива : БезопасностьСвойстваAttribute
	{
		public СвойствоАрхива() 
		{
			Зависимость = ВидыПрав.Воспр_Архива;
		}
	}

	public class СвойствоАрхиваИПроекта : БезопасностьСвойстваAttribute
	{
		public СвойствоАрхиваИПроекта()
		{
			Зависимость = ВидыПрав.Воспр_Архива | ВидыПрав.Проект;
			// With project rights the property stays visible even when archive playback rights are
			// missing.
			ОставлятьВидимыми = ВидыПрав.Проект;
		}
	}


	public class НезависимоеСвойство : БезопасностьСвойстваAttribute
	{
		public НезависимоеСвойство() 
		{
			// Needs no rights at all.
			Зависимость = ВидыПрав.Никакие;
		}
	}

	public class СвойствоПроекта : БезопасностьСвойстваAttribute
	{
		public СвойствоПроекта()
		{
			Зависимость = ВидыПрав.Проект;
			ОставлятьВидимыми = ВидыПрав.Проект;
		}
	}

	/// <summary>
	/// Прячет свойства, которые неприменимы к данному сервероу
	/// </summary>
	public class ВидеоВПлеереConvertor : СложныйОбъектConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Вычисляем, от какого сервера зависит показ полей
			PropertyDescriptorCollection descriptors = base.GetProperties(context, value, attributes);
			// These stay null or false for a multi-selection, so the per-cell checks below apply
			// only to a single object.
			Imp.ВидеоВПлеере видеоВПлеере = null;
			Imp.IСервер сервер = null;
			bool этоПредзаписьДляПтзКоторойВключенаНастройкаУдержания = false;
			if (context.Instance is Imp.ВидеоВПлеере)
			{
				видеоВПлеере = (Imp.ВидеоВПлеере) context.Instance;
				сервер = видеоВПлеере.Сервер;
				этоПредзаписьДляПтзКоторойВключенаНастройкаУдержания = видеоВПлеере.камераПривязанаКЯчейке();
			}
			else if (context.Instance is ICollection)
				foreach (Object obj in (ICollection) context.Instance) 
				{
					// The server of the first player item in a selection is used for every item.
					var item = obj as Imp.ВидеоВПлеере;
					if (item != null)
					{
						сервер = item.Сервер;
						break;						
					}
				}


			// Without a known server, nothing is hidden.
			if (сервер == null) return descriptors;

			bool этоРежимАвтоэкспорта = ((Imp.IСерверПлеера)сервер).РежимАвтоэкспорта;
			// SDT_ST16 features need autoexport mode plus the licence flag. A missing protection
			// service counts as no licence.
			bool этоРежимАвтоэкспортаSDT_ST16 = этоРежимАвтоэкспорта && nvrBuffersFeaturesEnabled((vi.IHaspProtection)context.GetService(typeof(vi.IHaspProtection)));
			// Digital PTZ image settings apply only outside autoexport, on non-NVR servers, and,
			// for a single object, only when the camera is bound to a cell.
			bool showDigitalPTZSettings = !((Imp.IСерверПлеера)сервер).РежимАвтоэкспорта && !((Imp.IСерверПлеера)сервер).Версия.этоNVR;
			if (видеоВПлеере != null) showDigitalPTZSettings &= видеоВПлеере.камераПривязанаКЯчейке();
			bool isNVR = ((Imp.IСерверПлеера)сервер).РежимNVR;
			foreach (MyPropertyDescriptor property in descriptors) 
			{
				// The camera filter is always made editable, whatever the base converter decided.
				if (property.PropertyType == typeof(ФильтрКамерыEnum))
				{
					// Это свойство ФильтрКамеры
					if (property.ReadOnly)
						property.ReadOnly = false;
				}
			}

			// При необходимости отбираем свойства
			if (!showDigitalPTZSettings || !этоРежимАвтоэкспорта || !этоПредзаписьДляПтзКоторойВключенаНастройкаУдержания|| !этоРежимАвтоэкспортаSDT_ST16)
			{
				PropertyDescriptorCollection filteredDescriptors = new PropertyDescriptorCollection(null);
				foreach (MyPropertyDescriptor property in descriptors)
				{
					if (!showDigitalPTZSettings && property.PropertyType == typeof(Imp.НастройкаИзображенияКамеры))
							continue;
					if (!этоРежимАвтоэкспорта && property.PropertyType == typeof(ВидеоКлиент.Imp.РежимЗаписиВидеоПриЭкспорте))
						continue;
					// Pre-record and alarm hold are matched by property name, not type.
					if (!этоРежимАвтоэкспортаSDT_ST16 && (property.Name == "Предзапись" || property.Name == "УдержаниеТревоги"))
						continue;
					// Statistics are shown only for a single player whose camera is bound to a
					// cell.
					if (!этоПредзаписьДляПтзКоторойВключенаНастройкаУдержания && property.PropertyType == typeof(Imp.СтатистикаКамерыВПлеере))
						continue;
					// On NVR servers the camera filter is removed, but only when this filtering
					// branch runs.
					if (isNVR && property.Name == "ФильтрКамеры")
						continue;
					filteredDescriptors.Add(property);
				}
				return filteredDescriptors;
			}

			return descriptors;
		}

		private bool nvrBuffersFeaturesEnabled(IHaspProtection haspProtection)
		{
			return haspProtection != null && haspProtection.NVRBuffersFeaturesEnabled;
		}
	}
}
