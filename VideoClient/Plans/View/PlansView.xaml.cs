using System;
using System.Windows;
using System.Windows.Controls;

namespace Plans.View
{
    /// <summary>
    /// The plans view; its DataContext is the plans view model. Full screen hides the plan tree and
    /// lets the plan fill the whole screen.
    /// </summary>
    public partial class PlansView : UserControl
    {
        public PlansView()
        {
            InitializeComponent();
        }

        private void ToFullScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            PlansTree.Visibility = Visibility.Collapsed;
            if (window != null)
            {
                window.WindowStyle = WindowStyle.None;
                window.WindowState = WindowState.Maximized;
            }
        }
    }
}
