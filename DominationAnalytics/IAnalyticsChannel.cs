/*
 * Describes one analytics channel of a server: its index, name and enabled state, the owning
 * server, and the real host address and index.
 */
using Domination.Net;

namespace DominationAnalytics
{
    public interface IAnalyticsChannel
    {
        int Index { get; }
        
        string Name { get; }
        
        bool IsEnabled { get; }

        IAnalyticsServer Server { get; }

        NetAddress RealHost { get; }

        int RealIndex { get; }
    }
}
