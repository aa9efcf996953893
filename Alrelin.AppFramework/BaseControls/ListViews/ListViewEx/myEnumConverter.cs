using System;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.ComponentModel.Design;

namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx
{
	/// <summary>Класс конвертера, добавляет поведение "пробел" к обычному конвертеру перечислений.</summary> 
	internal class myEnumConverter : EnumConverter
	{
		public myEnumConverter(Type enumType) : base(enumType) { }
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			// Values that are not defined in the enum, and null, show as empty text.
			if (destinationType == typeof(string))
			{
				if (value != null)
				{
					if (!IsValid(value))
					{
						return string.Empty;
					}
					else
					{
						return value.ToString().Replace('_',' ');
					}
				}
				else
				{
					return string.Empty;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		/// <summary>
		/// An empty string becomes the first declared enum value. The context, when given, must
		/// have a property descriptor; otherwise a NullReferenceException is thrown.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,  object value)
		{
			if (value is string)
			{
				System.Type propertyType = context != null ? context.PropertyDescriptor.PropertyType : EnumType;
				if ((string)value == string.Empty)
				{
					return Enum.GetValues(propertyType).GetValue(0);
				}
				return (Enum.Parse(propertyType, ((string)value).Replace(' ', '_')));
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

}
