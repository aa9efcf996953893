/*
 * Hosts the plans view in a MahApps Metro window and exposes the most recently built window
 * through a static accessor. The title and window geometry are dependency properties, and their
 * CLR setters also raise PropertyChanged. The constructor fills the window's resources with
 * converters and merged style dictionaries before InitializeComponent, so the XAML can resolve
 * them by key. ToFullScreen polls in the background until the content area holds a PlansView, then
 * presses that view's full-screen button on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;
using Plans.Properties;
using System.Runtime.CompilerServices;

namespace Plans
{
    public sealed partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        #region Статика

        /// <summary>
        /// Volatile, so a read on any thread sees the latest instance stored by the constructor
        /// rather than a stale cached value.
        /// </summary>
        private static volatile MainWindow _instance;

        /// <summary>
        /// Returns null until a MainWindow has been constructed; after that it is the window built
        /// most recently, because each constructor overwrites the field.
        /// </summary>
        public static MainWindow Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// The value lives in MainTitleProperty, so it can be bound and styled; PropertyChanged
        /// fires only when this setter is used.
        /// </summary>
        public string MainTitle
        {
            // GetValue returns object, so the cast relies on the property being registered as
            // string; its default is null.
            get { return (string)GetValue(MainTitleProperty); }
            set
            {
                SetValue(MainTitleProperty, value);
                // CallerMemberName fills in "MainTitle", so listeners that use
                // INotifyPropertyChanged learn of the change as well.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to 0; a binding or a direct SetValue writes the dependency property without
        /// this setter, so no PropertyChanged is raised on that path.
        /// </summary>
        public double WindowLeft
        {
            get { return (double)GetValue(WindowLeftProperty); }
            set
            {
                SetValue(WindowLeftProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as WindowLeft: value stored in WindowTopProperty with default 0, and
        /// PropertyChanged is raised only by this setter.
        /// </summary>
        public double WindowTop
        {
            get { return (double)GetValue(WindowTopProperty); }
            set
            {
                SetValue(WindowTopProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern, backed by WindowWidthProperty with default 0.
        /// </summary>
        public double WindowWidth
        {
            get { return (double)GetValue(WindowWidthProperty); }
            set
            {
                SetValue(WindowWidthProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern, backed by WindowHeightProperty with default 0.
        /// </summary>
        public double WindowHeight
        {
            get { return (double)GetValue(WindowHeightProperty); }
            set
            {
                SetValue(WindowHeightProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Registered with PropertyMetadata and no callback, so a change to the title runs no code
        /// beyond the CLR setter.
        /// </summary>
        public static readonly DependencyProperty MainTitleProperty =
                                                        DependencyProperty.Register(
                                                        "MainTitle",
                                                        typeof(string),
                                                        typeof(MainWindow),
                                                        new PropertyMetadata(null));

        /// <summary>
        /// Each of the four geometry properties registers the same change callback in its
        /// FrameworkPropertyMetadata, next to a default of 0d.
        /// </summary>
        public static readonly DependencyProperty WindowLeftProperty =
                                                        DependencyProperty.Register(
                                                        "WindowLeft",
                                                        typeof(double),
                                                        typeof(MainWindow),
                                                        new FrameworkPropertyMetadata(0d, OnFirstPropertyChanged));
        public static readonly DependencyProperty WindowTopProperty =
                                                       DependencyProperty.Register(
                                                       "WindowTop",
                                                       typeof(double),
                                                       typeof(MainWindow),
                                                       new FrameworkPropertyMetadata(0d, OnFirstPropertyChanged));
        public static readonly DependencyProperty WindowWidthProperty =
                                                        DependencyProperty.Register(
                                                        "WindowWidth",
                                                        typeof(double),
                                                        typeof(MainWindow),
                                                        new FrameworkPropertyMetadata(0d, OnFirstPropertyChanged));
        public static readonly DependencyProperty WindowHeightProperty =
                                                        DependencyProperty.Register(
                                                        "WindowHeight",
                                                        typeof(double),
                                                        typeof(MainWindow),
                                                        new FrameworkPropertyMetadata(0d, OnFirstPropertyChanged));

        /// <summary>
        /// Shared change callback for the four geometry properties; its body is empty, so a value
        /// change through the property system triggers no further work.
        /// </summary>
        private static void OnFirstPropertyChanged(DependencyObject d,
                                                        DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public MainWindow()
        {
            // Published before the resources load and before InitializeComponent, so Instance is
            // already non-null while the XAML is being built.
            _instance = this;
            // Converters are added under string keys that the XAML refers to, which is why they
            // must be in place before InitializeComponent runs.
            Resources.Add("TextBoxValidationConverter", new Resources.Converters.TextBoxValidationConverter());
            Resources.Add("DoNothingConverter", new Resources.Converters.DoNothingConverter());
            Resources.Add("NullToBoolConverter", new Resources.Converters.NullToBoolConverter());
            Resources.Add("InverseBoolConverter", new Resources.Converters.InverseBoolConverter());
            Resources.Add("TreeViewSelectedItemChangedConverter", new Resources.Converters.TreeViewSelectedItemChangedConverter());
            Resources.Add("TextBoxEnterPressedCommandConverter", new Resources.Converters.TextBoxEnterPressedCommandConverter());
            Resources.Add("ContextMenuItemLevelConverter", new Resources.Converters.ContextMenuItemLevelConverter());
            // The key differs from the class name: the XAML looks up SourceTreeImageConverter, and
            // the object stored under it is a SourceDefaultValueConverter.
            Resources.Add("SourceTreeImageConverter", new Resources.Converters.SourceDefaultValueConverter());
            Resources.Add("PlanElementTypeToIconConverter", new Resources.Converters.PlanElementTypeToIconConverter());
            Resources.Add("CountToEnabledConverter", new Resources.Converters.CountToEnabledConverter());
            Resources.Add("CountToVisibilityConverter", new Resources.Converters.CountToVisibilityConverter());
            Resources.Add("InverseNullToVisibilityConverter", new Resources.Converters.InverseNullToVisibilityConverter());
            Resources.Add("StretchModeToStringConverter", new Resources.Converters.StretchModeToStringConverter());
            Resources.Add("ImageStretchModeChangedConverter", new Resources.Converters.ImageStretchModeChangedConverter());
            Resources.Add("ColorNameToBrushConverter", new Resources.Converters.ColorNameToBrushConverter());
            Resources.Add("NullToVisibilityConverter", new Resources.Converters.NullToVisibilityConverter());
            Resources.Add("ChannelStateToTreeIconConverter", new Resources.Converters.ChannelStateToTreeIconConverter());
            Resources.Add("UnknownChannelStateToVisibilityConverter", new Resources.Converters.UnknownChannelStateToVisibilityConverter());
            Resources.Add("UnknownChannelState2ToVisibilityConverter", new Resources.Converters.UnknownChannelState2ToVisibilityConverter());
            Resources.Add("UnknownChannelStateToOpasityConverter", new Resources.Converters.UnknownChannelStateToOpasityConverter());
            Resources.Add("TextBoxTextRangeValidationConverter", new Resources.Converters.TextBoxTextRangeValidationConverter());
            Resources.Add("CanvasPersentCoordinateConverter", new Resources.Converters.CanvasPersentCoordinateConverter());
            Resources.Add("OutputPinStateConverter", new Resources.Converters.OutputPinStateConverter());
            Resources.Add("OutputPinWidthStateConverter", new Resources.Converters.OutputPinWidthStateConverter());
            Resources.Add("OutputPinHeightStateConverter", new Resources.Converters.OutputPinHeightStateConverter());
            Resources.Add("ImageToVisibilityConverter", new Resources.Converters.ImageToVisibilityConverter());
            Resources.Add("UnknownChannelState3ToVisibilityConverter", new Resources.Converters.UnknownChannelState3ToVisibilityConverter());
            Resources.Add("UriToServerHostConverter", new Resources.Converters.UriToServerHostConverter());
            Resources.Add("PlanImageVisualOffestToCanvasWidthConverter", new Resources.Converters.PlanImageVisualOffestToCanvasWidthConverter());
            Resources.Add("PlanImageVisualOffestToCanvasHeightConverter", new Resources.Converters.PlanImageVisualOffestToCanvasHeightConverter());
            Resources.Add("DisabledCameraToOpasityCoverter", new Resources.Converters.DisabledCameraToOpasityCoverter());
            Resources.Add("IsEnabledCameraToCursorConverter", new Resources.Converters.IsEnabledCameraToCursorConverter());
            // The key again differs from the class: AreaDragCompletedConverter resolves to a
            // LeftAreaDragCompletedConverter instance.
            Resources.Add("AreaDragCompletedConverter", new Resources.Converters.LeftAreaDragCompletedConverter());
            Resources.Add("BoolToVisibilityConverter", new Resources.Converters.BoolToVisibilityConverter());
            Resources.Add("InverseBoolToVisibilityConverter", new Resources.Converters.InverseBoolToVisibilityConverter());
            // Merged dictionaries are loaded from the Plans resources folder of this assembly;
            // keys added directly to Resources above take precedence over keys in any merged
            // dictionary.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Colors/Colors.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Icons/Icons.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Icons/MahApps Icons/Icons.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Styles/Styles.xaml", UriKind.RelativeOrAbsolute ) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Styles/ButtonStyles.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Controls/MoveResizeRotate/Resources/ResizeRotateChrome.xaml", UriKind.RelativeOrAbsolute ) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Controls/MoveResizeRotate/Resources/SizeChrome.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Controls/MoveResizeRotate/Resources/DesignerItem.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/VideoClient;component/Plans/" + "Resources/Controls/MoveResizeRotate/Resources/SelectChrome.xaml", UriKind.RelativeOrAbsolute) });
            // The MahApps.Metro dictionaries come after the local ones, and in WPF a later merged
            // dictionary wins for a duplicate key, so these override matching local keys.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Controls.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Fonts.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Colors.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Blue.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/BaseLight.xaml", UriKind.RelativeOrAbsolute) });


            // Runs after all resources are present, so StaticResource lookups in the window's XAML
            // find their keys at load time.
            InitializeComponent();

            Closed += OnClosed;
        }
        private void OnClosed(object sender, EventArgs eventArgs)
        {
        }
        #region INotifyPropertyChanged
        /// <summary>
        /// Raised by OnPropertyChanged, which the CLR setters of the five properties call.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the event into the null check first, so raising it with no subscribers is skipped
        /// rather than throwing.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region Toggle Full Screen Mod

        /// <summary>
        /// StartNew runs the wait on a thread-pool thread so the UI thread stays responsive; the
        /// await resumes on the captured dispatcher context, so ContentContainer is read on the UI
        /// thread afterwards.
        /// </summary>
        public async void ToFullScreen()
        {
            await System.Threading.Tasks.Task.Factory.StartNew(WaitForPlansView);
            // By the time the wait returns, a dispatcher check has seen a PlansView as the
            // content, so the cast is expected to succeed.
            var cp = ContentContainer.Content as Plans.View.PlansView;
            // Raising ClickEvent runs the button's routed Click handlers as if it had been
            // clicked; a Command bound to the button is executed by ButtonBase.OnClick, which this
            // path does not call.
            cp.ToFullScreenBtn.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Blocks its own thread-pool thread until the content area holds a PlansView; the check
        /// itself is queued to the dispatcher because ContentContainer belongs to the UI thread.
        /// </summary>
        private void WaitForPlansView()
        {
            // Captured by the lambda below, so the dispatcher's write becomes visible to this
            // loop's next test.
            var loaded = false;
            while (!loaded)
            {
                // Polls every 25 ms; because each check is queued asynchronously, the loop exits
                // one or two ticks after the content changes, e.g. content set at 60 ms is seen by
                // the check queued near 75 ms and ends the loop near 100 ms.
                System.Threading.Thread.Sleep(25);
                // BeginInvoke does not wait, so several checks can be queued before one of them
                // runs and sets loaded.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    loaded = ContentContainer.Content is Plans.View.PlansView;
                }));
            }
        }

        #endregion


    }
}
