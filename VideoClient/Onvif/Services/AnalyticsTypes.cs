/*
 * Maps three analytics XML shapes for XmlSerializer: capability flags sent as attributes, the list
 * of module descriptions with their schema locations, and one module type's options. Each
 * capability flag has a paired Specified switch that decides whether the flag is written.
 */
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>Analytics service capabilities, sent as attributes.</summary>
    [XmlType(Namespace = OnvifNamespaces.Analytics)]
    public class Capabilities6
    {
        [XmlAttribute] public bool RuleSupport;
        /// <summary>
        /// XmlSerializer writes RuleSupport only while this is true and sets it when the attribute
        /// was read, so false here means the flag was absent, not false.
        /// </summary>
        [XmlIgnore] public bool RuleSupportSpecified;
        [XmlAttribute] public bool AnalyticsModuleSupport;
        [XmlIgnore] public bool AnalyticsModuleSupportSpecified;
        [XmlAttribute] public bool CellBasedSceneDescriptionSupported;
        [XmlIgnore] public bool CellBasedSceneDescriptionSupportedSpecified;
    }

    [XmlType(Namespace = OnvifNamespaces.Schema)]
    public class SupportedAnalyticsModules
    {
        [XmlElement("AnalyticsModuleContentSchemaLocation", DataType = "anyURI")] public string[] AnalyticsModuleContentSchemaLocation;
        [XmlElement("AnalyticsModuleDescription")] public ConfigDescription[] AnalyticsModuleDescription;
        public AnyExtension Extension;
    }

    /// <summary>Options of one analytics module type; its items are kept as read.</summary>
    [XmlType(Namespace = OnvifNamespaces.Analytics)]
    public class AnalyticsModuleConfigOptions
    {
        [XmlAnyElement] public System.Xml.XmlElement[] Any;
        [XmlAttribute] public string RuleType;
        [XmlAttribute] public string Name;
        [XmlAttribute] public System.Xml.XmlQualifiedName Type;
    }
}
