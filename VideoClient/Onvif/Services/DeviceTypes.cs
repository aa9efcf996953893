/*
 * Declares the XML data shapes the device messages read and write: clock and time zone,
 * capabilities and service addresses, network interfaces and protocols, and relay and digital
 * input settings. XmlSerializer maps each public field to a child element of the same name unless
 * an attribute says otherwise. Enums are written as their member names. Types with a Specified
 * companion field write the optional value only while that switch is true.
 */
using System.Xml.Serialization;

namespace Onvif.Services
{
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class SystemDateTime
    {
        public SetDateTimeType DateTimeType;
        public bool DaylightSavings;
        public OnvifTimeZone TimeZone;
        /// <summary>
        /// UTC and local time arrive as separate DateTime elements. Either field stays null when
        /// the device omits that element.
        /// </summary>
        public OnvifDateTime UTCDateTime;
        public OnvifDateTime LocalDateTime;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum SetDateTimeType
    {
        /// <summary>
        /// Member names are the wire text, so renaming Manual or NTP breaks reading and writing
        /// DateTimeType.
        /// </summary>
        Manual,
        NTP,
    }

    /// <summary>The schema's TimeZone (POSIX TZ string).</summary>
    [XmlType("TimeZone", Namespace = OnvifNamespaces.Schema)]
    public class OnvifTimeZone
    {
        public string TZ;
    }

    /// <summary>The schema's DateTime: a date and a time of day as separate elements.</summary>
    [XmlType("DateTime", Namespace = OnvifNamespaces.Schema)]
    public class OnvifDateTime
    {
        /// <summary>
        /// Date and Time are separate objects. Building a System.DateTime means combining Year,
        /// Month and Day with Hour, Minute and Second, and either part can be null.
        /// </summary>
        public Date Date;
        public Time Time;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Date
    {
        public int Year;
        public int Month;
        public int Day;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Time
    {
        public int Hour;
        public int Minute;
        public int Second;
    }

    /// <summary>Service addresses the device reports; a null part means the service is absent.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Capabilities
    {
        public AnalyticsCapabilities Analytics;
        public DeviceCapabilities Device;
        public EventCapabilities Events;
        public ImagingCapabilities Imaging;
        public MediaCapabilities Media;
        public PTZCapabilities PTZ;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class AnalyticsCapabilities
    {
        /// <summary>
        /// The analytics service's address, kept as a plain string.
        /// </summary>
        [XmlElement(DataType = "anyURI")] public string XAddr;
        public bool RuleSupport;
        public bool AnalyticsModuleSupport;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class DeviceCapabilities
    {
        [XmlElement(DataType = "anyURI")] public string XAddr;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class EventCapabilities
    {
        [XmlElement(DataType = "anyURI")] public string XAddr;
        /// <summary>
        /// These booleans have no Specified fields: they are always written, and they read as false
        /// when absent.
        /// </summary>
        public bool WSSubscriptionPolicySupport;
        public bool WSPullPointSupport;
        public bool WSPausableSubscriptionManagerInterfaceSupport;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ImagingCapabilities
    {
        [XmlElement(DataType = "anyURI")] public string XAddr;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class MediaCapabilities
    {
        [XmlElement(DataType = "anyURI")] public string XAddr;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZCapabilities
    {
        [XmlElement(DataType = "anyURI")] public string XAddr;
    }

    /// <summary>One service of GetServices: its namespace, address and version.</summary>
    [XmlType(Namespace = OnvifNamespaces.Device)]
    public class Service
    {
        /// <summary>
        /// Namespace is the service's namespace URI, which is how callers pick an entry out of the
        /// GetServices list. XAddr is where that service is reached.
        /// </summary>
        [XmlElement(DataType = "anyURI")] public string Namespace;
        [XmlElement(DataType = "anyURI")] public string XAddr;
        public OnvifVersion Version;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class OnvifVersion
    {
        public int Major;
        public int Minor;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class NetworkInterface : DeviceEntity
    {
        public bool Enabled;
        public IPv4NetworkInterface IPv4;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class IPv4NetworkInterface
    {
        public bool Enabled;
        public IPv4Configuration Config;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class IPv4Configuration
    {
        [XmlElement("Manual")] public PrefixedIPv4Address[] Manual;
        public PrefixedIPv4Address LinkLocal;
        public PrefixedIPv4Address FromDHCP;
        public bool DHCP;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PrefixedIPv4Address
    {
        public string Address;
        public int PrefixLength;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class NetworkInterfaceSetConfiguration
    {
        public IPv4NetworkInterfaceSetConfiguration IPv4;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class IPv4NetworkInterfaceSetConfiguration
    {
        [XmlElement("Manual")] public PrefixedIPv4Address[] Manual;
        /// <summary>
        /// DHCP is written only while DHCPSpecified is true. A request can therefore change the
        /// Manual addresses without sending any DHCP setting.
        /// </summary>
        public bool DHCP;
        [XmlIgnore] public bool DHCPSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum NetworkProtocolType
    {
        HTTP,
        HTTPS,
        RTSP,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class NetworkProtocol
    {
        public NetworkProtocolType Name;
        public bool Enabled;
        /// <summary>
        /// Each port is its own Port element, so one protocol can list several ports.
        /// </summary>
        [XmlElement("Port")] public int[] Port;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum RelayMode
    {
        Monostable,
        Bistable,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum RelayIdleState
    {
        /// <summary>
        /// The lowercase member names are the wire text; renaming them changes what is sent and
        /// what can be read.
        /// </summary>
        closed,
        open,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum RelayLogicalState
    {
        active,
        inactive,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public enum DigitalIdleState
    {
        closed,
        open,
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class RelayOutputSettings
    {
        public RelayMode Mode;
        /// <summary>
        /// Kept as the duration's text, such as PT5S for five seconds, not as a TimeSpan.
        /// </summary>
        [XmlElement(DataType = "duration")] public string DelayTime;
        public RelayIdleState IdleState;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class RelayOutput : DeviceEntity
    {
        public RelayOutputSettings Properties;
    }

    /// <summary>Modes and delay times a relay accepts; DelayTimes is a space separated list of durations.</summary>
    [XmlType(Namespace = OnvifNamespaces.DeviceIO)]
    public class RelayOutputOptions
    {
        [XmlElement("Mode")] public RelayMode[] Mode;
        /// <summary>
        /// Split on spaces before use: PT1S PT5S gives two allowed values.
        /// </summary>
        public string DelayTimes;
        public bool Discrete;
        [XmlIgnore] public bool DiscreteSpecified;
        /// <summary>
        /// The relay's token arrives as an attribute, not an element.
        /// </summary>
        [XmlAttribute] public string token;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class DigitalInput : DeviceEntity
    {
        /// <summary>
        /// An attribute here, unlike RelayOutputSettings.IdleState, which is an element. It is
        /// written only while IdleStateSpecified is true.
        /// </summary>
        [XmlAttribute] public DigitalIdleState IdleState;
        [XmlIgnore] public bool IdleStateSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.DeviceIO)]
    public class DigitalInputConfigurationOptions
    {
        /// <summary>
        /// Flat array: one IdleState element per idle state the input accepts.
        /// </summary>
        [XmlElement("IdleState")] public DigitalIdleState[] IdleState;
    }
}
