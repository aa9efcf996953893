namespace onvif10_events {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [MessageContractAttribute(WrapperName="PullMessages", WrapperNamespace="http://www.onvif.org/ver10/events/wsdl", IsWrapped=true)]
    public class PullMessagesRequest {
        
        [XmlElementAttribute("Timeout", Namespace="http://www.onvif.org/ver10/events/wsdl", DataType="duration")]
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public string Timeout;
        
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=1)]
        public int MessageLimit;
        
        [XmlAnyElementAttribute()]
        [MessageBodyMemberAttribute(Namespace="", Order=2)]
        public System.Xml.XmlElement[] Any;
        
        public PullMessagesRequest() {
        }
        
        public PullMessagesRequest(string Timeout, int MessageLimit, System.Xml.XmlElement[] Any) {
            this.Timeout = Timeout;
            this.MessageLimit = MessageLimit;
            this.Any = Any;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [MessageContractAttribute(WrapperName="PullMessagesResponse", WrapperNamespace="http://www.onvif.org/ver10/events/wsdl", IsWrapped=true)]
    public class PullMessagesResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public System.DateTime CurrentTime;
        
        [MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", Order=1)]
        public System.DateTime TerminationTime;
        
        [XmlElementAttribute("NotificationMessage", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [MessageBodyMemberAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", Order=2)]
        public onvif.services.NotificationMessageHolderType[] NotificationMessage;
        
        public PullMessagesResponse() {
        }
        
        public PullMessagesResponse(System.DateTime CurrentTime, System.DateTime TerminationTime, onvif.services.NotificationMessageHolderType[] NotificationMessage) {
            this.CurrentTime = CurrentTime;
            this.TerminationTime = TerminationTime;
            this.NotificationMessage = NotificationMessage;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class PullPointSubscriptionClient : System.ServiceModel.ClientBase<PullPointSubscription>, PullPointSubscription {
        private BeginOperationDelegate onBeginPullMessagesDelegate;
        private EndOperationDelegate onEndPullMessagesDelegate;
        private System.Threading.SendOrPostCallback onPullMessagesCompletedDelegate;
        private BeginOperationDelegate onBeginSetSynchronizationPointDelegate;
        private EndOperationDelegate onEndSetSynchronizationPointDelegate;
        private System.Threading.SendOrPostCallback onSetSynchronizationPointCompletedDelegate;

        public PullPointSubscriptionClient() {
        }

        public PullPointSubscriptionClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public PullPointSubscriptionClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public PullPointSubscriptionClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public PullPointSubscriptionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public event System.EventHandler<PullMessagesCompletedEventArgs> PullMessagesCompleted;

        public event System.EventHandler<SetSynchronizationPointCompletedEventArgs> SetSynchronizationPointCompleted;

        public PullMessagesResponse PullMessages(PullMessagesRequest request) {
            return base.Channel.PullMessages(request);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPullMessages(PullMessagesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPullMessages(request, callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public PullMessagesResponse EndPullMessages(System.IAsyncResult result) {
            return base.Channel.EndPullMessages(result);
        }
        
        private System.IAsyncResult OnBeginPullMessages(object[] inValues, System.AsyncCallback callback, object asyncState) {
            PullMessagesRequest request = ((PullMessagesRequest)(inValues[0]));
            return this.BeginPullMessages(request, callback, asyncState);
        }
        
        private object[] OnEndPullMessages(System.IAsyncResult result) {
            PullMessagesResponse retVal = this.EndPullMessages(result);
            return new object[] {
                    retVal};
        }

        private void OnPullMessagesCompleted(object state) {
            if ((this.PullMessagesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PullMessagesCompleted(this, new PullMessagesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void PullMessagesAsync(PullMessagesRequest request) {
            this.PullMessagesAsync(request, null);
        }

        public void PullMessagesAsync(PullMessagesRequest request, object userState) {
            if ((this.onBeginPullMessagesDelegate == null)) {
                this.onBeginPullMessagesDelegate = new BeginOperationDelegate(this.OnBeginPullMessages);
            }
            if ((this.onEndPullMessagesDelegate == null)) {
                this.onEndPullMessagesDelegate = new EndOperationDelegate(this.OnEndPullMessages);
            }
            if ((this.onPullMessagesCompletedDelegate == null)) {
                this.onPullMessagesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPullMessagesCompleted);
            }
            base.InvokeAsync(this.onBeginPullMessagesDelegate, new object[] {
                        request}, this.onEndPullMessagesDelegate, this.onPullMessagesCompletedDelegate, userState);
        }

        public SetSynchronizationPointResponse SetSynchronizationPoint(SetSynchronizationPointRequest request) {
            return base.Channel.SetSynchronizationPoint(request);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetSynchronizationPoint(request, callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public SetSynchronizationPointResponse EndSetSynchronizationPoint(System.IAsyncResult result) {
            return base.Channel.EndSetSynchronizationPoint(result);
        }
        
        private System.IAsyncResult OnBeginSetSynchronizationPoint(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetSynchronizationPointRequest request = ((SetSynchronizationPointRequest)(inValues[0]));
            return this.BeginSetSynchronizationPoint(request, callback, asyncState);
        }
        
        private object[] OnEndSetSynchronizationPoint(System.IAsyncResult result) {
            SetSynchronizationPointResponse retVal = this.EndSetSynchronizationPoint(result);
            return new object[] {
                    retVal};
        }

        private void OnSetSynchronizationPointCompleted(object state) {
            if ((this.SetSynchronizationPointCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetSynchronizationPointCompleted(this, new SetSynchronizationPointCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SetSynchronizationPointAsync(SetSynchronizationPointRequest request) {
            this.SetSynchronizationPointAsync(request, null);
        }

        public void SetSynchronizationPointAsync(SetSynchronizationPointRequest request, object userState) {
            if ((this.onBeginSetSynchronizationPointDelegate == null)) {
                this.onBeginSetSynchronizationPointDelegate = new BeginOperationDelegate(this.OnBeginSetSynchronizationPoint);
            }
            if ((this.onEndSetSynchronizationPointDelegate == null)) {
                this.onEndSetSynchronizationPointDelegate = new EndOperationDelegate(this.OnEndSetSynchronizationPoint);
            }
            if ((this.onSetSynchronizationPointCompletedDelegate == null)) {
                this.onSetSynchronizationPointCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetSynchronizationPointCompleted);
            }
            base.InvokeAsync(this.onBeginSetSynchronizationPointDelegate, new object[] {
                        request}, this.onEndSetSynchronizationPointDelegate, this.onSetSynchronizationPointCompletedDelegate, userState);
        }
    }
}
