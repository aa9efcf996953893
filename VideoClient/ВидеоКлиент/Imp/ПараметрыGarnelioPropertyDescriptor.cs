/*
 * Wraps the property descriptor of one Garnelio parameter together with its editor attribute.
 * Reads and writes go straight to the wrapped descriptor, and the wrapper adds the camera
 * parameter and editor the settings panel needs for the row.
 */
using System;
using System.ComponentModel;

namespace ВидеоКлиент.Imp
{
    /// <summary>A Garnelio camera parameter as the settings panel lists it (its camera parameter and editor).</summary>
    public class ПараметрыGarnelioPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor свойство;
        private readonly GarnelioPropertyEditorAttribute редактор;

        public ПараметрыGarnelioPropertyDescriptor(PropertyDescriptor свойство, GarnelioPropertyEditorAttribute редактор)
            : base(свойство)
        {
            this.свойство = свойство;
            this.редактор = редактор;
        }

        public bool Browsable { get { return IsBrowsable; } }
        public GARNELIO_CAM_PARAMETER GarnelioParamIndex { get { return редактор.Параметр; } }
        public GarnelioPropertyEditorAttribute GarnelioPropertyEditor { get { return редактор; } }

        public override Type ComponentType { get { return свойство.ComponentType; } }
        public override bool IsReadOnly { get { return свойство.IsReadOnly; } }
        public override Type PropertyType { get { return свойство.PropertyType; } }
        /// <summary>
        /// No reset is offered, and ShouldSerializeValue is false, so the grid never marks a value
        /// as changed from a default.
        /// </summary>
        public override bool CanResetValue(object component) { return false; }
        /// <summary>
        /// This goes through the ПараметрыGarnelio getter, so it can throw while the camera has not
        /// answered.
        /// </summary>
        public override object GetValue(object component) { return свойство.GetValue(component); }
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) { свойство.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return false; }
    }
}
