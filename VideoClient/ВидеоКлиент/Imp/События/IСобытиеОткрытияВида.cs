/*
 * Write-only injection point for an IДиспетчерОткрытияВидовПоТревоге instance.
 */
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp.События
{
	public interface IСобытиеОткрытияВида
	{
		IДиспетчерОткрытияВидовПоТревоге Диспетчер {set;}
	}
}
