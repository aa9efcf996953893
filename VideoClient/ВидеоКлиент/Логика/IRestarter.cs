/*
 * Single-method contract for restarting, invoked through Restart.
 */
namespace ВидеоКлиент.Логика
{
	public interface IRestarter
	{
		void Restart();
	}
}
