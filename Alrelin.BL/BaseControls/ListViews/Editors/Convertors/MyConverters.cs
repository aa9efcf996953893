using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Alrelin.BL.BD.Requests;

namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Plain text of the owner grids: a null value shows as an empty line and an empty line is
    /// stored as an empty string.
    /// </summary>
    public class MyStringConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value == null ? String.Empty : value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Plate numbers: typed Latin look-alikes become the Cyrillic letters the owner list keeps
    /// (as the plate editor control does), shown in upper case.
    /// </summary>
    public class MyStringCarNoConverter : MyStringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            return DBRequester.DataBaseStrToStr(s.ToUpper());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is string)
                return ((string)value).ToUpper();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Yes/no in Russian for the group grids.
    /// </summary>
    public class MyBooleanConverter : BooleanConverter
    {
        private const string Yes = "Да";
        private const string No = "Нет";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? Yes : No;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s == Yes) return true;
            if (s == No) return false;
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The group colour: MyColorEditor paints the swatch, so no text is shown beside it.
    /// </summary>
    public class MyColorConverter : ColorConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Color)
                return String.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }

    /// <summary>
    /// Header rows: the value shows no text (HeaderEditor paints the caption) and cannot be typed.
    /// </summary>
    public class VoidConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return String.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }
    }
}
