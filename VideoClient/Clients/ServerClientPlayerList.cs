/*
 * Player client list; adding a client only registers it under the base list's lock and disconnect
 * handling.
 */
using System.Net.Sockets;
using System.Reflection;
using vi;
using Connections;
using vi.Storage;
using packetParser;
using Buffers;
using System.Windows.Forms;
using Utils;

namespace Clients
{
	public class ServerClientPlayerList : ServerClientListBase
	{
		public ServerClientPlayerList()
			: base(MethodInfo.GetCurrentMethod().DeclaringType.ToString())
		{ }

		public void AddClient(ServerClientPlayer client)
		{
			addClient(client);
		}
	}
}
