using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Onvif.Services
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SendReceiveSerialCommand", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public class SendReceiveSerialCommandRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public string Token;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=1)]
        public Onvif.Services.SerialData SerialData;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration")]
        public string TimeOut;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string DataLength;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=4)]
        public string Delimiter;
        
        public SendReceiveSerialCommandRequest()
        {
        }
        
        public SendReceiveSerialCommandRequest(string Token, Onvif.Services.SerialData SerialData, string TimeOut, string DataLength, string Delimiter)
        {
            this.Token = Token;
            this.SerialData = SerialData;
            this.TimeOut = TimeOut;
            this.DataLength = DataLength;
            this.Delimiter = Delimiter;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SendReceiveSerialCommandResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public class SendReceiveSerialCommandResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public Onvif.Services.SerialData SerialData;
        
        public SendReceiveSerialCommandResponse()
        {
        }
        
        public SendReceiveSerialCommandResponse(Onvif.Services.SerialData SerialData)
        {
            this.SerialData = SerialData;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeviceIOPortClient : System.ServiceModel.ClientBase<Onvif.Services.DeviceIOPort>, Onvif.Services.DeviceIOPort
    {
        public DeviceIOPortClient()
        {
        }
        
        public DeviceIOPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public DeviceIOPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public DeviceIOPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public DeviceIOPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public Onvif.Services.GetServiceCapabilitiesResponse5 GetServiceCapabilities(Onvif.Services.GetServiceCapabilitiesRequest5 request)
        {
            return base.Channel.GetServiceCapabilities(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetServiceCapabilitiesResponse5> GetServiceCapabilitiesAsync(Onvif.Services.GetServiceCapabilitiesRequest5 request)
        {
            return base.Channel.GetServiceCapabilitiesAsync(request);
        }
        
        public Onvif.Services.GetRelayOutputOptionsResponse GetRelayOutputOptions(Onvif.Services.GetRelayOutputOptionsRequest request)
        {
            return base.Channel.GetRelayOutputOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetRelayOutputOptionsResponse> GetRelayOutputOptionsAsync(Onvif.Services.GetRelayOutputOptionsRequest request)
        {
            return base.Channel.GetRelayOutputOptionsAsync(request);
        }
        
        public Onvif.Services.GetAudioSourcesResponse1 GetAudioSources(Onvif.Services.GetAudioSourcesRequest1 request)
        {
            return base.Channel.GetAudioSources(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetAudioSourcesResponse1> GetAudioSourcesAsync(Onvif.Services.GetAudioSourcesRequest1 request)
        {
            return base.Channel.GetAudioSourcesAsync(request);
        }
        
        public Onvif.Services.GetAudioOutputsResponse1 GetAudioOutputs(Onvif.Services.GetAudioOutputsRequest1 request)
        {
            return base.Channel.GetAudioOutputs(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetAudioOutputsResponse1> GetAudioOutputsAsync(Onvif.Services.GetAudioOutputsRequest1 request)
        {
            return base.Channel.GetAudioOutputsAsync(request);
        }
        
        public Onvif.Services.GetVideoSourcesResponse1 GetVideoSources(Onvif.Services.GetVideoSourcesRequest1 request)
        {
            return base.Channel.GetVideoSources(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetVideoSourcesResponse1> GetVideoSourcesAsync(Onvif.Services.GetVideoSourcesRequest1 request)
        {
            return base.Channel.GetVideoSourcesAsync(request);
        }
        
        public Onvif.Services.GetVideoOutputsResponse GetVideoOutputs(Onvif.Services.GetVideoOutputsRequest request)
        {
            return base.Channel.GetVideoOutputs(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetVideoOutputsResponse> GetVideoOutputsAsync(Onvif.Services.GetVideoOutputsRequest request)
        {
            return base.Channel.GetVideoOutputsAsync(request);
        }
        
        public Onvif.Services.GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(Onvif.Services.GetVideoSourceConfigurationRequest1 request)
        {
            return base.Channel.GetVideoSourceConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetVideoSourceConfigurationResponse1> GetVideoSourceConfigurationAsync(Onvif.Services.GetVideoSourceConfigurationRequest1 request)
        {
            return base.Channel.GetVideoSourceConfigurationAsync(request);
        }
        
        public Onvif.Services.GetVideoOutputConfigurationResponse GetVideoOutputConfiguration(Onvif.Services.GetVideoOutputConfigurationRequest request)
        {
            return base.Channel.GetVideoOutputConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetVideoOutputConfigurationResponse> GetVideoOutputConfigurationAsync(Onvif.Services.GetVideoOutputConfigurationRequest request)
        {
            return base.Channel.GetVideoOutputConfigurationAsync(request);
        }
        
        public Onvif.Services.GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(Onvif.Services.GetAudioSourceConfigurationRequest1 request)
        {
            return base.Channel.GetAudioSourceConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetAudioSourceConfigurationResponse1> GetAudioSourceConfigurationAsync(Onvif.Services.GetAudioSourceConfigurationRequest1 request)
        {
            return base.Channel.GetAudioSourceConfigurationAsync(request);
        }
        
        public Onvif.Services.GetAudioOutputConfigurationResponse1 GetAudioOutputConfiguration(Onvif.Services.GetAudioOutputConfigurationRequest1 request)
        {
            return base.Channel.GetAudioOutputConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetAudioOutputConfigurationResponse1> GetAudioOutputConfigurationAsync(Onvif.Services.GetAudioOutputConfigurationRequest1 request)
        {
            return base.Channel.GetAudioOutputConfigurationAsync(request);
        }
        
        public Onvif.Services.SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(Onvif.Services.SetVideoSourceConfigurationRequest1 request)
        {
            return base.Channel.SetVideoSourceConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetVideoSourceConfigurationResponse1> SetVideoSourceConfigurationAsync(Onvif.Services.SetVideoSourceConfigurationRequest1 request)
        {
            return base.Channel.SetVideoSourceConfigurationAsync(request);
        }
        
        public Onvif.Services.SetVideoOutputConfigurationResponse SetVideoOutputConfiguration(Onvif.Services.SetVideoOutputConfigurationRequest request)
        {
            return base.Channel.SetVideoOutputConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetVideoOutputConfigurationResponse> SetVideoOutputConfigurationAsync(Onvif.Services.SetVideoOutputConfigurationRequest request)
        {
            return base.Channel.SetVideoOutputConfigurationAsync(request);
        }
        
        public Onvif.Services.SetAudioSourceConfigurationResponse1 SetAudioSourceConfiguration(Onvif.Services.SetAudioSourceConfigurationRequest1 request)
        {
            return base.Channel.SetAudioSourceConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetAudioSourceConfigurationResponse1> SetAudioSourceConfigurationAsync(Onvif.Services.SetAudioSourceConfigurationRequest1 request)
        {
            return base.Channel.SetAudioSourceConfigurationAsync(request);
        }
        
        public Onvif.Services.SetAudioOutputConfigurationResponse1 SetAudioOutputConfiguration(Onvif.Services.SetAudioOutputConfigurationRequest1 request)
        {
            return base.Channel.SetAudioOutputConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetAudioOutputConfigurationResponse1> SetAudioOutputConfigurationAsync(Onvif.Services.SetAudioOutputConfigurationRequest1 request)
        {
            return base.Channel.SetAudioOutputConfigurationAsync(request);
        }
        
        public Onvif.Services.GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(Onvif.Services.GetVideoSourceConfigurationOptionsRequest1 request)
        {
            return base.Channel.GetVideoSourceConfigurationOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetVideoSourceConfigurationOptionsResponse1> GetVideoSourceConfigurationOptionsAsync(Onvif.Services.GetVideoSourceConfigurationOptionsRequest1 request)
        {
            return base.Channel.GetVideoSourceConfigurationOptionsAsync(request);
        }
        
        public Onvif.Services.GetVideoOutputConfigurationOptionsResponse GetVideoOutputConfigurationOptions(Onvif.Services.GetVideoOutputConfigurationOptionsRequest request)
        {
            return base.Channel.GetVideoOutputConfigurationOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetVideoOutputConfigurationOptionsResponse> GetVideoOutputConfigurationOptionsAsync(Onvif.Services.GetVideoOutputConfigurationOptionsRequest request)
        {
            return base.Channel.GetVideoOutputConfigurationOptionsAsync(request);
        }
        
        public Onvif.Services.GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(Onvif.Services.GetAudioSourceConfigurationOptionsRequest1 request)
        {
            return base.Channel.GetAudioSourceConfigurationOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetAudioSourceConfigurationOptionsResponse1> GetAudioSourceConfigurationOptionsAsync(Onvif.Services.GetAudioSourceConfigurationOptionsRequest1 request)
        {
            return base.Channel.GetAudioSourceConfigurationOptionsAsync(request);
        }
        
        public Onvif.Services.GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(Onvif.Services.GetAudioOutputConfigurationOptionsRequest1 request)
        {
            return base.Channel.GetAudioOutputConfigurationOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetAudioOutputConfigurationOptionsResponse1> GetAudioOutputConfigurationOptionsAsync(Onvif.Services.GetAudioOutputConfigurationOptionsRequest1 request)
        {
            return base.Channel.GetAudioOutputConfigurationOptionsAsync(request);
        }
        
        public Onvif.Services.GetRelayOutputsResponse1 GetRelayOutputs(Onvif.Services.GetRelayOutputsRequest1 request)
        {
            return base.Channel.GetRelayOutputs(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetRelayOutputsResponse1> GetRelayOutputsAsync(Onvif.Services.GetRelayOutputsRequest1 request)
        {
            return base.Channel.GetRelayOutputsAsync(request);
        }
        
        public Onvif.Services.SetRelayOutputSettingsResponse1 SetRelayOutputSettings(Onvif.Services.SetRelayOutputSettingsRequest1 request)
        {
            return base.Channel.SetRelayOutputSettings(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetRelayOutputSettingsResponse1> SetRelayOutputSettingsAsync(Onvif.Services.SetRelayOutputSettingsRequest1 request)
        {
            return base.Channel.SetRelayOutputSettingsAsync(request);
        }
        
        public Onvif.Services.SetRelayOutputStateResponse1 SetRelayOutputState(Onvif.Services.SetRelayOutputStateRequest1 request)
        {
            return base.Channel.SetRelayOutputState(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetRelayOutputStateResponse1> SetRelayOutputStateAsync(Onvif.Services.SetRelayOutputStateRequest1 request)
        {
            return base.Channel.SetRelayOutputStateAsync(request);
        }
        
        public Onvif.Services.GetDigitalInputsResponse GetDigitalInputs(Onvif.Services.GetDigitalInputsRequest request)
        {
            return base.Channel.GetDigitalInputs(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetDigitalInputsResponse> GetDigitalInputsAsync(Onvif.Services.GetDigitalInputsRequest request)
        {
            return base.Channel.GetDigitalInputsAsync(request);
        }
        
        public Onvif.Services.GetDigitalInputConfigurationOptionsResponse GetDigitalInputConfigurationOptions(Onvif.Services.GetDigitalInputConfigurationOptionsRequest request)
        {
            return base.Channel.GetDigitalInputConfigurationOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetDigitalInputConfigurationOptionsResponse> GetDigitalInputConfigurationOptionsAsync(Onvif.Services.GetDigitalInputConfigurationOptionsRequest request)
        {
            return base.Channel.GetDigitalInputConfigurationOptionsAsync(request);
        }
        
        public Onvif.Services.SetDigitalInputConfigurationsResponse SetDigitalInputConfigurations(Onvif.Services.SetDigitalInputConfigurationsRequest request)
        {
            return base.Channel.SetDigitalInputConfigurations(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetDigitalInputConfigurationsResponse> SetDigitalInputConfigurationsAsync(Onvif.Services.SetDigitalInputConfigurationsRequest request)
        {
            return base.Channel.SetDigitalInputConfigurationsAsync(request);
        }
        
        public Onvif.Services.GetSerialPortsResponse GetSerialPorts(Onvif.Services.GetSerialPortsRequest request)
        {
            return base.Channel.GetSerialPorts(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetSerialPortsResponse> GetSerialPortsAsync(Onvif.Services.GetSerialPortsRequest request)
        {
            return base.Channel.GetSerialPortsAsync(request);
        }
        
        public Onvif.Services.GetSerialPortConfigurationResponse GetSerialPortConfiguration(Onvif.Services.GetSerialPortConfigurationRequest request)
        {
            return base.Channel.GetSerialPortConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetSerialPortConfigurationResponse> GetSerialPortConfigurationAsync(Onvif.Services.GetSerialPortConfigurationRequest request)
        {
            return base.Channel.GetSerialPortConfigurationAsync(request);
        }
        
        public Onvif.Services.SetSerialPortConfigurationResponse SetSerialPortConfiguration(Onvif.Services.SetSerialPortConfigurationRequest request)
        {
            return base.Channel.SetSerialPortConfiguration(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SetSerialPortConfigurationResponse> SetSerialPortConfigurationAsync(Onvif.Services.SetSerialPortConfigurationRequest request)
        {
            return base.Channel.SetSerialPortConfigurationAsync(request);
        }
        
        public Onvif.Services.GetSerialPortConfigurationOptionsResponse GetSerialPortConfigurationOptions(Onvif.Services.GetSerialPortConfigurationOptionsRequest request)
        {
            return base.Channel.GetSerialPortConfigurationOptions(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.GetSerialPortConfigurationOptionsResponse> GetSerialPortConfigurationOptionsAsync(Onvif.Services.GetSerialPortConfigurationOptionsRequest request)
        {
            return base.Channel.GetSerialPortConfigurationOptionsAsync(request);
        }
        
        public Onvif.Services.SendReceiveSerialCommandResponse SendReceiveSerialCommand(Onvif.Services.SendReceiveSerialCommandRequest request)
        {
            return base.Channel.SendReceiveSerialCommand(request);
        }
        
        public System.Threading.Tasks.Task<Onvif.Services.SendReceiveSerialCommandResponse> SendReceiveSerialCommandAsync(Onvif.Services.SendReceiveSerialCommandRequest request)
        {
            return base.Channel.SendReceiveSerialCommandAsync(request);
        }
    }
}
