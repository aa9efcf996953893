using Alrelin.AppFramework.Net;
using System.IO;
using System.Net.Sockets;

namespace Alrelin.BL.Net.SDK
{
	/// <summary>
	/// Класс сокета клиентского пакета. 
	/// Логика сокета не различается для клиента и сервера,
	/// поэтому класс производен от NetSocket
	/// Единственное отличие - имя(для отладки) 
	/// и логика парсинга пакета. SDKClientSocket всегда
	/// парсит пакет
	/// </summary>
	class SDKClientSocket : NetSocket
	{
		/// <summary>
		/// конструктор класса
		/// </summary>
		/// <param name="sock"></param>
		public SDKClientSocket(Socket sock) : base(sock, "SDKClientSocket", true)
		{
		}
		/// <summary>
		/// парсит пакет SDKPacket
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		protected override NetPacketDisposable ProcessRead(BinaryReader reader, uint type)
		{
			// The type argument is ignored. Every frame is parsed as an SDKPacket, which chooses
			// its payload from its own type field.
			return new SDKPacket(reader);
		}
	}
}
