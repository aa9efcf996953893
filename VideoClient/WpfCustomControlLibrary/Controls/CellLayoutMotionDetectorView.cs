/*
 * Shows a cell motion detector's mask as a grid of Border cells, read from the VideoAnalytic in
 * DataContext. RedrawMask rebuilds every cell from CellLayout and BitArrayMask, and runs again
 * whenever DataContext changes. A click flips one bit in a copy of the mask and writes the packed,
 * base64 result back to detector.Mask. It then redraws, so the grid always shows what the detector
 * holds, not local state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Onvif.OnvifInterfaces;

namespace WpfCustomControlLibrary.Controls
{
    /// <summary>
    /// The cell grid of a camera's cell motion detector (DataContext is the VideoAnalytic): marked
    /// cells are filled, and a click on a cell switches it in the detector's mask.
    /// </summary>
    public class CellLayoutMotionDetectorView : UniformGrid
    {
        /// <summary>
        /// Marked cells are red at half opacity (alpha 0x80), so the video behind stays visible.
        /// </summary>
        private static readonly Brush MarkedBrush = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0x00, 0x00));

        public CellLayoutMotionDetectorView()
        {
            // Each new DataContext points at a different detector, so the cells are rebuilt.
            DataContextChanged += (sender, args) => RedrawMask();
        }

        private IMotionDetectorManager Detector
        {
            get { return (DataContext as VideoAnalytic)?.MotionDetector; }
        }

        /// <summary>
        /// Rebuilds the cells from the detector's layout and mask.
        /// </summary>
        public void RedrawMask()
        {
            // Cleared first, so a missing detector or layout leaves an empty grid rather than
            // stale cells.
            Children.Clear();
            var detector = Detector;
            var layout = detector?.CellLayout;
            if (layout == null)
                return;

            // The layout gives columns and rows as strings; int.Parse throws if they are not
            // numbers.
            Columns = int.Parse(layout.columns);
            Rows = int.Parse(layout.rows);
            var mask = detector.BitArrayMask;
            // When the mask is shorter than Columns * Rows, the extra cells are shown as unmarked.
            for (var i = 0; i < Columns * Rows; i++)
            {
                var cell = new Border
                {
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(0.5),
                    Background = i < mask.Count && mask[i] ? MarkedBrush : Brushes.Transparent,
                    Tag = i
                };
                cell.MouseLeftButtonDown += OnCellClick;
                Children.Add(cell);
            }
        }

        private void OnCellClick(object sender, MouseButtonEventArgs e)
        {
            var detector = Detector;
            if (detector == null)
                return;
            var bits = detector.BitArrayMask.ToArray();
            var index = (int)((FrameworkElement)sender).Tag;
            // A cell beyond the end of the mask has no bit to flip, so the click does nothing.
            if (index >= bits.Length)
                return;
            bits[index] = !bits[index];
            // The new mask goes back as the bools packed into bytes, then PackbitEncoder-encoded,
            // then base64.
            detector.Mask = Convert.ToBase64String(new PackbitEncoder().Encode(MotionDetectorManager.ListOfBoolToByteArray(bits)).ToArray());
            RedrawMask();
        }
    }
}
