/*
 * Tracks IP cameras on every server the servers manager knows and hands them to a subclass through
 * two hooks. Init attaches to the manager's server-added event and to each server's Подключён and
 * Отключён events, then handles the servers in Подключённые right away. When a server connects,
 * each IP camera is either passed straight to OnConnect or, if the server version reports
 * IsVideoAnalyticsForestallingSupported, watched for parameter changes that are forwarded to
 * OnParamChanged. A disconnect from such a server detaches those watchers.
 */
using System;
using System.Linq;
using vi;
using ВидеоКлиент.Imp;

namespace DominationAnalytics.PluginLogic
{
    abstract class CamsObserver
    {
        protected ILogSystem logSystem { get; private set; }
        private IServersManager serversManager;

        /// <summary>
        /// Both services must resolve. If either is null, Init returns with no handlers attached,
        /// so neither hook is ever called. Servers listed in Подключённые are processed at once
        /// instead of waiting for a Подключён event.
        /// </summary>
        public void Init(IServiceProvider serviceProvider)
        {
            serversManager = (IServersManager)serviceProvider.GetService(typeof(IServersManager));
            logSystem = (ILogSystem)serviceProvider.GetService(typeof(ILogSystem));
            if (serversManager == null || logSystem == null)
                return;

            serversManager.ПодключениеСервера += ServersManagerOnПодключениеСервера;
            foreach (IСерверВДиспетчере server in serversManager.Servers)
                ServersManagerOnПодключениеСервера(server);
            foreach (IСерверВДиспетчере server in serversManager.Подключённые)
                СерверВДиспетчереOnПодключён(server);
        }

        private void ServersManagerOnПодключениеСервера(IСерверВДиспетчере серверВДиспетчере)
        {
            серверВДиспетчере.Подключён += СерверВДиспетчереOnПодключён;
            серверВДиспетчере.Отключён += СерверВДиспетчереOnОтключён;
        }


        private void СерверВДиспетчереOnОтключён(IСерверВДиспетчере сервер)
        {
            var server = сервер as Сервер;
            // Only servers whose version has the flag got ParameterChanged handlers on connect, so
            // other servers have nothing to detach.
            if (server == null || !server.Версия.IsVideoAnalyticsForestallingSupported)
                return;

            var cams = server.Видеоустройства;
            using (ReadLock.Lock(cams.SyncRoot))
            {
                foreach (IPКамера ipCamera in cams.OfType<IPКамера>())
                    ipCamera.ParameterChanged -= CamOnParameterChanged;
            }
        }

        private void СерверВДиспетчереOnПодключён(IСерверВДиспетчере сервер)
        {
            var server = сервер as Сервер;
            if (server == null)
                return;

            var enabledForestalling = server.Версия.IsVideoAnalyticsForestallingSupported;
            var cams = server.Видеоустройства;
            using (var lk = ReadLock.Lock(cams.SyncRoot))
            {
                foreach (IPКамера ipCamera in cams.OfType<IPКамера>())
                {
                    // The choice is made per server. With the flag, cameras get no OnConnect call
                    // here and reach the subclass only through parameter changes. Without it,
                    // OnConnect runs once per camera on each connect.
                    if (enabledForestalling)
                    {
                        ipCamera.ParameterChanged += CamOnParameterChanged;
                    }
                    else
                    {
                        OnConnect(ipCamera);
                    }
                }
            }
        }

        private void CamOnParameterChanged(IParamsStorage paramsStorage, string paramName, string value)
        {
            // Handlers are attached only to IPКамера instances, but the sender is typed as params
            // storage, so any other sender is ignored.
            var camera = paramsStorage as IPКамера;
            if (camera == null)
                return;
            OnParamChanged(paramName, camera);
        }

        /// <summary>
        /// Detaches the manager handler attached in Init. If Init found no manager, nothing
        /// happens.
        /// </summary>
        public void Dispose()
        {
            if (serversManager != null)
                serversManager.ПодключениеСервера -= ServersManagerOnПодключениеСервера;
        }

        protected abstract void OnConnect(IPКамера cam);
        protected abstract void OnParamChanged(string paramName, IPКамера cam);
    }
}
