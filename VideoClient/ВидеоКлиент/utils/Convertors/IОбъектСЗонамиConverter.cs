/*
 * Labels the row with the current zone of the detectors being edited, falling back to the base
 * converter when no object with zones can be found.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Detectors with zones: the row names the zone being edited (as ДваДетектораСЗонамиEditor
    /// lists them), the detectors below it.
    /// </summary>
    public class IОбъектСЗонамиConverter : СложныйОбъектConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The value is tried first, then the object the grid is editing; when context is
                // null, the second try gets null.
                var объект = ДваДетектораСЗонамиEditor.извлечьОбъектСЗонами(value) ??
                             ДваДетектораСЗонамиEditor.извлечьОбъектСЗонами(context?.Instance);
                if (объект != null)
                {
                    int зона = объект.ТекущаяЗона;
                    string название = объект.НазванияЗон[зона];
                    // Zones are counted from 0 but shown from 1, so an unnamed zone 0 reads as
                    // "Зона 1".
                    return string.IsNullOrEmpty(название) ? "Зона " + (зона + 1) : название;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
