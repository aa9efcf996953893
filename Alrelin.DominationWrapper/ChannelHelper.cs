/*
 * Builds a Domination HOST from a channel's ip and port, narrowing the port to ushort.
 */
using Alrelin.AppFramework;
using Domination;

namespace Alrelin.DominationWrapper
{
    public abstract class ChannelHelper
    {
        public static HOST GetHost(ChannelDescription channel)
        {
            HOST h = new HOST { ip = channel.ip, port = (ushort)channel.port };
            return h;
        }
    }
}
