/*
 * Declares the SOAP messages and the WCF service contract for the media service. It lists
 * profiles, video sources and encoder and analytics configurations; writes back encoder and
 * analytics configurations; fetches a stream address; and attaches configurations to or detaches
 * them from a profile. Each request and response is a wrapped body in the media namespace, and the
 * Media interface binds each pair to a SOAP action, as in the imaging contract. Profiles are named
 * by ProfileToken strings, which tie the add, remove and stream-address calls together. Two
 * requests take two string tokens in opposite orders, so the type system cannot catch a swapped
 * pair.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// With no body members, this request is just an empty GetProfiles element in the media
    /// namespace.
    /// </summary>
    [MessageContract(WrapperName = "GetProfiles", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetProfilesRequest
    {
        public GetProfilesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetProfilesResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetProfilesResponse
    {
        /// <summary>
        /// XmlElement makes each profile a separate Profiles element directly inside the wrapper,
        /// with no nested array element. Check the array for null and for length before indexing
        /// it.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        [XmlElement("Profiles")]
        public Profile[] Profiles;

        public GetProfilesResponse()
        {
        }

        /// <summary>
        /// Stores the caller's array reference, not a copy, so later changes to that array show
        /// through this response.
        /// </summary>
        public GetProfilesResponse(Profile[] Profiles)
        {
            this.Profiles = Profiles;
        }
    }

    /// <summary>
    /// Takes the same empty-wrapper form as GetProfilesRequest.
    /// </summary>
    [MessageContract(WrapperName = "GetVideoSources", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoSourcesRequest
    {
        public GetVideoSourcesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetVideoSourcesResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoSourcesResponse
    {
        /// <summary>
        /// Each source is read from its own repeated VideoSources element, with no enclosing
        /// element.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        [XmlElement("VideoSources")]
        public VideoSource[] VideoSources;

        public GetVideoSourcesResponse()
        {
        }

        public GetVideoSourcesResponse(VideoSource[] VideoSources)
        {
            this.VideoSources = VideoSources;
        }
    }

    /// <summary>
    /// Another empty request. The reply lists encoder configurations rather than those of one
    /// profile, since no token is sent.
    /// </summary>
    [MessageContract(WrapperName = "GetVideoEncoderConfigurations", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoEncoderConfigurationsRequest
    {
        public GetVideoEncoderConfigurationsRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetVideoEncoderConfigurationsResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoEncoderConfigurationsResponse
    {
        /// <summary>
        /// Repeated Configurations elements, each read into one VideoEncoderConfiguration. The same
        /// null-or-empty check applies as for Profiles.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        [XmlElement("Configurations")]
        public VideoEncoderConfiguration[] Configurations;

        public GetVideoEncoderConfigurationsResponse()
        {
        }

        public GetVideoEncoderConfigurationsResponse(VideoEncoderConfiguration[] Configurations)
        {
            this.Configurations = Configurations;
        }
    }

    /// <summary>
    /// ConfigurationToken is written before ProfileToken (Order 0, then 1).
    /// </summary>
    [MessageContract(WrapperName = "GetVideoEncoderConfigurationOptions", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoEncoderConfigurationOptionsRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ConfigurationToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public string ProfileToken;

        public GetVideoEncoderConfigurationOptionsRequest()
        {
        }

        /// <summary>
        /// Takes the configuration token first and the profile token second. Both are strings, so
        /// swapping them still compiles and each token lands in the other's element.
        /// </summary>
        public GetVideoEncoderConfigurationOptionsRequest(string ConfigurationToken, string ProfileToken)
        {
            this.ConfigurationToken = ConfigurationToken;
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "GetVideoEncoderConfigurationOptionsResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoEncoderConfigurationOptionsResponse
    {
        /// <summary>
        /// Holds the encoder choices the device reports for the given configuration or profile.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public VideoEncoderConfigurationOptions Options;

        public GetVideoEncoderConfigurationOptionsResponse()
        {
        }

        public GetVideoEncoderConfigurationOptionsResponse(VideoEncoderConfigurationOptions Options)
        {
            this.Options = Options;
        }
    }

    /// <summary>
    /// Uses the same VideoEncoderConfiguration type that GetVideoEncoderConfigurationsResponse
    /// returns, so a configuration read there can be changed and passed back here whole.
    /// </summary>
    [MessageContract(WrapperName = "SetVideoEncoderConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class SetVideoEncoderConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public VideoEncoderConfiguration Configuration;

        /// <summary>
        /// Always written, and false unless set, as in the imaging set request.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public bool ForcePersistence;

        public SetVideoEncoderConfigurationRequest()
        {
        }

        public SetVideoEncoderConfigurationRequest(VideoEncoderConfiguration Configuration, bool ForcePersistence)
        {
            this.Configuration = Configuration;
            this.ForcePersistence = ForcePersistence;
        }
    }

    /// <summary>
    /// An empty wrapper. Receiving it means the set completed without a fault.
    /// </summary>
    [MessageContract(WrapperName = "SetVideoEncoderConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class SetVideoEncoderConfigurationResponse
    {
        public SetVideoEncoderConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// StreamSetup (Order 0) comes before ProfileToken (Order 1) in the body, and the constructor
    /// takes them in that same order.
    /// </summary>
    [MessageContract(WrapperName = "GetStreamUri", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetStreamUriRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public StreamSetup StreamSetup;

        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public string ProfileToken;

        public GetStreamUriRequest()
        {
        }

        public GetStreamUriRequest(StreamSetup StreamSetup, string ProfileToken)
        {
            this.StreamSetup = StreamSetup;
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "GetStreamUriResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetStreamUriResponse
    {
        /// <summary>
        /// The stream address comes back in MediaUri. Check it for null before use.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public MediaUri MediaUri;

        public GetStreamUriResponse()
        {
        }

        public GetStreamUriResponse(MediaUri MediaUri)
        {
            this.MediaUri = MediaUri;
        }
    }

    /// <summary>
    /// Another empty request. Its reply is read into an array of VideoAnalyticsConfiguration.
    /// </summary>
    [MessageContract(WrapperName = "GetVideoAnalyticsConfigurations", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoAnalyticsConfigurationsRequest
    {
        public GetVideoAnalyticsConfigurationsRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetVideoAnalyticsConfigurationsResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class GetVideoAnalyticsConfigurationsResponse
    {
        /// <summary>
        /// XmlElement flattens the array into repeated Configurations elements, as for encoder
        /// configurations.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        [XmlElement("Configurations")]
        public VideoAnalyticsConfiguration[] Configurations;

        public GetVideoAnalyticsConfigurationsResponse()
        {
        }

        public GetVideoAnalyticsConfigurationsResponse(VideoAnalyticsConfiguration[] Configurations)
        {
            this.Configurations = Configurations;
        }
    }

    /// <summary>
    /// Takes the same VideoAnalyticsConfiguration type that the list call returns, so a read,
    /// change and write-back needs no conversion.
    /// </summary>
    [MessageContract(WrapperName = "SetVideoAnalyticsConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class SetVideoAnalyticsConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public VideoAnalyticsConfiguration Configuration;

        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public bool ForcePersistence;

        public SetVideoAnalyticsConfigurationRequest()
        {
        }

        public SetVideoAnalyticsConfigurationRequest(VideoAnalyticsConfiguration Configuration, bool ForcePersistence)
        {
            this.Configuration = Configuration;
            this.ForcePersistence = ForcePersistence;
        }
    }

    /// <summary>
    /// An empty wrapper that carries no result data.
    /// </summary>
    [MessageContract(WrapperName = "SetVideoAnalyticsConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class SetVideoAnalyticsConfigurationResponse
    {
        public SetVideoAnalyticsConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// Here ProfileToken comes first (Order 0) and ConfigurationToken second, the reverse of
    /// GetVideoEncoderConfigurationOptionsRequest. Check the argument order when moving between the
    /// two.
    /// </summary>
    [MessageContract(WrapperName = "AddVideoEncoderConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class AddVideoEncoderConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ProfileToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public string ConfigurationToken;

        public AddVideoEncoderConfigurationRequest()
        {
        }

        /// <summary>
        /// Takes the profile token first and the configuration token second, matching the Order
        /// values above.
        /// </summary>
        public AddVideoEncoderConfigurationRequest(string ProfileToken, string ConfigurationToken)
        {
            this.ProfileToken = ProfileToken;
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "AddVideoEncoderConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class AddVideoEncoderConfigurationResponse
    {
        public AddVideoEncoderConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// Carries only the profile token. No configuration token is sent, so the profile alone selects
    /// what this call acts on.
    /// </summary>
    [MessageContract(WrapperName = "RemoveVideoEncoderConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class RemoveVideoEncoderConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ProfileToken;

        public RemoveVideoEncoderConfigurationRequest()
        {
        }

        public RemoveVideoEncoderConfigurationRequest(string ProfileToken)
        {
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "RemoveVideoEncoderConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class RemoveVideoEncoderConfigurationResponse
    {
        public RemoveVideoEncoderConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// Has the same two-token shape and order as AddVideoEncoderConfigurationRequest, sent under
    /// the AddPTZConfiguration wrapper.
    /// </summary>
    [MessageContract(WrapperName = "AddPTZConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class AddPTZConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ProfileToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public string ConfigurationToken;

        public AddPTZConfigurationRequest()
        {
        }

        public AddPTZConfigurationRequest(string ProfileToken, string ConfigurationToken)
        {
            this.ProfileToken = ProfileToken;
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "AddPTZConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class AddPTZConfigurationResponse
    {
        public AddPTZConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// Profile token only, like RemoveVideoEncoderConfigurationRequest.
    /// </summary>
    [MessageContract(WrapperName = "RemovePTZConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class RemovePTZConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ProfileToken;

        public RemovePTZConfigurationRequest()
        {
        }

        public RemovePTZConfigurationRequest(string ProfileToken)
        {
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "RemovePTZConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class RemovePTZConfigurationResponse
    {
        public RemovePTZConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// Profile token first, then configuration token, as in the other Add requests.
    /// </summary>
    [MessageContract(WrapperName = "AddVideoAnalyticsConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class AddVideoAnalyticsConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ProfileToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 1)]
        public string ConfigurationToken;

        public AddVideoAnalyticsConfigurationRequest()
        {
        }

        public AddVideoAnalyticsConfigurationRequest(string ProfileToken, string ConfigurationToken)
        {
            this.ProfileToken = ProfileToken;
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "AddVideoAnalyticsConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class AddVideoAnalyticsConfigurationResponse
    {
        public AddVideoAnalyticsConfigurationResponse()
        {
        }
    }

    /// <summary>
    /// Profile token only, like the other Remove requests.
    /// </summary>
    [MessageContract(WrapperName = "RemoveVideoAnalyticsConfiguration", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class RemoveVideoAnalyticsConfigurationRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Media, Order = 0)]
        public string ProfileToken;

        public RemoveVideoAnalyticsConfigurationRequest()
        {
        }

        public RemoveVideoAnalyticsConfigurationRequest(string ProfileToken)
        {
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "RemoveVideoAnalyticsConfigurationResponse", WrapperNamespace = OnvifNamespaces.Media, IsWrapped = true)]
    public class RemoveVideoAnalyticsConfigurationResponse
    {
        public RemoveVideoAnalyticsConfigurationResponse()
        {
        }
    }

    /// <summary>Media service (trt): profiles, sources, encoder and analytics configurations, stream addresses.</summary>
    [ServiceContract(Namespace = OnvifNamespaces.Media, ConfigurationName = "Services.Media")]
    public interface Media
    {
        /// <summary>
        /// As in the imaging contract, the action is sent as the SOAP action, any reply action is
        /// accepted, and XmlSerializer handles both bodies and fault details. The ConfigurationName
        /// on the interface is the name that endpoint configuration uses to find this contract.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetProfilesResponse> GetProfilesAsync(GetProfilesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetVideoSourcesResponse> GetVideoSourcesAsync(GetVideoSourcesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetVideoEncoderConfigurationsResponse> GetVideoEncoderConfigurationsAsync(GetVideoEncoderConfigurationsRequest request);

        /// <summary>
        /// The configuration token and profile token go into the request in the order set by its
        /// Order values, not by how a caller names them.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetVideoEncoderConfigurationOptionsResponse> GetVideoEncoderConfigurationOptionsAsync(GetVideoEncoderConfigurationOptionsRequest request);

        /// <summary>
        /// The task completes with an empty response. A device fault is raised as an exception when
        /// the task is awaited.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetVideoEncoderConfigurationResponse> SetVideoEncoderConfigurationAsync(SetVideoEncoderConfigurationRequest request);

        /// <summary>
        /// Returns the address for the profile named in the request. The StreamSetup passed with it
        /// is sent ahead of the token.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetStreamUriResponse> GetStreamUriAsync(GetStreamUriRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetVideoAnalyticsConfigurationsResponse> GetVideoAnalyticsConfigurationsAsync(GetVideoAnalyticsConfigurationsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetVideoAnalyticsConfigurationResponse> SetVideoAnalyticsConfigurationAsync(SetVideoAnalyticsConfigurationRequest request);

        /// <summary>
        /// Returns no data. To see the profile as changed, read it again with GetProfilesAsync.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<AddVideoEncoderConfigurationResponse> AddVideoEncoderConfigurationAsync(AddVideoEncoderConfigurationRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RemoveVideoEncoderConfigurationResponse> RemoveVideoEncoderConfigurationAsync(RemoveVideoEncoderConfigurationRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<AddPTZConfigurationResponse> AddPTZConfigurationAsync(AddPTZConfigurationRequest request);

        /// <summary>
        /// The request carries only the profile token, so no configuration has to be looked up
        /// before calling it.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RemovePTZConfigurationResponse> RemovePTZConfigurationAsync(RemovePTZConfigurationRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<AddVideoAnalyticsConfigurationResponse> AddVideoAnalyticsConfigurationAsync(AddVideoAnalyticsConfigurationRequest request);

        /// <summary>
        /// Like the other Add, Remove and Set operations here, it completes with an empty response
        /// on success and raises a fault as an exception.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RemoveVideoAnalyticsConfigurationResponse> RemoveVideoAnalyticsConfigurationAsync(RemoveVideoAnalyticsConfigurationRequest request);
    }

}
