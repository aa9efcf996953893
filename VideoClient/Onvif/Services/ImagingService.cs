/*
 * Declares the SOAP messages and the WCF service contract used to read and change the image
 * settings of a video source and to drive its focus. Each operation pairs a request class with a
 * response class. The ImagingPort interface binds every pair to a SOAP action, so a channel built
 * on it writes the request with XmlSerializer, sends it and reads the reply back into the matching
 * response. Every request names its target by a VideoSourceToken string. The settings, options and
 * focus shapes that the messages carry are declared in ImagingTypes.cs.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// Because IsWrapped is true, the body is one GetImagingSettings element in the imaging
    /// namespace, and each member is a child element inside it. This request carries only the
    /// source token.
    /// </summary>
    [MessageContract(WrapperName = "GetImagingSettings", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class GetImagingSettingsRequest
    {
        /// <summary>
        /// Order sets this element's position inside the wrapper. A member added later needs a
        /// higher Order value to be written after it.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public string VideoSourceToken;

        /// <summary>
        /// The public parameterless constructor lets the serializer create the message when
        /// reading. An instance built this way has a null token until one is assigned.
        /// </summary>
        public GetImagingSettingsRequest()
        {
        }

        public GetImagingSettingsRequest(string VideoSourceToken)
        {
            this.VideoSourceToken = VideoSourceToken;
        }
    }

    /// <summary>
    /// The settings arrive as the child of a GetImagingSettingsResponse element. Check
    /// ImagingSettings for null before reading its sub-settings.
    /// </summary>
    [MessageContract(WrapperName = "GetImagingSettingsResponse", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class GetImagingSettingsResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public ImagingSettings20 ImagingSettings;

        public GetImagingSettingsResponse()
        {
        }

        public GetImagingSettingsResponse(ImagingSettings20 ImagingSettings)
        {
            this.ImagingSettings = ImagingSettings;
        }
    }

    /// <summary>
    /// Members are written in Order 0, 1, 2. The body therefore reads token, then settings, then
    /// ForcePersistence, whatever order the fields are declared in.
    /// </summary>
    [MessageContract(WrapperName = "SetImagingSettings", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class SetImagingSettingsRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public string VideoSourceToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 1)]
        public ImagingSettings20 ImagingSettings;

        /// <summary>
        /// A bool with no Specified companion is always written. Leaving it unset sends false; the
        /// element is not dropped.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 2)]
        public bool ForcePersistence;

        public SetImagingSettingsRequest()
        {
        }

        /// <summary>
        /// Assigns the three values as given, without checking them. The settings object is held by
        /// reference and not copied, so its state when the call is sent is what goes out.
        /// </summary>
        public SetImagingSettingsRequest(string VideoSourceToken, ImagingSettings20 ImagingSettings, bool ForcePersistence)
        {
            this.VideoSourceToken = VideoSourceToken;
            this.ImagingSettings = ImagingSettings;
            this.ForcePersistence = ForcePersistence;
        }
    }

    /// <summary>
    /// This response has no body members and the reply is just the empty wrapper. Receiving it
    /// means the call completed without a fault.
    /// </summary>
    [MessageContract(WrapperName = "SetImagingSettingsResponse", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class SetImagingSettingsResponse
    {
        public SetImagingSettingsResponse()
        {
        }
    }

    /// <summary>
    /// Asks for the ranges and modes the source accepts. These can be read before building a
    /// SetImagingSettingsRequest.
    /// </summary>
    [MessageContract(WrapperName = "GetOptions", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class GetOptionsRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public string VideoSourceToken;

        public GetOptionsRequest()
        {
        }

        public GetOptionsRequest(string VideoSourceToken)
        {
            this.VideoSourceToken = VideoSourceToken;
        }
    }

    [MessageContract(WrapperName = "GetOptionsResponse", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class GetOptionsResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public ImagingOptions20 ImagingOptions;

        public GetOptionsResponse()
        {
        }

        public GetOptionsResponse(ImagingOptions20 ImagingOptions)
        {
            this.ImagingOptions = ImagingOptions;
        }
    }

    /// <summary>
    /// Focus is a FocusMove. Whichever of its Absolute, Relative and Continuous members are set
    /// pick the kind of move; members left null are not written.
    /// </summary>
    [MessageContract(WrapperName = "Move", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class MoveRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public string VideoSourceToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 1)]
        public FocusMove Focus;

        public MoveRequest()
        {
        }

        public MoveRequest(string VideoSourceToken, FocusMove Focus)
        {
            this.VideoSourceToken = VideoSourceToken;
            this.Focus = Focus;
        }
    }

    [MessageContract(WrapperName = "MoveResponse", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class MoveResponse
    {
        public MoveResponse()
        {
        }
    }

    [MessageContract(WrapperName = "Stop", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class StopRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public string VideoSourceToken;

        public StopRequest()
        {
        }

        public StopRequest(string VideoSourceToken)
        {
            this.VideoSourceToken = VideoSourceToken;
        }
    }

    [MessageContract(WrapperName = "StopResponse", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class StopResponse
    {
        public StopResponse()
        {
        }
    }

    /// <summary>
    /// The reply, GetMoveOptionsResponse, returns the focus ranges for each move kind as a
    /// MoveOptions20.
    /// </summary>
    [MessageContract(WrapperName = "GetMoveOptions", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class GetMoveOptionsRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public string VideoSourceToken;

        public GetMoveOptionsRequest()
        {
        }

        public GetMoveOptionsRequest(string VideoSourceToken)
        {
            this.VideoSourceToken = VideoSourceToken;
        }
    }

    [MessageContract(WrapperName = "GetMoveOptionsResponse", WrapperNamespace = OnvifNamespaces.Imaging, IsWrapped = true)]
    public class GetMoveOptionsResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Imaging, Order = 0)]
        public MoveOptions20 MoveOptions;

        public GetMoveOptionsResponse()
        {
        }

        public GetMoveOptionsResponse(MoveOptions20 MoveOptions)
        {
            this.MoveOptions = MoveOptions;
        }
    }

    /// <summary>Imaging service (timg): image settings and focus moves of a video source.</summary>
    [ServiceContract(Namespace = OnvifNamespaces.Imaging, ConfigurationName = "Services.ImagingPort")]
    public interface ImagingPort
    {
        /// <summary>
        /// Action is sent as the request's SOAP action, and ReplyAction "*" accepts a reply with
        /// any action. XmlSerializerFormat makes the contract use XmlSerializer, so the XmlType,
        /// XmlElement and XmlIgnore attributes on the data types take effect. SupportFaults = true
        /// sends fault details through the same serializer.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/GetImagingSettings", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetImagingSettingsResponse> GetImagingSettingsAsync(GetImagingSettingsRequest request);

        /// <summary>
        /// On success, the awaited task completes with an empty response. If the device returns a
        /// SOAP fault, it is raised as an exception from the await instead.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/SetImagingSettings", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetImagingSettingsResponse> SetImagingSettingsAsync(SetImagingSettingsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/GetOptions", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetOptionsResponse> GetOptionsAsync(GetOptionsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/Move", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<MoveResponse> MoveAsync(MoveRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/Stop", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<StopResponse> StopAsync(StopRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/GetMoveOptions", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetMoveOptionsResponse> GetMoveOptionsAsync(GetMoveOptionsRequest request);
    }

}
