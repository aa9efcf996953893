namespace Onvif.Services {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/bw-2", ConfigurationName="Services.CreatePullPoint")]
    public interface ICreatePullPoint {
        
        // CODEGEN: Generating message contract since the operation CreatePullPoint is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPointRequest", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(Onvif.Services.UnableToCreatePullPointFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPointRequest", Name="UnableToCreatePullPointFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DeviceEntity))]
        Onvif.Services.CreatePullPointResponse1 CreatePullPoint(Onvif.Services.CreatePullPointRequest request);
        
        // CODEGEN: Generating message contract since the operation CreatePullPoint is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPointRequest", ReplyAction="*")]
        System.Threading.Tasks.Task<Onvif.Services.CreatePullPointResponse1> CreatePullPointAsync(Onvif.Services.CreatePullPointRequest request);
    }
}
