using System;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BD.Requests;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// Database values read often and changed rarely: the default-policy group that unregistered
    /// cars get. FlushCache drops them after an edit (or a change of database) so the next read
    /// goes to the database again.
    /// </summary>
    public abstract class DBCache
    {
        public delegate void CacheFlashedHandler();

        public static event CacheFlashedHandler CacheFlashed;

        private static GroupDescription _defaultPolicy;
        private static readonly object _sync = new object();

        /// <summary>
        /// The default-policy group of the database; when the groups table has none, an unsaved
        /// group of that name.
        /// </summary>
        public static GroupDescription DefaultPolicyDscr
        {
            get
            {
                lock (_sync)
                {
                    if (_defaultPolicy == null)
                    {
                        foreach (GroupDescription g in GroupsRequestor.GetAllDescription())
                            if (g.Name == GroupDescription.DefaultPolicyName)
                                _defaultPolicy = g;
                        if (_defaultPolicy == null)
                            return new GroupDescription(GroupDescription.DefaultPolicyName);
                    }
                    return _defaultPolicy;
                }
            }
        }

        public static void FlushCache()
        {
            lock (_sync)
                _defaultPolicy = null;
            CacheFlashed?.Invoke();
        }

        public static void FlushChannelNames()
        {
            ChannelsRequester.FlushCache();
        }
    }
}
