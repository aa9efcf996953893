/*
 * Maps the media part of the ONVIF schema onto plain classes that XmlSerializer reads from and
 * writes to device messages. A Profile holds one configuration of each kind, and each
 * configuration carries its token as an XML attribute so later requests can name it. The encoder
 * options classes describe what a device allows, and H264Options2 extends the base H.264 options
 * with a bitrate range. StreamSetup, Transport and MediaUri describe how a stream is carried and
 * where it is found. The analytics classes hold modules and rules as generic Config entries.
 */
using System.Xml.Serialization;
using ВидеоКлиент.Imp.Onvif;

namespace Onvif.Services
{
    /// <summary>A media profile: the configurations a stream is made from.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Profile
    {
        public string Name;
        public VideoSourceConfiguration VideoSourceConfiguration;
        public VideoEncoderConfiguration VideoEncoderConfiguration;
        public VideoAnalyticsConfiguration VideoAnalyticsConfiguration;
        public PTZConfiguration PTZConfiguration;
        /// <summary>
        /// Written as an XML attribute rather than a child element; it is the value that requests
        /// use to name this profile.
        /// </summary>
        [XmlAttribute] public string token;
        /// <summary>
        /// The @ lets the C# keyword fixed serve as a field name; the XML attribute is still called
        /// fixed.
        /// </summary>
        [XmlAttribute] public bool @fixed;
        /// <summary>
        /// XmlSerializer pairs this flag with fixed by its name. When it is false, the fixed
        /// attribute is left out on writing. After reading, it is true only if the device sent the
        /// attribute, because the bool alone cannot tell an absent attribute from false.
        /// </summary>
        [XmlIgnore] public bool fixedSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoSourceConfiguration : ConfigurationEntity
    {
        public string SourceToken;
        public IntRectangle Bounds;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class IntRectangle
    {
        /// <summary>
        /// All four values are attributes, so a rectangle is written as one element with no
        /// children, for example Bounds with x 0, y 0, width 1920 and height 1080.
        /// </summary>
        [XmlAttribute] public int x;
        [XmlAttribute] public int y;
        [XmlAttribute] public int width;
        [XmlAttribute] public int height;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoSource : DeviceEntity
    {
        public float Framerate;
        public VideoResolution Resolution;
    }

    /// <summary>Encoder settings; Encoding uses the client's VideoEncoding, whose names are the schema's values.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoEncoderConfiguration : ConfigurationEntity
    {
        public VideoEncoding Encoding;
        public VideoResolution Resolution;
        public float Quality;
        public VideoRateControl RateControl;
        public Mpeg4Configuration MPEG4;
        public H264Configuration H264;
        public MulticastConfiguration Multicast;
        /// <summary>
        /// The xs:duration text is kept as it is, such as PT60S. Nothing here parses it, so callers
        /// must build and read that form themselves.
        /// </summary>
        [XmlElement(DataType = "duration")] public string SessionTimeout;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoRateControl
    {
        public int FrameRateLimit;
        public int EncodingInterval;
        public int BitrateLimit;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Mpeg4Configuration
    {
        public int GovLength;
        public string Mpeg4Profile;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class H264Configuration
    {
        public int GovLength;
        public H264Profile H264Profile;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class MulticastConfiguration
    {
        public IPAddress Address;
        public int Port;
        public int TTL;
        public bool AutoStart;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class IPAddress
    {
        public IPType Type;
        /// <summary>
        /// DataType token marks the value as xs:token text; in C# it stays an ordinary string.
        /// </summary>
        [XmlElement(DataType = "token")] public string IPv4Address;
        [XmlElement(DataType = "token")] public string IPv6Address;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoEncoderConfigurationOptions
    {
        public IntRange QualityRange;
        public H264Options H264;
        /// <summary>
        /// Extension.H264 repeats the H.264 options with a bitrate range added, so bitrate limits
        /// are read from there and not from H264.
        /// </summary>
        public VideoEncoderOptionsExtension Extension;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class H264Options
    {
        /// <summary>
        /// XmlElement on an array makes each item its own sibling element named
        /// ResolutionsAvailable, with no wrapping list element. Three resolutions arrive as three
        /// such elements.
        /// </summary>
        [XmlElement("ResolutionsAvailable")] public VideoResolution[] ResolutionsAvailable;
        public IntRange GovLengthRange;
        public IntRange FrameRateRange;
        public IntRange EncodingIntervalRange;
        [XmlElement("H264ProfilesSupported")] public H264Profile[] H264ProfilesSupported;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoEncoderOptionsExtension
    {
        public H264Options2 H264;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class H264Options2 : H264Options
    {
        /// <summary>
        /// XmlSerializer handles the base class members first, so BitrateRange is read and written
        /// after H264ProfilesSupported.
        /// </summary>
        public IntRange BitrateRange;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class StreamSetup
    {
        public StreamType Stream;
        public Transport Transport;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum StreamType
    {
        /// <summary>
        /// The wire values contain a hyphen, which an identifier cannot, so XmlEnum maps RTPUnicast
        /// to the text RTP-Unicast and back.
        /// </summary>
        [XmlEnum("RTP-Unicast")] RTPUnicast,
        [XmlEnum("RTP-Multicast")] RTPMulticast,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Transport
    {
        public TransportProtocol Protocol;
        /// <summary>
        /// A transport can wrap another transport of the same type. A null Tunnel ends the chain
        /// and is left out of the XML.
        /// </summary>
        public Transport Tunnel;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum TransportProtocol
    {
        /// <summary>
        /// There is no XmlEnum here, so the member names are the text sent; renaming a member
        /// changes the XML.
        /// </summary>
        UDP,
        TCP,
        RTSP,
        HTTP,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class MediaUri
    {
        [XmlElement(DataType = "anyURI")] public string Uri;
        public bool InvalidAfterConnect;
        public bool InvalidAfterReboot;
        /// <summary>
        /// Like SessionTimeout, this holds raw xs:duration text.
        /// </summary>
        [XmlElement(DataType = "duration")] public string Timeout;
    }

    /// <summary>Analytics modules and rules bound to a profile.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoAnalyticsConfiguration : ConfigurationEntity
    {
        public AnalyticsEngineConfiguration AnalyticsEngineConfiguration;
        public RuleEngineConfiguration RuleEngineConfiguration;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class AnalyticsEngineConfiguration
    {
        /// <summary>
        /// Each module is a sibling AnalyticsModule element. Modules and rules share the generic
        /// Config shape and differ only by element name.
        /// </summary>
        [XmlElement("AnalyticsModule")] public Config[] AnalyticsModule;
        public AnyExtension Extension;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class RuleEngineConfiguration
    {
        [XmlElement("Rule")] public Config[] Rule;
        public AnyExtension Extension;
    }
}
