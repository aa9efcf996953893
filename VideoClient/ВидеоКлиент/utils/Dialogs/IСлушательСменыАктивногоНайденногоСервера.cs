/*
 * Listener called with the НайденныйСервер when the active found server changes.
 */
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	public interface IСлушательСменыАктивногоНайденногоСервера
	{
		void сменаНайденногоСервера(НайденныйСервер сервер);
	}
}
