/*
 * Wraps another property descriptor and forwards value access, reset, type and read-only queries
 * to it. DisplayName is taken from the DisplayNameAttribute, and SetValue failures are logged
 * instead of thrown. The converters in this namespace build their property lists from these
 * wrappers so the grid shows display names.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;


namespace Alrelin.BL.BaseControls.ListViews.Editors
{
    /// <summary>
    /// Используется для переопределения имен свойств в IPropertyList
    /// </summary>
    public class MyPropertyDescriptor : PropertyDescriptor
    {
        protected PropertyDescriptor _propDesc;

        public override string DisplayName
        {
            get
            {
                DisplayNameAttribute attr = _propDesc.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
                if (attr != null)
                    return attr.ToString();
                // Without a DisplayNameAttribute, the raw property name is shown.
                return _propDesc.Name;
            }
        }

        /// <summary>
        /// Passing propDesc to the base copies its name and attributes, so inherited members such
        /// as Category and Description match the wrapped property.
        /// </summary>
        public MyPropertyDescriptor(PropertyDescriptor propDesc)
            : base(propDesc)
        {
            _propDesc = propDesc;
        }

        public override bool CanResetValue(object component)
        {
            return _propDesc.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get
            {
                return _propDesc.ComponentType;
            }
        }

        public override object GetValue(object component)
        {
            return _propDesc.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get
            {
                return _propDesc.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return _propDesc.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            _propDesc.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            try
            {
                // The write goes straight to the wrapped descriptor, so any validation it does
                // still applies.
                _propDesc.SetValue(component, value);
            }
            catch (Exception exc)
            {
                Extentions.Loging.Log.AddLog(exc);
                // The exception is logged and swallowed, so callers never see it; Debugger.Break
                // then stops in an attached debugger.
                Debugger.Break();
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _propDesc.ShouldSerializeValue(component);
        }
    }
}
