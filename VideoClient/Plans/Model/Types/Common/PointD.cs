/*
 * Stores a point both as fractions of a canvas (X, Y) and as pixel values for binding (BindingX,
 * BindingY), plus a separate absolute pair (AbsolutX, AbsolutY). The instance listens to its own
 * PropertyChanged event, so each time X or Y is set, the matching binding value is recomputed by
 * multiplying it by the last known canvas size. Only X, Y, AbsolutX and AbsolutY are serialized.
 * LastCanvasWidth and LastCanvasHeight start at 0, so until they are set, an X or Y assignment
 * yields a binding value of 0.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json;
using Plans.Properties;

namespace Plans.Model.Types.Common
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class PointD : DependencyObject, INotifyPropertyChanged
    {
        public static readonly DependencyProperty BindingXProperty = DependencyProperty.Register("BindingX", typeof(double), typeof(PointD), new PropertyMetadata(0d));

        private double _x;
        private double _y;

        [JsonProperty]
        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                OnPropertyChanged(nameof(X));
            }
        }

        [JsonProperty]
        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                OnPropertyChanged(nameof(Y));
            }
        }

        /// <summary>
        /// Pixel-space X. It is recomputed only when X is set, not when LastCanvasWidth changes, so
        /// after a resize X must be assigned again to refresh it.
        /// </summary>
        public double BindingX
        {
            get { return ((double)GetValue(BindingXProperty)); }
            set { SetValue(BindingXProperty, value); }
        }

        public static readonly DependencyProperty BindingYProperty = DependencyProperty.Register("BindingY", typeof(double), typeof(PointD), new PropertyMetadata(0d));

        public double BindingY
        {
            get { return ((double)GetValue(BindingYProperty)); }
            set { SetValue(BindingYProperty, value); }
        }

        public static readonly DependencyProperty AbsolutXProperty = DependencyProperty.Register("AbsolutX", typeof(double), typeof(PointD), new PropertyMetadata(0d));
        [JsonProperty]
        public double AbsolutX
        {
            get { return ((double)GetValue(AbsolutXProperty)); }
            set { SetValue(AbsolutXProperty, value); }
        }

        public static readonly DependencyProperty AbsolutYProperty = DependencyProperty.Register("AbsolutY", typeof(double), typeof(PointD), new PropertyMetadata(0d));
        [JsonProperty]
        public double AbsolutY
        {
            get { return ((double)GetValue(AbsolutYProperty)); }
            set { SetValue(AbsolutYProperty, value); }
        }

        public double LastCanvasWidth { get; set; }
        public double LastCanvasHeight { get; set; }

        /// <summary>
        /// X and Y are set before the canvas size is stored, so the handler fired by their setters
        /// multiplies by the old LastCanvas values (0 on a new instance). The explicit BindingX and
        /// BindingY assignments then write the correct products; for example, x 0.25 on an 800-wide
        /// canvas gives 200.
        /// </summary>
        public PointD(double x, double y, double canvasWidth, double canvasHeight) : this()
        {
            Y = y;
            X = x;
            BindingX = x * canvasWidth;
            BindingY = y * canvasHeight;
            LastCanvasHeight = canvasHeight;
            LastCanvasWidth = canvasWidth;

        }

        /// <summary>
        /// Sets only the absolute pair, so X, Y and both binding values stay 0.
        /// </summary>
        public PointD(double x, double y) : this()
        {
            AbsolutX = x;
            AbsolutY = y;
        }

        public PointD()
        {
            // Without this subscription, setting X or Y would raise the event but leave BindingX
            // and BindingY unchanged.
            PropertyChanged += OnPropertyChanged;
        }


        /// <summary>
        /// Uses whatever LastCanvasWidth and LastCanvasHeight hold at the moment of the change; for
        /// example, Y 0.5 with a stored height of 600 sets BindingY to 300.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(X))
            {
                BindingX = X * LastCanvasWidth;
            }

            if (e.PropertyName == nameof(Y))
            {
                BindingY = Y * LastCanvasHeight;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
