namespace Onvif.Services
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AnalyticsEnginePortClient : System.ServiceModel.ClientBase<Onvif.Services.AnalyticsEnginePort>, Onvif.Services.AnalyticsEnginePort
    {
        public AnalyticsEnginePortClient()
        {
        }

        public AnalyticsEnginePortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        public AnalyticsEnginePortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public AnalyticsEnginePortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public AnalyticsEnginePortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        public Onvif.Services.GetServiceCapabilitiesResponse6 GetServiceCapabilities(Onvif.Services.GetServiceCapabilitiesRequest6 request)
        {
            return base.Channel.GetServiceCapabilities(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.GetServiceCapabilitiesResponse6> GetServiceCapabilitiesAsync(Onvif.Services.GetServiceCapabilitiesRequest6 request)
        {
            return base.Channel.GetServiceCapabilitiesAsync(request);
        }

        public Onvif.Services.GetSupportedAnalyticsModulesResponse GetSupportedAnalyticsModules(Onvif.Services.GetSupportedAnalyticsModulesRequest request)
        {
            return base.Channel.GetSupportedAnalyticsModules(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.GetSupportedAnalyticsModulesResponse> GetSupportedAnalyticsModulesAsync(Onvif.Services.GetSupportedAnalyticsModulesRequest request)
        {
            return base.Channel.GetSupportedAnalyticsModulesAsync(request);
        }

        public Onvif.Services.GetAnalyticsModuleOptionsResponse GetAnalyticsModuleOptions(Onvif.Services.GetAnalyticsModuleOptionsRequest request)
        {
            return base.Channel.GetAnalyticsModuleOptions(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.GetAnalyticsModuleOptionsResponse> GetAnalyticsModuleOptionsAsync(Onvif.Services.GetAnalyticsModuleOptionsRequest request)
        {
            return base.Channel.GetAnalyticsModuleOptionsAsync(request);
        }

        public Onvif.Services.CreateAnalyticsModulesResponse CreateAnalyticsModules(Onvif.Services.CreateAnalyticsModulesRequest request)
        {
            return base.Channel.CreateAnalyticsModules(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.CreateAnalyticsModulesResponse> CreateAnalyticsModulesAsync(Onvif.Services.CreateAnalyticsModulesRequest request)
        {
            return base.Channel.CreateAnalyticsModulesAsync(request);
        }

        public Onvif.Services.DeleteAnalyticsModulesResponse DeleteAnalyticsModules(Onvif.Services.DeleteAnalyticsModulesRequest request)
        {
            return base.Channel.DeleteAnalyticsModules(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.DeleteAnalyticsModulesResponse> DeleteAnalyticsModulesAsync(Onvif.Services.DeleteAnalyticsModulesRequest request)
        {
            return base.Channel.DeleteAnalyticsModulesAsync(request);
        }

        public Onvif.Services.GetAnalyticsModulesResponse GetAnalyticsModules(Onvif.Services.GetAnalyticsModulesRequest request)
        {
            return base.Channel.GetAnalyticsModules(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.GetAnalyticsModulesResponse> GetAnalyticsModulesAsync(Onvif.Services.GetAnalyticsModulesRequest request)
        {
            return base.Channel.GetAnalyticsModulesAsync(request);
        }

        public Onvif.Services.ModifyAnalyticsModulesResponse ModifyAnalyticsModules(Onvif.Services.ModifyAnalyticsModulesRequest request)
        {
            return base.Channel.ModifyAnalyticsModules(request);
        }

        public System.Threading.Tasks.Task<Onvif.Services.ModifyAnalyticsModulesResponse> ModifyAnalyticsModulesAsync(Onvif.Services.ModifyAnalyticsModulesRequest request)
        {
            return base.Channel.ModifyAnalyticsModulesAsync(request);
        }
    }
}
