/*
 * Lets the user edit Garnelio camera parameters directly on the video picture. The base class
 * holds the edited cameras' parameter sets. Each subclass reports which parameters it handles,
 * reacts to the begin, commit, change and end of editing, and supplies a tooltip. The backlight
 * (BLC) editor draws and captures an exposure rectangle through the cell editor taken from the
 * service provider, scaling coordinates by two for quarter-resolution streams. The detector editor
 * installs a matrix-editing mechanism built for the first camera and pushes each camera's matrix
 * and zone size into it.
 */
using System;
using System.Drawing;
using Domination.VideoOutput;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
    /// <summary>
    /// The service provider is not stored here, so each subclass fetches the services it needs in
    /// its own constructor.
    /// </summary>
    public abstract class GarnelioParamCustomEditor
    {
        protected Imp.ПараметрыGarnelioImp[] параметры;

        public GarnelioParamCustomEditor(ВидеоКлиент.Imp.ПараметрыGarnelioImp[] параметры, IServiceProvider serviceProvider)
        {
            this.параметры = параметры;
        }

        /// <summary>
        /// Returns an empty tooltip by default; subclasses override it to describe the mouse
        /// gesture.
        /// </summary>
        public virtual string GetToolTip(object value)
        {
            return String.Empty;
        }

        public abstract void BeginEditing(object value, bool valueIsValid);

        public abstract void EndEditing();

        public abstract void OnValueCommited(object value, Imp.GARNELIO_CAM_PARAMETER camParam);

        public abstract void ValueChanged(object value);

        /// <summary>
        /// Lets callers send a committed parameter only to the editor that owns it.
        /// </summary>
        public abstract bool ParameterNeedToProcess(Imp.GARNELIO_CAM_PARAMETER camParam);
    }
    public class GarnelioBLCEditor : GarnelioParamCustomEditor
    {
        /// <summary>
        /// This field may be null if the provider has no IVideoCellEditor. Every use either checks
        /// it or runs only from a handler attached after a check.
        /// </summary>
        private Логика.IVideoCellEditor cellEditor;
        /// <summary>
        /// Prevents StartRectangleSelection from being subscribed twice. It is set only after a
        /// successful subscription and cleared in EndEditing.
        /// </summary>
        private bool привязались = false;

        public GarnelioBLCEditor(ВидеоКлиент.Imp.ПараметрыGarnelioImp[] параметры, IServiceProvider serviceProvider) :
            base(параметры, serviceProvider)
        {
            cellEditor = (Логика.IVideoCellEditor)serviceProvider.GetService(typeof(Логика.IVideoCellEditor));
        }

        public override bool ParameterNeedToProcess(Imp.GARNELIO_CAM_PARAMETER camParam)
        {
            // Only the four exposure-window coordinates belong to this editor.
            return camParam == Imp.GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_LEFT ||
                camParam == Imp.GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_TOP ||
                camParam == Imp.GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_WIDTH ||
                camParam == Imp.GARNELIO_CAM_PARAMETER.cpEXPOSURE_WINDOW_HEIGHT;
        }

        public override void BeginEditing(object value, bool valueIsValid)
        {
            // The handler is attached whether or not the value is valid, but the current rectangle
            // is drawn only for a valid value.
            привязаться(value);
            if (valueIsValid)
                ValueChanged(value);
        }

        private void привязаться(object value)
        {
            if (привязались)
                return;

            // Rectangle selection is wanted only in by-area mode; other BLC types leave the
            // handler detached.
            if ((Imp.ПараметрыGarnelio.BLCType)value != Imp.ПараметрыGarnelio.BLCType.по_области)
                return;
            
            if (cellEditor != null)
            {
                cellEditor.StartRectangleSelection += cellEditor_StartRectangleSelection;
                привязались = true;
            }
        }

        public override void EndEditing()
        {
            if (cellEditor != null)
            {
                cellEditor.StartRectangleSelection -= cellEditor_StartRectangleSelection;
                привязались = false;
                // This also runs when ValueChanged leaves by-area mode, so switching mode both
                // detaches the handler and removes the drawn rectangle.
                cellEditor.ClearRectangle();
            }
        }

        public override void OnValueCommited(object value, Imp.GARNELIO_CAM_PARAMETER camParam)
        {
            // A commit can switch into by-area mode, so the handler is attached here as well
            // before the redraw.
            привязаться(value);            
            ValueChanged(value);
        }
        
        public override void ValueChanged(object value)
        {
            if ((Imp.ПараметрыGarnelio.BLCType)value != Imp.ПараметрыGarnelio.BLCType.по_области)
            {
                EndEditing();
                return;
            }
            if (cellEditor == null)
                return;
            foreach (var камера in параметры)
            {
                IVideoCell cell = cellEditor.FindCellFor(камера.Камера);
                if (cell != null)
                {
                    var rect = Rectangle.Empty;
                    // If a camera's BLC_WINDOW getter throws, that camera is skipped and the rest
                    // are still drawn.
                    try
                    {
                        rect = камера.BLC_WINDOW;
                    }
                    catch
                    {
                        continue;
                    }
                    // Stored windows are in full-resolution coordinates and are halved for
                    // quarter-resolution pictures, so X=640 and Width=320 become 320 and 160.
                    // Integer division drops odd remainders.
                    if (камера.Камера.URL_Garnelio.Разрешение == Imp.НастройкиGarnelio.РазрешениеGarnelio.Четверть)
                    {
                        rect.X /= 2;
                        rect.Y /= 2;
                        rect.Width /= 2;
                        rect.Height /= 2;
                    }
                    cellEditor.DrawRectangle(cell, rect);
                }
            }
        }

        public override string GetToolTip(object value)
        {
            if ((Imp.ПараметрыGarnelio.BLCType)value == Imp.ПараметрыGarnelio.BLCType.по_области)
                return "Удерживая правую кнопку мыши укажите область.";
            return String.Empty;
        }

        /// <summary>
        /// Only cells showing one of the edited cameras take the gesture. Setting processed claims
        /// it, and the end handler is attached for this one selection.
        /// </summary>
        private void cellEditor_StartRectangleSelection(IVideoCell cell, ref bool processed)
        {
            if (!IsCellValid(cell))
                return;
            cellEditor.EndRectangleSelection += cellEditor_EndRectangleSelection;
            processed = true;
        }

        private bool IsCellValid(IVideoCell cell)
        {
            // Cameras are matched by reference.
            var cam = cell.Tag as IPКамера;
            if (cam == null)
                return false;
            foreach (var param in параметры)
            {
                if (param.Камера == cam)
                    return true;
            }
            return false;
        }

        private void cellEditor_EndRectangleSelection(IVideoCell cell, Rectangle rect)
        {
            // The handler detaches itself first, so each started selection is written once.
            cellEditor.EndRectangleSelection -= cellEditor_EndRectangleSelection;
            var cam = cell.Tag as IPКамера;
            if (cam != null)
            {
                if (cam.URL_Garnelio.Разрешение == ВидеоКлиент.Imp.НастройкиGarnelio.РазрешениеGarnelio.Четверть)
                {
                    // This reverses the halving in ValueChanged: a 160-wide selection on a
                    // quarter-resolution picture is saved as 320.
                    rect.X *= 2;
                    rect.Y *= 2;
                    rect.Width *= 2;
                    rect.Height *= 2;
                }
                cam.ПараметрыGarnelio.BLC_WINDOW = rect;
            }
        }
    }

    public class GarnelioDetectorEditor : GarnelioParamCustomEditor
    {
        private Логика.IVideoCellEditor cellEditor;
        /// <summary>
        /// Created in BeginEditing and disposed in EndEditing, so it is null outside an editing
        /// session; ValueChanged checks for that.
        /// </summary>
        private Логика.МеханизмРедактированияДетекторовGarnelio механизмРедактированияДетекторов;

        public GarnelioDetectorEditor(ВидеоКлиент.Imp.ПараметрыGarnelioImp[] параметры, IServiceProvider serviceProvider) :
            base(параметры, serviceProvider)
        {
            cellEditor = (Логика.IVideoCellEditor)serviceProvider.GetService(typeof(Логика.IVideoCellEditor));
        }

        public override bool ParameterNeedToProcess(Imp.GARNELIO_CAM_PARAMETER camParam)
        {
            // Only the motion-detection zone size is routed to this editor.
            return camParam == Imp.GARNELIO_CAM_PARAMETER.cpMD_ZONE_SIZE;
        }

        public override void BeginEditing(object value, bool valueIsValid)
        {
            // The mechanism is built for the first camera only, so the parameter array must not be
            // empty. The value and validity arguments are not used.
            механизмРедактированияДетекторов = new Логика.МеханизмРедактированияДетекторовGarnelio(параметры[0].Камера, cellEditor);
            cellEditor.SetDetectorMatrixEditor(механизмРедактированияДетекторов);
        }

        public override void EndEditing()
        {
            // Must follow BeginEditing. The mechanism is detached from the cell editor before it
            // is disposed.
            cellEditor.SetDetectorMatrixEditor(null);
            механизмРедактированияДетекторов.Dispose();
            механизмРедактированияДетекторов = null;
        }

        public override void OnValueCommited(object value, Imp.GARNELIO_CAM_PARAMETER camParam)
        {
            ValueChanged(value);
        }

        public override void ValueChanged(object value)
        {
            if (cellEditor == null || механизмРедактированияДетекторов == null)
                return;
            // Every camera with a visible cell pushes its matrix and zone size into the one shared
            // mechanism. A camera whose getters throw is skipped.
            foreach (var камера in параметры)
            {
                IVideoCell cell = cellEditor.FindCellFor(камера.Камера);
                if (cell != null)
                {
                    UInt64 материцаДД = 0;
                    int ячейкаДД = 0;
                    try
                    {
                        материцаДД = камера.Матрица;
                        ячейкаДД = камера.РазмерЗоныДД;
                    }
                    catch
                    {
                        continue;
                    }
                    механизмРедактированияДетекторов.SetDetector(материцаДД, ячейкаДД);
                }
            }
        }

        public override string GetToolTip(object value)
        {
            return "Удерживая левую клавишу мыши обозначьте зоны, которые должны рассматриваться детектором,  удерживая правую клавишу мыши вы можете убрать зоны из рассмотрения.";
        }
    }
}
