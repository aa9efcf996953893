/*
 * Supplies extra PropertyDescriptor entries for a value in a given type-descriptor context.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ВидеоКлиент.UI
{
    public interface IPropertiesExtender
    {
        IEnumerable<PropertyDescriptor> GetProperties(ITypeDescriptorContext context, object value);
    }
}
