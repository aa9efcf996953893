/*
 * Keeps the set of servers and drives them from one low-priority background thread that wakes
 * every 3 seconds, or sooner when Resume or Abort signals it. Each cycle runs queued delegates,
 * then, under an upgradeable read lock on the list, opens servers flagged for opening, handles
 * time requests, queues ICMP pings for failed or unchecked servers and sends each player's alive
 * signal. Removal has two steps: RemoveServer disables a server and puts it on a kill list, and
 * the control thread takes it out of the list at the end of its next cycle. Pings run after the
 * list lock is released, and each result goes back to the matching server through SelfCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using commonUtils;
using Microsoft.Win32;
using vi;
using Domination.Net;

namespace Clients
{
	public class TServerList
	{
		/// <summary>
		/// Guards servers; queries share it, while AddServer and the kill-list purge in Execute
		/// take it for writing.
		/// </summary>
		private readonly NamedReaderWriterLock SyncRoot = new NamedReaderWriterLock("ServerList.SyncRoot");
		private List<TServer> servers = new List<TServer>();

		private readonly NamedObject KillList_SyncRoot = new NamedObject("ServerList.KillList_SyncRoot");
		/// <summary>
		/// Servers that RemoveServer has already disabled and disconnected but that are still in
		/// servers; most queries skip them until Execute removes them.
		/// </summary>
		private List<TServer> KillList = new List<TServer>();

		private ILogSystem logSystem;
		/// <summary>
		/// Set from outside; while it is null every queued ping counts as answered.
		/// </summary>
		public TUDPClient UDPClient;

		private bool Enabled = true;
		private TrackedThread ControlThread;
		private System.Threading.AutoResetEvent ResumeEvent;

		public TServerList(ILogSystem logSystem)
		{
			this.logSystem = logSystem;
			SystemEvents.TimeChanged += SystemEvents_TimeChanged;

			ResumeEvent = new System.Threading.AutoResetEvent(false);
			// The thread starts at once, so Execute may loop over an empty list before any
			// AddServer call.
			ControlThread = new TrackedThread(Execute, "TServerList", System.Threading.ThreadPriority.Lowest);
			ControlThread.Start();
		}

		public void Resume()
		{
			ResumeEvent.Set();
		}

		public void Abort()
		{
			SystemEvents.TimeChanged -= SystemEvents_TimeChanged;
			// Clearing Enabled and setting the event lets Execute finish its current cycle and
			// leave the loop without waiting out the 3 second timeout.
			Enabled = false;
			ResumeEvent.Set();
		}

		public void beginInvoke(Delegate d)
		{
			// The delegate goes to the control thread's invocation list, which Execute processes
			// at the start of each cycle.
			ControlThread.InvokationList.Execute(d);
		}

		public void Execute(commonUtils.InvokationList invokationList)
		{
			// Filled under the list lock and sent after it is released, so slow pings do not hold
			// up writers.
			ArrayList pings = new ArrayList();
			while (Enabled)
			{
				invokationList.Process();
				using (UpgradeableReadLock readLock = UpgradeableReadLock.Lock(SyncRoot))
				{
					foreach (TServer server in servers)
					{
						if (server.Enabled)
						{
							// Only one branch runs per server per cycle: opening comes before the
							// failed-connection ping, which comes before the checks on a ready
							// server.
							if (server.NeedToBeOpened)
							{
								server.NeedToBeOpened = false;
								server.Open();
							}
							else if (server.ConnectionFailed)
							{
								pings.Add(new PingData(server.Host.Host, 1));
							}
							else if (server.ValueListReady)
							{
								if (server.ПораЗапрашиватьВремя)
								{
									// When TimeResponse is set a new time request is sent;
									// otherwise the server is told to drop, with a message naming
									// the interval in ms.
									if (server.TimeResponse) 
										server.запроситьВремя();
									else
										server.отвалиться(string.Concat(server.ИнтервалМеждуЗапросамиВремени, " мс не приходило время"));
								}
								else if (server.SelfCheckNeeded)
								{
									pings.Add(new PingData(server.Host.Host, 3));
								}
								// Set on every cycle, so a ready server is pinged on a later cycle
								// unless the flag is cleared before then.
								server.SelfCheckNeeded = true;
								try
								{
									// A failure to take the server lock is logged and the loop
									// goes on to the next server.
									using (TimedLock.Lock(server.SyncRoot))
									{
										if (server.Player != null)
										{
											server.Player.SendAliveSignal();
										}
									}
								}
								catch (Exception x)
								{
									logSystem.logException(x, "try lock " + server + ".SyncRoot to call Player.SendAliveSignal()");
								}
							}
						}
					}
					using (TimedLock.Lock(KillList_SyncRoot))
					{
						if (KillList.Any())
						{
							// The write upgrade happens only when something is waiting for
							// removal, and KillList is cleared afterwards so each server is
							// removed once.
							using (WriteLock writeLock = readLock.UpgradeToWrite())
							{
								foreach (TServer server in KillList)
								{
									servers.Remove(server);
								}
							}
							KillList.Clear();
						}
					}
				}

				foreach (PingData _data in pings)
				{
					_data.result = UDPClient != null ? UDPClient.Ping(_data.host, _data.timeout) : true;
					TServer server = null;
					using (ReadLock readLock = ReadLock.Lock(SyncRoot))
					{
						// Looked up again by host name because the list may have changed since the
						// ping was queued; a server that is gone gets no result.
						server = servers.Find(srv => srv.Host.Host == _data.host);
					}
					if (server != null)
					{
						server.SelfCheck(_data.result);
					}
				}
				pings.Clear();
				// Returns early when Resume or Abort sets the event; otherwise the next cycle
				// starts after 3000 ms.
				ResumeEvent.WaitOne(3000, false);
			}
		}

		void SystemEvents_TimeChanged(object sender, EventArgs e)
		{
			// After a system clock change every ready server is sent a time command.
			using (ReadLock readLock = ReadLock.Lock(SyncRoot))
			{
				foreach (TServer server in servers)
				{
					if (server.ValueListReady)
						server.SendCommand(0, "time");
				}
			}
		}

		public void AddServer(TServer server)
		{
			using (WriteLock write_locker = WriteLock.Lock(SyncRoot))
			{
				// A server already in the list is ignored and not reopened; Open runs after the
				// write lock is released.
				if (servers.Contains(server)) return;
				server.ServerList = this;
				servers.Add(server);
			}
			server.Open();
		}

		public void RemoveServer(TServer server)
		{
			// The server stops at once; its list entry is removed later by Execute.
			server.Enabled = false;
			server.Disconnect();

			using (TimedLock killList_locker = TimedLock.Lock(KillList_SyncRoot))
			{
				KillList.Add(server);
			}
		}

		public void отключитьВсеСервера()
		{
			using (ReadLock read_locker = ReadLock.Lock(SyncRoot))
			{
				using (TimedLock killList_locker = TimedLock.Lock(KillList_SyncRoot))
				{
					foreach (TServer server in servers)
					{
						if (!KillList.Contains(server))
							RemoveServer(server);
					}
				}
			}
		}

		public void декодированиеНаВсехСерверах(bool включить)
		{
			using (ReadLock read_locker = ReadLock.Lock(SyncRoot))
			{
				using (TimedLock killList_locker = TimedLock.Lock(KillList_SyncRoot))
				{
					foreach (TServer server in servers)
					{
						if (!KillList.Contains(server))
							server.setNeedDecode(включить);
					}
				}
			}
		}

		public bool FindDublicateIP(TServer server)
		{
			using (ReadLock read_locker = ReadLock.Lock(SyncRoot))
			{
				using (TimedLock killList_locker = TimedLock.Lock(KillList_SyncRoot))
				{
					foreach (TServer srv in servers)
					{
						// True only for a different instance with an equal Host that is not
						// waiting on the kill list.
						if (!KillList.Contains(srv) && srv.Host == server.Host && srv != server)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public bool Contains(Host host)
		{
			using (ReadLock read_locker = ReadLock.Lock(SyncRoot))
			{
				using (TimedLock killList_locker = TimedLock.Lock(KillList_SyncRoot))
				{
					// Unlike the other queries, this one also matches servers that are on the kill
					// list.
					return servers.Any(server => server.Host == host);
				}
			}
		}

		public bool Contains(TServer server)
		{
			using (ReadLock read_locker = ReadLock.Lock(SyncRoot))
			{
				using (TimedLock killList_locker = TimedLock.Lock(KillList_SyncRoot))
				{
					foreach (TServer srv in servers)
					{
						if (srv == server)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public void ReconnectClients()
		{
			using (ReadLock read_locker = ReadLock.Lock(SyncRoot))
			{
				int n = servers.Count;
				// The count is read once, and the read lock keeps writers out while the loop runs.
				for (int i = 0; i != n; ++i)
				{
					servers[i].ReconnectClients();
				}
			}
		}
	}

	/// <summary>
	/// One queued ping: the server's host, the value passed as the second argument to Ping, and the
	/// reply filled in by Execute.
	/// </summary>
	internal class PingData
	{
		public string host;
		public int timeout;
		public bool result;

		public PingData(string host, int timeout)
		{
			this.host = host;
			this.timeout = timeout;
		}
	}
}
