/*
 * Runs network discovery of analytics servers, lists those not yet configured, and lets the user
 * add one to the configuration with the entered credentials. The constructor captures the current
 * synchronization context and then starts a search at once, so it must be created on the UI
 * thread. Discovery callbacks are posted onto that captured context before they touch
 * FoundedServers. Adding a server writes a new connection entry to
 * IConfiguration.AnalyticsServers, then clears local state and raises CloseViewModelEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DominationAnalytics.Utils;
using NetVideo.Analytics.SDK;
using vi;
using WpfCustomControlLibrary;

namespace DominationAnalytics.AnalyticsServer.ViewModels
{
    internal class FindAnalyticsServerVm : NotifyObject
    {
        private readonly ILogSystem _logSystem;
        private readonly IConfiguration _config;
        private string _login;
        private string _password;
        private AnalyticsServerVm _server;
        private ObservableCollection<AnalyticsServerVm> _fservers;
        private bool _isSearching;
        private readonly Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> _getServerFunc;
        /// <summary>
        /// Task factory bound to the synchronization context the view model was built on. Discovery
        /// results are run through it.
        /// </summary>
        private readonly TaskFactory _dispatcher;

        public event EventHandler CloseViewModelEvent;

        public string Login
        {
            get { return _login; }
            set { RaisePropertyChanged(ref _login, value); }
        }

        public string Password
        {
            get { return _password; }
            set { RaisePropertyChanged(ref _password, value); }
        }

        public RelayCommand FindAnalyticsServersCommand { get; }
        public RelayCommand AddAnalyticsServersCommand { get; }

        public bool IsSearching
        {
            get { return _isSearching; }
            set { RaisePropertyChanged(ref _isSearching, value); }
        }

        public ObservableCollection<AnalyticsServerVm> FoundedServers
        {
            get { return _fservers; }
            set { RaisePropertyChanged(ref _fservers, value); }
        }

        public AnalyticsServerVm SelectedServer
        {
            get { return _server; }
            set
            {
                RaisePropertyChanged(ref _server, value);
                // IsNotSelectedServer is computed from SelectedServer, so its change is raised by
                // hand here.
                OnPropertyChanged("IsNotSelectedServer");
            }
        }

        public bool IsNotSelectedServer
        {
            get { return SelectedServer == null; }
        }

        public FindAnalyticsServerVm(IConfiguration config, Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc, ILogSystem logSystem)
        {
            _logSystem = logSystem;
            _config = config;
            _getServerFunc = getServerFunc;

            Login = "admin";
            Password = "admin";
            FoundedServers = new ObservableCollection<AnalyticsServerVm>();
            FindAnalyticsServersCommand = new RelayCommand(FindAnalyticsServers);
            AddAnalyticsServersCommand = new RelayCommand(AddAnalyticsServer);
            IsSearching = false;
            SelectedServer = null;

            // Must be set before FindAnalyticsServers below, because discovery results are posted
            // through this factory.
            _dispatcher = new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext());

            FindAnalyticsServers();
        }

        private async void FindAnalyticsServers()
        {
            SelectedServer = null;
            // Clearing first lets the command run a new search without results left over from an
            // earlier one.
            FoundedServers.Clear();

            IsSearching = true;
            try
            {
                var tokenSource = new CancellationTokenSource();
                // The search is cancelled after 10000 ms, that is, ten seconds.
                tokenSource.CancelAfter(10000);

                // ConfigureAwait(false) means code after the await, including the finally block,
                // may run off the UI thread.
                await new ServerDiscovery().FindDominationAnalyticsServersAsync(AddServer, tokenSource.Token).ConfigureAwait(false);
            }
            catch (SocketException)
            {
                //ignored
            }
            catch (Exception exc)
            {
                // Other failures are logged as error events rather than rethrown, because an
                // exception that escapes an async void method cannot be caught by its caller.
                _logSystem.log_добавитьСобытие(new Событие(exc.Message, ТипСобытияEnum.Ошибка, null, null));
            }
            finally
            {
                IsSearching = false;
            }
        }

        private void AddServer(DiscoveredServerInfo server)
        {
            _dispatcher.StartNew(() =>
            {
                // Credentials are left empty here. The user's Login and Password are applied only
                // when the server is added.
                var connectionInfo = new AnalyticsServerConnectionInfo(server.ServerUri.Host, server.ServerUri.Port, new ServerUser("", ""));

                // A discovered server whose host and port pair already appears in the
                // configuration is not listed.
                if (_config.AnalyticsServers
                    .Any(candidate => candidate.Host == connectionInfo.Host && candidate.Port == connectionInfo.Port))
                {
                    return;
                }

                // Skips a repeat reply for a host and port already found in this search.
                if (FoundedServers
                    .Select(s => s.ServerConnectionInfo)
                    .Any(candidate => candidate.Host == connectionInfo.Host && candidate.Port == connectionInfo.Port))
                {
                    return;
                }

                // Keeps the name reported by discovery, for display.
                var analyticsServerVm = new AnalyticsServerVm(connectionInfo, server.Name, _getServerFunc);
                FoundedServers.Add(analyticsServerVm);
            });
        }

        private void AddAnalyticsServer()
        {
            try
            {
                if (SelectedServer == null)
                {
                    return;
                }

                // Builds a new entry from the chosen host and port with the current Login and
                // Password, instead of reusing the discovered entry that has empty credentials.
                var info = new AnalyticsServerConnectionInfo(SelectedServer.ServerConnectionInfo.Host,
                    SelectedServer.ServerConnectionInfo.Port,
                    new ServerUser(Login, Password));

                _config.AnalyticsServers.Add(info);
                CloseViewModel();
            }
            catch (Exception exc)
            {
                _logSystem.log_добавитьСобытие(new Событие(exc.Message, ТипСобытияEnum.Ошибка, null, null));
            }
        }

        private void CloseViewModel()
        {
            // Resets the list and selection before telling the owner to close.
            FoundedServers.Clear();
            SelectedServer = null;

            CloseViewModelEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
