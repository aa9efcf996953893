using System.Collections.Generic;
using System.Windows.Forms;
using packetParser;

namespace ВидеоКлиент.utils.Convertors.События
{
	/// <summary>
	/// Интерфейс описывает сервис, который предоставляет список имён макросов сервера
	/// </summary>
	public interface IСписокИмёнМакросовService
	{
		/// <summary>
		/// Возвращает список имён макросов сервера
		/// </summary>
		IEnumerable<SMacrosHeader> СписокМакросов { get; }
	}
}
