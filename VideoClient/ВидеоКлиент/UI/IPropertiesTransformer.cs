/*
 * Maps one PropertyDescriptor, together with its context and value, to a MyPropertyDescriptor.
 */
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.UI
{
    public interface IPropertiesTransformer
    {
        MyPropertyDescriptor TransformProperty(PropertyDescriptor pd, ITypeDescriptorContext context, object value);
    }
}
