/*
 * Lets the user fill or clear the motion-detector mask of the VideoAnalytic that is bound as this
 * view's DataContext, then redraws the cell grid.
 */
using Onvif.OnvifInterfaces;

namespace WpfCustomControlLibrary.Controls
{
    /// <summary>
    /// AnalyticsConfigurationView.xaml 的交互逻辑
    /// </summary>
    public partial class AnalyticsView
    {
        private VideoAnalytic _videoAnalytic;

        public AnalyticsView()
        {
            Loaded += UserControl1_Loaded;
            InitializeComponent();
        }

        void UserControl1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The DataContext is cast once, at load time. A DataContext that is not a
            // VideoAnalytic throws here, and a later DataContext change does not update this
            // field.
            _videoAnalytic = (VideoAnalytic) DataContext;
        }

        private void FillCellsLayout(object sender, System.Windows.RoutedEventArgs e)
        {
            // The model mask changes first, then the view redraws from it. ClearCellsLayout keeps
            // the same order.
            _videoAnalytic.MotionDetector.SetFullMask();
            CellLayoutView.RedrawMask();
        }

        private void ClearCellsLayout(object sender, System.Windows.RoutedEventArgs e)
        {
            _videoAnalytic.MotionDetector.SetEmptyMask();
            CellLayoutView.RedrawMask();
        }
    }
}
