// Stand-in for MahApps.Metro (not served on NuGet): a plain WPF window and content control with the
// members the floor plans use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MahApps.Metro.Controls
{
    /// <summary>The application window; here a plain WPF window.</summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>Shows its content; the stand-in switches content without an animation.</summary>
    public class TransitioningContentControl : ContentControl
    {
    }

    public static class DispatcherObjectExtensions
    {
        /// <summary>Queues the action on the object's dispatcher thread.</summary>
        public static DispatcherOperation BeginInvoke(this DispatcherObject dispatcherObject, Action action)
        {
            return dispatcherObject.Dispatcher.BeginInvoke(action);
        }

        /// <summary>Queues the action on the object's dispatcher thread at the given priority.</summary>
        public static DispatcherOperation BeginInvoke(this DispatcherObject dispatcherObject, Action action, DispatcherPriority priority)
        {
            return dispatcherObject.Dispatcher.BeginInvoke(action, priority);
        }
    }
}
