using System.ComponentModel;
using packetParser;
using vi;
using ВидеоКлиент.RightClickMenus.Menus;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// More rows of the server's grid that СерверConverter names: the clients connected to it, its
    /// proxy for the IP cameras and its tunnel port.
    /// </summary>
    public partial class Сервер
    {
        private НастройкиProxy proxy;

        /// <summary>
        /// The clients the server reports connected (the list ConnectedClientsDialog shows).
        /// </summary>
        [Category("Сеть")]
        [utils.Convertors.DisplayName("Подключённые клиенты")]
        [Editor(typeof(utils.Editors.ConnectedClientsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ServerObjectsCollection<ConnectedClientInfo> ConnectedClients
        {
            get { return соединение.Server.ClientsInfo; }
        }

        /// <summary>
        /// The proxy the server reaches its IP cameras through ("server.proxy_*").
        /// </summary>
        [Category("Сеть")]
        [utils.Convertors.DisplayName("Proxy-сервер")]
        [Editor(typeof(utils.Editors.ProxyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public НастройкиProxy Proxy
        {
            get { return proxy ?? (proxy = new НастройкиProxy(this)); }
        }

        /// <summary>
        /// The port of the tunnel ("server.uplink.port"), beside its address TunnelIP.
        /// </summary>
        [Category("Туннель")]
        [utils.Convertors.DisplayName("Порт туннеля")]
        public int TunnelPort
        {
            get { return получитьНастройкуInt("uplink.port"); }
            set { изменитьНастройку("uplink.port", value); }
        }
    }
}
