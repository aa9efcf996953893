/*
 * Host identity for list entries: read the host, compare by host alone, or compare fully.
 */
using Domination;

namespace Alrelin.DominationWrapper
{
    public interface IHasHost
    {
        HOST GetHost();
        bool IsHostEqual(HOST val);
        bool IsHostEqual(IHasHost val);
        bool IsFullEqual(IHasHost val);
    }
}
