/*
 * Lets an object property expand in the grid. Its child properties pass through
 * MySimpleTypeConverter.GetPropertiesBase, which wraps each one in MyPropertyDescriptor so its
 * DisplayName attribute shows.
 */
using System;
using System.ComponentModel;


namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Используется для отображения наименований атрибутов объекта в IPropertyList
    /// </summary>
    public class MyExpandableTypeConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return MySimpleTypeConverter.GetPropertiesBase(context, base.GetProperties(context, value, attributes), value);
        }
    }
}
