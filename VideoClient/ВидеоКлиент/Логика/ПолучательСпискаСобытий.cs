/*
 * Fetches a server's events for an SDK client, keeps only the UserStrict ones and sends them as
 * one raw SSP_COMMUSEREVENTLIST_PACKET; the event handler is subscribed before the request starts.
 */
using System.Collections.Generic;
using Clients;
using packetParser;
using macros;

namespace ВидеоКлиент.Логика
{
	public class ПолучательСпискаСобытий
	{
		TSDKClient client;
		ВидеоКлиент.Imp.Сервер сервер;

		public ПолучательСпискаСобытий(ВидеоКлиент.Imp.Сервер сервер, TSDKClient client)
		{
			this.сервер = сервер;
			this.client = client;
		}

		public void получить()
		{
			сервер.ПолучилиСписокСобытий += сервер_ПолучилиСписокСобытий;
			сервер.получитьСписокСобытий();
		}

		unsafe void сервер_ПолучилиСписокСобытий(TControlClient sender, IEnumerable<SEvent> eventsList)
		{
			List<SEvent> userevents = new List<SEvent>();
			foreach (var ev in eventsList)
			{
				if (ev.et == EEventType.UserStrict) userevents.Add(ev);
			}
			int numberOfEvents = userevents.Count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(SEvent));
			// numberOfEvents holds a byte count. The buffer has at least one byte, so &arr[0] is
			// valid for an empty list, yet the packet states length 0 in that case.
			byte[] arr = new byte[numberOfEvents != 0 ? numberOfEvents : 1];
			fixed (byte* pb = &arr[0])
			{
				TMacros.EncodeEventList(pb, userevents);
				TPacket pkt = new TPacket(pb, numberOfEvents, 0, EPacketType.SSP_COMMUSEREVENTLIST_PACKET);
				client.SendRawPacket(pkt);
			}
		}
	}
}
