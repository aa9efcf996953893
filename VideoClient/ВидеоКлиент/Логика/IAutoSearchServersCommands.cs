using System;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Описывает сервис, который производит команды выброса событий в системе поиска адресов
	/// серверов в сети
	/// </summary>
	public interface IAutoSearchServersCommands
	{
		/// <summary>
		/// Сигнал о начале поиска серверов
		/// </summary>
		event Action SearchServers;

		/// <summary>
		/// Сигнал о привязке меню "Удалить списки"
		/// </summary>
		event Action DeleteServers;
	}
}
