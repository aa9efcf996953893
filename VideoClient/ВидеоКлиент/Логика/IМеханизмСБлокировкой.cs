/*
 * Exposes one read-write lock flag for a lockable mechanism.
 */
namespace ВидеоКлиент.Логика
{
	public interface IМеханизмСБлокировкой
	{
		bool Блокировка { get; set; }
	}
}
