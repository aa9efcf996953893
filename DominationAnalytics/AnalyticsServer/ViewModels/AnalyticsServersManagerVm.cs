/*
 * Shows the configured analytics server connections as a list of server view models and turns user
 * commands into changes to that configuration or into events for the hosting view. The Servers
 * list is rebuilt from the configuration on every read, so a removal appears only after the change
 * notification that RemoveServer raises. The find, add and edit commands do no work of their own.
 * They raise ServerFoundEvent, ServerAddedEvent or ServerEditedEvent, and a subscriber must open
 * the matching dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DominationAnalytics.Utils;
using WpfCustomControlLibrary;

namespace DominationAnalytics.AnalyticsServer.ViewModels
{
    public class AnalyticsServersManagerVm : NotifyObject
    {
        private readonly IConfiguration _config;
        private AnalyticsServerVm _selectedServer;
        private readonly Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> _getServerFunc;

        /// <summary>
        /// Each read builds new AnalyticsServerVm objects, with a null name, from the current
        /// configuration entries, so objects from an earlier read are not reused.
        /// </summary>
        public List<AnalyticsServerVm> Servers => _config.AnalyticsServers
            .Select(connectionInfo => new AnalyticsServerVm(connectionInfo, null, _getServerFunc))
            .ToList();

        public AnalyticsServerVm SelectedServer
        {
            get { return _selectedServer; }
            set { RaisePropertyChanged(ref _selectedServer, value); }
        }

        public RelayCommand<AnalyticsServerVm> DeleteServerCommand { get; }

        public RelayCommand<AnalyticsServerVm> EditServerAnalyticsCommand { get; }

        public RelayCommand FindServerAnalyticsCommand { get; }
        public RelayCommand AddServerAnalyticsCommand { get; }

        public AnalyticsServersManagerVm(IConfiguration config, Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc)
        {
            _getServerFunc = getServerFunc;
            _config = config;

            FindServerAnalyticsCommand = new RelayCommand(AddFindServer);
            AddServerAnalyticsCommand = new RelayCommand(AddServer);
            DeleteServerCommand = new RelayCommand<AnalyticsServerVm>(RemoveServer);
            EditServerAnalyticsCommand = new RelayCommand<AnalyticsServerVm>(EditServer);
        }

        private void EditServer(AnalyticsServerVm analyticsServerVm)
        {
            // Sets the field directly, so no SelectedServer change notification is raised.
            // Handlers of ServerEditedEvent read SelectedServer to learn which server to edit.
            _selectedServer = analyticsServerVm;

            ServerEditedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void RemoveServer(AnalyticsServerVm server)
        {
            // The view model carries the connection-info object taken from the configuration, and
            // that entry is removed. The Servers notification then makes bindings read a rebuilt
            // list.
            _config.AnalyticsServers.Remove(server.ServerConnectionInfo);
            OnPropertyChanged("Servers");
        }

        public event EventHandler ServerFoundEvent;
        public event EventHandler ServerEditedEvent;
        public event EventHandler ServerAddedEvent;

        private void AddFindServer()
        {
            ServerFoundEvent?.Invoke(this, EventArgs.Empty);
        }

        private void AddServer()
        {
            ServerAddedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
