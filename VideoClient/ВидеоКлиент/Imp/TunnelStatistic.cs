/*
 * Exposes the server's uplink tunnel settings as read-only properties with display names and a
 * fixed display order. Each getter reads the server setting again on every access, so nothing is
 * cached.
 */
using System.ComponentModel;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class TunnelStatistic
    {
        private readonly Сервер server;

        public TunnelStatistic(Сервер server)
        {
            this.server = server;
        }

        public override string ToString()
        {
            // An empty string, so the object's own text is blank.
            return string.Empty;
        }

        [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ВклВыклBoolConverter))]
        [DisplayName("Статус подключения")]
        [Порядок(1)]
        public bool? Connected
        {
            get
            {
                // 0 maps to false, 1 to true, and any other value to null; a missing setting
                // defaults to 0 and therefore reads as false.
                switch (server.получитьНастройкуInt("uplink.connected", 0))
                {
                    case 0:
                        return false;
                    case 1:
                        return true;
                    default:
                        return null;
                }
            } 
        }

        [DisplayName("IP адрес подключения")]
        [Порядок(2)]
        public string ConnectedIP
        {
            get { return server.получитьНастройку("uplink.connected_ip"); }
        }

        [DisplayName("Порт подключения")]
        [Порядок(3)]
        public int? ConnectedPort
        {
            get
            {
                int port = server.получитьНастройкуInt("uplink.connected_port", 0);
                // A port of 0, which is also the default for a missing setting, is returned as
                // null.
                return port == 0 ? default(int?) : port;
            } 
        }

        [DisplayName("Туннельных лицензий")]
        [Порядок(4)]
        public int Tunnels
        {
            get { return server.получитьНастройкуInt("tunnels"); }
        }
    }
}
