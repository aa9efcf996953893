/*
 * The WorkThread loop is run for a single client, so only that client's socket is polled.
 * AddClient and RemoveClient are passed on to the shared tcpClientList rather than queued on this
 * thread.
 */
using System;

using commonUtils;

namespace Connections
{
	public class OneClientWorkThread : WorkThread
	{
		private readonly TTCPClient client;
		private readonly vi.NamedObject SyncRoot;
		protected TTCPClientList tcpClientList;

		
		public OneClientWorkThread(TTCPClientList tcpClientList, TTCPClient client, vi.ILogSystem logSystem): base(logSystem) {
			this.tcpClientList = tcpClientList;
			this.client = client;
			SyncRoot = new vi.NamedObject("WorkThread("+client+").SyncRoot");
			start("WorkThread("+client+")", false);
		}

		public override string Name {
			get {
				return "OneClientWorkThread (" + client + ")";
			}
		}

		protected override void debugLog(String msg) {
		}

		protected override void performSocketsLists() {
			performSocketsLists(client);
		}
		
		protected override void processSocketsLists() {
			processSocketsLists(client);
		}
		
		protected override void CheckOut() {
			client.CheckOut();
		}

		public override String Dump() {
			return Dump(client);
		}

		public override void AddClient(TTCPClient tcpClient) {
			tcpClientList.AddClient(tcpClient);
		}

		public override void RemoveClient(TTCPClient tcpClient) {
			tcpClientList.RemoveClient(tcpClient);
		}

		/// <summary>
		/// The client is closed only after the base Abort has stopped the loop or its wait has run
		/// out.
		/// </summary>
		public override void Abort() {
			base.Abort();
			client.Enabled = false;
			client.Close();
		}
	}
}
