/*
 * Implementers return extra MyPropertyDescriptor entries for a given type-descriptor context.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors
{
	public interface IОбъектСДополнительнымиСвойствами
	{
		IEnumerable<MyPropertyDescriptor> получитьДополнительныеСвойства(ITypeDescriptorContext context);
	}
}
