/*
 * Runs time synchronisation for a given Сервер.
 */
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	public interface IКонтроллёрСинхронизацииВремени
	{
		void синхронизация(Сервер сервер);
	}
}
