/*
 * Exposes a server client list for realtime clients whose name is the declaring type's full name.
 */
namespace Clients
{
	public class ServerClientRealtimeList : ServerClientListBase 
	{
		public ServerClientRealtimeList() : base(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString())
		{
		}

		public void AddClient(ServerClientRealtime client)
		{
			addClient(client);
		}
	}
}
