/*
 * Exposes a host IP address and port stored as attributes of a Host element under a given XML
 * parent. LoadFromXML, which the constructor runs, finds or creates the element and both
 * attributes. The properties then read and write those attribute objects directly, so every change
 * goes into the owning document and is kept when that document is saved.
 */
using System;
using System.Xml;
using System.Net.NetworkInformation;
using Alrelin.AppFramework.Core.XML;

namespace Alrelin.AutoClient.Options
{
    /// <summary>
    /// Опция хоста (IP адрес и порт)
    /// </summary>
    public class HostOption : IXMLFormatable
    {
        private const string TEXT_HOST_NODE_NAME = "Host";
        private const string TEXT_HOST_IP_ATTR = "IP";
        private const string TEXT_HOST_PORT_ATTR = "Port";
	
        /// <summary>
        /// These hold live attribute references into the document and stay null until LoadFromXML
        /// runs.
        /// </summary>
        private XmlAttribute _ipAddress = null;
        private XmlAttribute _port = null;

        /// <summary>
        /// IP адрес
        /// </summary>
        public string IpAddress
        {
            get
            {
                string val = _ipAddress.Value;

                // An empty attribute reads as null, so an IP that was never set shows up as null
                // rather than "".
                return (val == String.Empty ? null : val);
            }
            set { _ipAddress.Value = value; }
        }

        /// <summary>
        /// Порт
        /// </summary>
        public ushort Port
        {
            get
            {
                string val = _port.Value;
                // Parse throws on empty, non-numeric or out-of-range text such as "70000"; each of
                // these cases yields 0.
                try
                {
                    return UInt16 .Parse(val);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            // Stores decimal text, for example 8080 becomes "8080", which the getter parses back.
            set { _port.Value = value.ToString(); }
        }
	
        /// <summary>
        /// Создаёт экземпляр опций хоста
        /// </summary>
        /// <param name="parent">Родительский узел</param>
        public HostOption(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable Members


        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            var node = XMLHelper.FindOrMakeNode(document, parent, TEXT_HOST_NODE_NAME);

            _ipAddress = XMLHelper.FindOrMakeAttribute(document, node, TEXT_HOST_IP_ATTR);
            _port = XMLHelper.FindOrMakeAttribute(document, node, TEXT_HOST_PORT_ATTR);
        }

        #endregion
    }
}
