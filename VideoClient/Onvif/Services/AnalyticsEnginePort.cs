namespace Onvif.Services
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/analytics/wsdl", ConfigurationName="Services.AnalyticsEnginePort")]
    public interface AnalyticsEnginePort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.GetServiceCapabilitiesResponse6 GetServiceCapabilities(Onvif.Services.GetServiceCapabilitiesRequest6 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.GetServiceCapabilitiesResponse6> GetServiceCapabilitiesAsync(Onvif.Services.GetServiceCapabilitiesRequest6 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetSupportedAnalyticsModules", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.GetSupportedAnalyticsModulesResponse GetSupportedAnalyticsModules(Onvif.Services.GetSupportedAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetSupportedAnalyticsModules", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.GetSupportedAnalyticsModulesResponse> GetSupportedAnalyticsModulesAsync(Onvif.Services.GetSupportedAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetAnalyticsModuleOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.GetAnalyticsModuleOptionsResponse GetAnalyticsModuleOptions(Onvif.Services.GetAnalyticsModuleOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetAnalyticsModuleOptions", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.GetAnalyticsModuleOptionsResponse> GetAnalyticsModuleOptionsAsync(Onvif.Services.GetAnalyticsModuleOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/CreateAnalyticsModules", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.CreateAnalyticsModulesResponse CreateAnalyticsModules(Onvif.Services.CreateAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/CreateAnalyticsModules", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.CreateAnalyticsModulesResponse> CreateAnalyticsModulesAsync(Onvif.Services.CreateAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/DeleteAnalyticsModules", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.DeleteAnalyticsModulesResponse DeleteAnalyticsModules(Onvif.Services.DeleteAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/DeleteAnalyticsModules", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.DeleteAnalyticsModulesResponse> DeleteAnalyticsModulesAsync(Onvif.Services.DeleteAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetAnalyticsModules", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.GetAnalyticsModulesResponse GetAnalyticsModules(Onvif.Services.GetAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/GetAnalyticsModules", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.GetAnalyticsModulesResponse> GetAnalyticsModulesAsync(Onvif.Services.GetAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/ModifyAnalyticsModules", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Onvif.Services.DeviceEntity))]
        Onvif.Services.ModifyAnalyticsModulesResponse ModifyAnalyticsModules(Onvif.Services.ModifyAnalyticsModulesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/analytics/wsdl/ModifyAnalyticsModules", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.ModifyAnalyticsModulesResponse> ModifyAnalyticsModulesAsync(Onvif.Services.ModifyAnalyticsModulesRequest request);
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    public enum AutoFocusMode
    {
        
        /// <remarks/>
        AUTO,
        
        /// <remarks/>
        MANUAL,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    public enum BacklightCompensationMode
    {
        
        /// <remarks/>
        OFF,
        
        /// <remarks/>
        ON,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    public enum CapabilityCategory
    {
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        Analytics,
        
        /// <remarks/>
        Device,
        
        /// <remarks/>
        Events,
        
        /// <remarks/>
        Imaging,
        
        /// <remarks/>
        Media,
        
        /// <remarks/>
        PTZ,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    public enum AudioEncoding
    {
        
        /// <remarks/>
        G711,
        
        /// <remarks/>
        G726,
        
        /// <remarks/>
        AAC,
    }
}
