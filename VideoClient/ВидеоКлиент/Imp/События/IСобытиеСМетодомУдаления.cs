/*
 * Marks an object that exposes a parameterless удалить method.
 */
namespace ВидеоКлиент.Imp.События
{
	public interface IСобытиеСМетодомУдаления
	{
		void удалить();
	}
}
