/*
 * Identifies a channel by its server connection, index and name.
 */
namespace DominationAnalytics
{
    public interface IAnalyticsChannelInfo
    {
        IAnalyticsServerConnectionInfo ServerConnectionInfo { get; }

        int Index { get; }
        
        string Name { get; }
    }
}
