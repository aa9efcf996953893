using System.Windows.Controls;

namespace Plans.View
{
    /// <summary>The plans editor page; its DataContext is the plans edit view model.</summary>
    public partial class PlansEditView : UserControl
    {
        public PlansEditView()
        {
            InitializeComponent();
        }
    }
}
