/*
 * Converts enum values to and from display text, using each member's DescriptionAttribute when
 * present and otherwise its name with underscores shown as ReplacigSymbol. The constructor
 * collects descriptions by member name once; ConvertTo formats through Enum_Format and
 * getPresentation, and ConvertFrom reverses this through Enum_Parse and getName, splitting comma
 * lists for flags enums.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;

namespace MyMenu
{
    /// <summary>
    /// Конвертер пропертей типизированных перечисления,
    /// реализующий отображение описания значений перечисления.
    /// </summary>
    public class myEnumConverter : EnumConverter
    {
        public myEnumConverter(Type enumType) : this(enumType, IsFlags(enumType)) { }
        public myEnumConverter(Type enumType, bool isFlags) : base(enumType)
        {
            this.isFlags = isFlags;
            try
            {
                foreach (FieldInfo enumItem in enumType.GetFields())
                    foreach (object attribute in enumItem.GetCustomAttributes(false))
                        if (attribute is DescriptionAttribute)
                        {
                            string description = (attribute as DescriptionAttribute).Description;
                            if (!string.IsNullOrWhiteSpace(description))
                            {
                                // descriptions stays null unless some member has a non-blank
                                // description, and Enum_Format then takes its underscore-only
                                // path; an exception while reading attributes keeps whatever was
                                // already collected.
                                if (descriptions == null)
                                    descriptions = new Dictionary<string, string>();

                                descriptions[enumItem.Name] = description;
                            }
                        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces '_' in shown names and is turned back on parsing, so Very_High shows as Very
        /// High; subclasses may choose another character.
        /// </summary>
        protected virtual char ReplacigSymbol { get { return ' '; } }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value == null)
                    return string.Empty;
                else
                {
                    // Undefined values show as empty text for plain enums; flags values skip the
                    // check because combinations are not declared members.
                    if (!isFlags && !IsValid(value))
                        return string.Empty;
                    
                    return Enum_Format(value);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Empty text maps to the first value Enum.GetValues returns for the property's
                // type, or for EnumType without a context.
                Type propertyType = context != null ? context.PropertyDescriptor.PropertyType : this.EnumType;
                if ((string)value == string.Empty)
                    return Enum.GetValues(propertyType).GetValue(0);
                else
                    return Enum_Parse(propertyType, (string)value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        private bool isFlags;
        private Dictionary<string, string> descriptions;

        public static bool IsFlags(Type enumType)
        {
            try
            {
                foreach (object attribute in enumType.GetCustomAttributes(false))
                    if (attribute is FlagsAttribute)
                        return true;
            }
            catch
            {
            }
            
            return false;
        }

        private string Enum_Format(object value)
        {
            string result = Enum.Format(this.EnumType, value, "g");
            if (descriptions == null)
                return result.Replace('_', ReplacigSymbol);
            else
            {
                if (isFlags)
                {
                    // Enum.Format with "g" joins combined flags with ", ", so each name is mapped
                    // alone; Read described as Can read plus undescribed Write gives Can read,
                    // Write.
                    string[] keys = result.Split(',');
                    string full_result = string.Empty;
                    foreach (string key in keys)
                        full_result += getPresentation(key.TrimStart(' ')) + ", ";
                    return full_result.TrimEnd(',', ' ');
                }
                return getPresentation(result);
            }
        }

        private string getPresentation(string value)
        {
            foreach (KeyValuePair<string, string> pair in descriptions)
                if (pair.Key == value)
                    return pair.Value;

            return value.Replace('_', ReplacigSymbol);
        }

        /// <summary>
        /// The first member whose description equals the text wins; otherwise ReplacigSymbol
        /// becomes '_' again, so Very High turns back into Very_High.
        /// </summary>
        private string getName(string value)
        {
            value.ToString();

            if (descriptions != null)
                foreach (KeyValuePair<string, string> pair in descriptions)
                    if (pair.Value == value)
                        return pair.Key;

            return value.Replace(ReplacigSymbol, '_');
        }

        /// <summary>
        /// Flags text is split at commas and each part mapped back to a name, giving Enum.Parse the
        /// comma-separated form it accepts for combinations; text matching no member makes
        /// Enum.Parse throw ArgumentException.
        /// </summary>
        private object Enum_Parse(Type propertyType, string value)
        {
            string result = string.Empty;
            if (isFlags)
            {
                string[] keys = value.Split(',');
                string full_result = string.Empty;
                foreach (string key in keys)
                    full_result += getName(key.TrimStart(' ')) + ", ";
                result = full_result.TrimEnd(',', ' ');
            }
            else
                result = getName(value);

            return Enum.Parse(this.EnumType, result);
        }
    }
}
