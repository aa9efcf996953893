/*
 * WPF value converters for the plan views' bindings. They map bools, nullable states, counts and
 * nulls to visibility, brushes, opacity, cursors and sizes, check typed text, and turn event
 * arguments into command parameters. Most derive from OneWayConverter, whose ConvertBack leaves
 * the source untouched and whose Visible helper gives the Visible/Collapsed pair. Icons are looked
 * up by resource key in the application's resources, so a key built here must exist there or the
 * result is null. Nullable bool states treat null as unknown and draw it gray, faded or at half
 * size.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro;
using Plans.Infrastructure;
using Plans.Model.Types.Plan;
using Plans.Model.Types.PlanElement;

namespace Plans.Resources.Converters
{
    /// <summary>Base of the one-way converters: ConvertBack is not used by the plans' bindings.</summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Binding.DoNothing tells WPF not to update the source, so a two-way binding through these
        /// converters never writes back unless a subclass overrides this.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Collapsed rather than Hidden, so a hidden element also gives up its layout space.
        /// </summary>
        protected static Visibility Visible(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>A plan name is valid when it holds more than blanks.</summary>
    public class TextBoxValidationConverter : OneWayConverter
    {
        /// <summary>
        /// A null or non-string value counts as invalid, as do "" and "   ".
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !string.IsNullOrWhiteSpace(value as string);
    }

    public class DoNothingConverter : IValueConverter
    {
        /// <summary>
        /// Passes values through unchanged in both directions; a binding that needs a converter but
        /// no mapping can use it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public class NullToBoolConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;
    }

    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not a bool, null included, counts as false and so gives true;
        /// ConvertBack inverts in the same way.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value as bool? ?? false);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value as bool? ?? false);
    }

    /// <summary>The tree's SelectedItemChanged arguments as the pair (new plan, old plan).</summary>
    public class TreeViewSelectedItemChangedConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var args = value as RoutedPropertyChangedEventArgs<object>;
            // Either side becomes null when that item is not a Plan, such as a tree node of
            // another type.
            return args == null ? null : Tuple.Create(args.NewValue as Plan, args.OldValue as Plan);
        }
    }

    /// <summary>Enter pressed in a plan's name box gives that plan's ID; any other key gives null.</summary>
    public class TextBoxEnterPressedCommandConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var args = value as KeyEventArgs;
            if (args == null || args.Key != Key.Enter)
                return null;
            // Takes the Plan bound to the element that raised the key event; the result is null
            // when the source is not a FrameworkElement or its DataContext is not a Plan.
            return ((args.Source as FrameworkElement)?.DataContext as Plan)?.ID;
        }
    }

    /// <summary>A nested plan may be added while the plan's level is below the parameter (default 3).</summary>
    public class ContextMenuItemLevelConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A XAML parameter comes in as a string and is parsed with the invariant culture. With
            // the default of 3, level 2 gives true and level 3 gives false; a value that is not an
            // int gives false.
            var maxLevel = parameter == null ? 3 : System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            return value is int && (int)value < maxLevel;
        }
    }

    /// <summary>The icon of a source tree node: server, camera, input or output, from its address.</summary>
    public class SourceDefaultValueConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts either a DominationObject or a bare Uri.
            var location = (value as DominationObject)?.Location ?? value as Uri;
            if (location == null)
                return null;
            var path = location.OriginalString;
            // The tests run in order, so a path containing both "/channels/" and "/inputs/" gets
            // IconPinInput. A path with none of the three markers is taken as a server.
            var key = path.Contains("/inputs/") ? "IconPinInput" : path.Contains("/outputs/") ? "IconPinOutput" : path.Contains("/channels/") ? "IconCamera" : "IconServer";
            // TryFindResource returns null for a missing key, and the result is also null when
            // there is no current Application.
            return Application.Current?.TryFindResource(key);
        }
    }

    public class PlanElementTypeToIconConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ElementType))
                return null;
            // The key is "Icon" plus the enum name, so PinInput looks up "IconPinInput", the same
            // key SourceDefaultValueConverter uses for input pins.
            return Application.Current?.TryFindResource("Icon" + value);
        }
    }

    public class CountToEnabledConverter : OneWayConverter
    {
        /// <summary>
        /// Only a positive int enables; 0, negatives, and counts boxed as another numeric type give
        /// false.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is int && (int)value > 0;
    }

    public class CountToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Same rule as CountToEnabledConverter: 3 gives Visible, 0 gives Collapsed.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value is int && (int)value > 0);
    }

    public class NullToVisibilityConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value != null);
    }

    public class InverseNullToVisibilityConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value == null);
    }

    public class BoolToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Null or a non-bool value collapses the element.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value as bool? ?? false);
    }

    public class InverseBoolToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Null or a non-bool value shows the element, the mirror of BoolToVisibilityConverter.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(!(value as bool? ?? false));
    }

    public class ImageToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Any ImageSource shows the element, so bitmaps and drawings both count.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value is ImageSource);
    }

    /// <summary>The names the plan image stretch modes are offered under.</summary>
    public class StretchModeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Display labels for the four Stretch values, used for lookups in both directions.
        /// </summary>
        private static readonly Tuple<Stretch, string>[] Names =
        {
            Tuple.Create(Stretch.None, "Исходный размер"),
            Tuple.Create(Stretch.Fill, "Растянуть"),
            Tuple.Create(Stretch.Uniform, "Вписать"),
            Tuple.Create(Stretch.UniformToFill, "Заполнить"),
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Stretch ? Names.First(n => n.Item1 == (Stretch)value).Item2 : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Names.FirstOrDefault(n => n.Item2 == value as string)?.Item1 ?? Stretch.None;
    }

    /// <summary>The stretch mode chosen in the list (its SelectionChanged arguments).</summary>
    public class ImageStretchModeChangedConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Takes the first item just selected; it is null when the arguments are not
            // SelectionChangedEventArgs or nothing was added.
            var selected = (value as SelectionChangedEventArgs)?.AddedItems.Cast<object>().FirstOrDefault();
            if (selected is Stretch)
                return selected;
            // The list may hold Stretch values or their labels; a label is mapped back through the
            // table, and anything else gives Stretch.None.
            return new StretchModeToStringConverter().ConvertBack(selected, typeof(Stretch), null, culture);
        }
    }

    /// <summary>An element colour (accent or colour name) as a brush.</summary>
    public class ColorNameToBrushConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var accent = value as Accent;
            if (accent != null)
                return accent.Resources["AccentColorBrush"];
            var name = value as string;
            // A string such as "Red" or "#FF0000" is parsed by BrushConverter; null or "" gives no
            // brush.
            return string.IsNullOrEmpty(name) ? null : new BrushConverter().ConvertFromInvariantString(name);
        }
    }

    /// <summary>Pin or camera state: on green, off red, unknown gray.</summary>
    public class ChannelStateToTreeIconConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value as bool?;
            // Three states: null gives gray, true gives green, false gives red.
            return state == null ? Brushes.Gray : state.Value ? Brushes.LimeGreen : Brushes.Red;
        }
    }

    /// <summary>Shown while the state is unknown.</summary>
    public class UnknownChannelStateToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Visible only while the state is null; a non-bool value also counts as null here.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value as bool? == null);
    }

    /// <summary>Shown while the state is on.</summary>
    public class UnknownChannelState2ToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Visible only for true, so null and false both collapse.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value as bool? == true);
    }

    /// <summary>Shown while the state is off.</summary>
    public class UnknownChannelState3ToVisibilityConverter : OneWayConverter
    {
        /// <summary>
        /// Visible only for false, so null and true both collapse.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Visible(value as bool? == false);
    }

    /// <summary>An element whose state is unknown is drawn faded.</summary>
    public class UnknownChannelStateToOpasityConverter : OneWayConverter
    {
        /// <summary>
        /// Unknown (null) draws at half opacity; true and false draw fully opaque.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as bool? == null ? 0.5 : 1.0;
    }

    /// <summary>A number typed in a box is valid inside the range given as "min;max".</summary>
    public class TextBoxTextRangeValidationConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            // Text that does not parse is invalid. The invariant culture means the decimal
            // separator must be '.', so "12.5" gives 12.5 while "12,5" fails.
            if (!double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            // The parameter gives inclusive bounds and defaults to "0;100": "100" is valid and
            // "100.1" is not.
            var range = (parameter as string ?? "0;100").Split(';').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return number >= range[0] && number <= range[1];
        }
    }

    /// <summary>A coordinate kept as a fraction of the canvas (values: fraction, canvas size) in pixels.</summary>
    public class CanvasPersentCoordinateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2 || !(values[0] is double) || !(values[1] is double))
                return 0d;
            // Fraction times canvas size: 0.25 on an 800-pixel canvas gives 200. Any missing or
            // non-double input gives 0.
            return (double)values[0] * (double)values[1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>An output pin switch: on green, off gray.</summary>
    public class OutputPinStateConverter : OneWayConverter
    {
        /// <summary>
        /// Only true is green; both off and unknown draw gray.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as bool? == true ? Brushes.LimeGreen : Brushes.Gray;
    }

    /// <summary>The switch knob width: full while the state is known, half while unknown.</summary>
    public class OutputPinWidthStateConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter sets the full size and defaults to 24, so an unknown state gives 12.
            var size = parameter == null ? 24d : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return value as bool? == null ? size / 2 : size;
        }
    }

    /// <summary>
    /// Reuses the width rule unchanged, so height bindings also get the parameter size, or half of
    /// it while the state is unknown.
    /// </summary>
    public class OutputPinHeightStateConverter : OutputPinWidthStateConverter
    {
    }

    public class UriToServerHostConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Uri ? PlanUriParser.GetHost((Uri)value) : null;
    }

    /// <summary>
    /// The canvas over the plan image matches the drawn image (values: image width, host width):
    /// the width the image takes, which is at most the host's.
    /// </summary>
    public class PlanImageVisualOffestToCanvasWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Drops NaN and non-positive sizes, such as an ActualWidth of 0 before layout, so they
            // cannot win the Min.
            var sizes = values.OfType<double>().Where(v => !double.IsNaN(v) && v > 0).ToArray();
            // Image 600 in host 800 gives 600, and image 1000 in host 800 gives 800. With one
            // valid size, that size is used; with none, the result is 0.
            return sizes.Length == 0 ? 0d : sizes.Min();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The same smallest-valid-size rule, for the height pair.
    /// </summary>
    public class PlanImageVisualOffestToCanvasHeightConverter : PlanImageVisualOffestToCanvasWidthConverter
    {
    }

    /// <summary>A camera that cannot be opened is drawn faded.</summary>
    public class DisabledCameraToOpasityCoverter : OneWayConverter
    {
        /// <summary>
        /// Only true is fully opaque; false and unknown both draw at 0.4.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as bool? == true ? 1.0 : 0.4;
    }

    public class IsEnabledCameraToCursorConverter : OneWayConverter
    {
        /// <summary>
        /// A hand cursor only for true; false and unknown show the No cursor.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as bool? == true ? Cursors.Hand : Cursors.No;
    }

    /// <summary>How far the splitter between the areas was dragged.</summary>
    public class LeftAreaDragCompletedConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value as DragCompletedEventArgs)?.HorizontalChange ?? 0d;
    }
}
