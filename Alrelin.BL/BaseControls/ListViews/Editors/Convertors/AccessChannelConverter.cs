/*
 * Shows a zero-based integer channel as a one-based string and refuses conversion back from the
 * grid. Its child properties are rewrapped in MyPropertyDescriptor so their display names show.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    public class AccessChannelConverter : Int32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Example: a stored 0 is shown as "1". destinationType is ignored, so the result is
            // always a string.
            return ((int)value + 1).ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any text typed into the grid for this property reaches this method and fails, which
            // keeps the property display-only.
            throw new Exception("AccessChannelConverter.ConvertFrom : invalid call. AccessChannelConverter is read only");
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection ar = base.GetProperties(context, value, attributes);

            System.Collections.ArrayList al_md = new System.Collections.ArrayList();
            foreach (PropertyDescriptor pd in ar)
            {
                // Each descriptor is wrapped here and wrapped again below, so every returned entry
                // is a MyPropertyDescriptor.
                al_md.Add(new MyPropertyDescriptor(pd));
            }

            PropertyDescriptorCollection rt_pdc = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in al_md)
            {
                rt_pdc.Add(new MyPropertyDescriptor(pd));
            }
            return rt_pdc;
        }
    }
}
