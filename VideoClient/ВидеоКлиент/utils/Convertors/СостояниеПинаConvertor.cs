/*
 * Shows a contact state as text and reads it back. The texts come from two virtual properties, so
 * a subclass changes both directions at once.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The state of a contact: closed (true) or open; the list offers both for an output.
    /// </summary>
    public class СостояниеПинаConvertor : BooleanConverter
    {
        /// <summary>
        /// ЗамыканиеConvertor overrides these with "Замыкание" and "Размыкание".
        /// </summary>
        protected virtual string ТекстДа { get { return "Замкнут"; } }
        protected virtual string ТекстНет { get { return "Разомкнут"; } }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? ТекстДа : ТекстНет;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = (value as string)?.Trim();
            // The trimmed text must match exactly, case included. Any other text is passed to
            // BooleanConverter.
            if (s == ТекстДа)
                return true;
            if (s == ТекстНет)
                return false;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
