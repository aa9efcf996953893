/*
 * Many TTCPClient connections are served from one WorkThread loop. AddClient and RemoveClient only
 * queue clients in addList and killList, each under its own lock. Those queues are merged into
 * clientList at the start of performSocketsLists under the write lock, so passes that iterate
 * under the read lock see a stable list. Socket_Select splits socket lists longer than
 * SOCKET_SELECT_LIMIT into batches and rebuilds each original list from the batches' results.
 * acceptNewConnection accepts one pending connection, builds a client through a supplied delegate
 * and queues it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Net.Sockets;

using NLog;
using commonUtils;

namespace Connections
{
	public class MultiClientWorkThread : WorkThread
	{
		protected static readonly Logger nlog = LogManager.GetCurrentClassLogger();
		protected vi.NamedReaderWriterLock SyncRoot;
		private ArrayList clientList;
		private ArrayList addList;
		private ArrayList killList;
		/// <summary>
		/// This holds the clients taken out of clientList so they can be closed after SyncRoot and
		/// KillList_SyncRoot are released.
		/// </summary>
		private ArrayList killList2;
		private readonly vi.NamedObject KillList_SyncRoot;
		private readonly vi.NamedObject AddList_SyncRoot;
		private readonly string name;

		
		public MultiClientWorkThread(string name, vi.ILogSystem logSystem, bool lowPriority): base(logSystem) {
			this.name = name;
			SyncRoot = new vi.NamedReaderWriterLock(name + ".SyncRoot", false);
			KillList_SyncRoot = new vi.NamedObject(name + ".KillList_SyncRoot");
			AddList_SyncRoot = new vi.NamedObject(name + ".AddList_SyncRoot");

			clientList = new ArrayList();
			addList = new ArrayList();
			killList = new ArrayList();
			killList2 = new ArrayList();
			
			start(name, lowPriority);
		}

		public override string Name {
			get {return name;}
		}

		protected override void performSocketsLists() {
			processKillListAndAddList();
			using (vi.ReadLock.Lock(SyncRoot)) {
				foreach (TTCPClient client in clientList) {
					performSocketsLists(client);
				}
			}
		}
		
		protected override void processSocketsLists() {
			using (vi.ReadLock.Lock(SyncRoot)) {
				foreach (TTCPClient client in clientList) {
					processSocketsLists(client);
				}
			}
		}

		protected override void CheckOut() {
			using (vi.ReadLock.Lock(SyncRoot)) {
				foreach (TTCPClient client in clientList) {
					client.CheckOut();
					// The loop stops part way through once Abort has cleared Enabled.
					if (!Enabled)
						return;
				}
			}
		}

		protected override void debugLog(String msg) {
		}

		public override String Dump() {
			string result = string.Empty;
			using (vi.ReadLock.Lock(SyncRoot)) {
				foreach (TTCPClient client in clientList) {
					result += Dump(client);
				}
			}
			return result;
		}

		/// <summary>
		/// The client joins clientList only on the next pass, and a client that is already there is
		/// not added twice.
		/// </summary>
		public override void AddClient(TTCPClient client) {
			using (vi.TimedLock.Lock(AddList_SyncRoot)) {
				addList.Add(client);
			}
		}
		
		/// <summary>
		/// The removal is deferred to the next pass, and a second request for the same client is
		/// ignored.
		/// </summary>
		public override void RemoveClient(TTCPClient client) {
			using (vi.TimedLock.Lock(KillList_SyncRoot)) {
				if (!killList.Contains(client))
					killList.Add(client);
			}
		}

		private const int SOCKET_SELECT_LIMIT = 64;
		/// <summary>
		/// Each list over 64 entries is emptied: its first 64 sockets go to a safe list and the
		/// rest to a remainder. Each pass runs Select on the safe lists, appends the sockets left
		/// in them back to the original, and refills them from the remainder. For example, 150 read
		/// sockets give batches of 64, 64 and 22, each waiting up to microSeconds. A list of 64 or
		/// fewer is used in place and never refilled.
		/// </summary>
		protected override void Socket_Select(IList checkRead, IList checkWrite, IList checkError, int microSeconds) {
			IList checkRead_Safe, checkRead_Remaind;
			CreateSafeList(checkRead, out checkRead_Safe, out checkRead_Remaind);
			
			IList checkWrite_Safe, checkWrite_Remaind;
			CreateSafeList(checkWrite, out checkWrite_Safe, out checkWrite_Remaind);
			
			IList checkError_Safe, checkError_Remaind;
			CreateSafeList(checkError, out checkError_Safe, out checkError_Remaind);
			do {
				
				try {
					Socket.Select(checkRead_Safe, checkWrite_Safe, checkError_Safe, microSeconds);
				} catch(Exception) {
					Socket_Select_ExceptionHandle(checkRead_Safe, SelectMode.SelectRead);
					Socket_Select_ExceptionHandle(checkWrite_Safe, SelectMode.SelectWrite);
					Socket_Select_ExceptionHandle(checkError_Safe, SelectMode.SelectError);
				}
				
				
				ProcessSafeList(checkRead, checkRead_Safe, checkRead_Remaind);
				ProcessSafeList(checkWrite, checkWrite_Safe, checkWrite_Remaind);
				ProcessSafeList(checkError, checkError_Safe, checkError_Remaind);
				
			} while(!EmptyOrNullOrOriginal(checkRead_Safe, checkRead)
			        || !EmptyOrNullOrOriginal(checkWrite_Safe, checkWrite)
			        || !EmptyOrNullOrOriginal(checkError_Safe, checkError));
		}

		[Conditional("CLIENT_LIST_LOG")]
		protected void log(string msg) {
			nlog.Debug(msg);
		}

		private void Socket_Select_ExceptionHandle(IList socketsList, SelectMode mode) {
			// Lazy avoids allocating a list when every socket is ready. Removals wait until after
			// the foreach, because changing the list during enumeration would break it.
			Lazy<List<Socket>> deadSockets = new Lazy<List<Socket>>();
			
			foreach (Socket socket in socketsList) {
				if (socket == null) {
					string msg = "Socket_Select_ExceptionHandle("+mode+"): socket == null";
					logSystem.log_добавитьСобытие(new vi.Событие(msg, vi.ТипСобытияEnum.Информация, null, null));
				} else {
					try {
						// A 1 µs poll in the same mode decides readiness. Null sockets and sockets
						// whose poll throws are logged and stay in the list.
						if (!socket.Poll(1, mode))
							deadSockets.Value.Add(socket);
					} catch (Exception e1) {
						logSystem.logException(e1, "socket.Poll("+mode+")");
						var str = e1.Message+" ["+mode+"] socket: RemoteEndPoint = "+socket.RemoteEndPoint+", Connected = "+socket.Connected.ToString();
						logSystem.log_добавитьСобытие(new vi.Событие(str, vi.ТипСобытияEnum.Информация, null, null));
					}
				}
			}
			
			if (deadSockets.IsValueCreated) {
				foreach (var socket in deadSockets.Value) {
					socketsList.Remove(socket);
				}
			}
		}

		private static bool EmptyOrNullOrOriginal(IList safeList, IList originalList) {
			// This is true when no batching remains for the list: it is null, it is drained, or it
			// is the unbatched original.
			return safeList == null || safeList.Count == 0 || object.ReferenceEquals(safeList, originalList);
		}

		private static void CreateSafeList(IList originalList, out IList safeList, out IList remaindList) {
			if (originalList == null || originalList.Count <= SOCKET_SELECT_LIMIT) {
				safeList = originalList;
				remaindList = null;
			} else {
				safeList = new ArrayList(SOCKET_SELECT_LIMIT);
				remaindList = new ArrayList(originalList.Count - SOCKET_SELECT_LIMIT);
				
				for (int i = 0; i < originalList.Count; i++) {
					if (i < SOCKET_SELECT_LIMIT)
						safeList.Add(originalList[i]);
					else
						remaindList.Add(originalList[i]);
				}
				
				// Clearing the original lets ProcessSafeList rebuild it from only the sockets that
				// Select reported.
				originalList.Clear();
			}
		}

		private static void ProcessSafeList(IList originalList, IList safeList, IList remaindList) {
			if (object.ReferenceEquals(safeList, originalList))
				return;
			
			foreach (var v in safeList) {
				originalList.Add(v);
			}
			
			safeList.Clear();
			
			// The safe list is refilled with up to 64 sockets taken from the front of the
			// remainder.
			while (safeList.Count < SOCKET_SELECT_LIMIT && remaindList.Count > 0) {
				safeList.Add(remaindList[0]);
				remaindList.RemoveAt(0);
			}
		}

		private void processKillListAndAddList() {
			// Removals run before additions, so a client queued in both lists is closed and then
			// added again.
			if (killList.Count > 0) {
				// The locks are always taken with SyncRoot first, both here and for addList below.
				using (var sl = vi.WriteLock.Lock(SyncRoot))
					using (var kll = vi.TimedLock.Lock(KillList_SyncRoot))
						{
							foreach (TTCPClient client in killList) {
								killList2.Add(client);
								clientList.Remove(client);
							}
							killList.Clear();
						}
				
				// Each client is closed under its own lock but outside SyncRoot, so readers are
				// not blocked during Close.
				foreach (TTCPClient client in killList2) {
					using (vi.TimedLock.Lock(client.SyncRoot))
						client.Close();
				}
				killList2.Clear();
			}

			using (vi.TimedLock.Lock(AddList_SyncRoot)) {
				if (addList.Count > 0) {
					using (vi.WriteLock.Lock(SyncRoot)) {
						foreach (TTCPClient client in addList) {
							if (!clientList.Contains(client))
								clientList.Add(client);
						}
					}
					addList.Clear();
				}
			}
		}

		private static readonly IntPtr INVALID_HANDLE = new IntPtr(-1);
		protected delegate TTCPClient createNewClientInvoke(System.Net.Sockets.Socket socket, int port, vi.ILogSystem logSystem);
		protected void acceptNewConnection(Socket socket, int port, createNewClientInvoke new_client) {
			if (socket == null || socket.Handle == INVALID_HANDLE)
				return;
			
			Socket new_conn = null;
			try {
				// A zero-timeout poll checks for a pending connection first, so Accept does not
				// block the loop. Any exception from Poll or Accept skips the connection.
				if (socket.Poll(0, SelectMode.SelectRead))
					new_conn = socket.Accept();
			} catch (SocketException) {
				return;
			} catch (Exception) {
				return;
			}
			if (new_conn == null)
				return;
			
			TTCPClient client = null;
			try {
				client = new_client(new_conn, port, logSystem);
			} catch (Exception ex) {
				OnError("Ошибка при подключении \""+new_conn.RemoteEndPoint+"\":"+ex.Message);
			}
			
			if (client == null) {
				// If the delegate threw or returned null, a one-off timer disposes the accepted
				// socket after 5 s and then disposes itself.
				System.Timers.Timer t = new System.Timers.Timer(5000);
				t.Elapsed += (sender, e) => {
					new_conn.Dispose();
					t.Dispose();
				};
				t.Start();
				return;
			}

			AddClient(client);
		}

		public override void Abort() {
			// The base Abort stops the loop first. Every client is then disabled and closed under
			// the write lock, and a failure on one client does not stop the others.
			base.Abort();
			using (vi.WriteLock.Lock(SyncRoot)) {
				foreach (TTCPClient client in clientList) {
					try {
						client.Enabled = false;
						client.Close();
					} catch (Exception) {
					}
				}
			}
		}
	}
}
