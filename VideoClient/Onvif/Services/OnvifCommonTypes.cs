/*
 * Holds the XML namespaces and the shared schema types that the media, PTZ and analytics message
 * classes build on. The namespaces are constants because attribute arguments, such as
 * XmlType(Namespace = ...), must be compile-time constants. DeviceEntity and ConfigurationEntity
 * give derived types their token attribute. AnyExtension and its empty subclasses keep extension
 * elements as raw XML. Config and ItemList carry analytics modules and rules as named items, and
 * CellLayout, Transformation and Vector describe a motion cell grid.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// XML namespaces of the ONVIF schema and of the services whose messages are written here.
    /// </summary>
    public static class OnvifNamespaces
    {
        /// <summary>
        /// Every schema data type in these files uses this namespace. The service namespaces below
        /// are used for message wrappers and SOAP actions.
        /// </summary>
        public const string Schema = "http://www.onvif.org/ver10/schema";
        public const string Device = "http://www.onvif.org/ver10/device/wsdl";
        public const string DeviceIO = "http://www.onvif.org/ver10/deviceIO/wsdl";
        public const string Media = "http://www.onvif.org/ver10/media/wsdl";
        public const string PTZ = "http://www.onvif.org/ver20/ptz/wsdl";
        public const string Imaging = "http://www.onvif.org/ver20/imaging/wsdl";
        public const string Analytics = "http://www.onvif.org/ver20/analytics/wsdl";
        public const string Events = "http://www.onvif.org/ver10/events/wsdl";
        public const string WsnB2 = "http://docs.oasis-open.org/wsn/b-2";
        public const string WsnBw2 = "http://docs.oasis-open.org/wsn/bw-2";
        public const string WsrfBf2 = "http://docs.oasis-open.org/wsrf/bf-2";
        public const string Addressing = "http://www.w3.org/2005/08/addressing";
    }

    /// <summary>Base of every device entity: the token attribute names it in later requests.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class DeviceEntity
    {
        [XmlAttribute] public string token;
    }

    /// <summary>
    /// This class does not derive from DeviceEntity; it declares its own token. XmlSerializer
    /// writes its Name and UseCount elements ahead of the fields of a derived configuration, so
    /// VideoSourceConfiguration emits Name, UseCount, SourceToken and Bounds in that order.
    /// </summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ConfigurationEntity
    {
        public string Name;
        public int UseCount;
        [XmlAttribute] public string token;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class FloatRange
    {
        public float Min;
        public float Max;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class IntRange
    {
        public int Min;
        public int Max;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class VideoResolution
    {
        public int Width;
        public int Height;
    }

    /// <summary>Holder of schema extension elements the client does not read.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class AnyExtension
    {
        /// <summary>
        /// XmlAnyElement collects every child element that no other member maps. Extension content
        /// therefore survives a read and goes back out unchanged if the same object is written
        /// again.
        /// </summary>
        [XmlAnyElement] public XmlElement[] Any;
    }

    /// <summary>
    /// This subclass and the three that follow add nothing; they only give each extension point its
    /// own type name.
    /// </summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class SupportedRulesExtension : AnyExtension { }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ConfigDescriptionExtension : AnyExtension { }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ItemListDescriptionExtension : AnyExtension { }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class MessageDescriptionExtension : AnyExtension { }

    /// <summary>A named analytics module or rule with its parameters.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Config
    {
        public ItemList Parameters;
        [XmlAttribute] public string Name;
        /// <summary>
        /// XmlQualifiedName resolves the attribute's prefix against the namespaces declared in the
        /// document. Type therefore compares by namespace and local name, not by the prefix text.
        /// </summary>
        [XmlAttribute] public XmlQualifiedName Type;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class ItemList
    {
        [XmlElement("SimpleItem")] public ItemListSimpleItem[] SimpleItem;
        [XmlElement("ElementItem")] public ItemListElementItem[] ElementItem;
        public AnyExtension Extension;
    }

    /// <summary>
    /// AnonymousType keeps this class from being treated as a named schema type. This matches an
    /// element declared inline inside ItemList.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = OnvifNamespaces.Schema)]
    public class ItemListSimpleItem
    {
        [XmlAttribute] public string Name;
        /// <summary>
        /// Value is kept as text whatever its schema type, so readers convert it themselves.
        /// </summary>
        [XmlAttribute] public string Value;
    }

    [XmlType(AnonymousType = true, Namespace = OnvifNamespaces.Schema)]
    public class ItemListElementItem
    {
        /// <summary>
        /// The item's single child element is kept as raw XML and not interpreted here.
        /// </summary>
        [XmlAnyElement] public XmlElement Any;
        [XmlAttribute] public string Name;
    }

    /// <summary>Grid of motion cells of a cell motion engine; Columns and Rows are attributes.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class CellLayout
    {
        public Transformation Transformation;
        /// <summary>
        /// The schema type xs:integer has no size limit, so XmlSerializer maps it to a string.
        /// Callers parse the column and row counts themselves.
        /// </summary>
        [XmlAttribute("Columns", DataType = "integer")] public string columns;
        [XmlAttribute("Rows", DataType = "integer")] public string rows;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Transformation
    {
        public Vector Translate;
        public Vector Scale;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Vector
    {
        [XmlAttribute] public float x;
        /// <summary>
        /// When xSpecified is false, x is not written. After reading, false means the attribute was
        /// absent and x holds 0, not a value the device sent. ySpecified works the same way for y.
        /// </summary>
        [XmlIgnore] public bool xSpecified;
        [XmlAttribute] public float y;
        [XmlIgnore] public bool ySpecified;
    }
}
