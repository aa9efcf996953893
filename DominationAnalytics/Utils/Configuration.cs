/*
 * Keeps the analytics server list and the domination sources, both loaded from and saved to an XML
 * storage. From these it works out which analytics channels are available and which are active.
 * InitNew wires everything up: it loads both lists through the serializer, empties them on logout,
 * reloads them on re-login and writes them back each time the storage is about to save. A refresh
 * runs once after construction or reload, and again whenever the domination source list changes.
 * Each refresh queries every server through the supplied function and updates the available and
 * active collections in place under a lock, so observers see only single adds and removes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DominationAnalytics.ServerConnection;
using Domination.Net;

using vi;
using ВидеоКлиент;

namespace DominationAnalytics.Utils {
    internal class Configuration : IConfiguration, IDisposable {
        public ObservableCollection<IAnalyticsServerConnectionInfo> AnalyticsServers { get; }
        public ObservableCollection<AnalyticsSourceType> ActiveAnalyticsSources { get; }
        public ObservableCollection<AnalyticsSourceType> AvailableAnalyticsSources { get; }

        /// <summary>
        /// Supplied by the caller; it turns each stored connection info into a server description
        /// and is called once per server on every refresh.
        /// </summary>
        private readonly Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> _getServerFunc;
        /// <summary>
        /// Serializes the update step, because refreshes can overlap when started from the
        /// constructor, from Init and from each domination source change.
        /// </summary>
        private readonly object _updateLock = new object();

        public ObservableCollection<DominationSourceType> DominationSources { get; }

        /// <summary>
        /// Both services must be registered; if either is missing, this throws before any
        /// configuration is built.
        /// </summary>
        internal static IConfiguration InitNew(IServiceProvider serviceProvider, Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc) {
            var xmlStorage = serviceProvider.GetService(typeof(IXmlStorage)) as IXmlStorage;
            if (xmlStorage == null) {
                throw new Exception("IXmlStorage service couldn't be found");
            }

            var loginManager = serviceProvider.GetService(typeof(ILoginManager)) as ILoginManager;
            if (loginManager == null) {
                throw new Exception("ILoginManager service couldn't be found");
            }

            var serializer = new AnalyticsSourcesSerializer(xmlStorage);

            var config = new Configuration(serializer.DeserializeServers(), serializer.DeserializeSources(), getServerFunc);

            // Emptying DominationSources raises CollectionChanged, which starts a refresh on its
            // own.
            loginManager.OnLogout += () => {
                config.Clear();
            };

            // Reads the persisted lists from storage again instead of restoring what Clear
            // removed.
            loginManager.OnReLogin += () => {
                config.Init(serializer.DeserializeServers(), serializer.DeserializeSources());
            };

            // Reads the collections at save time, so edits made since loading are the ones
            // written.
            Action<IXmlStorage> beforeSave = storage => {
                serializer.SerializeServers(config.AnalyticsServers);
                serializer.SerializeSources(config.DominationSources);
            };

            xmlStorage.BeforeSave += beforeSave;

            // Detaches the save hook so the storage stops serializing this instance once it is
            // disposed.
            config.Disposed += (manager) => { 
                xmlStorage.BeforeSave -= beforeSave;
            };

            return config;
        }

        /// <summary>
        /// Servers and domination sources start as copies of the loaded lists. Available and active
        /// sources start empty and are filled by the first refresh, which runs on the thread pool
        /// so construction does not wait for the servers.
        /// </summary>
        private Configuration(IEnumerable<IAnalyticsServerConnectionInfo> analyticsServers, IEnumerable<DominationSourceType> domSources, Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc) {
            _getServerFunc = getServerFunc;
            AnalyticsServers = new ObservableCollection<IAnalyticsServerConnectionInfo>(analyticsServers);
            DominationSources = new ObservableCollection<DominationSourceType>(domSources);
            DominationSources.CollectionChanged += DominationSourcesOnCollectionChanged;
            ActiveAnalyticsSources = new ObservableCollection<AnalyticsSourceType>();
            AvailableAnalyticsSources = new ObservableCollection<AnalyticsSourceType>();

            Task.Run(async () => {
                await UpdateAnalyticSourcesAsync();
            });
        }

        private void Clear() {
            AnalyticsServers.Clear();
            DominationSources.Clear();
        }

        /// <summary>
        /// Each Add raises CollectionChanged, so loading n domination sources starts n refreshes on
        /// top of the one queued at the end.
        /// </summary>
        private void Init(List<IAnalyticsServerConnectionInfo> analyticsServers, IEnumerable<DominationSourceType> domSources) {
            foreach (IAnalyticsServerConnectionInfo analyticsServer in analyticsServers) {
                AnalyticsServers.Add(analyticsServer);
            }

            foreach (DominationSourceType source in domSources) {
                DominationSources.Add(source);
            }

            Task.Run(async () => {
                await UpdateAnalyticSourcesAsync();
            });
        }

        /// <summary>
        /// A null result means the fetch failed; the method then returns and leaves both
        /// collections as they were instead of emptying them.
        /// </summary>
        public async Task UpdateAnalyticSourcesAsync() {
            try {
                var fetched = await RetrieveAnalyticsSources().ConfigureAwait(false);
                if (fetched == null)
                    return;

                lock (_updateLock) {
                var availableList = fetched.ToList();
                // Example: available holds {A, B} and the fetch returns {B, C}; C is added, then A
                // is removed, leaving {B, C} with B untouched.
                foreach (var newSource in availableList.ToList()) {
                    if (!AvailableAnalyticsSources.Contains(newSource)) {
                        AvailableAnalyticsSources.Add(newSource);
                    }
                }

                foreach (var oldAvailableSource in AvailableAnalyticsSources.ToList()) {
                    if (!availableList.Contains(oldAvailableSource)) {
                        AvailableAnalyticsSources.Remove(oldAvailableSource);
                    }
                }

                // A domination source matches a channel when Host equals RealHost and Index equals
                // RealIndex. For example, Host h with Index 2 activates a channel with RealHost h
                // and RealIndex 2, and one domination source can activate several channels.
                var activeList = DominationSources.ToList()
                    .SelectMany(ds => AvailableAnalyticsSources.Where(s => ds.Host == s.RealHost && ds.Index == s.RealIndex))
                    .ToList();
                foreach (var newActiveSource in activeList) {
                    if (!ActiveAnalyticsSources.Contains(newActiveSource)) {
                        ActiveAnalyticsSources.Add(newActiveSource);
                    }
                }

                foreach (var oldActiveSource in ActiveAnalyticsSources.ToList()) {
                    if (!activeList.Contains(oldActiveSource)) {
                        ActiveAnalyticsSources.Remove(oldActiveSource);
                    }
                }
                }
            } catch (Exception e) {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// It is async void because it is an event handler; nothing awaits it, so exceptions are
        /// caught and logged here.
        /// </summary>
        private async void DominationSourcesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            try {
                await UpdateAnalyticSourcesAsync();
            } catch (Exception e) {
                Console.WriteLine(e);
            }
        }

        public event Action<Configuration> Disposed;

        /// <summary>
        /// Raises Disposed once; clearing the event afterwards makes any later Dispose call do
        /// nothing.
        /// </summary>
        public void Dispose() {
            if (Disposed != null) {
                Disposed(this);
            }
            Disposed = null;
        }

        /// <summary>
        /// Queries all servers at once, and if any query faults the whole result is null. Only
        /// online servers and enabled channels count. Each channel becomes a source keyed by its
        /// server's connection info and its index, plus its real host and real index.
        /// </summary>
        private async Task<IEnumerable<AnalyticsSourceType>> RetrieveAnalyticsSources() {
            return await Task.Run(async () => {
                try {
                    var descr = await Task.WhenAll(AnalyticsServers.Select(_getServerFunc)).ConfigureAwait(false);
                    return
                        descr
                        .Where(s => s.IsOnline)
                        .SelectMany(server =>
                                    server.AnalyticsChannels
                                        .Where(c => c.IsEnabled)
                                        .Select(channel => new AnalyticsSourceType {
                                            ConnectionInfo = channel.Server.ServerConnectionInfo,
                                            Index = channel.Index,
                                            RealHost = channel.RealHost,
                                            RealIndex = channel.RealIndex
                                        }))
                        .ToList();
                } catch (Exception e) {
                    Console.WriteLine(e);
                    return null;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same host and index matching rule as the active-source step in the refresh.
        /// </summary>
        private IEnumerable<AnalyticsSourceType> FindAvailableSources(DominationSourceType ds) {
            return from s in AvailableAnalyticsSources
                   where ds.Host == s.RealHost && ds.Index == s.RealIndex
                   select s;
        }
    }
}
