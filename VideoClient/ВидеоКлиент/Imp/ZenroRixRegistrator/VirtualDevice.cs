using System;
using System.Threading.Tasks;
using ВидеоКлиент.Imp.PassThroughTheServer;

namespace ВидеоКлиент.Imp.ZenroRixRegistrator
{
    /// <summary>
    /// Local loopback endpoint whose incoming raw requests are forwarded through the server to the
    /// real camera.
    /// </summary>
    class VirtualDevice
    {
        private readonly PassThroughTheServerInteractionManager _passThroughTheServerInteractionManager;
        private readonly int _camNo;
        protected static readonly NLog.Logger Nlog = NLog.LogManager.GetCurrentClassLogger();
        public bool Started { get; private set; }
        public event Action<int?> Closed;
        private readonly ITCPListener _asynchronousSocketListener = new AsyncTCPServer();

        public VirtualDevice(Uri uri, PassThroughTheServerInteractionManager passThrough, int camNo)
        {
            _camNo = camNo;
            RealDeviceUrl = uri;
            _passThroughTheServerInteractionManager = passThrough ;
            _asynchronousSocketListener.GetResponseFromServer += SendRequestToServerAndGetResponse;
        }

        //Изменяет в конфигурации порт устройства, с которым будет устанавливаться соединение
        public void ChangeRealDevicePort(int port)
        {
            // Out-of-range ports are ignored silently, keeping the current address.
            if (port < 1 || port > 65535) return;
            // Only host and port are kept; any path or scheme from the earlier address is dropped.
            RealDeviceUrl = new Uri("http://" + RealDeviceUrl.Host + ":" + port);
        }
        //IP-адрес и порт устройства, с которым будет осуществлять соединение приложение через шлюз
        public Uri RealDeviceUrl { get; set; }
        //IP-адрес и порт устройства, с которым будет осуществлять соединение приложение через сервер
        public Uri VirtualDeviceUrl { get; private set; }
        public void Start()
        {
            if (Started)
                return;
           
            // Binding port 0 lets the OS pick a free port; it is released before reuse, so another
            // process could take it in between.
            var availableVirtualDevicePort = GetAvailablePort();
            VirtualDeviceUrl = new Uri("http://127.0.0.1:" + availableVirtualDevicePort);


            Nlog.Trace("   TCP Listening   Start");
            _asynchronousSocketListener.Start(availableVirtualDevicePort);
            Nlog.Trace("   AsynchronousSocketListener Started");

            Started = true;
        }

        private static int GetAvailablePort()
        {
            System.Net.Sockets.TcpListener l = null;
            try
            {
                l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                l.Start();
                return ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            }
            finally
            {
                l?.Stop();
            }
        }
        public void Stop()
        {
            // Started is cleared before the background close begins, so a repeated Stop returns
            // early and a later Start can restart the listener.
            if (!Started) return;
            Started = false;

            Nlog.Trace("   TCP Listening Stop");
            _asynchronousSocketListener.Stop();

            Nlog.Trace("   Server Onvif2 Dispose");

            TaskEx.Run(() =>
            {
                _passThroughTheServerInteractionManager.CloseConnection(RealDeviceUrl);
                Nlog.Trace("   Закрыто соединение pass through the server interaction manager");
                Closed?.Invoke(null);
            });
        }
        //Метод отсылает запрос на сервер и получает ответ от устройства
        private byte[] SendRequestToServerAndGetResponse(byte[] data)
        {
            if (_passThroughTheServerInteractionManager == null)
            {
                return new byte[0];
            }
            // Blocks the listener's callback thread until the server returns the device's reply.
            return _passThroughTheServerInteractionManager.RequestThroughTheServerAsync(RealDeviceUrl, data, _camNo)
                                                          .Result;
        }
    }
}
