/*
 * Listener called with the IСерверПлеера when the active player server changes.
 */
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	public interface IСлушательСменыАктивногоСервераПлеера
	{
		void сменаСервераПлеера(IСерверПлеера серверПлеера);
	}
}
