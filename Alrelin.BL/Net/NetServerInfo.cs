/*
 * Holds one lazily created shared instance. It reports two fixed port numbers and finds the
 * server's IP address for an application key. The address lookup tries three sources in turn: the
 * IP stored for that key, then the first address from IPFinder.GetLocalInterNetworkIPAddresses,
 * then the first address in the host's DNS entry.
 */
using Alrelin.AppFramework;
using System.Net.Sockets;
using System.Net;
using System.Linq;
using Mirivio.Extentions.Configuration;
using Alrelin.BL.Utils;
using System.Net.NetworkInformation;

namespace Alrelin.BL.Net
{
	public class NetServerInfo
	{
		#region singletone

		private static NetServerInfo instance;
        private static object lockObj = new object();

		public static NetServerInfo Instance
		{
			get
			{
				// The second null check inside the lock stops two threads that both saw null from
				// each creating an instance.
				if (instance == null)
                    lock (lockObj)
                        if (instance == null)
						{
							instance = new NetServerInfo();
						}
				return instance;
			}
		}

		private NetServerInfo () 
		{
		}

		#endregion
		#region network

		public ushort GetListeningPort()
		{
			return 3307;
		}

        public ushort GetRealtimePort()
        {
            return 3308;
        }

        public string GetIP(string appKey)
        {
            try
            {
                string serverIP = Alrelin.BL.BD.Requests.ServersRequester.GetServerByAppKey(appKey).Ip;

                if (! string.IsNullOrEmpty(serverIP))
                    return serverIP;

				string res = IPFinder.GetLocalInterNetworkIPAddresses().FirstOrDefault();
				if (res != null)
					return res;

                // If GetServerByAppKey returns null, reading .Ip throws, and the catch below turns
                // this or any other failure into a null result.
                return Dns.GetHostEntry(Dns.GetHostName()).AddressList[0].ToString();
            }
            catch
            {
                return null;
            }
        }

        #endregion
	}
}
