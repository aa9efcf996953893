/*
 * Declares the client side of the ONVIF PTZ service for WCF: one request class and one response
 * class per operation, and the PTZ interface whose asynchronous methods take and return them. Each
 * message contract is wrapped, so the SOAP body is a single element named by WrapperName in the
 * PTZ namespace, with the marked fields as its children in their Order. XmlSerializerFormat on the
 * operations makes WCF use XmlSerializer, so the schema classes are read and written as their XML
 * attributes declare. Tokens come back from some calls, such as a preset token, and are then
 * passed to later requests.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// This request has no body members, so it is sent as an empty GetNodes wrapper element.
    /// </summary>
    [MessageContract(WrapperName = "GetNodes", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GetNodesRequest
    {
        /// <summary>
        /// Message classes keep a public parameterless constructor because XmlSerializer needs one
        /// to create instances.
        /// </summary>
        public GetNodesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetNodesResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GetNodesResponse
    {
        /// <summary>
        /// XmlElement makes each node a PTZNode element placed directly inside the wrapper, with no
        /// list element around them.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        [XmlElement("PTZNode")]
        public PTZNode[] PTZNode;

        public GetNodesResponse()
        {
        }

        public GetNodesResponse(PTZNode[] PTZNode)
        {
            this.PTZNode = PTZNode;
        }
    }

    [MessageContract(WrapperName = "GetConfigurations", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GetConfigurationsRequest
    {
        public GetConfigurationsRequest()
        {
        }
    }

    /// <summary>
    /// As with GetNodes, the result is a run of sibling PTZConfiguration elements inside the
    /// wrapper.
    /// </summary>
    [MessageContract(WrapperName = "GetConfigurationsResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GetConfigurationsResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        [XmlElement("PTZConfiguration")]
        public PTZConfiguration[] PTZConfiguration;

        public GetConfigurationsResponse()
        {
        }

        public GetConfigurationsResponse(PTZConfiguration[] PTZConfiguration)
        {
            this.PTZConfiguration = PTZConfiguration;
        }
    }

    [MessageContract(WrapperName = "ContinuousMove", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class ContinuousMoveRequest
    {
        /// <summary>
        /// The Order values fix the element sequence ProfileToken, Velocity, Timeout. Changing an
        /// Order changes the XML the device receives.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public PTZSpeed Velocity;

        /// <summary>
        /// Timeout goes out as the xs:duration text the caller supplies, for example PT5S; nothing
        /// here checks or parses it.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 2)]
        [XmlElement(DataType = "duration")]
        public string Timeout;

        public ContinuousMoveRequest()
        {
        }

        public ContinuousMoveRequest(string ProfileToken, PTZSpeed Velocity, string Timeout)
        {
            this.ProfileToken = ProfileToken;
            this.Velocity = Velocity;
            this.Timeout = Timeout;
        }
    }

    /// <summary>
    /// This response has no members, so a Task that completes without a fault is the only sign that
    /// the device accepted the call. The other empty responses work the same way.
    /// </summary>
    [MessageContract(WrapperName = "ContinuousMoveResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class ContinuousMoveResponse
    {
        public ContinuousMoveResponse()
        {
        }
    }

    [MessageContract(WrapperName = "RelativeMove", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class RelativeMoveRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        /// <summary>
        /// Translation and Speed both hold PanTilt and Zoom, but they are separate types with
        /// separate roles in the body.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public PTZVector Translation;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 2)]
        public PTZSpeed Speed;

        public RelativeMoveRequest()
        {
        }

        public RelativeMoveRequest(string ProfileToken, PTZVector Translation, PTZSpeed Speed)
        {
            this.ProfileToken = ProfileToken;
            this.Translation = Translation;
            this.Speed = Speed;
        }
    }

    [MessageContract(WrapperName = "RelativeMoveResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class RelativeMoveResponse
    {
        public RelativeMoveResponse()
        {
        }
    }

    [MessageContract(WrapperName = "Stop", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class StopRequest1
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        /// <summary>
        /// PanTilt and Zoom are plain bools with no Specified flag, so both are always sent. A
        /// false value is written explicitly and never left out.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public bool PanTilt;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 2)]
        public bool Zoom;

        public StopRequest1()
        {
        }

        /// <summary>
        /// For example, StopRequest1(token, true, false) sends PanTilt true and Zoom false.
        /// </summary>
        public StopRequest1(string ProfileToken, bool PanTilt, bool Zoom)
        {
            this.ProfileToken = ProfileToken;
            this.PanTilt = PanTilt;
            this.Zoom = Zoom;
        }
    }

    [MessageContract(WrapperName = "StopResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class StopResponse1
    {
        public StopResponse1()
        {
        }
    }

    [MessageContract(WrapperName = "GetPresets", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GetPresetsRequest1
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        public GetPresetsRequest1()
        {
        }

        public GetPresetsRequest1(string ProfileToken)
        {
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "GetPresetsResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GetPresetsResponse1
    {
        /// <summary>
        /// Presets arrive as sibling Preset elements; each one carries its token as an attribute.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        [XmlElement("Preset")]
        public PTZPreset[] Preset;

        public GetPresetsResponse1()
        {
        }

        public GetPresetsResponse1(PTZPreset[] Preset)
        {
            this.Preset = Preset;
        }
    }

    [MessageContract(WrapperName = "SetPreset", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class SetPresetRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        /// <summary>
        /// The element order is ProfileToken, PresetName, PresetToken, as set by Order 0 to 2.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public string PresetName;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 2)]
        public string PresetToken;

        public SetPresetRequest()
        {
        }

        public SetPresetRequest(string ProfileToken, string PresetName, string PresetToken)
        {
            this.ProfileToken = ProfileToken;
            this.PresetName = PresetName;
            this.PresetToken = PresetToken;
        }
    }

    [MessageContract(WrapperName = "SetPresetResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class SetPresetResponse
    {
        /// <summary>
        /// This is the token the device reports for the preset. RemovePreset and GotoPreset name
        /// presets by such tokens.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string PresetToken;

        public SetPresetResponse()
        {
        }

        public SetPresetResponse(string PresetToken)
        {
            this.PresetToken = PresetToken;
        }
    }

    [MessageContract(WrapperName = "RemovePreset", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class RemovePresetRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public string PresetToken;

        public RemovePresetRequest()
        {
        }

        public RemovePresetRequest(string ProfileToken, string PresetToken)
        {
            this.ProfileToken = ProfileToken;
            this.PresetToken = PresetToken;
        }
    }

    [MessageContract(WrapperName = "RemovePresetResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class RemovePresetResponse
    {
        public RemovePresetResponse()
        {
        }
    }

    [MessageContract(WrapperName = "GotoPreset", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GotoPresetRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        /// <summary>
        /// The same kind of preset token that GetPresets and SetPreset return.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public string PresetToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 2)]
        public PTZSpeed Speed;

        public GotoPresetRequest()
        {
        }

        public GotoPresetRequest(string ProfileToken, string PresetToken, PTZSpeed Speed)
        {
            this.ProfileToken = ProfileToken;
            this.PresetToken = PresetToken;
            this.Speed = Speed;
        }
    }

    [MessageContract(WrapperName = "GotoPresetResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GotoPresetResponse
    {
        public GotoPresetResponse()
        {
        }
    }

    [MessageContract(WrapperName = "GotoHomePosition", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GotoHomePositionRequest
    {
        /// <summary>
        /// Like the other requests, the target is named by ProfileToken, the token attribute of a
        /// media Profile.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 1)]
        public PTZSpeed Speed;

        public GotoHomePositionRequest()
        {
        }

        public GotoHomePositionRequest(string ProfileToken, PTZSpeed Speed)
        {
            this.ProfileToken = ProfileToken;
            this.Speed = Speed;
        }
    }

    [MessageContract(WrapperName = "GotoHomePositionResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class GotoHomePositionResponse
    {
        public GotoHomePositionResponse()
        {
        }
    }

    [MessageContract(WrapperName = "SetHomePosition", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class SetHomePositionRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.PTZ, Order = 0)]
        public string ProfileToken;

        public SetHomePositionRequest()
        {
        }

        public SetHomePositionRequest(string ProfileToken)
        {
            this.ProfileToken = ProfileToken;
        }
    }

    [MessageContract(WrapperName = "SetHomePositionResponse", WrapperNamespace = OnvifNamespaces.PTZ, IsWrapped = true)]
    public class SetHomePositionResponse
    {
        public SetHomePositionResponse()
        {
        }
    }

    /// <summary>PTZ service (tptz): nodes, moves, presets and home position.</summary>
    [ServiceContract(Namespace = OnvifNamespaces.PTZ, ConfigurationName = "Services.PTZ")]
    public interface PTZ
    {
        /// <summary>
        /// Action is the SOAP action sent with the request. It repeats the PTZ namespace literally,
        /// so the two must change together. ReplyAction "*" lets WCF accept the reply whatever
        /// action it carries. ConfigurationName on the interface is the contract name that endpoint
        /// configuration refers to.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetNodes", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetNodesResponse> GetNodesAsync(GetNodesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetConfigurations", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetConfigurationsResponse> GetConfigurationsAsync(GetConfigurationsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/ContinuousMove", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<ContinuousMoveResponse> ContinuousMoveAsync(ContinuousMoveRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/RelativeMove", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RelativeMoveResponse> RelativeMoveAsync(RelativeMoveRequest request);

        /// <summary>
        /// StopAsync and the move methods all take a ProfileToken, so a stop is aimed at the same
        /// profile the move used.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/Stop", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<StopResponse1> StopAsync(StopRequest1 request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetPresetsResponse1> GetPresetsAsync(GetPresetsRequest1 request);

        /// <summary>
        /// The task's result holds the preset token in SetPresetResponse.PresetToken.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/SetPreset", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetPresetResponse> SetPresetAsync(SetPresetRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/RemovePreset", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RemovePresetResponse> RemovePresetAsync(RemovePresetRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GotoPreset", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GotoPresetResponse> GotoPresetAsync(GotoPresetRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GotoHomePosition", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GotoHomePositionResponse> GotoHomePositionAsync(GotoHomePositionRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/SetHomePosition", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetHomePositionResponse> SetHomePositionAsync(SetHomePositionRequest request);
    }

}
