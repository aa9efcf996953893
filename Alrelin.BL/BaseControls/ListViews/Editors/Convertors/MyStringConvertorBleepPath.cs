/*
 * Maps an unset sound-signal path to the placeholder "[сигнал не задан...]" for display, and turns
 * that placeholder back into null when it is submitted. Other strings pass through unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;


namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Используется для корректорной обработки строк w.a.v. сигнала, при не использовании
    /// </summary>
    public class MyStringConvertorBleepPath : StringConverter
    {
        #region Поля.

        private static readonly string _noInfo = "[сигнал не задан...]";
        #endregion

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string valueString = (string)value;
            // Only the exact placeholder becomes null; an empty string typed in stays empty here.
            if (valueString == _noInfo)
                return null;
            else
                return valueString;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string valueString = (string)value;
            // Null and empty both display as the placeholder, so the two cannot be told apart in
            // the grid.
            if (valueString == null || valueString == String.Empty)
                return _noInfo;
            else
                return valueString;
        }
    }
}
