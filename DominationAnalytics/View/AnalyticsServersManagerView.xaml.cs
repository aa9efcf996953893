/*
 * Code-behind for the servers manager WPF view; InitializeComponent loads its XAML.
 */
namespace DominationAnalytics.View
{
    public partial class AnalyticsServersManagerView
    {
        public AnalyticsServersManagerView()
        {
            InitializeComponent();
        }
    }
}
