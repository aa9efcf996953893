/*
 * View model for one analytics server that loads the server description asynchronously and mirrors
 * its online state. The main constructor stores the connection info and fetch function, then
 * starts InitializeVm without awaiting it. Until the fetch completes, Name falls back to the
 * cached name and the channel list is empty. After the fetch and on each later online-status
 * change, it raises change notifications for IsServerOnline, Name and AnalyticsServerChannelInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NetVideo.Analytics.SDK;
using WpfCustomControlLibrary;

namespace DominationAnalytics.AnalyticsServer
{
    public class AnalyticsServerVm : NotifyObject, IEquatable<AnalyticsServerVm> 
    {
        public string ServerId { get; }
        public IAnalyticsServerConnectionInfo ServerConnectionInfo { get; }
        public bool IsServerOnline
        {
            get { return _isServerOnline; }
            private set { RaisePropertyChanged(ref _isServerOnline, value, nameof(IsServerOnline)); }
        }
        /// <summary>
        /// Offline servers show the name given at construction, or the default name when null was
        /// passed.
        /// </summary>
        public string Name => IsServerOnline ? _server.Name : _cacheName;
        public IEnumerable<IAnalyticsChannel> AnalyticsServerChannelInfo
        {
            get
            {
                if (!IsServerOnline) return Enumerable.Empty<IAnalyticsChannel>();
                var info = _server.AnalyticsChannels;
                return info;
            }
        }
        private readonly Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> _getServerFunc;
        private readonly string _cacheName;
        private IAnalyticsServerDescription _server;
        private bool _isServerOnline;
        /// <summary>
        /// Sets a fixed address and a fresh ServerId but no fetch function, so the server stays
        /// offline and Name returns null.
        /// </summary>
        public AnalyticsServerVm()
        {
            ServerConnectionInfo = new AnalyticsServerConnectionInfo("192.168.0.100", 5000, new ServerUser("admin", "admin"));
            ServerId = Guid.NewGuid().ToString("N");
        }
        public AnalyticsServerVm(IAnalyticsServerConnectionInfo connectionInfo, string name,
            Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc)
        {
            _cacheName = name ?? "Новый сервер";
            ServerConnectionInfo = connectionInfo;
            _getServerFunc = getServerFunc;
            InitializeVm();
        }

        private async void InitializeVm()
        {
            // ConfigureAwait(false) means the property notifications below may be raised off the
            // UI thread.
            _server = await _getServerFunc(ServerConnectionInfo).ConfigureAwait(false);
            IsServerOnline = _server.IsOnline;
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(AnalyticsServerChannelInfo));
            _server.ChangedOnlineStatus += (sender, args) =>
            {
                IsServerOnline = ((ServerOnlineStatusChangedEventArgs)args).IsOnline;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(AnalyticsServerChannelInfo));
            };
        }

        public bool Equals(AnalyticsServerVm other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The main constructor never sets ServerId, so two such instances have null ids and
            // are equal whenever host and port match.
            return string.Equals(this.ServerConnectionInfo.Host, other.ServerConnectionInfo.Host) && this.ServerConnectionInfo.Port == other.ServerConnectionInfo.Port && string.Equals(this.ServerId, other.ServerId);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == this.GetType() && Equals((AnalyticsServerVm)obj);
        }
    }
}
