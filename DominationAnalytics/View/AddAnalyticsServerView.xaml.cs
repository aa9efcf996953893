/*
 * Code-behind for the add-server WPF view; InitializeComponent loads its XAML.
 */
namespace DominationAnalytics
{
    public partial class AddAnalyticsServerView
    {
        public AddAnalyticsServerView()
        {
            InitializeComponent();
        }
    }
}
