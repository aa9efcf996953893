/*
 * Fans each new frame out to subscribed realtime clients, throttled per client by its own timegap.
 * NewFrame swaps in the newest packet under NewestPacket_SyncRoot and then tries every client
 * under the list's SyncRoot read lock. A client that is still sending is skipped; when its send
 * completes it catches up from client_OnImageSend if a newer frame has arrived. A timegap change
 * recomputes the smallest timegap among subscribed clients and reports it through TimegapChanged.
 */
using System;
using System.Threading;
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
	public class ServerClientCommonList : ServerClientListBase
	{
		public delegate void TimegapChangedHandler(int timegap);
		public event TimegapChangedHandler TimegapChanged;
		public event TTCPClient.OnImageSendCallback OnImageSend;

		readonly NamedReaderWriterLock NewestPacket_SyncRoot = new NamedReaderWriterLock("ServerClientCommonList.NewestPacket_SyncRoot");

		TPacket NewestPacket;
		DateTime NewestPacketTime = DateTime.MinValue;

		/// <summary>
		/// Last reported minimum; TimegapChanged fires only when the recomputed minimum differs
		/// from this.
		/// </summary>
		int minTimegap = 1000;

		public ServerClientCommonList()
			: base(MethodInfo.GetCurrentMethod().DeclaringType.ToString())
		{ }

		/// <summary>
		/// Empty, so the base disconnect handling removes a realtime client from the list without
		/// disposing it.
		/// </summary>
		protected override void client_Dispose(ServerClientBase client)
		{
		}

		public void AddClient(ServerClientRealtime client)
		{
			client.OnImageSend += client_OnImageSend;
			client.TimegapChanged += client_TimegapChanged;
			addClient(client);
		}

		/// <summary>
		/// Returns the previous newest packet, or null on the first frame; a null packet is
		/// ignored. The new packet is captured while it is the newest, and the previous one's
		/// capture is released.
		/// </summary>
		public TPacket NewFrame(TPacket packet, DateTime packetTime)
		{
			if (packet == null)
				return null;
			bool FrameSended = false;
			TPacket oldPacket = null;
			using (WriteLock l = WriteLock.Lock(NewestPacket_SyncRoot))
			{
				oldPacket = NewestPacket;
				if (oldPacket != null)
					oldPacket.Release();
				NewestPacket = packet;
				NewestPacket.Capture();
				NewestPacketTime = packetTime;
			}
			using (ReadLock l = ReadLock.Lock(SyncRoot))
			{
				foreach (ServerClientRealtime client in serverClients)
				{

					FrameSended |= client_SendImage(client);
				}
			}
			return oldPacket;
		}

		private bool client_SendImage(ServerClientRealtime client)
		{
			if (client.Source < 0)
				return false;

			if (!client.Security.NVR.Read || !client.Security.MultiView)
			{
				// не посылается так как нет доступа
				client.SendStringPacket(EPacketType.ptEvent, "signal access=denied");
				client.command_unsubscribe(client.Source); // CT-13759
				return false;
			}

            TPacket send_packet = null;
			DateTime send_packet_time = DateTime.MinValue;
			using (ReadLock lk = ReadLock.Lock(NewestPacket_SyncRoot))
			{
				// With Timegap 200 and the last frame sent at time T, a frame stamped T+150 ms is
				// skipped and one stamped T+250 ms goes out.
				TimeSpan ts = NewestPacketTime.Subtract(client.PrevPacketTime);
				if (ts.TotalMilliseconds < client.Timegap)
					return false;
				send_packet = NewestPacket;
				send_packet.Capture();
				send_packet_time = NewestPacketTime;
			}
			using (TimedLock l = TimedLock.Lock(client.SendPacket_SyncRoot))
			{
				// A send already in progress means the client is busy, so the capture just taken
				// is released and the frame is left for client_OnImageSend.
				if (client.SendPacket != null)
				{
					send_packet.Release();
					return false;
				}
				// The extra capture taken under the read lock is the reference handed to the send.
				client.PrevPacketTime = send_packet_time;
				client.SendImageThreadUnsafe(send_packet);
			}
			return true;
		}

		void client_OnImageSend(TTCPClient client, TPacket SendedPacket)
		{
			if (OnImageSend != null)
				OnImageSend(client, SendedPacket);
			ServerClientRealtime rt_client = (ServerClientRealtime)client;
			using (ReadLock lk = ReadLock.Lock(NewestPacket_SyncRoot))
			{
				// The client is offered the current frame only if a newer one replaced the frame
				// it just sent.
				if (!ReferenceEquals(NewestPacket, SendedPacket))
					client_SendImage(rt_client);
			}
		}

		void client_TimegapChanged(ServerClientRealtime sender, int timegap)
		{
			// Subscribed clients at 200 and 500 and an unsubscribed one at 50 give 200; with no
			// subscribed client this stays -1 and nothing is reported.
			int new_timegap = -1;
			using (ReadLock lk = ReadLock.Lock(SyncRoot))
			{
				foreach (ServerClientRealtime client in serverClients)
				{
					if (client.Source >= 0)
					{
						if ((new_timegap < 0) || (client.Timegap < new_timegap))
							new_timegap = client.Timegap;
					}
				}
			}
			if ((new_timegap < 0) || (new_timegap == minTimegap))
				return;
			minTimegap = new_timegap;
			if (TimegapChanged != null)
				TimegapChanged(minTimegap);
		}
	}
}
