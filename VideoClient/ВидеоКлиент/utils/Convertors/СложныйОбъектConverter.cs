/*
 * Expands an object in the property grid into its own properties, taken from
 * ExpandableObjectConverter. It passes them through the shared GetPropertiesBase pipeline for
 * merging, rights filtering and ordering.
 */
using System;
using System.ComponentModel;
using System.Linq;
using MyPropertyDescriptor=ВидеоКлиент.utils.Convertors.MyPropertyDescriptor;
using ВидеоКлиент.UI;

namespace ВидеоКлиент.utils.Convertors
{
    public class СложныйОбъектConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
                                                                   Attribute[] attributes)
        {
            // The same context, including its PropertiesManager service, is passed on, so nested
            // objects get the same added properties and rights checks.
            return ПростойОбъектConverter.GetPropertiesBase(context,
                                                            base.GetProperties(context, value, attributes).Cast
                                                                <
                                                                PropertyDescriptor>(),
                                                            value);
        }
    }
}
