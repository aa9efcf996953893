/*
 * Serves one short service connection. The constructor subscribes to parsed packets, reads until
 * ReadPacket returns, then unsubscribes and closes the socket. A port request is answered with the
 * realtime port and a link check with an acknowledgement. Other packet types get no reply.
 */
using System;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Net;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD;

namespace Alrelin.BL.Net
{
	#region RequestProcessor

	internal class RequestProcessor
	{

		public const int DefaultReadTime = 10;

		private ushort _realtimePort;

		public RequestProcessor(NetServiceEventSocket sock, ushort realtimePort)
		{
			_realtimePort = realtimePort;
			sock.PacketParsed += sock_PacketParsed;
			try
			{
				// Read errors are logged and swallowed, so the unsubscribe and Close below still
				// run.
				sock.ReadPacket(99999, DefaultReadTime); //функция ждёт события до 10 секунд
			}
			catch (Exception exc)
			{
				Log.AddLog(exc);
			}
			sock.PacketParsed -= sock_PacketParsed;
			sock.Close();
			sock = null;
		}

		private void sock_PacketParsed(NetSocket socket, NetPacketBase pack)
		{
			DANetServicePacket outPack = null;
			NetServicePacketType packType = ((DANetServicePacket)pack).Type;
			switch (packType)
			{
				case NetServicePacketType.RTPortRequest:
					outPack = new DANetServicePacket(NetServicePacketType.RTPortAnswer);
					outPack.PortNo = _realtimePort;
					break;
				case NetServicePacketType.ServerLinkCheck:
					outPack = new DANetServicePacket(NetServicePacketType.ServerLinkAck);
					break;
			}
			if (outPack != null)
			{
				// The reply is written straight to the socket while the packet is being parsed,
				// and then released.
				socket.WritePacket(outPack);
                outPack.Release();
                outPack = null;
			}
		}
	}
	#endregion RequestProcessor
}
