/*
 * Schema classes for PTZ data used by the PTZ service messages. A node lists the coordinate spaces
 * it supports, and a configuration links to a node by NodeToken and holds a default speed and
 * timeout. Positions, speeds and presets are built from Vector2D and Vector1D, and each vector can
 * name its coordinate space by URI in its space attribute.
 */
using System.Xml.Serialization;

namespace Onvif.Services
{
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZConfiguration : ConfigurationEntity
    {
        /// <summary>
        /// Holds the token attribute of a PTZNode; this is the link from the configuration to its
        /// node.
        /// </summary>
        public string NodeToken;
        public PTZSpeed DefaultPTZSpeed;
        /// <summary>
        /// This is raw xs:duration text, the same form as the ContinuousMove Timeout.
        /// </summary>
        [XmlElement(DataType = "duration")] public string DefaultPTZTimeout;
    }

    /// <summary>A PTZ node and the coordinate spaces it moves in.</summary>
    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZNode : DeviceEntity
    {
        public string Name;
        public PTZSpaces SupportedPTZSpaces;
        public int MaximumNumberOfPresets;
        public bool HomeSupported;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZSpaces
    {
        /// <summary>
        /// Each space list is a run of sibling elements with that name. A node may describe several
        /// spaces of one kind, each with its own URI and ranges.
        /// </summary>
        [XmlElement("AbsolutePanTiltPositionSpace")] public Space2DDescription[] AbsolutePanTiltPositionSpace;
        [XmlElement("AbsoluteZoomPositionSpace")] public Space1DDescription[] AbsoluteZoomPositionSpace;
        [XmlElement("RelativePanTiltTranslationSpace")] public Space2DDescription[] RelativePanTiltTranslationSpace;
        [XmlElement("RelativeZoomTranslationSpace")] public Space1DDescription[] RelativeZoomTranslationSpace;
        [XmlElement("ContinuousPanTiltVelocitySpace")] public Space2DDescription[] ContinuousPanTiltVelocitySpace;
        [XmlElement("ContinuousZoomVelocitySpace")] public Space1DDescription[] ContinuousZoomVelocitySpace;
        [XmlElement("PanTiltSpeedSpace")] public Space1DDescription[] PanTiltSpeedSpace;
        [XmlElement("ZoomSpeedSpace")] public Space1DDescription[] ZoomSpeedSpace;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Space2DDescription
    {
        [XmlElement(DataType = "anyURI")] public string URI;
        public FloatRange XRange;
        public FloatRange YRange;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Space1DDescription
    {
        [XmlElement(DataType = "anyURI")] public string URI;
        public FloatRange XRange;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZSpeed
    {
        public Vector2D PanTilt;
        public Vector1D Zoom;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZVector
    {
        public Vector2D PanTilt;
        public Vector1D Zoom;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Vector2D
    {
        [XmlAttribute] public float x;
        [XmlAttribute] public float y;
        /// <summary>
        /// A null space is left out of the XML. The floats x and y have no Specified flag, so they
        /// are always written, 0 included.
        /// </summary>
        [XmlAttribute(DataType = "anyURI")] public string space;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class Vector1D
    {
        [XmlAttribute] public float x;
        [XmlAttribute(DataType = "anyURI")] public string space;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class PTZPreset
    {
        public string Name;
        /// <summary>
        /// Uses the same PanTilt and Zoom shape as a move translation.
        /// </summary>
        public PTZVector PTZPosition;
        [XmlAttribute] public string token;
    }
}
