namespace onvif10_events {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.ComponentModel;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [MessageContract(WrapperName="GetEventPropertiesResponse", WrapperNamespace="http://www.onvif.org/ver10/events/wsdl", IsWrapped=true)]
    public class GetEventPropertiesResponse {
        
        [XmlElementAttribute("TopicNamespaceLocation", Namespace="http://www.onvif.org/ver10/events/wsdl", DataType="anyURI")]
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public string[] TopicNamespaceLocation;
        
        [MessageBodyMemberAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", Order=1)]
        public bool FixedTopicSet;
        
        [MessageBodyMemberAttribute(Namespace="http://docs.oasis-open.org/wsn/t-1", Order=2)]
        public onvif.services.TopicSetType TopicSet;
        
        [XmlElementAttribute("TopicExpressionDialect", Namespace="http://docs.oasis-open.org/wsn/b-2", DataType="anyURI")]
        [MessageBodyMemberAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", Order=3)]
        public string[] TopicExpressionDialect;
        
        [XmlElementAttribute("MessageContentFilterDialect", Namespace="http://www.onvif.org/ver10/events/wsdl", DataType="anyURI")]
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=4)]
        public string[] MessageContentFilterDialect;
        
        [XmlElementAttribute("ProducerPropertiesFilterDialect", Namespace="http://www.onvif.org/ver10/events/wsdl", DataType="anyURI")]
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=5)]
        public string[] ProducerPropertiesFilterDialect;

        [XmlElementAttribute("MessageContentSchemaLocation", Namespace="http://www.onvif.org/ver10/events/wsdl", DataType="anyURI")]
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=6)]
        public string[] MessageContentSchemaLocation;
        
        [XmlAnyElementAttribute()]
        [MessageBodyMemberAttribute(Namespace="", Order=7)]
        public System.Xml.XmlElement[] Any;
        
        public GetEventPropertiesResponse() {
        }
        
        public GetEventPropertiesResponse(
                    string[] TopicNamespaceLocation, 
                    bool FixedTopicSet, 
                    onvif.services.TopicSetType TopicSet, 
                    string[] TopicExpressionDialect, 
                    string[] MessageContentFilterDialect, 
                    string[] ProducerPropertiesFilterDialect, 
                    string[] MessageContentSchemaLocation, 
                    System.Xml.XmlElement[] Any) {
            this.TopicNamespaceLocation = TopicNamespaceLocation;
            this.FixedTopicSet = FixedTopicSet;
            this.TopicSet = TopicSet;
            this.TopicExpressionDialect = TopicExpressionDialect;
            this.MessageContentFilterDialect = MessageContentFilterDialect;
            this.ProducerPropertiesFilterDialect = ProducerPropertiesFilterDialect;
            this.MessageContentSchemaLocation = MessageContentSchemaLocation;
            this.Any = Any;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class EventPortTypeClient : System.ServiceModel.ClientBase<EventPortType>, EventPortType {
        private BeginOperationDelegate onBeginGetServiceCapabilitiesDelegate;
        private EndOperationDelegate onEndGetServiceCapabilitiesDelegate;
        private System.Threading.SendOrPostCallback onGetServiceCapabilitiesCompletedDelegate;
        private BeginOperationDelegate onBeginCreatePullPointSubscriptionDelegate;
        private EndOperationDelegate onEndCreatePullPointSubscriptionDelegate;
        private System.Threading.SendOrPostCallback onCreatePullPointSubscriptionCompletedDelegate;
        private BeginOperationDelegate onBeginGetEventPropertiesDelegate;
        private EndOperationDelegate onEndGetEventPropertiesDelegate;
        private System.Threading.SendOrPostCallback onGetEventPropertiesCompletedDelegate;

        public EventPortTypeClient() {
        }

        public EventPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public EventPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public EventPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public EventPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public event System.EventHandler<GetServiceCapabilitiesCompletedEventArgs> GetServiceCapabilitiesCompleted;

        public event System.EventHandler<CreatePullPointSubscriptionCompletedEventArgs> CreatePullPointSubscriptionCompleted;

        public event System.EventHandler<GetEventPropertiesCompletedEventArgs> GetEventPropertiesCompleted;

        public GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request) {
            return base.Channel.GetServiceCapabilities(request);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result) {
            return base.Channel.EndGetServiceCapabilities(result);
        }
        
        private System.IAsyncResult OnBeginGetServiceCapabilities(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetServiceCapabilitiesRequest request = ((GetServiceCapabilitiesRequest)(inValues[0]));
            return this.BeginGetServiceCapabilities(request, callback, asyncState);
        }
        
        private object[] OnEndGetServiceCapabilities(System.IAsyncResult result) {
            GetServiceCapabilitiesResponse retVal = this.EndGetServiceCapabilities(result);
            return new object[] {
                    retVal};
        }

        private void OnGetServiceCapabilitiesCompleted(object state) {
            if ((this.GetServiceCapabilitiesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetServiceCapabilitiesCompleted(this, new GetServiceCapabilitiesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request) {
            this.GetServiceCapabilitiesAsync(request, null);
        }

        public void GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request, object userState) {
            if ((this.onBeginGetServiceCapabilitiesDelegate == null)) {
                this.onBeginGetServiceCapabilitiesDelegate = new BeginOperationDelegate(this.OnBeginGetServiceCapabilities);
            }
            if ((this.onEndGetServiceCapabilitiesDelegate == null)) {
                this.onEndGetServiceCapabilitiesDelegate = new EndOperationDelegate(this.OnEndGetServiceCapabilities);
            }
            if ((this.onGetServiceCapabilitiesCompletedDelegate == null)) {
                this.onGetServiceCapabilitiesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetServiceCapabilitiesCompleted);
            }
            base.InvokeAsync(this.onBeginGetServiceCapabilitiesDelegate, new object[] {
                        request}, this.onEndGetServiceCapabilitiesDelegate, this.onGetServiceCapabilitiesCompletedDelegate, userState);
        }

        public CreatePullPointSubscriptionResponse CreatePullPointSubscription(CreatePullPointSubscriptionRequest request) {
            return base.Channel.CreatePullPointSubscription(request);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreatePullPointSubscription(CreatePullPointSubscriptionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreatePullPointSubscription(request, callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public CreatePullPointSubscriptionResponse EndCreatePullPointSubscription(System.IAsyncResult result) {
            return base.Channel.EndCreatePullPointSubscription(result);
        }
        
        private System.IAsyncResult OnBeginCreatePullPointSubscription(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreatePullPointSubscriptionRequest request = ((CreatePullPointSubscriptionRequest)(inValues[0]));
            return this.BeginCreatePullPointSubscription(request, callback, asyncState);
        }
        
        private object[] OnEndCreatePullPointSubscription(System.IAsyncResult result) {
            CreatePullPointSubscriptionResponse retVal = this.EndCreatePullPointSubscription(result);
            return new object[] {
                    retVal};
        }

        private void OnCreatePullPointSubscriptionCompleted(object state) {
            if ((this.CreatePullPointSubscriptionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreatePullPointSubscriptionCompleted(this, new CreatePullPointSubscriptionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void CreatePullPointSubscriptionAsync(CreatePullPointSubscriptionRequest request) {
            this.CreatePullPointSubscriptionAsync(request, null);
        }

        public void CreatePullPointSubscriptionAsync(CreatePullPointSubscriptionRequest request, object userState) {
            if ((this.onBeginCreatePullPointSubscriptionDelegate == null)) {
                this.onBeginCreatePullPointSubscriptionDelegate = new BeginOperationDelegate(this.OnBeginCreatePullPointSubscription);
            }
            if ((this.onEndCreatePullPointSubscriptionDelegate == null)) {
                this.onEndCreatePullPointSubscriptionDelegate = new EndOperationDelegate(this.OnEndCreatePullPointSubscription);
            }
            if ((this.onCreatePullPointSubscriptionCompletedDelegate == null)) {
                this.onCreatePullPointSubscriptionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreatePullPointSubscriptionCompleted);
            }
            base.InvokeAsync(this.onBeginCreatePullPointSubscriptionDelegate, new object[] {
                        request}, this.onEndCreatePullPointSubscriptionDelegate, this.onCreatePullPointSubscriptionCompletedDelegate, userState);
        }

        public GetEventPropertiesResponse GetEventProperties(GetEventPropertiesRequest request) {
            return base.Channel.GetEventProperties(request);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetEventProperties(GetEventPropertiesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetEventProperties(request, callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public GetEventPropertiesResponse EndGetEventProperties(System.IAsyncResult result) {
            return base.Channel.EndGetEventProperties(result);
        }
        
        private System.IAsyncResult OnBeginGetEventProperties(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetEventPropertiesRequest request = ((GetEventPropertiesRequest)(inValues[0]));
            return this.BeginGetEventProperties(request, callback, asyncState);
        }
        
        private object[] OnEndGetEventProperties(System.IAsyncResult result) {
            GetEventPropertiesResponse retVal = this.EndGetEventProperties(result);
            return new object[] {
                    retVal};
        }

        private void OnGetEventPropertiesCompleted(object state) {
            if ((this.GetEventPropertiesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetEventPropertiesCompleted(this, new GetEventPropertiesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetEventPropertiesAsync(GetEventPropertiesRequest request) {
            this.GetEventPropertiesAsync(request, null);
        }

        public void GetEventPropertiesAsync(GetEventPropertiesRequest request, object userState) {
            if ((this.onBeginGetEventPropertiesDelegate == null)) {
                this.onBeginGetEventPropertiesDelegate = new BeginOperationDelegate(this.OnBeginGetEventProperties);
            }
            if ((this.onEndGetEventPropertiesDelegate == null)) {
                this.onEndGetEventPropertiesDelegate = new EndOperationDelegate(this.OnEndGetEventProperties);
            }
            if ((this.onGetEventPropertiesCompletedDelegate == null)) {
                this.onGetEventPropertiesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetEventPropertiesCompleted);
            }
            base.InvokeAsync(this.onBeginGetEventPropertiesDelegate, new object[] {
                        request}, this.onEndGetEventPropertiesDelegate, this.onGetEventPropertiesCompletedDelegate, userState);
        }
    }
}
