/*
 * Holds the shared routine that wraps every property descriptor in MyPropertyDescriptor. Both this
 * converter and MyExpandableTypeConverter use it, so the property list shows DisplayName text
 * instead of raw names.
 */
using System;
using System.Collections;
using System.ComponentModel;


namespace Alrelin.BL.BaseControls.ListViews.Editors.Convertors
{
    /// <summary>
    /// Используется для отображения наименований атрибутов объекта в IPropertyList
    /// </summary>
    public class MySimpleTypeConverter : TypeConverter
    {
        #region Общее поведение.

        /// <summary>
        /// Общая процедура присвоения наименований
        /// </summary>
        /// <param name="context"></param>
        /// <param name="baseCollection"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static PropertyDescriptorCollection GetPropertiesBase
            (ITypeDescriptorContext context, PropertyDescriptorCollection baseCollection, object value)
        {
            ArrayList al_md = new ArrayList();
            // A null base collection is replaced by the empty collection, so the result is an
            // empty collection rather than an exception.
            foreach (PropertyDescriptor pd in baseCollection ?? PropertyDescriptorCollection.Empty)
            {
                al_md.Add(new MyPropertyDescriptor(pd));
            }

            // Passing null gives an empty collection that Add can fill; the order follows the base
            // collection.
            PropertyDescriptorCollection rt_pdc = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in al_md)
            {
                rt_pdc.Add(new MyPropertyDescriptor(pd));
            }
            return rt_pdc;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The base TypeConverter supplies the raw descriptors, and the shared routine wraps
            // them.
            return GetPropertiesBase(context, base.GetProperties(context, value, attributes), value);
        }

        #endregion
    }
}
