/*
 * Requests a server's macro list for an SDK client; получить subscribes to the list-received event
 * before starting the request.
 */
using Clients;
using packetParser;
using macros;

namespace ВидеоКлиент.Логика
{
	public partial class ПолучательСпискаМакросов
	{
		TSDKClient client;
		ВидеоКлиент.Imp.Сервер сервер;

		public ПолучательСпискаМакросов(ВидеоКлиент.Imp.Сервер сервер, TSDKClient client)
		{
			this.сервер = сервер;
			this.client = client;
		}

		public void получить()
		{
			сервер.ПолучилиСписокМакросов += сервер_ПолучилиСписокМакросов;
			сервер.получитьСписокМакросов();
		}
	}
}
