/*
 * Drop-down track-bar editors for the minimum and maximum face sizes in a server's analytics
 * settings, using values from the lower bound up to 1000 (shown as tenths of a percent). The base
 * class builds the slider and derives its lower bound from the frame size of the camera's video
 * cell. Subclasses map the slider to one of the two sizes and keep the pair consistent: max is at
 * least min and at most 3.7 times min.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using Domination.VideoOutput;

namespace ВидеоКлиент.utils.Editors
{
    abstract class FaceSizeEditor : UITypeEditor
    {
        /// <summary>
        /// Set on each EditValue call from the grid's object; the subclasses' Value getter and
        /// setter read and write through it.
        /// </summary>
        protected ServerAnalyticsSettings Settings;
        protected const int Maximim = 1000;
        /// <summary>
        /// Instance field, reset by EditValue whenever a cell with a usable frame size is found;
        /// otherwise it keeps its previous value, starting at 1.
        /// </summary>
        protected int Minimum = 1;

        protected abstract int Value { get; set; }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            Settings = context?.Instance as ServerAnalyticsSettings;

            if (service == null || Settings == null)
                return value;

            var manager = provider?.GetService(typeof(IVideoPanelsManager)) as IVideoPanelsManager;
            // The cell is matched by camera host and source number.
            var cell = manager?.Cells.FirstOrDefault(_cell => _cell.Host == Settings.Camera.Host && _cell.SourceNo == Settings.Camera.Номер);

            // Example: a 1920×1080 frame gives 24000 / 1080 = 22 by integer division, so the
            // slider cannot go below 22.
            if (cell != null && Math.Min(cell.FrameSize.Width, cell.FrameSize.Height) > 0)
                Minimum = 24000 / Math.Min(cell.FrameSize.Width, cell.FrameSize.Height);

            var control = new Control
            {
                Height = 64
            };
            var trackBar = new TrackBar()
            {
                Tag = service,
                Minimum = Minimum,
                Maximum = Maximim,
                TickFrequency = 50,
                Value = Math.Max(Math.Min(Value, Maximim), Minimum),
                Dock = DockStyle.Fill
            };

            var label = new Label
            {
                Width = 40,
                Height = 12,
                TextAlign = System.Drawing.ContentAlignment.BottomCenter,
                Dock = DockStyle.Bottom,
                Text = GetLabel(Value)
            };

            control.Controls.Add(trackBar);
            control.Controls.Add(label);

            trackBar.ValueChanged += (sender, args) =>
            {
                label.Text = GetLabel(trackBar.Value);
                // Every slider movement writes straight into the settings, so changes apply live
                // while the drop-down is open, and the returned value is the original object.
                Value = trackBar.Value;
            };

            service.DropDownControl(control);

            return value;
        }

        private static string GetLabel(int value)
        {
            // Value is in tenths of a percent; for example 370 becomes 37 %, and anything below 10
            // is shown as 1 %.
            return $"{Math.Round(Math.Max(1, value / 10.0)):###} %";
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }

    class MinFaceSizeEditor : FaceSizeEditor
    {
        protected override int Value
        {
            get { return Settings.MinFaceSize.Value; }
            set
            {
                Settings.MinFaceSize.Value = value;
                // Raising min above max pulls max up to match. Example: min 100 with max 500
                // exceeds 3.7 × 100, so max becomes 370.
                if (Settings.MaxFaceSize.Value < value)
                    Settings.MaxFaceSize.Value = value;
                if (Settings.MaxFaceSize.Value > value * 3.7f)
                    Settings.MaxFaceSize.Value = Math.Min((int) (value*3.7f), Maximim);
            }
        }
    }

    class MaxFaceSizeEditor : FaceSizeEditor
    {
        protected override int Value
        {
            get { return Settings.MaxFaceSize.Value; }
            set
            {
                Settings.MaxFaceSize.Value = value;
                if (Settings.MinFaceSize.Value > value)
                    Settings.MinFaceSize.Value = value;
                // Example: max set to 740 with min 100 (100 × 3.7 = 370 < 740) raises min to
                // (int)(740 / 3.7) = 200, but never below the slider's lower bound.
                if (Settings.MinFaceSize.Value*3.7f < value)
                    Settings.MinFaceSize.Value = Math.Max((int)(value / 3.7f), Minimum);
            }
        }
    }
}
