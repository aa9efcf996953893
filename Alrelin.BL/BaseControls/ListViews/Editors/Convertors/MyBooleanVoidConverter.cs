/*
 * Turns a boolean property into an entry with no display text, so only its name and child
 * properties show. The children are rewrapped in MyPropertyDescriptor for their display names.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;


namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Используется для отображения наименований атрибутов свойства. Не отображает какое-либо значение
    /// </summary>
    public class MyBooleanVoidConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Returning null for every destination type leaves the value cell blank whether the
            // value is true or false.
            return null;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection ar = base.GetProperties(context, value, attributes);

            ArrayList al_md = new ArrayList();
            foreach (PropertyDescriptor pd in ar)
            {
                al_md.Add(new MyPropertyDescriptor(pd));
            }

            // A new collection is built from the wrapped descriptors, in the order the base
            // returned them.
            PropertyDescriptorCollection rt_pdc = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in al_md)
            {
                rt_pdc.Add(new MyPropertyDescriptor(pd));
            }
            return rt_pdc;
        }
    }
}
