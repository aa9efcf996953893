using System.Net.NetworkInformation;

namespace Clients
{
    /// <summary>
    /// Echo requests (ping) to an address.
    /// </summary>
    public class TICMP : IICMP
    {
        private const int Timeout = 1000;
        private readonly Ping pinger = new Ping();

        /// <summary>
        /// Sends n echo requests; 0 when one was answered, else the number of requests that failed.
        /// </summary>
        public int ping(string address, int n)
        {
            int failed = 0;
            for (int i = 0; i < n; i++)
            {
                try
                {
                    if (pinger.Send(address, Timeout).Status == IPStatus.Success)
                        return 0;
                }
                catch (PingException)
                {
                }
                failed++;
            }
            return failed;
        }

        public void Dispose()
        {
            pinger.Dispose();
        }
    }

    /// <summary>
    /// Access levels of a connection's user (TTCPClient.UserLevel).
    /// </summary>
    public static class UserLevelEnum
    {
        public const int Нет = 0;
    }
}
