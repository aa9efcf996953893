using System;
using System.Windows;

namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// Hands a WPF view to a WinForms host (ElementHost.Child) and disposes the view with the host.
    /// </summary>
    public class ViewWrapper : IDisposable
    {
        public UIElement View { get; }

        public ViewWrapper(UIElement view)
        {
            View = view;
        }

        public void Dispose()
        {
            (View as IDisposable)?.Dispose();
        }
    }
}
