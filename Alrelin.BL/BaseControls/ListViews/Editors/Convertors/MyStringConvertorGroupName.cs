/*
 * Translates between stored group names and grid text. A null or empty name shows as
 * EmptyGroupName, and the stored name "default_policy" shows as "[политика по умолчанию]".
 * ConvertFrom reverses both mappings.
 */
using System;
using System.ComponentModel;
using System.Globalization;


namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Используется для корректорной обработки строк Groups. Предполагается, что пустая группа не содержит никаких данных
    /// </summary>
    public class MyStringConvertorGroupName : StringConverter
    {
        #region Поля.

        public static readonly string EmptyGroupName = "*[без названия]*";
        #endregion

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string gn = (string)value;
            if (gn == EmptyGroupName)
                return null;
            // Example: the grid text "[политика по умолчанию]" is stored as "default_policy", and
            // ConvertTo turns it back, so the round trip is stable.
            if (gn == "[политика по умолчанию]")
                return "default_policy";
            return gn;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string gn = (string)value;
            // Null and empty both display as EmptyGroupName, which ConvertFrom later turns into
            // null.
            if (gn == null || gn == String.Empty)
                return EmptyGroupName;
            if (gn == "default_policy")
                return "[политика по умолчанию]";
            return gn;
        }
    }
}
