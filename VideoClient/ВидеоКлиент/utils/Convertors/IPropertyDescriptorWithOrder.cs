/*
 * Exposes a read-only integer Порядок for descriptors that carry one.
 */
namespace ВидеоКлиент.utils.Convertors
{
	public interface IPropertyDescriptorWithOrder
	{
		int Порядок {get;}
	}
}
