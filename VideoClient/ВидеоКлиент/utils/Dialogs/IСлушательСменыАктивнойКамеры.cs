/*
 * Listener called with the IВидеовход when the active camera changes.
 */
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	public interface IСлушательСменыАктивнойКамеры
	{
		void сменаКамеры(IВидеовход камера);
	}
}
