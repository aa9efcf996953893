/*
 * This is the base loop for socket threads, run on a Highest-priority TrackedThread. Each pass
 * runs queued invocations and rebuilds the read, write and error lists from the subclass's
 * clients. It then runs Select and lets each client write, read or be removed, and finally calls
 * CheckOut. Subclasses decide which clients are polled and how adds and removals are handled.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using commonUtils;

using vi;

namespace Connections
{
	public abstract class WorkThread
	{
		protected vi.ILogSystem logSystem;

		protected TrackedThread ReadThread;


		protected bool Enabled;

		public abstract string Name {get;}
		protected ArrayList checkRead;
		protected ArrayList checkWrite;
		protected ArrayList checkError;
		private bool lowPriority;
		protected int socket_Select_ExceptiosCounter = 0;

		protected abstract void performSocketsLists();
		protected abstract void processSocketsLists();
		protected abstract void CheckOut();

		public abstract void AddClient(TTCPClient client);
		public abstract void RemoveClient(TTCPClient client);
		public abstract String Dump();

		public WorkThread(vi.ILogSystem logSystem) {
			this.logSystem = logSystem;
			checkRead = new ArrayList();
			checkWrite = new ArrayList();
			checkError = new ArrayList();
			Enabled = true;
		}

		protected void start(string threadName, bool lowPriority) {
			this.lowPriority = lowPriority;
			ReadThread = new TrackedThread(Execute, threadName, ThreadPriority.Highest);
			ReadThread.Start();
		}

		int счётчикПериодическойСпячки = 0;
		protected virtual void Execute(InvokationList invokationList) {
			while (Enabled) {
				invokationList.Process();
				CheckConnections();
				if (Enabled)
					CheckOut();
				if (lowPriority) {
					// The post-increment sleeps when the old value was 9, which is once every ten
					// passes, and then resets the counter.
					if (счётчикПериодическойСпячки++ > 8) {
						Thread.Sleep(1);
						счётчикПериодическойСпячки = 0;
					}
				}
			}
		}

		/// <summary>
		/// The delegate goes to the thread's InvokationList, which Execute processes at the top of
		/// each pass.
		/// </summary>
		public void BeginInvoke(Delegate d) {ReadThread.InvokationList.Execute(d, null, null);}
		public void BeginInvoke(Delegate d, object[] args) {ReadThread.InvokationList.Execute(d, args, null);}

		[Conditional("CONNECTION_LOGGING")]
		protected abstract void debugLog(String msg);

		public virtual void Abort() {
			Enabled = false;
			// The loop stops after its current pass, and the join is bounded by
			// TimedLock.DefaultTimeout seconds.
			ReadThread.Join(TimeSpan.FromSeconds(vi.TimedLock.DefaultTimeout));
		}

		private void CheckConnections() {
			checkRead.Clear();
			checkWrite.Clear();
			checkError.Clear();

			performSocketsLists();

			// With no sockets to watch, a 1 ms sleep keeps the loop from spinning, and the client
			// processing step is skipped.
			if (checkRead.Count == 0 && checkWrite.Count == 0 && checkError.Count == 0) {
				Thread.Sleep(1);
				return;
			}
			try{
				Socket_Select(checkRead, checkWrite, checkError, 1000);
			} catch(Exception ex) {
				socket_Select_ExceptiosCounter++;
				var x = ex as System.Net.Sockets.SocketException;
				// Select failures are counted, and a SocketException with this error code is not
				// logged.
				if (x == null || x.ErrorCode != -2147467259) {
					logSystem.log_добавитьСобытие(new vi.Событие(ex.ToString(), vi.ТипСобытияEnum.Информация, null, null));
				}
			}
			
			if (Enabled)
				processSocketsLists();
		}
		
		protected virtual void Socket_Select(IList checkRead, IList checkWrite, IList checkError, int microSeconds) {
			Socket.Select(checkRead, checkWrite, checkError, 1000);
		}

		protected void performSocketsLists(TTCPClient client) {
			// A disconnected client is queued for removal. Otherwise its socket goes into the read
			// list only when ReadyForRead, into the write list only when data is pending, and into
			// the error list whenever it is connected.
			if (client.Connected) {
				if (client.ReadyForRead && client.socket.Connected)
					checkRead.Add(client.socket);
				if (!client.SendList.IsEmpty || client.SendPacket != null) {
					if (client.socket.Connected)
						checkWrite.Add(client.socket);
				}
				if (client.socket.Connected)
					checkError.Add(client.socket);
			} else
				RemoveClient(client);
		}

		protected string Dump(TTCPClient client) {
			string result = "\t"+client.ToString()+Environment.NewLine;
			result += "Connected = "+client.Connected.ToString()+", ReadyForRead = "+client.ReadyForRead.ToString()+Environment.NewLine;
			result += "OutBuffer : "+client.OutBuffer.ToString() + Environment.NewLine;
			result += "ReceiveBuffer : "+client.ReceiveBuffer.ToString() + Environment.NewLine;
			return result;
		}

		protected void processSocketsLists(TTCPClient client) {
			Socket socket = client.socket;
			
			// A socket in the error list is removed with no I/O. Writing comes before reading, a
			// read is skipped after a failed write, and any negative result removes the client.
			if (checkError.Contains(socket)) {
				RemoveClient(client);
				return;
			}

			int res = 0;

			if (checkWrite.Contains(socket)) {
				res = client.DoWrite();
			}

			if (res >= 0 && checkRead.Contains(socket)) {
				if (client.ВычитыватьПакетовЗараз > 1)
					res = VipClient_DoRead(client);
				else
					res = client.DoRead(true);
			}
			
			if (res < 0)
				RemoveClient(client);
		}

		private int VipClient_DoRead(TTCPClient client) {
			int res = 0;
			// Up to ВычитыватьПакетовЗараз reads run, each followed by CheckOut. The loop stops
			// early on an error, a disconnect, a client that is not ready, or no bytes available.
			// For example, with a limit of 3 and data for one read, Available drops to 0 and the
			// loop stops after one read.
			for (int i = 0; i < client.ВычитыватьПакетовЗараз; i++) {
				res = client.DoRead(true);
				if (res < 0)
					break;
				client.CheckOut();
				if (!client.Connected || !client.ReadyForRead || client.socket.Available <= 0)
					break;
			}
			return res;
		}

		protected void OnError(String message) {
			logSystem.log_добавитьСобытие(new vi.Событие(message, vi.ТипСобытияEnum.ОшибкаВСистеме, null, null));
		}
	}
}
