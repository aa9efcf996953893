using System.Xml.Serialization;

namespace Onvif
{
    /// <summary>
    /// Body of a WS-Discovery ProbeMatches reply: one ProbeMatch per device service that answered.
    /// </summary>
    public class ProbeResponse
    {
        [XmlElement("ProbeMatch")]
        public ProbeMatchType[] ProbeMatch;
    }

    [XmlType(Namespace = HTTPOnvifCommandsPreparer.DiscoveryNamespace)]
    public class ProbeMatchType
    {
        public string Types;
        public ScopesType Scopes;
        public string XAddrs;
        public uint MetadataVersion;
    }

    /// <summary>Space separated scope URIs, e.g. onvif://www.onvif.org/name/Camera1.</summary>
    [XmlType(Namespace = HTTPOnvifCommandsPreparer.DiscoveryNamespace)]
    public class ScopesType
    {
        [XmlText]
        public string[] Text;

        [XmlAttribute(DataType = "anyURI")]
        public string MatchBy;
    }
}
