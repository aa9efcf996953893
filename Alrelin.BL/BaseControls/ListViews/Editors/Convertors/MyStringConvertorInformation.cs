/*
 * Shows an empty information string as the placeholder "[пусто...]" and turns that placeholder
 * back into null when it comes from the grid. All other text passes through.
 */
using System;
using System.ComponentModel;
using System.Globalization;


namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Используется для корректорной обработки строк из "информация". Предполагается, что пустая информация не содержит никаких данных
    /// </summary>
    public class MyStringConvertorInformation : StringConverter
    {
        #region Поля.

        private static readonly string _noInfo = "[пусто...]";
        #endregion

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string vl = (string)value;
            if (vl == _noInfo)
                return null;
            else
                return vl;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string vl = (string)value;
            // Null and empty both map to the placeholder. On the way back the placeholder becomes
            // null, so an unedited empty string is stored as null after a round trip.
            if (vl == null || vl == String.Empty)
                return _noInfo;
            else
                return vl;
        }
    }
}
