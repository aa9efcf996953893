/*
 * Plain holder for one remote server's address, port and application key, plus connection state
 * set elsewhere. The parameterless form leaves AppKey null. ServersRequester returns that form
 * when a lookup fails, and GetServersByAppKeys filters those results out by checking AppKey.
 */
using System.Net;
using Alrelin.BL;

namespace Alrelin.BL.BD.Requests
{
    public class RemoteServer
    {
        public RemoteServer()
        {
        }

        public RemoteServer(int id, string ip, string outerIp, ushort port, string appKey)
        {
            this.Id = id;
            this.Ip = ip;
            this.OuterIp = outerIp;
            this.Port = port;
            this.AppKey = appKey;
            this.ConnectingState = ConnectingState.notConnected;
            this.ConnectionNeed = false;
        }

        public int Id { get; set; }
        public string Ip { get; set; }
        public string OuterIp { get; set; }
        public ushort Port { get; set; }
        public string AppKey { get; set; }

        public bool ConnectionNeed { get; set; }
        public IPEndPoint ServiceEndPoint { get; set; }
        public IPEndPoint RealtimeEndPoint { get; set; }
        public ushort ServerRTPort { get; set; }
        public ConnectingState ConnectingState { get; set; }

        /// <summary>
        /// Shows only Ip when OuterIp is null or empty. Otherwise the text is formatted as
        /// "Ip:(OuterIp)".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(OuterIp))
            {
                return Ip;
            }
            else
            {
                return string.Format("{0}:({1})", Ip, OuterIp);
            }
        }
    }
}
