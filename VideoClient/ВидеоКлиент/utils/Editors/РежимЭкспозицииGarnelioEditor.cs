/*
 * Keeps one slider in the dialog designer for the fixed-shutter exposure shared by every entry in
 * `параметры`. ValueChanged receives the priority type: any other type removes the slider through
 * EndEditing, the first fixed-shutter value builds and attaches it, and later calls refresh its
 * position. Two flags stop feedback loops between the slider and the cameras. `мыМеняем` keeps the
 * editor's own slider updates from being written back, and `игнорироватьПришедшиеИзменения` drops
 * exposure commits that the slider's own writes cause.
 */
using System;
using System.Drawing.Design;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
    /// <summary>
    /// Shows a 1–10 ms slider for the fixed-shutter exposure of every selected Garnelio camera, and
    /// only while the priority type is fixed shutter.
    /// </summary>
    public class РежимЭкспозицииGarnelioEditor : GarnelioParamCustomEditor
    {
        /// <summary>
        /// Stays null when the provider has no IDialogDesigner; then привязаться never builds a
        /// slider and EndEditing does nothing.
        /// </summary>
        IDialogDesigner dialogDesigner;

        /// <summary>
        /// True only while ValueChanged sets the slider, so control_ValueChanged does not copy that
        /// value back to every camera.
        /// </summary>
        bool мыМеняем;

        private myTrackBar control;
        /// <summary>
        /// Set once the slider is attached and cleared by EndEditing, so the next fixed-shutter
        /// value builds a new slider.
        /// </summary>
        private bool привязались;

        /// <summary>
        /// Set while control_ValueChanged writes to the cameras, so the exposure commits those
        /// writes cause do not move the slider again.
        /// </summary>
        private bool игнорироватьПришедшиеИзменения;

        public РежимЭкспозицииGarnelioEditor(ПараметрыGarnelioImp[] параметры, IServiceProvider serviceProvider)
            : base(параметры, serviceProvider)
        {
            dialogDesigner = (IDialogDesigner)serviceProvider.GetService(typeof(IDialogDesigner));
        }

        public override bool ParameterNeedToProcess(GARNELIO_CAM_PARAMETER camParam)
        {
            return camParam == GARNELIO_CAM_PARAMETER.cpSHORT_EXPOSURES;
        }

        /// <summary>
        /// An invalid value leaves the slider unattached until a later ValueChanged or commit
        /// brings a valid priority type.
        /// </summary>
        public override void BeginEditing(object value, bool valueIsValid)
        {
            //но этот бегунок будет работать, только когда тип открытой диаграммы - "фиксированный затвор"
            if (valueIsValid)
                ValueChanged(value);
        }

        public override void EndEditing()
        {
            if (dialogDesigner != null)
                dialogDesigner.RemoveCustomEditorControl();
            привязались = false;
        }

        /// <summary>
        /// Short-exposure commits resync the slider with the common exposure, and every other
        /// commit is passed to ValueChanged as a priority type.
        /// </summary>
        public override void OnValueCommited(object value, GARNELIO_CAM_PARAMETER camParam)
        {
            if (camParam == GARNELIO_CAM_PARAMETER.cpSHORT_EXPOSURES)
            {
                if (игнорироватьПришедшиеИзменения)
                    return;
                try
                {
                    // If the cameras disagree, this falls back to control.min (1 ms). Enabling the
                    // slider here undoes the disabling that привязаться applies when its first
                    // read fails.
                    control.Value = общееЗначение(control.min);
                    control.Enabled = true;
                }
                catch (Exception ex)
                {
                }
            }
            else
                ValueChanged(value);
        }

        public override void ValueChanged(object value)
        {
            //показываем бегунок только в случае, когда тип открытой диаграммы - "фиксированный затвор"
            if ((ПараметрыGarnelio.PriorityType)value != ПараметрыGarnelio.PriorityType.фиксированный_затвор)
            {
                EndEditing();
                return;
            }

            //привязываемся к диалогу
            if (!привязались)
            {
                // The first fixed-shutter call only attaches, and the starting position comes from
                // общееЗначение, not from параметры[0].
                привязаться();
                return;
            }

            мыМеняем = true;
            try
            {
                // This shows the first camera's exposure even when the others differ, unlike
                // привязаться and OnValueCommited, which fall back to the minimum.
                control.Value = параметры[0].ВыдержкаПриФиксированномЗатворе;
            }
            catch (Exception ex)
            {
            }
            мыМеняем = false;
        }

        void привязаться()
        {
            if (dialogDesigner != null)
            {
                // A new slider is built on every attach, because EndEditing removes the old one
                // from the designer.
                control = new myTrackBar();
                control.min = 1;
                control.max = 10;
                control.TrackBar.SetRange(1, 10);
                control.приписка = " ms";

                try
                {
                    control.Value = общееЗначение(control.min);
                }
                catch (Exception ex)
                {
                    // A slider that fails its first read stays disabled until a short-exposure
                    // commit turns it back on.
                    control.Enabled = false;
                }
                // The handler is subscribed only after the starting value is set, so that first
                // assignment is not written to the cameras.
                control.ValueChanged += new EventHandler(control_ValueChanged);
                dialogDesigner.AddCustomEditorControl(control);
                привязались = true;
            }
        }

        /// <summary>
        /// Returns the exposure shared by all cameras, or defaultValue when any two differ or when
        /// параметры is empty. For example, {3, 3, 3} gives 3 and {3, 5} gives defaultValue.
        /// </summary>
        private int общееЗначение(int defaultValue)
        {
            int val = defaultValue;
            for (int i = 0; i < параметры.Length; i++)
            {
                int v = параметры[i].ВыдержкаПриФиксированномЗатворе;
                if (i == 0)
                {
                    val = v;
                    continue;
                }
                if (v != val)
                    return defaultValue;
            }
            return val;
        }

        void control_ValueChanged(object sender, EventArgs e)
        {
            if (мыМеняем)
                return;
            игнорироватьПришедшиеИзменения = true;
            for (int i = 0; i < параметры.Length; i++)
            {
                параметры[i].ВыдержкаПриФиксированномЗатворе = control.Value;
            }
            игнорироватьПришедшиеИзменения = false;
        }
    }
}
