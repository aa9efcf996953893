/*
 * Keeps a list of connected server clients guarded by a named reader-writer lock. Adding a client
 * subscribes to its disconnect callback. On disconnect the client is unsubscribed, removed and
 * passed to client_Dispose, which disposes it unless a subclass overrides it. Dispose does the
 * same for every remaining client and clears the list.
 */
using System.Threading;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Collections;
using vi;
using packetParser;
using Connections;

namespace Clients
{
	public class ServerClientListBase : IEnumerable
	{
		protected readonly NamedReaderWriterLock syncRoot;
		public NamedReaderWriterLock SyncRoot { get { return syncRoot; } }

		protected ArrayList serverClients = new ArrayList();

		public ServerClientListBase(string name)
		{
			syncRoot = new NamedReaderWriterLock(name + ".SyncRoot");
		}

		/// <summary>
		/// Enumerates the live list without locking; ServerClientCommonList takes SyncRoot's read
		/// lock around its loops.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return serverClients.GetEnumerator();
		}

		public int Count { get { return serverClients.Count; } }

		protected void addClient(ServerClientBase client)
		{
			using (WriteLock lk = WriteLock.Lock(syncRoot))
			{
				serverClients.Add(client);
				client.OnClientDisconnectedCallback += ServerClientOnDisconnected;
			}
		}

		protected virtual void client_Dispose(ServerClientBase client)
		{
			client.Dispose();
		}

		void ServerClientOnDisconnected(ServerClientBase client)
		{
			using (WriteLock lk = WriteLock.Lock(syncRoot))
			{
				client.OnClientDisconnectedCallback -= ServerClientOnDisconnected;
				serverClients.Remove(client);
				client_Dispose(client);
			}
		}

		public void Dispose()
		{
			using (WriteLock l = WriteLock.Lock(syncRoot))
			{
				foreach (ServerClientBase client in serverClients)
				{
					client.OnClientDisconnectedCallback -= ServerClientOnDisconnected;
					client_Dispose(client);
				}
				serverClients.Clear();
			}
		}
	}
}
