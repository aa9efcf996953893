namespace onvif10_display {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetServiceCapabilitiesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public onvif.services.Capabilities9 Capabilities;
        
        public GetServiceCapabilitiesResponse() {
        }
        
        public GetServiceCapabilitiesResponse(onvif.services.Capabilities9 Capabilities) {
            this.Capabilities = Capabilities;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLayout", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetLayoutRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetLayoutRequest() {
        }
        
        public GetLayoutRequest(string VideoOutput, System.Xml.XmlElement[] Any) {
            this.VideoOutput = VideoOutput;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLayoutResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetLayoutResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public onvif.services.Layout Layout;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetLayoutResponse() {
        }
        
        public GetLayoutResponse(onvif.services.Layout Layout, System.Xml.XmlElement[] Any) {
            this.Layout = Layout;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetLayout", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class SetLayoutRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=1)]
        public onvif.services.Layout Layout;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public SetLayoutRequest() {
        }
        
        public SetLayoutRequest(string VideoOutput, onvif.services.Layout Layout, System.Xml.XmlElement[] Any) {
            this.VideoOutput = VideoOutput;
            this.Layout = Layout;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetLayoutResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class SetLayoutResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public SetLayoutResponse() {
        }
        
        public SetLayoutResponse(System.Xml.XmlElement[] Any) {
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDisplayOptions", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetDisplayOptionsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetDisplayOptionsRequest() {
        }
        
        public GetDisplayOptionsRequest(string VideoOutput, System.Xml.XmlElement[] Any) {
            this.VideoOutput = VideoOutput;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDisplayOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetDisplayOptionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public onvif.services.LayoutOptions LayoutOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=1)]
        public onvif.services.CodingCapabilities CodingCapabilities;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetDisplayOptionsResponse() {
        }
        
        public GetDisplayOptionsResponse(onvif.services.LayoutOptions LayoutOptions, onvif.services.CodingCapabilities CodingCapabilities, System.Xml.XmlElement[] Any) {
            this.LayoutOptions = LayoutOptions;
            this.CodingCapabilities = CodingCapabilities;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPaneConfigurations", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetPaneConfigurationsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetPaneConfigurationsRequest() {
        }
        
        public GetPaneConfigurationsRequest(string VideoOutput, System.Xml.XmlElement[] Any) {
            this.VideoOutput = VideoOutput;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPaneConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetPaneConfigurationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PaneConfiguration", Namespace="http://www.onvif.org/ver10/display/wsdl")]
        public onvif.services.PaneConfiguration[] PaneConfiguration;
        
        public GetPaneConfigurationsResponse() {
        }
        
        public GetPaneConfigurationsResponse(onvif.services.PaneConfiguration[] PaneConfiguration) {
            this.PaneConfiguration = PaneConfiguration;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPaneConfiguration", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetPaneConfigurationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=1)]
        public string Pane;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetPaneConfigurationRequest() {
        }
        
        public GetPaneConfigurationRequest(string VideoOutput, string Pane, System.Xml.XmlElement[] Any) {
            this.VideoOutput = VideoOutput;
            this.Pane = Pane;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPaneConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class GetPaneConfigurationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public onvif.services.PaneConfiguration PaneConfiguration;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public GetPaneConfigurationResponse() {
        }
        
        public GetPaneConfigurationResponse(onvif.services.PaneConfiguration PaneConfiguration, System.Xml.XmlElement[] Any) {
            this.PaneConfiguration = PaneConfiguration;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPaneConfigurations", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class SetPaneConfigurationsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("PaneConfiguration", Namespace="http://www.onvif.org/ver10/display/wsdl")]
        public onvif.services.PaneConfiguration[] PaneConfiguration;
        
        public SetPaneConfigurationsRequest() {
        }
        
        public SetPaneConfigurationsRequest(string VideoOutput, onvif.services.PaneConfiguration[] PaneConfiguration) {
            this.VideoOutput = VideoOutput;
            this.PaneConfiguration = PaneConfiguration;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPaneConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class SetPaneConfigurationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public SetPaneConfigurationsResponse() {
        }
        
        public SetPaneConfigurationsResponse(System.Xml.XmlElement[] Any) {
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPaneConfiguration", WrapperNamespace="http://www.onvif.org/ver10/display/wsdl", IsWrapped=true)]
    public class SetPaneConfigurationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=0)]
        public string VideoOutput;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/display/wsdl", Order=1)]
        public onvif.services.PaneConfiguration PaneConfiguration;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        public SetPaneConfigurationRequest() {
        }
        
        public SetPaneConfigurationRequest(string VideoOutput, onvif.services.PaneConfiguration PaneConfiguration, System.Xml.XmlElement[] Any) {
            this.VideoOutput = VideoOutput;
            this.PaneConfiguration = PaneConfiguration;
            this.Any = Any;
        }
    }
}
