/*
 * Code-behind for the report's WPF view; InitializeComponent loads its XAML.
 */
namespace DominationAnalytics.Report
{
    public partial class ReportView
    {
        public ReportView()
        {
            InitializeComponent();
        }
    }
}
