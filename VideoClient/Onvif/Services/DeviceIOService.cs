/*
 * Defines the SOAP messages and client contract for relay outputs and digital inputs. Each
 * operation has a request and a response class. Their fields become child elements, in Order
 * sequence, of a wrapper element named after the operation. DeviceIOPort binds each pair to its
 * SOAP action, and a WCF channel built on it serializes the request with XmlSerializer and returns
 * the reply as a task. Two Get requests and all three Set responses carry no body members, so for
 * the Set calls a completed task is the whole result and device errors surface as faults.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// With no body members, an empty GetRelayOutputs wrapper element is the entire request body.
    /// </summary>
    [MessageContract(WrapperName = "GetRelayOutputs", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetRelayOutputsRequest1
    {
        public GetRelayOutputsRequest1()
        {
        }
    }

    [MessageContract(WrapperName = "GetRelayOutputsResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetRelayOutputsResponse1
    {
        /// <summary>
        /// XmlElement on the array writes each relay as its own RelayOutputs element directly
        /// inside the wrapper, with no container element. A reply listing three relays yields a
        /// three-item array.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        [XmlElement("RelayOutputs")]
        public RelayOutput[] RelayOutputs;

        /// <summary>
        /// Kept beside the value constructor below, which would otherwise suppress C#'s implicit
        /// parameterless constructor.
        /// </summary>
        public GetRelayOutputsResponse1()
        {
        }

        public GetRelayOutputsResponse1(RelayOutput[] RelayOutputs)
        {
            this.RelayOutputs = RelayOutputs;
        }
    }

    [MessageContract(WrapperName = "GetRelayOutputOptions", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetRelayOutputOptionsRequest
    {
        /// <summary>
        /// The one body element of this request; the reply still comes back as an array of options.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        public string RelayOutputToken;

        public GetRelayOutputOptionsRequest()
        {
        }

        public GetRelayOutputOptionsRequest(string RelayOutputToken)
        {
            this.RelayOutputToken = RelayOutputToken;
        }
    }

    [MessageContract(WrapperName = "GetRelayOutputOptionsResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetRelayOutputOptionsResponse
    {
        /// <summary>
        /// A flat array like RelayOutputs: each repeated RelayOutputOptions element under the
        /// response wrapper becomes one item.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        [XmlElement("RelayOutputOptions")]
        public RelayOutputOptions[] RelayOutputOptions;

        public GetRelayOutputOptionsResponse()
        {
        }

        public GetRelayOutputOptionsResponse(RelayOutputOptions[] RelayOutputOptions)
        {
            this.RelayOutputOptions = RelayOutputOptions;
        }
    }

    /// <summary>
    /// Shares its wrapper name with the Device service's SetRelayOutputSettings request, but it is
    /// in the DeviceIO namespace and carries a whole RelayOutput rather than a token and settings
    /// pair. Only the namespace tells the two messages apart on the wire.
    /// </summary>
    [MessageContract(WrapperName = "SetRelayOutputSettings", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class SetRelayOutputSettingsRequest1
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        public RelayOutput RelayOutput;

        public SetRelayOutputSettingsRequest1()
        {
        }

        public SetRelayOutputSettingsRequest1(RelayOutput RelayOutput)
        {
            this.RelayOutput = RelayOutput;
        }
    }

    /// <summary>
    /// No body: the caller learns of success only from the task completing without a fault.
    /// </summary>
    [MessageContract(WrapperName = "SetRelayOutputSettingsResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class SetRelayOutputSettingsResponse1
    {
        public SetRelayOutputSettingsResponse1()
        {
        }
    }

    [MessageContract(WrapperName = "SetRelayOutputState", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class SetRelayOutputStateRequest1
    {
        /// <summary>
        /// Order 0 and 1 fix the element sequence: the token first, then LogicalState.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        public string RelayOutputToken;

        /// <summary>
        /// Written as the enum member's name, so the element text is active or inactive.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 1)]
        public RelayLogicalState LogicalState;

        public SetRelayOutputStateRequest1()
        {
        }

        public SetRelayOutputStateRequest1(string RelayOutputToken, RelayLogicalState LogicalState)
        {
            this.RelayOutputToken = RelayOutputToken;
            this.LogicalState = LogicalState;
        }
    }

    [MessageContract(WrapperName = "SetRelayOutputStateResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class SetRelayOutputStateResponse1
    {
        public SetRelayOutputStateResponse1()
        {
        }
    }

    [MessageContract(WrapperName = "GetDigitalInputs", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetDigitalInputsRequest
    {
        public GetDigitalInputsRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetDigitalInputsResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetDigitalInputsResponse
    {
        /// <summary>
        /// Flat array again: one DigitalInputs element per input, with no wrapper list element
        /// around them.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        [XmlElement("DigitalInputs")]
        public DigitalInput[] DigitalInputs;

        public GetDigitalInputsResponse()
        {
        }

        public GetDigitalInputsResponse(DigitalInput[] DigitalInputs)
        {
            this.DigitalInputs = DigitalInputs;
        }
    }

    [MessageContract(WrapperName = "GetDigitalInputConfigurationOptions", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetDigitalInputConfigurationOptionsRequest
    {
        /// <summary>
        /// The element is named plain Token here, unlike RelayOutputToken in the relay options
        /// request. Renaming the field changes the element name the device receives.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        public string Token;

        public GetDigitalInputConfigurationOptionsRequest()
        {
        }

        public GetDigitalInputConfigurationOptionsRequest(string Token)
        {
            this.Token = Token;
        }
    }

    [MessageContract(WrapperName = "GetDigitalInputConfigurationOptionsResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class GetDigitalInputConfigurationOptionsResponse
    {
        /// <summary>
        /// A single options object, not an array, unlike the relay options reply.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        public DigitalInputConfigurationOptions DigitalInputOptions;

        public GetDigitalInputConfigurationOptionsResponse()
        {
        }

        public GetDigitalInputConfigurationOptionsResponse(DigitalInputConfigurationOptions DigitalInputOptions)
        {
            this.DigitalInputOptions = DigitalInputOptions;
        }
    }

    [MessageContract(WrapperName = "SetDigitalInputConfigurations", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class SetDigitalInputConfigurationsRequest
    {
        /// <summary>
        /// Written as flat DigitalInputs elements, the same shape GetDigitalInputsResponse reads.
        /// An array obtained from GetDigitalInputsAsync therefore already has the form this request
        /// sends.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.DeviceIO, Order = 0)]
        [XmlElement("DigitalInputs")]
        public DigitalInput[] DigitalInputs;

        public SetDigitalInputConfigurationsRequest()
        {
        }

        public SetDigitalInputConfigurationsRequest(DigitalInput[] DigitalInputs)
        {
            this.DigitalInputs = DigitalInputs;
        }
    }

    [MessageContract(WrapperName = "SetDigitalInputConfigurationsResponse", WrapperNamespace = OnvifNamespaces.DeviceIO, IsWrapped = true)]
    public class SetDigitalInputConfigurationsResponse
    {
        public SetDigitalInputConfigurationsResponse()
        {
        }
    }

    /// <summary>Device IO service (tmd): relay outputs and digital inputs.</summary>
    [ServiceContract(Namespace = OnvifNamespaces.DeviceIO, ConfigurationName = "Services.DeviceIOPort")]
    public interface DeviceIOPort
    {
        /// <summary>
        /// Action is the SOAP action sent with the request. ReplyAction * accepts a reply carrying
        /// any action. XmlSerializerFormat with SupportFaults makes both the messages and declared
        /// faults go through XmlSerializer.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputs", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetRelayOutputsResponse1> GetRelayOutputsAsync(GetRelayOutputsRequest1 request);

        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputOptions", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetRelayOutputOptionsResponse> GetRelayOutputOptionsAsync(GetRelayOutputOptionsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/SetRelayOutputSettings", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetRelayOutputSettingsResponse1> SetRelayOutputSettingsAsync(SetRelayOutputSettingsRequest1 request);

        /// <summary>
        /// Switches one relay, chosen by token, to active or inactive. SetRelayOutputSettingsAsync,
        /// by contrast, replaces the relay's mode, delay and idle state.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/SetRelayOutputState", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetRelayOutputStateResponse1> SetRelayOutputStateAsync(SetRelayOutputStateRequest1 request);

        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputs", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetDigitalInputsResponse> GetDigitalInputsAsync(GetDigitalInputsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputConfigurationOptions", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetDigitalInputConfigurationOptionsResponse> GetDigitalInputConfigurationOptionsAsync(GetDigitalInputConfigurationOptionsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/SetDigitalInputConfigurations", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetDigitalInputConfigurationsResponse> SetDigitalInputConfigurationsAsync(SetDigitalInputConfigurationsRequest request);
    }

}
