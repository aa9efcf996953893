/*
 * Supplies WPF value converters that can be chained: each converter computes its own result and
 * passes it to Link.Convert when Link is set. For example, OppositeBoolConvertor linked to
 * BoolToVisibilityConvertor maps true to false, then to Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WpfCustomControlLibrary.Dialogs
{
    public abstract class LinkedConvertor<T> : IValueConverter
    {
        public abstract Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture);
        public abstract Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture);

        public IValueConverter Link { get; set; }
    }

    public class OppositeBoolConvertor : LinkedConvertor<bool>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed bool is negated. Null or any other type gives false.
            bool result = value?.GetType() == typeof(bool) ? !(bool)value : false;

            return Link == null ? result : Link.Convert(result, targetType, parameter, culture);
        }

        public override object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so ConvertBack reuses Convert. Link's Convert, not its
            // ConvertBack, runs here too.
            return Convert(value, targetType, parameter, culture);
        }
    }

    public class BoolToVisibilityConvertor : LinkedConvertor<bool>
    {
        public override object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // False, null and non-bool input all give Collapsed rather than Hidden, so the element
            // takes no layout space.
            Visibility result = value?.GetType() == typeof (bool)
                ? ((bool)value ? Visibility.Visible : Visibility.Collapsed)
                : Visibility.Collapsed;

            return Link == null ? result : Link.Convert(result, targetType, parameter, culture);
        }

        public override object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // This converter can only be used in one-way bindings.
            throw new NotSupportedException("BoolToVisibilityConvertor is a OneWay converter.");
        }
    }
}
