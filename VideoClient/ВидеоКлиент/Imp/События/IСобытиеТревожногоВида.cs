/*
 * Write-only injection point through which a ДиспетчерТрВида instance is supplied.
 */
namespace ВидеоКлиент.Imp.События
{
	public interface IСобытиеТревожногоВида
	{
		ДиспетчерТрВида Диспетчер {set;}
	}
}
