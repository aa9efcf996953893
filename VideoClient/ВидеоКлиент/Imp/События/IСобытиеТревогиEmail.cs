/*
 * Write-only injection point through which an IEmailSystem is supplied.
 */
using vi;

namespace ВидеоКлиент.Imp.События
{
	public interface IСобытиеТревогиEmail
	{
		IEmailSystem EmailSystem {set;}
	}
}
