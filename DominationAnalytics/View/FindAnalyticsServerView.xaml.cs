/*
 * Code-behind for the find-server WPF view; InitializeComponent loads its XAML.
 */
namespace DominationAnalytics.View
{
    public partial class FindAnalyticsServerView
    {
        public FindAnalyticsServerView()
        {
            InitializeComponent();
        }
    }
}
