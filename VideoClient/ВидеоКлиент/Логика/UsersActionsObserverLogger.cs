using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Threading;
using UsersActionsObserver;
using ВидеоКлиент.Imp;
using vi;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Reports the user's actions to the users-actions observer (a WCF service, IUsersActionsObserver). The endpoint
    /// is the first client endpoint of UsersActionsObserver.config beside this assembly; after Login a keep-alive
    /// signal goes out every StartupSettings.KeepAliveSignalIntervalSeconds until Logout. An observer that is not
    /// there loses the report and the client goes on.
    /// </summary>
    public class UsersActionsObserverLogger : IUsersActionsLogger, IDisposable
    {
        public const string ConfigFileName = "UsersActionsObserver.config";

        private ChannelFactory<IUsersActionsObserver> factory;
        private readonly object sync = new object();
        private IUsersActionsObserver channel;
        private Timer keepAlive;
        private UserInfo user;

        public UsersActionsObserverLogger()
            : this(Path.Combine(Path.GetDirectoryName(typeof(UsersActionsObserverLogger).Assembly.Location), ConfigFileName))
        {
        }

        public UsersActionsObserverLogger(string configFile)
        {
            var config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);
            var endpoint = ServiceModelSectionGroup.GetSectionGroup(config).Client.Endpoints[0];
            Binding binding;
            if (endpoint.Binding == "netTcpBinding")
                binding = new NetTcpBinding(SecurityMode.None);
            else
                // basicHttpBinding's SOAP 1.1 over HTTP, a connection a report: under Mono a kept-alive connection to the
                // observer now and then leaves the receipt of a one-way report waiting until the send timeout.
                binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, System.Text.Encoding.UTF8),
                    new HttpTransportBindingElement { KeepAliveEnabled = false });
            // The reports are one-way: the user's action waits for the observer's receipt a few seconds at most.
            binding.SendTimeout = TimeSpan.FromSeconds(5);
            factory = new ChannelFactory<IUsersActionsObserver>(binding, new EndpointAddress(endpoint.Address));
        }

        private void Send(Action<IUsersActionsObserver> call)
        {
            lock (sync)
            {
                try
                {
                    if (channel == null)
                        channel = factory.CreateChannel();
                    call(channel);
                }
                catch (Exception ex) when (ex is CommunicationException || ex is System.Net.WebException || ex is TimeoutException || ex is ObjectDisposedException)
                {
                    // (Mono gives an HTTP error answer, such as another service's on the observer's port, as a WebException.)
                    // A faulted channel is dropped with its factory (Mono disposes the factory's inner channel factory
                    // with the channel); the next report opens new ones.
                    (channel as IClientChannel)?.Abort();
                    channel = null;
                    factory.Abort();
                    factory = new ChannelFactory<IUsersActionsObserver>(factory.Endpoint.Binding, factory.Endpoint.Address);
                }
            }
        }

        private static CamInfo Cam(IИсточникСигнала source)
        {
            return new CamInfo
            {
                Name = source.ToString(),
                Index = source.ПорядковыйНомер,
                Server = new ServerInfo { Name = Convert.ToString(source.Сервер), Host = Convert.ToString(source.Host) }
            };
        }

        private static SoundInfo Sound(IИсточникАудиоСигнала source)
        {
            var cam = Cam(source);
            return new SoundInfo { Name = cam.Name, Index = cam.Index, Server = cam.Server };
        }

        private static ViewInfo View(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams)
        {
            return new ViewInfo
            {
                Name = вид.ToString(),
                Realtime = вид.вРеальномВремени,
                Cams = (cams() ?? Enumerable.Empty<IИсточникВидеоСигнала>()).Select(Cam).ToArray()
            };
        }

        public void Login(string name)
        {
            user = new UserInfo { Name = name, Host = Environment.MachineName };
            var interval = StartupSettings.Instance.KeepAliveSignalIntervalSeconds;
            var u = user;
            Send(o => o.Login(u, interval));
            keepAlive?.Dispose();
            if (interval > 0)
                keepAlive = new Timer(_ => Send(o => o.KeepAliveSignal(u)), null, interval * 1000L, interval * 1000L);
        }

        public void Logout()
        {
            keepAlive?.Dispose();
            keepAlive = null;
            var u = user;
            Send(o => o.Logout(u));
        }

        public void AddCam(IИсточникВидеоСигнала cam)
        {
            var u = user;
            Send(o => o.AddCam(u, Cam(cam)));
        }

        public void RemoveCam(IИсточникВидеоСигнала cam)
        {
            var u = user;
            Send(o => o.RemoveCam(u, Cam(cam)));
        }

        public void AddSound(IИсточникАудиоСигнала sound)
        {
            var u = user;
            Send(o => o.AddSound(u, Sound(sound)));
        }

        public void RemoveSound(IИсточникАудиоСигнала sound)
        {
            var u = user;
            Send(o => o.RemoveSound(u, Sound(sound)));
        }

        public void OpenView(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams)
        {
            var u = user;
            Send(o => o.OpenView(u, View(вид, cams)));
        }

        public void CloseView(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams)
        {
            var u = user;
            Send(o => o.CloseView(u, View(вид, cams)));
        }

        /// <summary>
        /// direction is the player's step, -3..3, as PlayerDirection numbers it.
        /// </summary>
        public void PlayerStart(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams, DateTime startTime, int direction)
        {
            var u = user;
            Send(o => o.PlayerStart(u, View(вид, cams), startTime, (PlayerDirection)direction));
        }

        public void PlayerStop(ВидType вид, Func<IEnumerable<IИсточникВидеоСигнала>> cams, DateTime stopTime)
        {
            var u = user;
            Send(o => o.PlayerStop(u, View(вид, cams), stopTime));
        }

        public void PlayerExport(IEnumerable<IИсточникВидеоСигнала> cams, IEnumerable<IИсточникАудиоСигнала> sounds,
            DateTime begin, DateTime end, IEnumerable<Domination.Net.PathString> destinations)
        {
            var u = user;
            Send(o => o.PlayerExport(u, cams.Select(Cam).ToArray(), sounds.Select(Sound).ToArray(), begin, end,
                destinations.Select(d => d.ToString()).ToArray()));
        }

        public void Dispose()
        {
            keepAlive?.Dispose();
            keepAlive = null;
            lock (sync)
            {
                if (channel != null)
                    ((IClientChannel)channel).Abort();
                channel = null;
                factory.Abort();
            }
        }
    }
}
