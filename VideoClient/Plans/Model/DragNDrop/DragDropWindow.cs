/*
 * Shows a borderless, transparent, topmost window holding a live image of a dragged element, for
 * callers to move with the cursor. Create builds the window, paints a rectangle with a VisualBrush
 * of the element at its current rendered size, and shows it. Once the native window exists, the
 * extended-style flags are applied. UpdatePosition puts the window's top-left corner at the
 * cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using static Plans.Model.DragNDrop.Extensions;

namespace Plans.Model.DragNDrop
{
    internal sealed class DragDropWindow : Window
    {

        private const int WS_EX_LAYERED = 0x80000;
        private const int WS_EX_TRANSPARENT = 0x20;

        private DragDropWindow()
        {
            InitializeComponent();
        }

        public static DragDropWindow Create(FrameworkElement dragElement)
        {
            var window = new DragDropWindow();
            window.SetContent(dragElement);

            window.Show();
            return window;
        }

        void InitializeComponent()
        {
            this.WindowStyle = WindowStyle.None;
            this.AllowsTransparency = true;
            this.AllowDrop = false;
            this.Background = null;
            this.IsHitTestVisible = false;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.Topmost = true;
            this.ShowInTaskbar = false;
        }

        void InitializeWindow()
        {
            // Called from OnSourceInitialized because the native handle only exists from that
            // point.
            this.SetNativeExtendedWindowStyle(WS_EX_LAYERED |
                             WS_EX_TRANSPARENT, true);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.InitializeWindow();
        }

        public void SetContent(FrameworkElement dragElement)
        {
            // A null element leaves the window empty, and an element not yet laid out has zero
            // actual size.
            if (dragElement != null)
            {
                // Create a rendering of the dragged element to show as we drag.
                Content = new Rectangle
                {
                    Width = dragElement.ActualWidth,
                    Height = dragElement.ActualHeight,
                    Fill = new VisualBrush(dragElement)
                };
            }
        }

        public void UpdatePosition()
        {
            var p = GetMouseCursorPosition();
            // Without a cursor position the window stays where it was.
            if (p.HasValue)
            {
                Left = p.Value.X;
                Top = p.Value.Y;
            }
        }
    }   
}
