namespace onvif10_network {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using onvif.services;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [MessageContractAttribute(WrapperName="Hello", WrapperNamespace="http://www.onvif.org/ver10/network/wsdl", IsWrapped=true)]
    public class HelloRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://schemas.xmlsoap.org/ws/2004/08/addressing", Order=0)]
        public onvif.services.EndpointReferenceType EndpointReference;
        
        [MessageBodyMemberAttribute(Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery", Order=1)]
        public string Types;
        
        [MessageBodyMemberAttribute(Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery", Order=2)]
        public onvif.services.ScopesType Scopes;
        
        [MessageBodyMemberAttribute(Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery", Order=3)]
        public string XAddrs;
        
        [MessageBodyMemberAttribute(Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery", Order=4)]
        public uint MetadataVersion;
        
        [XmlAnyElementAttribute()]
        [MessageBodyMemberAttribute(Namespace="", Order=5)]
        public System.Xml.XmlElement[] Any;
        
        [XmlAnyAttributeAttribute()]
        [MessageBodyMemberAttribute(Namespace="", Order=6)]
        public System.Xml.XmlAttribute[] AnyAttr;
        
        public HelloRequest() {
        }
        
        public HelloRequest(onvif.services.EndpointReferenceType EndpointReference, string Types, onvif.services.ScopesType Scopes, string XAddrs, uint MetadataVersion, System.Xml.XmlElement[] Any, System.Xml.XmlAttribute[] AnyAttr) {
            this.EndpointReference = EndpointReference;
            this.Types = Types;
            this.Scopes = Scopes;
            this.XAddrs = XAddrs;
            this.MetadataVersion = MetadataVersion;
            this.Any = Any;
            this.AnyAttr = AnyAttr;
        }
    }
}
