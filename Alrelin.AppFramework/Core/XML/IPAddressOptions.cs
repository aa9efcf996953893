/*
 * Wraps an IP attribute and a port attribute of one XML element and exposes them as typed,
 * validated values; the attributes are created when absent. The getters parse the attribute text
 * on every read and return null or 0 instead of throwing. EndPoint combines both values and throws
 * when either one is unusable. The setters write text straight into the held XmlAttribute objects.
 */
using System;
using System.Xml;
using System.Net;

namespace Alrelin.AppFramework.Core.XML
{
    /// <summary>
    /// Класс для XML-парсинга настроек IP-адреса и порта
    /// </summary>
    public class IPAddressOptions : IXMLFormatable
    {
        private const string TEXT_ATTR_IP = "IP";
        private const string TEXT_ATTR_PORT = "port";
        private XmlAttribute _IPAttr;
        private XmlAttribute _portAttr;
        private const char IPAddrDelimiter = '.';
        private const int INT_IP_ADD_LENGHT = 4;

        /// <summary>
        /// Проверка на корректность строки
        /// </summary>
        public static bool StringIsCorrectIPAddr(string ip)
        {
            try
            {
                // Requiring exactly four dot-separated parts rejects short forms such as "10.1"
                // that IPAddress.Parse would accept; a null ip throws here, lands in the catch and
                // returns false.
                if (ip.Split(IPAddrDelimiter).Length != INT_IP_ADD_LENGHT)
                    return false;
                IPAddress.Parse(ip);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #region Public Properties

        /// <summary>
        /// IP-адрес
        /// </summary>
        public string IP
        {
            get
            {
                string _ip = _IPAttr.Value;
                if (!StringIsCorrectIPAddr(_ip))
                    return null;
                return _ip;
            }
            set
            {
                _IPAttr.Value = value;
            }
        }

        /// <summary>
        /// Порт
        /// </summary>
        public ushort Port
        {
            get
            {
                try
                {
                    // Empty, null, non-numeric text or a number outside 0..65535 all read as 0,
                    // which Correct treats as unset.
                    return ushort.Parse(_portAttr.Value);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                _portAttr.Value = value.ToString();
            }
        }

        /// <summary>
        /// Записаны ли в данном объекте корректные значения IP-адреса и порта
        /// </summary>
        public bool Correct
        {
            get
            {
                // Port 0 counts as not configured, so an options object holding port 0 is never
                // Correct.
                return IP != null && Port != 0;
            }
        }

        /// <summary>
        /// Точка подключения
        /// </summary>
        /// <exception cref="System.Exception">Err: 
        /// Если IPAddressOptions.Correct == false
        /// </exception>
        public IPEndPoint EndPoint
        {
            get
            {
                if (!Correct)
                    throw new Exception("Не задана корректная конечная точка подключенияы");
                // Correct has already checked IP through StringIsCorrectIPAddr, so Parse gets text
                // that passed that check.
                return new IPEndPoint(IPAddress.Parse(IP), (int) Port);
            }
        }

        #endregion

        #region ctr and load

        public IPAddressOptions(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            // The attributes are located, or created, on parent by name, and the getters read
            // whatever text they hold at the time of each call.
            _IPAttr = XMLHelper.FindOrMakeAttribute(document, parent, TEXT_ATTR_IP);
            _portAttr = XMLHelper.FindOrMakeAttribute(document, parent, TEXT_ATTR_PORT);
        }

        #endregion
    }
}
