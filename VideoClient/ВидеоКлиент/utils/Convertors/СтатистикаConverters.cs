using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
	/// <summary>
	/// Shows a processor load in percent; a negative value means the load is not known yet.
	/// </summary>
	public class ЗагрузкаПроцессораConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null)
			{
				int загрузка = (int)value;
				return загрузка < 0 ? "<определяется>" : загрузка + " %";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Shows a traffic of bytes per second both in bits (as ТрафикConverter) and in bytes; no value
	/// means it is not known yet.
	/// </summary>
	public class SpeedToBitsAndBytesPerSecondConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value == null)
					return "<определяется>";
				int байтВСекунду = (int)value;
				if (байтВСекунду < 0)
					return "<определяется>";
				int кбайт = байтВСекунду / 1024;
				return ТрафикConverter.Convert(байтВСекунду) + " (" +
					(кбайт < 10240 ? кбайт + " Кбайт/с" : кбайт / 1024 + " Мбайт/с") + ")";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Shows a size in bytes as whole kilobytes.
	/// </summary>
	public class РазмерВкБайтахConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null)
			{
				int байт = (int)value;
				return байт < 0 ? "<определяется>" : (байт / 1024) + " Кбайт";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Shows a frame rate (int or float) in frames per second.
	/// </summary>
	public class КадрыВСекундуConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null)
			{
				double кадров = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return кадров < 0 ? "<определяется>" : кадров.ToString("0.#", CultureInfo.CurrentCulture) + " кадр/с";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// A yes/no property: shows and reads "Да"/"Нет", offers the two as the list.
	/// </summary>
	public class ДаНетConverter : BooleanConverter
	{
		public const string Да = "Да";
		public const string Нет = "Нет";

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is bool)
				return (bool)value ? Да : Нет;
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value as string == Да) return true;
			if (value as string == Нет) return false;
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// An on/off state read as bool? (a pin, a tunnel): "Вкл"/"Выкл", and "<неизвестно>" while no
	/// state has come.
	/// </summary>
	public class ВклВыклBoolConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value == null)
					return "<неизвестно>";
				if (value is bool)
					return (bool)value ? ВклВыклType.Вкл.ToString() : ВклВыклType.Выкл.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var текст = value as string;
			if (текст != null)
			{
				if (текст == ВклВыклType.Вкл.ToString()) return true;
				if (текст == ВклВыклType.Выкл.ToString()) return false;
				return null;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new object[] { true, false });
		}
	}
}
