/*
 * Listener called with the IОбъектСОповещением when the active notifier changes.
 */
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	public interface IСлушательСменыАктивногоОповещателя
	{
		void сменаОповещателя(IОбъектСОповещением оповещатель);
	}
}
