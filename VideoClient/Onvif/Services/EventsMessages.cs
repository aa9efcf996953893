/*
 * Defines the SOAP messages for the event service and WS-Notification. The operations read event
 * capabilities and event properties and create either a pull-point subscription or a plain pull
 * point. The file also declares the WS-BaseFaults detail types a failed call can carry. Body
 * members set their namespaces one by one, some in the ONVIF events namespace and some in
 * WS-Notification ones. A member whose namespace does not match the device's reply is left at its
 * default. Subscription replies return an EndpointReferenceType whose extra reference elements are
 * kept as raw XmlElements.
 */
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// Empty body: a lone GetServiceCapabilities element in the events namespace.
    /// </summary>
    [MessageContract(WrapperName = "GetServiceCapabilities", WrapperNamespace = OnvifNamespaces.Events, IsWrapped = true)]
    public class GetServiceCapabilitiesRequest1
    {
    }

    [MessageContract(WrapperName = "GetServiceCapabilitiesResponse", WrapperNamespace = OnvifNamespaces.Events, IsWrapped = true)]
    public class GetServiceCapabilitiesResponse1
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 0)]
        public Capabilities1 Capabilities;
    }

    /// <summary>Event service capabilities, sent as attributes.</summary>
    [XmlType(Namespace = OnvifNamespaces.Events)]
    public class Capabilities1
    {
        /// <summary>
        /// Plain attributes with no Specified fields, so absent ones read as false or 0. A
        /// MaxPullPoints of 0 can therefore mean the value was not reported.
        /// </summary>
        [XmlAttribute] public bool WSSubscriptionPolicySupport;
        [XmlAttribute] public bool WSPullPointSupport;
        [XmlAttribute] public bool WSPausableSubscriptionManagerInterfaceSupport;
        [XmlAttribute] public int MaxNotificationProducers;
        [XmlAttribute] public int MaxPullPoints;
    }

    [MessageContract(WrapperName = "CreatePullPointSubscription", WrapperNamespace = OnvifNamespaces.Events, IsWrapped = true)]
    public class CreatePullPointSubscriptionRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 0)]
        public AnyExtension Filter;

        /// <summary>
        /// A string rather than a DateTime, so either an absolute time or a duration such as PT60S
        /// can be sent as text.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 1)]
        public string InitialTerminationTime;
    }

    [MessageContract(WrapperName = "CreatePullPointSubscriptionResponse", WrapperNamespace = OnvifNamespaces.Events, IsWrapped = true)]
    public class CreatePullPointSubscriptionResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 0)]
        public EndpointReferenceType SubscriptionReference;

        /// <summary>
        /// Both the body member and its XmlElement name the WS-Notification namespace. Comparing
        /// CurrentTime with TerminationTime measures the lifetime on the device's clock: 10:00:00
        /// and 10:01:00 leave 60 seconds, whatever the local clock says.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.WsnB2, Order = 1)]
        [XmlElement(Namespace = OnvifNamespaces.WsnB2)]
        public System.DateTime CurrentTime;

        [MessageBodyMember(Namespace = OnvifNamespaces.WsnB2, Order = 2)]
        [XmlElement(Namespace = OnvifNamespaces.WsnB2)]
        public System.DateTime TerminationTime;
    }

    /// <summary>WS-Addressing endpoint reference: the address of a created subscription or pull point.</summary>
    [XmlType(Namespace = OnvifNamespaces.Addressing)]
    public class EndpointReferenceType
    {
        public string Address;
        /// <summary>
        /// WS-Addressing expects reference parameters held here to be sent back as headers with
        /// later calls on this endpoint.
        /// </summary>
        [XmlAnyElement] public XmlElement[] Any;
    }

    [MessageContract(WrapperName = "GetEventProperties", WrapperNamespace = OnvifNamespaces.Events, IsWrapped = true)]
    public class GetEventPropertiesRequest
    {
    }

    [MessageContract(WrapperName = "GetEventPropertiesResponse", WrapperNamespace = OnvifNamespaces.Events, IsWrapped = true)]
    public class GetEventPropertiesResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 0)]
        [XmlElement("TopicNamespaceLocation", DataType = "anyURI")]
        public string[] TopicNamespaceLocation;

        [MessageBodyMember(Namespace = OnvifNamespaces.WsnB2, Order = 1)]
        [XmlElement(Namespace = OnvifNamespaces.WsnB2)]
        public bool FixedTopicSet;

        /// <summary>
        /// TopicSet is in its own topics namespace, given as a literal, and stays an AnyExtension,
        /// so the topic tree must be walked from that content.
        /// </summary>
        [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/t-1", Order = 2)]
        [XmlElement(Namespace = "http://docs.oasis-open.org/wsn/t-1")]
        public AnyExtension TopicSet;

        /// <summary>
        /// One TopicExpressionDialect element per supported dialect, in the WS-Notification
        /// namespace.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.WsnB2, Order = 3)]
        [XmlElement("TopicExpressionDialect", Namespace = OnvifNamespaces.WsnB2, DataType = "anyURI")]
        public string[] TopicExpressionDialect;

        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 4)]
        [XmlElement("MessageContentFilterDialect", DataType = "anyURI")]
        public string[] MessageContentFilterDialect;

        [MessageBodyMember(Namespace = OnvifNamespaces.Events, Order = 5)]
        [XmlElement("MessageContentSchemaLocation", DataType = "anyURI")]
        public string[] MessageContentSchemaLocation;
    }

    /// <summary>
    /// The wrapper and the reply are in the WS-Notification namespace, not the ONVIF events one.
    /// </summary>
    [MessageContract(WrapperName = "CreatePullPoint", WrapperNamespace = OnvifNamespaces.WsnB2, IsWrapped = true)]
    public class CreatePullPointRequest
    {
    }

    [MessageContract(WrapperName = "CreatePullPointResponse", WrapperNamespace = OnvifNamespaces.WsnB2, IsWrapped = true)]
    public class CreatePullPointResponse1
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.WsnB2, Order = 0)]
        public EndpointReferenceType PullPoint;
    }

    /// <summary>WS-BaseFaults fault detail; the faults below name the WS-Notification failures.</summary>
    [XmlType(Namespace = OnvifNamespaces.WsrfBf2)]
    public class BaseFaultType
    {
        public System.DateTime Timestamp;
        public EndpointReferenceType Originator;
        /// <summary>
        /// Description repeats as separate elements, one per text.
        /// </summary>
        [XmlElement("Description")] public string[] Description;
    }

    /// <summary>
    /// The fault subtypes differ only in namespace and a few extra members. This one alone sits in
    /// the resource namespace literal; the rest use WsnB2.
    /// </summary>
    [XmlType(Namespace = "http://docs.oasis-open.org/wsrf/r-2")] public class ResourceUnknownFaultType : BaseFaultType { }
    /// <summary>
    /// UnknownFilter lists, one element each, the filter names the device did not recognise.
    /// </summary>
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class InvalidFilterFaultType : BaseFaultType { [XmlElement("UnknownFilter")] public XmlQualifiedName[] UnknownFilter; }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class TopicExpressionDialectUnknownFaultType : BaseFaultType { }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class InvalidTopicExpressionFaultType : BaseFaultType { }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class TopicNotSupportedFaultType : BaseFaultType { }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class InvalidProducerPropertiesExpressionFaultType : BaseFaultType { }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class InvalidMessageContentExpressionFaultType : BaseFaultType { }
    /// <summary>
    /// MinimumTime and MaximumTime bound the termination times the device would accept, so a
    /// rejected InitialTerminationTime can be retried inside that range.
    /// </summary>
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class UnacceptableInitialTerminationTimeFaultType : BaseFaultType { public System.DateTime MinimumTime; public System.DateTime MaximumTime; }
    /// <summary>
    /// Policy names come as qualified names, one UnrecognizedPolicy element each.
    /// </summary>
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class UnrecognizedPolicyRequestFaultType : BaseFaultType { [XmlElement("UnrecognizedPolicy")] public XmlQualifiedName[] UnrecognizedPolicy; }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class UnsupportedPolicyRequestFaultType : BaseFaultType { [XmlElement("UnsupportedPolicy")] public XmlQualifiedName[] UnsupportedPolicy; }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class NotifyMessageNotSupportedFaultType : BaseFaultType { }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class SubscribeCreationFailedFaultType : BaseFaultType { }
    [XmlType(Namespace = OnvifNamespaces.WsnB2)] public class UnableToCreatePullPointFaultType : BaseFaultType { }
}
