/*
 * Holds the tunneled servers of one server, one per INN, guarded by a named reader-writer lock. An
 * added description either refreshes the existing entry with the same INN or creates a new
 * TunneledServer. Only a new entry is reported to the server's ДиспетчерСерверов, after the lock
 * is released. Removal searches under an upgradeable read lock and takes the write lock only when
 * a match exists. Enumeration hands out the list's enumerator without taking the lock.
 */
namespace ВидеоКлиент.Imp
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using vi;

    public class TunneledServers : ITunneledServers
    {
        private readonly Сервер server;
        private readonly List<TunneledServer> servers;

        public TunneledServers(Сервер server)
        {
            this.server = server;
            // The lock name is the server's string form followed by "TunneledServers_SyncRoot".
            SyncRoot = new NamedReaderWriterLock(server + "TunneledServers_SyncRoot");
            servers = new List<TunneledServer>();
        }

        public IEnumerator<TunneledServer> GetEnumerator()
        {
            // Takes no lock. A List enumerator throws if an add or remove happens during
            // enumeration, so callers that need a stable view must hold SyncRoot themselves.
            return servers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public NamedReaderWriterLock SyncRoot { get; private set; }

        public void TunnelsOnAdded(TunneledServerDescription desc)
        {
            // Same path as ForceCreationTunneledServer, but the resulting entry is discarded.
            TunnelsOnAddedInternal(desc);
        }

        public TunneledServer ForceCreationTunneledServer(TunneledServerDescription desc)
        {
            return TunnelsOnAddedInternal(desc);
        }

        private TunneledServer TunnelsOnAddedInternal(TunneledServerDescription desc)
        {
            TunneledServer result;

            using (WriteLock.Lock(SyncRoot))
            {
                // Entries are matched by INN, so a repeated description merges into the existing
                // entry instead of adding a duplicate.
                result = servers.FirstOrDefault(item => item.INN == desc.Inn);

                if (result != null)
                {
                    // A null or empty caption leaves the existing description unchanged.
                    if (!string.IsNullOrEmpty(desc.Caption))
                        result.UpdateDescription(desc);

                    // An existing entry is returned without calling AddTunneledServerInfo, so only
                    // newly created servers are reported.
                    return result;
                }

                result = new TunneledServer(server, desc);
                servers.Add(result);
            }
            // Runs after the write lock is released, so the dispatcher is not called while
            // SyncRoot is held.
            server.ДиспетчерСерверов.AddTunneledServerInfo(desc);
            return result;
        }

        public void TunnelsOnRemoved(TunneledServerDescription desc)
        {
            // The lookup runs under an upgradeable read lock. The write lock is taken only when a
            // matching INN is found, and ДиспетчерСерверов is not told about the removal.
            using (var @lock = UpgradeableReadLock.Lock(SyncRoot))
            {
                var tunneledServer = servers.FirstOrDefault(s => s.INN == desc.Inn);
                if (tunneledServer != null)
                {
                    using (@lock.UpgradeToWrite())
                    {
                        servers.Remove(tunneledServer);
                    }
                }
            }
        }
    }
}
