/*
 * Builds and owns the analytics plugin's object graph: the configuration, the analytics servers
 * manager, the Domination connections manager and the menu, context-menu and real-time event
 * components. Init creates them in dependency order and records each disposable in
 * _disposableObjects. Dispose releases them in that same order and empties the list. When the
 * login manager reports a re-login, the whole graph is torn down and built again against the same
 * service provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using commonUtils;
using ВидеоКлиент;
using DominationAnalytics.Utils;
namespace DominationAnalytics.PluginLogic
{
    public class PluginLogic : IDisposable
    {
        /// <summary>
        /// Items are disposed in insertion order; the connections manager receives this list itself
        /// rather than being added to it here.
        /// </summary>
        private readonly List<IDisposable> _disposableObjects = new List<IDisposable>();
        private AnalyticsServersManager _analyticsServersManager;
        private ILoginManager _loginManager;
        private IServiceProvider _serviceProvider;

        public void Init(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // The login manager is optional; without it, no re-login rebuild happens.
            serviceProvider.GetService(out _loginManager);
            if (_loginManager != null)
                _loginManager.OnReLogin += LoginManagerOnOnReLogin;

            var config = Configuration.InitNew(serviceProvider, AnalyticsServersManager.GetAnalyticsServerDescriptionAsync);
            _disposableObjects.Add(config);

            // Created after config because it takes config.UpdateAnalyticSourcesAsync as its
            // update callback.
            _analyticsServersManager = AnalyticsServersManager.InitNew(config, config.UpdateAnalyticSourcesAsync);
            _disposableObjects.Add(_analyticsServersManager);

            var analyticsConnectionsManager = DominationAnalyticsConnectionsManager.InitNew(new ReadOnlyObservableCollection<DominationSourceType>(config.DominationSources), serviceProvider, _disposableObjects);

            var contextMenuExtender = new ContextMenuExtender();
            var mainMenuExtender = new MainMenuExtender();
            // The context menu extender is created first because RtEventsLogic takes it in its
            // constructor.
            var rtEventsLogic = new RtEventsLogic(contextMenuExtender);

            contextMenuExtender.Init(serviceProvider);
            mainMenuExtender.Init(serviceProvider, config, AnalyticsServersManager.GetAnalyticsServerDescriptionAsync);
            rtEventsLogic.Init(serviceProvider, config,
                () => _analyticsServersManager.Servers,
                _analyticsServersManager.UpdateServersFilter,
                new vi.IVideoAnalyticsSource[] { _analyticsServersManager, analyticsConnectionsManager });

            _disposableObjects.Add(contextMenuExtender);
            _disposableObjects.Add(mainMenuExtender);
            _disposableObjects.Add(rtEventsLogic);
        }

        private void LoginManagerOnOnReLogin()
        {
            // Unsubscribing first matters because Init subscribes again; otherwise each re-login
            // would add another handler and rebuild more than once.
            _loginManager.OnReLogin -= LoginManagerOnOnReLogin;
            Dispose();
            Init(_serviceProvider);
        }

        public void Dispose()
        {
            foreach (var dis in _disposableObjects)
            {
                dis.Dispose();
            }
            // Clearing lets Init refill the list and makes a repeated Dispose do nothing.
            _disposableObjects.Clear();
        }
    }
}
