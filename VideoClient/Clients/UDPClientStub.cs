/*
 * Implements IUDPClient with no network activity: each call returns without effect, event
 * subscriptions are discarded, SearchFreeIPAddress reports no address with an empty string, and IP
 * is always the loopback address.
 */
using System;
using System.Net;
using packetParser;
using Domination.Utils;
using vi;
using commonUtils;

namespace Clients
{
	public class UDPClientStub: IUDPClient, IDisposable
	{
		void IDisposable.Dispose()
		{
		}

		void IUDPClient.Hello()
		{
		}

		void IUDPClient.HereIam(int port, string inn)
		{
		}

		event TUDPClient.OnPacketCallback IUDPClient.OnPacketReadCallback
		{
			add	{}
			remove	{}
		}

		event EventHandler IUDPClient.ServersRequest
		{
			add	{}
			remove	{}
		}

		void IUDPClient.NetIPCfg(string login, string password, string server_inn, string ip, string mask)
		{
		}

		void IUDPClient.TimeCfg(string login, string password, int time)
		{
		}

		bool IUDPClient.SearchFreeIPAddress(out string IPFound)
		{
			IPFound = string.Empty;
			return false;
		}
		IPAddress IUDPClient.IP
		{
			get
			{
				return IPAddress.Loopback;
			}
		}
	}
}
