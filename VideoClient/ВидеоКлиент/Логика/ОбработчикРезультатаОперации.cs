/*
 * Keeps a client and a command byte, so an operation that finishes later can send the "sdk
 * command=… status=…" reply for that command.
 */
using Clients;
using packetParser;

namespace ВидеоКлиент.Логика
{
	public class ОбработчикРезультатаОперации
	{
		TSDKClient client;
		byte command;

		public ОбработчикРезультатаОперации(TSDKClient client, byte command)
		{
			this.client = client;
			this.command = command;
		}

		public void операцияЗавершена(packetParser.ErrorCodes result)
		{
			client.SendStringPacket(EPacketType.control, "sdk command=" + command + " status=" + (int)result, 0);
		}
	}
}
