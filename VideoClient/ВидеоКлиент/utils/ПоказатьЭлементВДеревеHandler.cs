/*
 * Callback signature that receives the МаркерИсточника of the element to show.
 */
using vi;

namespace ВидеоКлиент.utils
{
	public delegate void ПоказатьЭлементВДеревеHandler(МаркерИсточника маркер);
}
