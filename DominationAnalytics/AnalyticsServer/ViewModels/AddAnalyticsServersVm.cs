/*
 * Backs a dialog that either adds a new analytics server entry to the configuration or replaces an
 * existing one. The constructor picks the mode from whether an existing server view model is
 * passed, and copies its host, port and credentials into bindable properties. Each command builds
 * a new connection info from those properties, updates _config.AnalyticsServers, and then raises
 * CloseViewModelEvent. A failure leaves the dialog open.
 */
using System;
using System.Windows;
using DominationAnalytics.Utils;
using NetVideo.Analytics.SDK;
using vi;
using vi.Annotations;
using WpfCustomControlLibrary;


namespace DominationAnalytics.AnalyticsServer.ViewModels
{
    public class AddAnalyticsServersVm : NotifyObject
    {
        private readonly IConfiguration _config;
        private readonly ILogSystem _logSystem;

        /// <summary>
        /// Set only in edit mode. Its connection info is the entry that the edit command removes
        /// from the configuration.
        /// </summary>
        private readonly AnalyticsServerVm _prevServerVm;

        private bool _isEditModeViewModel;

        private string _host;

        private int _port;

        private string _userName;

        private string _userPassword;

        /// <summary>
        /// Raised only after a successful add or edit, never when the command throws.
        /// </summary>
        public event EventHandler CloseViewModelEvent;

        #region Свойства

        public bool IsEditModeViewModel
        {
            get { return _isEditModeViewModel; }
            private set { RaisePropertyChanged(ref _isEditModeViewModel, value); }
        }

        public RelayCommand AddAnalyticsServerCommand { get; }

        /// <summary>
        /// Stays null in add mode, because it is created only when an existing server is passed in.
        /// </summary>
        public RelayCommand EditAnalyticsServerCommand { get; }


        public string Host
        {
            get { return _host; }
            set { RaisePropertyChanged(ref _host, value); }
        }

        public int Port
        {
            get { return _port; }
            set { RaisePropertyChanged(ref _port, value); }
        }

        public string UserName
        {
            get { return _userName; }
            set { RaisePropertyChanged(ref _userName, value); }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set { RaisePropertyChanged(ref _userPassword, value); }
        }

        #endregion Свойства


        public AddAnalyticsServersVm(IConfiguration config, [CanBeNullAttribute] AnalyticsServerVm serverModel,
            ILogSystem logSystem)
        {
            _logSystem = logSystem;
            _config = config;


            AddAnalyticsServerCommand = new RelayCommand(AddAnalyticsServer);
            AnalyticsServerVm serverVm;
            // A null serverModel means add mode, and a fresh AnalyticsServerVm supplies the
            // initial field values.
            if (serverModel != null)
            {
                IsEditModeViewModel = true;
                EditAnalyticsServerCommand = new RelayCommand(EditAnalyticsServer);
                _prevServerVm = serverModel;
                serverVm = serverModel;
            }
            else
            {
                IsEditModeViewModel = false;
                serverVm = new AnalyticsServerVm();
            }

            // The values are copied into this view model's fields, so editing the properties
            // leaves the original server untouched until a command runs.
            Host = serverVm.ServerConnectionInfo.Host;
            Port = serverVm.ServerConnectionInfo.Port;
            UserName = serverVm.ServerConnectionInfo.UserCredentials.UserName;
            UserPassword = serverVm.ServerConnectionInfo.UserCredentials.UserPassword;
        }

        private void AddAnalyticsServer()
        {
            try
            {
                var serverModel = new AnalyticsServerConnectionInfo(Host, Port, new ServerUser(UserName, UserPassword));

                _config.AnalyticsServers.Add(serverModel);

                CloseViewModel();
            }
            catch (Exception e)
            {
                // The error is shown to the user and CloseViewModel is skipped, so the input can
                // be corrected and submitted again.
                MessageBox.Show(e.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void EditAnalyticsServer()
        {
            try
            {
                var serverModel = new AnalyticsServerConnectionInfo(Host, Port, new ServerUser(UserName, UserPassword));
                // The old entry is removed before the new one is added, so an edit replaces the
                // entry instead of keeping both.
                _config.AnalyticsServers.Remove(_prevServerVm.ServerConnectionInfo);
                _config.AnalyticsServers.Add(serverModel);
                CloseViewModel();
            }
            catch (Exception e)
            {
                // Unlike the add path, a failure here is only written to the log system, and the
                // dialog stays open.
                _logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.Error, (МаркерИсточника)null, null));
            }
        }

        private void CloseViewModel()
        {
            // The null-conditional call makes closing a no-op when nothing is subscribed.
            CloseViewModelEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
