/*
 * Defines the SOAP messages and client contract for device management. The operations read the
 * clock, capabilities, service list and identity; read and write network interfaces and protocols;
 * reboot; and set a relay. Each request and response class becomes a wrapper element named after
 * its operation in the Device namespace, with its fields as ordered children. The Device interface
 * pairs each message with its SOAP action, for a WCF channel that returns the reply as a task.
 * GetCapabilities and GetServices both report service XAddr values, in the Capabilities and
 * Service shapes respectively, so either can locate the other services.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// Empty body. The reply's SystemDateTime carries UTC time, local time and the time zone
    /// together.
    /// </summary>
    [MessageContract(WrapperName = "GetSystemDateAndTime", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetSystemDateAndTimeRequest
    {
        public GetSystemDateAndTimeRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetSystemDateAndTimeResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetSystemDateAndTimeResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public SystemDateTime SystemDateAndTime;

        /// <summary>
        /// Kept beside the value constructor, which would otherwise suppress the implicit
        /// parameterless constructor.
        /// </summary>
        public GetSystemDateAndTimeResponse()
        {
        }

        public GetSystemDateAndTimeResponse(SystemDateTime SystemDateAndTime)
        {
            this.SystemDateAndTime = SystemDateAndTime;
        }
    }

    [MessageContract(WrapperName = "GetCapabilities", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetCapabilitiesRequest
    {
        /// <summary>
        /// Each requested category is written as its own Category element directly in the wrapper.
        /// A null array writes no Category elements at all.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        [XmlElement("Category")]
        public CapabilityCategory[] Category;

        public GetCapabilitiesRequest()
        {
        }

        public GetCapabilitiesRequest(CapabilityCategory[] Category)
        {
            this.Category = Category;
        }
    }

    [MessageContract(WrapperName = "GetCapabilitiesResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetCapabilitiesResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public Capabilities Capabilities;

        public GetCapabilitiesResponse()
        {
        }

        public GetCapabilitiesResponse(Capabilities Capabilities)
        {
            this.Capabilities = Capabilities;
        }
    }

    [MessageContract(WrapperName = "GetServices", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetServicesRequest
    {
        /// <summary>
        /// A bool body member is always written, so false goes out as an explicit element rather
        /// than being left out.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public bool IncludeCapability;

        public GetServicesRequest()
        {
        }

        public GetServicesRequest(bool IncludeCapability)
        {
            this.IncludeCapability = IncludeCapability;
        }
    }

    [MessageContract(WrapperName = "GetServicesResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetServicesResponse
    {
        /// <summary>
        /// One Service element per service the device lists. Each item's Namespace is what
        /// distinguishes one service from another.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        [XmlElement("Service")]
        public Service[] Service;

        public GetServicesResponse()
        {
        }

        public GetServicesResponse(Service[] Service)
        {
            this.Service = Service;
        }
    }

    [MessageContract(WrapperName = "GetDeviceInformation", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetDeviceInformationRequest
    {
        public GetDeviceInformationRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetDeviceInformationResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetDeviceInformationResponse
    {
        /// <summary>
        /// Order 0 to 4 sets the sequence of these five elements inside the wrapper: Manufacturer,
        /// Model, FirmwareVersion, SerialNumber, HardwareId.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public string Manufacturer;

        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 1)]
        public string Model;

        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 2)]
        public string FirmwareVersion;

        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 3)]
        public string SerialNumber;

        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 4)]
        public string HardwareId;

        public GetDeviceInformationResponse()
        {
        }

        /// <summary>
        /// Sets all five identity fields. The argument order matches the Order values above.
        /// </summary>
        public GetDeviceInformationResponse(string Manufacturer, string Model, string FirmwareVersion, string SerialNumber, string HardwareId)
        {
            this.Manufacturer = Manufacturer;
            this.Model = Model;
            this.FirmwareVersion = FirmwareVersion;
            this.SerialNumber = SerialNumber;
            this.HardwareId = HardwareId;
        }
    }

    [MessageContract(WrapperName = "GetNetworkInterfaces", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetNetworkInterfacesRequest
    {
        public GetNetworkInterfacesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetNetworkInterfacesResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetNetworkInterfacesResponse
    {
        /// <summary>
        /// Flat array: one NetworkInterfaces element per interface, directly under the response
        /// wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        [XmlElement("NetworkInterfaces")]
        public NetworkInterface[] NetworkInterfaces;

        public GetNetworkInterfacesResponse()
        {
        }

        public GetNetworkInterfacesResponse(NetworkInterface[] NetworkInterfaces)
        {
            this.NetworkInterfaces = NetworkInterfaces;
        }
    }

    [MessageContract(WrapperName = "SetNetworkInterfaces", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SetNetworkInterfacesRequest
    {
        /// <summary>
        /// The token selects which interface to change. The new settings follow in NetworkInterface
        /// as the Order 1 element.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public string InterfaceToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 1)]
        public NetworkInterfaceSetConfiguration NetworkInterface;

        public SetNetworkInterfacesRequest()
        {
        }

        public SetNetworkInterfacesRequest(string InterfaceToken, NetworkInterfaceSetConfiguration NetworkInterface)
        {
            this.InterfaceToken = InterfaceToken;
            this.NetworkInterface = NetworkInterface;
        }
    }

    [MessageContract(WrapperName = "SetNetworkInterfacesResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SetNetworkInterfacesResponse
    {
        /// <summary>
        /// The device's report that the change needs a restart. SystemRebootAsync is the operation
        /// in this contract that performs one.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public bool RebootNeeded;

        public SetNetworkInterfacesResponse()
        {
        }

        public SetNetworkInterfacesResponse(bool RebootNeeded)
        {
            this.RebootNeeded = RebootNeeded;
        }
    }

    [MessageContract(WrapperName = "GetNetworkProtocols", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetNetworkProtocolsRequest
    {
        public GetNetworkProtocolsRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetNetworkProtocolsResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class GetNetworkProtocolsResponse
    {
        /// <summary>
        /// Flat array of NetworkProtocols elements, one per protocol.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        [XmlElement("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;

        public GetNetworkProtocolsResponse()
        {
        }

        public GetNetworkProtocolsResponse(NetworkProtocol[] NetworkProtocols)
        {
            this.NetworkProtocols = NetworkProtocols;
        }
    }

    [MessageContract(WrapperName = "SetNetworkProtocols", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SetNetworkProtocolsRequest
    {
        /// <summary>
        /// Written in the same flat NetworkProtocols shape that GetNetworkProtocolsResponse reads.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        [XmlElement("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;

        public SetNetworkProtocolsRequest()
        {
        }

        public SetNetworkProtocolsRequest(NetworkProtocol[] NetworkProtocols)
        {
            this.NetworkProtocols = NetworkProtocols;
        }
    }

    [MessageContract(WrapperName = "SetNetworkProtocolsResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SetNetworkProtocolsResponse
    {
        public SetNetworkProtocolsResponse()
        {
        }
    }

    /// <summary>
    /// Empty body: the wrapper element alone asks for the reboot.
    /// </summary>
    [MessageContract(WrapperName = "SystemReboot", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SystemRebootRequest
    {
        public SystemRebootRequest()
        {
        }
    }

    [MessageContract(WrapperName = "SystemRebootResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SystemRebootResponse
    {
        /// <summary>
        /// Free text from the device. Nothing in these messages parses it.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public string Message;

        public SystemRebootResponse()
        {
        }

        public SystemRebootResponse(string Message)
        {
            this.Message = Message;
        }
    }

    /// <summary>
    /// Device-namespace form of SetRelayOutputSettings: a token and a settings object as two
    /// ordered elements. The DeviceIO form instead sends one whole RelayOutput.
    /// </summary>
    [MessageContract(WrapperName = "SetRelayOutputSettings", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SetRelayOutputSettingsRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 0)]
        public string RelayOutputToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Device, Order = 1)]
        public RelayOutputSettings Properties;

        public SetRelayOutputSettingsRequest()
        {
        }

        public SetRelayOutputSettingsRequest(string RelayOutputToken, RelayOutputSettings Properties)
        {
            this.RelayOutputToken = RelayOutputToken;
            this.Properties = Properties;
        }
    }

    [MessageContract(WrapperName = "SetRelayOutputSettingsResponse", WrapperNamespace = OnvifNamespaces.Device, IsWrapped = true)]
    public class SetRelayOutputSettingsResponse
    {
        public SetRelayOutputSettingsResponse()
        {
        }
    }

    /// <summary>Device management service (tds): clock, capabilities, identity, network settings, reboot.</summary>
    [ServiceContract(Namespace = OnvifNamespaces.Device, ConfigurationName = "Services.Device")]
    public interface Device
    {
        /// <summary>
        /// Each Action must equal the device's operation URI, because the SOAP action is what the
        /// device dispatches on. ReplyAction * accepts a reply with any action, and SupportFaults
        /// routes declared faults through XmlSerializer.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetSystemDateAndTime", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetSystemDateAndTimeResponse> GetSystemDateAndTimeAsync(GetSystemDateAndTimeRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetCapabilities", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetCapabilitiesResponse> GetCapabilitiesAsync(GetCapabilitiesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetServices", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetServicesResponse> GetServicesAsync(GetServicesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetDeviceInformation", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetDeviceInformationResponse> GetDeviceInformationAsync(GetDeviceInformationRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetNetworkInterfaces", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetNetworkInterfacesResponse> GetNetworkInterfacesAsync(GetNetworkInterfacesRequest request);

        /// <summary>
        /// Returns only the RebootNeeded flag. The applied settings are not echoed back and must be
        /// read again with GetNetworkInterfacesAsync.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetNetworkInterfaces", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetNetworkInterfacesResponse> SetNetworkInterfacesAsync(SetNetworkInterfacesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetNetworkProtocols", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetNetworkProtocolsResponse> GetNetworkProtocolsAsync(GetNetworkProtocolsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetNetworkProtocols", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetNetworkProtocolsResponse> SetNetworkProtocolsAsync(SetNetworkProtocolsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SystemReboot", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SystemRebootResponse> SystemRebootAsync(SystemRebootRequest request);

        /// <summary>
        /// Same operation name as SetRelayOutputSettingsAsync on DeviceIOPort, but sent to the
        /// device service with a token and settings.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetRelayOutputSettings", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<SetRelayOutputSettingsResponse> SetRelayOutputSettingsAsync(SetRelayOutputSettingsRequest request);
    }

}
