/*
 * Hosts one WPF control in one place at a time: either a bottom-docked WinForms panel with a
 * splitter inside the control behind the owner handle, or a WPF window owned by that handle.
 * SetControl, IsInWindowMode and Close each hide the current host first, so the control is
 * detached from its old parent before Show places it again. Saved window placement is applied only
 * when a size was stored, and it is written back when the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using vi.Settings;

namespace DominationAnalytics.View
{
    /// <summary>
    /// Shows the analytics events panel either under the client's views (docked in the client's window) or in a
    /// window of its own owned by the client's window; the realtime panel keeps its mode and window place
    /// in the project's settings.
    /// </summary>
    public class ControlShowerManager
    {
        private readonly IntPtr _ownerHandle;
        private readonly ProjectSettings _settings;
        /// <summary>
        /// A null control means nothing is shown, and Show then does nothing.
        /// </summary>
        private AnalyticsShowerControl _control;
        private bool _isInWindowMode;
        private string _title = "События аналитики";
        private System.Windows.Forms.Panel _panel;
        private Window _window;

        public ControlShowerManager(IServiceProvider serviceProvider, IntPtr ownerHandle, ProjectSettings settings = null)
        {
            _ownerHandle = ownerHandle;
            _settings = settings;
        }

        public AnalyticsShowerControl GetAnalyticsShowerControl() => _control;

        public void SetControl(AnalyticsShowerControl control)
        {
            Hide();
            _control = control;
            Show();
        }

        public bool IsInWindowMode
        {
            get => _isInWindowMode;
            set
            {
                // The setting is written even when the mode does not change, because this happens
                // before the early return.
                if (_settings != null)
                    _settings.IsAnalitycsInWindowMode = value;
                if (_isInWindowMode == value)
                    return;
                // Hide must run while the old mode is still set, so that it tears down that mode's
                // host.
                Hide();
                _isInWindowMode = value;
                Show();
            }
        }

        public void SetCameraName(string name)
        {
            _title = "События аналитики: " + name;
            if (_window != null)
                _window.Title = _title;
            if (_panel != null)
                _panel.Text = _title;
        }

        public void Close()
        {
            Hide();
            _control = null;
        }

        private void Show()
        {
            if (_control == null)
                return;
            if (_isInWindowMode)
                ShowWindow();
            else
                ShowPanel();
        }

        private void ShowPanel()
        {
            // docked under the client's views, in the client's own window (the dialog manager's)
            var owner = System.Windows.Forms.Control.FromHandle(_ownerHandle);
            // When the handle is not a WinForms control, nothing is shown and _panel stays null.
            if (owner == null)
                return;
            var panel = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 200, Text = _title };
            panel.Controls.Add(new ElementHost { Dock = System.Windows.Forms.DockStyle.Fill, Child = _control });
            owner.Controls.Add(panel);
            // The splitter's Tag points at its panel, so Hide can find and remove the matching
            // splitter.
            owner.Controls.Add(new System.Windows.Forms.Splitter { Dock = System.Windows.Forms.DockStyle.Bottom, Tag = panel });
            _panel = panel;
        }

        private void ShowWindow()
        {
            var window = new Window { Title = _title, Content = _control, Width = 600, Height = 400 };
            // Stored zeros mean no placement was saved yet, so the 600 by 400 defaults stay.
            if (_settings != null && _settings.AnalitycsWindowWidth > 0 && _settings.AnalitycsWindowHeight > 0)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = _settings.AnalitycsWindowLeft;
                window.Top = _settings.AnalitycsWindowTop;
                window.Width = _settings.AnalitycsWindowWidth;
                window.Height = _settings.AnalitycsWindowHeight;
                window.WindowState = (WindowState)_settings.AnalitycsWindowState;
            }
            // Setting the Win32 owner keeps the window in front of the client's window.
            new WindowInteropHelper(window).Owner = _ownerHandle;
            window.Closing += (s, e) =>
            {
                if (_settings != null)
                {
                    _settings.AnalitycsWindowState = (byte)window.WindowState;
                    // RestoreBounds gives the normal-state bounds, so a maximized window saves its
                    // unmaximized position and size.
                    _settings.AnalitycsWindowLeft = window.RestoreBounds.Left;
                    _settings.AnalitycsWindowTop = window.RestoreBounds.Top;
                    _settings.AnalitycsWindowWidth = window.RestoreBounds.Width;
                    _settings.AnalitycsWindowHeight = window.RestoreBounds.Height;
                }
                // Detaching the content lets the same control be hosted again later.
                window.Content = null;
                // Hide clears _window before closing, so this nulls it only when the user closes
                // the current window.
                if (ReferenceEquals(_window, window))
                    _window = null;
            };
            _window = window;
            window.Show();
        }

        private void Hide()
        {
            var window = _window;
            _window = null;
            window?.Close();
            var panel = _panel;
            _panel = null;
            if (panel?.Parent == null)
                return;
            var owner = panel.Parent;
            // ToList copies the matches first, because removing from Controls while enumerating it
            // would change the collection.
            foreach (var splitter in owner.Controls.OfType<System.Windows.Forms.Splitter>().Where(c => c.Tag == panel).ToList())
                owner.Controls.Remove(splitter);
            // The ElementHost's child is detached before the panel is disposed, so the control
            // survives and can be shown again.
            owner.Controls.Remove(panel);
            ((ElementHost)panel.Controls[0]).Child = null;
            panel.Dispose();
        }
    }
}
