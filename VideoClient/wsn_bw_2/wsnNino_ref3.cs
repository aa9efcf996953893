namespace wsn_bw_2 {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.Xml.Schema;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class PullPointClient : System.ServiceModel.ClientBase<PullPoint>, PullPoint {
        
        private System.ServiceModel.ClientBase<PullPoint>.BeginOperationDelegate onBeginGetMessagesDelegate;
        
        private System.ServiceModel.ClientBase<PullPoint>.EndOperationDelegate onEndGetMessagesDelegate;
        
        private System.Threading.SendOrPostCallback onGetMessagesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<PullPoint>.BeginOperationDelegate onBeginDestroyPullPointDelegate;
        
        private System.ServiceModel.ClientBase<PullPoint>.EndOperationDelegate onEndDestroyPullPointDelegate;
        
        private System.Threading.SendOrPostCallback onDestroyPullPointCompletedDelegate;
        
        private System.ServiceModel.ClientBase<PullPoint>.BeginOperationDelegate onBeginNotifyDelegate;
        
        private System.ServiceModel.ClientBase<PullPoint>.EndOperationDelegate onEndNotifyDelegate;
        
        private System.Threading.SendOrPostCallback onNotifyCompletedDelegate;
        
        public PullPointClient() {
        }
        
        public PullPointClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PullPointClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PullPointClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PullPointClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetMessagesCompletedEventArgs> GetMessagesCompleted;
        
        public event System.EventHandler<DestroyPullPointCompletedEventArgs> DestroyPullPointCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> NotifyCompleted;
        
        public GetMessagesResponse GetMessages(GetMessagesRequest request) {
            return base.Channel.GetMessages(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetMessages(GetMessagesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMessages(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetMessagesResponse EndGetMessages(System.IAsyncResult result) {
            return base.Channel.EndGetMessages(result);
        }
        
        private System.IAsyncResult OnBeginGetMessages(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMessagesRequest request = ((GetMessagesRequest)(inValues[0]));
            return this.BeginGetMessages(request, callback, asyncState);
        }
        
        private object[] OnEndGetMessages(System.IAsyncResult result) {
            GetMessagesResponse retVal = this.EndGetMessages(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMessagesCompleted(object state) {
            if ((this.GetMessagesCompleted != null)) {
                System.ServiceModel.ClientBase<PullPoint>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<PullPoint>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMessagesCompleted(this, new GetMessagesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMessagesAsync(GetMessagesRequest request) {
            this.GetMessagesAsync(request, null);
        }
        
        public void GetMessagesAsync(GetMessagesRequest request, object userState) {
            if ((this.onBeginGetMessagesDelegate == null)) {
                this.onBeginGetMessagesDelegate = new System.ServiceModel.ClientBase<PullPoint>.BeginOperationDelegate(this.OnBeginGetMessages);
            }
            if ((this.onEndGetMessagesDelegate == null)) {
                this.onEndGetMessagesDelegate = new System.ServiceModel.ClientBase<PullPoint>.EndOperationDelegate(this.OnEndGetMessages);
            }
            if ((this.onGetMessagesCompletedDelegate == null)) {
                this.onGetMessagesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMessagesCompleted);
            }
            base.InvokeAsync(this.onBeginGetMessagesDelegate, new object[] {
                        request}, this.onEndGetMessagesDelegate, this.onGetMessagesCompletedDelegate, userState);
        }
        
        public DestroyPullPointResponse DestroyPullPoint(DestroyPullPointRequest request) {
            return base.Channel.DestroyPullPoint(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDestroyPullPoint(DestroyPullPointRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDestroyPullPoint(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public DestroyPullPointResponse EndDestroyPullPoint(System.IAsyncResult result) {
            return base.Channel.EndDestroyPullPoint(result);
        }
        
        private System.IAsyncResult OnBeginDestroyPullPoint(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DestroyPullPointRequest request = ((DestroyPullPointRequest)(inValues[0]));
            return this.BeginDestroyPullPoint(request, callback, asyncState);
        }
        
        private object[] OnEndDestroyPullPoint(System.IAsyncResult result) {
            DestroyPullPointResponse retVal = this.EndDestroyPullPoint(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDestroyPullPointCompleted(object state) {
            if ((this.DestroyPullPointCompleted != null)) {
                System.ServiceModel.ClientBase<PullPoint>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<PullPoint>.InvokeAsyncCompletedEventArgs)(state));
                this.DestroyPullPointCompleted(this, new DestroyPullPointCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DestroyPullPointAsync(DestroyPullPointRequest request) {
            this.DestroyPullPointAsync(request, null);
        }
        
        public void DestroyPullPointAsync(DestroyPullPointRequest request, object userState) {
            if ((this.onBeginDestroyPullPointDelegate == null)) {
                this.onBeginDestroyPullPointDelegate = new System.ServiceModel.ClientBase<PullPoint>.BeginOperationDelegate(this.OnBeginDestroyPullPoint);
            }
            if ((this.onEndDestroyPullPointDelegate == null)) {
                this.onEndDestroyPullPointDelegate = new System.ServiceModel.ClientBase<PullPoint>.EndOperationDelegate(this.OnEndDestroyPullPoint);
            }
            if ((this.onDestroyPullPointCompletedDelegate == null)) {
                this.onDestroyPullPointCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDestroyPullPointCompleted);
            }
            base.InvokeAsync(this.onBeginDestroyPullPointDelegate, new object[] {
                        request}, this.onEndDestroyPullPointDelegate, this.onDestroyPullPointCompletedDelegate, userState);
        }
        
        public void Notify(Notify request) {
            base.Channel.Notify(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginNotify(Notify request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginNotify(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndNotify(System.IAsyncResult result) {
            base.Channel.EndNotify(result);
        }
        
        private System.IAsyncResult OnBeginNotify(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Notify request = ((Notify)(inValues[0]));
            return this.BeginNotify(request, callback, asyncState);
        }
        
        private object[] OnEndNotify(System.IAsyncResult result) {
            this.EndNotify(result);
            return null;
        }
        
        private void OnNotifyCompleted(object state) {
            if ((this.NotifyCompleted != null)) {
                System.ServiceModel.ClientBase<PullPoint>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<PullPoint>.InvokeAsyncCompletedEventArgs)(state));
                this.NotifyCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void NotifyAsync(Notify request) {
            this.NotifyAsync(request, null);
        }
        
        public void NotifyAsync(Notify request, object userState) {
            if ((this.onBeginNotifyDelegate == null)) {
                this.onBeginNotifyDelegate = new System.ServiceModel.ClientBase<PullPoint>.BeginOperationDelegate(this.OnBeginNotify);
            }
            if ((this.onEndNotifyDelegate == null)) {
                this.onEndNotifyDelegate = new System.ServiceModel.ClientBase<PullPoint>.EndOperationDelegate(this.OnEndNotify);
            }
            if ((this.onNotifyCompletedDelegate == null)) {
                this.onNotifyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnNotifyCompleted);
            }
            base.InvokeAsync(this.onBeginNotifyDelegate, new object[] {
                        request}, this.onEndNotifyDelegate, this.onNotifyCompletedDelegate, userState);
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPointResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public onvif.services.CreatePullPointResponse CreatePullPointResponse1;
        
        public CreatePullPointResponse() {
        }
        
        public CreatePullPointResponse(onvif.services.CreatePullPointResponse CreatePullPointResponse1) {
            this.CreatePullPointResponse1 = CreatePullPointResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreatePullPointClient : System.ServiceModel.ClientBase<CreatePullPoint>, CreatePullPoint {
        
        private System.ServiceModel.ClientBase<CreatePullPoint>.BeginOperationDelegate onBeginCreatePullPointDelegate;
        
        private System.ServiceModel.ClientBase<CreatePullPoint>.EndOperationDelegate onEndCreatePullPointDelegate;
        
        private System.Threading.SendOrPostCallback onCreatePullPointCompletedDelegate;
        
        public CreatePullPointClient() {
        }
        
        public CreatePullPointClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CreatePullPointClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CreatePullPointClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CreatePullPointClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<CreatePullPointCompletedEventArgs> CreatePullPointCompleted;
        
        public CreatePullPointResponse CreatePullPoint(CreatePullPointRequest request) {
            return base.Channel.CreatePullPoint(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreatePullPoint(CreatePullPointRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreatePullPoint(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CreatePullPointResponse EndCreatePullPoint(System.IAsyncResult result) {
            return base.Channel.EndCreatePullPoint(result);
        }
        
        private System.IAsyncResult OnBeginCreatePullPoint(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreatePullPointRequest request = ((CreatePullPointRequest)(inValues[0]));
            return this.BeginCreatePullPoint(request, callback, asyncState);
        }
        
        private object[] OnEndCreatePullPoint(System.IAsyncResult result) {
            CreatePullPointResponse retVal = this.EndCreatePullPoint(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreatePullPointCompleted(object state) {
            if ((this.CreatePullPointCompleted != null)) {
                System.ServiceModel.ClientBase<CreatePullPoint>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<CreatePullPoint>.InvokeAsyncCompletedEventArgs)(state));
                this.CreatePullPointCompleted(this, new CreatePullPointCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreatePullPointAsync(CreatePullPointRequest request) {
            this.CreatePullPointAsync(request, null);
        }
        
        public void CreatePullPointAsync(CreatePullPointRequest request, object userState) {
            if ((this.onBeginCreatePullPointDelegate == null)) {
                this.onBeginCreatePullPointDelegate = new System.ServiceModel.ClientBase<CreatePullPoint>.BeginOperationDelegate(this.OnBeginCreatePullPoint);
            }
            if ((this.onEndCreatePullPointDelegate == null)) {
                this.onEndCreatePullPointDelegate = new System.ServiceModel.ClientBase<CreatePullPoint>.EndOperationDelegate(this.OnEndCreatePullPoint);
            }
            if ((this.onCreatePullPointCompletedDelegate == null)) {
                this.onCreatePullPointCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreatePullPointCompleted);
            }
            base.InvokeAsync(this.onBeginCreatePullPointDelegate, new object[] {
                        request}, this.onEndCreatePullPointDelegate, this.onCreatePullPointCompletedDelegate, userState);
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RenewResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public onvif.services.RenewResponse RenewResponse1;
        
        public RenewResponse() {
        }
        
        public RenewResponse(onvif.services.RenewResponse RenewResponse1) {
            this.RenewResponse1 = RenewResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public onvif.services.UnsubscribeResponse UnsubscribeResponse1;
        
        public UnsubscribeResponse() {
        }
        
        public UnsubscribeResponse(onvif.services.UnsubscribeResponse UnsubscribeResponse1) {
            this.UnsubscribeResponse1 = UnsubscribeResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class SubscriptionManagerClient : System.ServiceModel.ClientBase<SubscriptionManager>, SubscriptionManager {
        
        private System.ServiceModel.ClientBase<SubscriptionManager>.BeginOperationDelegate onBeginRenewDelegate;
        
        private System.ServiceModel.ClientBase<SubscriptionManager>.EndOperationDelegate onEndRenewDelegate;
        
        private System.Threading.SendOrPostCallback onRenewCompletedDelegate;
        
        private System.ServiceModel.ClientBase<SubscriptionManager>.BeginOperationDelegate onBeginUnsubscribeDelegate;
        
        private System.ServiceModel.ClientBase<SubscriptionManager>.EndOperationDelegate onEndUnsubscribeDelegate;
        
        private System.Threading.SendOrPostCallback onUnsubscribeCompletedDelegate;
        
        public SubscriptionManagerClient() {
        }
        
        public SubscriptionManagerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SubscriptionManagerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SubscriptionManagerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SubscriptionManagerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<RenewCompletedEventArgs> RenewCompleted;
        
        public event System.EventHandler<UnsubscribeCompletedEventArgs> UnsubscribeCompleted;
        
        public RenewResponse Renew(RenewRequest request) {
            return base.Channel.Renew(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRenew(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public RenewResponse EndRenew(System.IAsyncResult result) {
            return base.Channel.EndRenew(result);
        }
        
        private System.IAsyncResult OnBeginRenew(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RenewRequest request = ((RenewRequest)(inValues[0]));
            return this.BeginRenew(request, callback, asyncState);
        }
        
        private object[] OnEndRenew(System.IAsyncResult result) {
            RenewResponse retVal = this.EndRenew(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRenewCompleted(object state) {
            if ((this.RenewCompleted != null)) {
                System.ServiceModel.ClientBase<SubscriptionManager>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SubscriptionManager>.InvokeAsyncCompletedEventArgs)(state));
                this.RenewCompleted(this, new RenewCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RenewAsync(RenewRequest request) {
            this.RenewAsync(request, null);
        }
        
        public void RenewAsync(RenewRequest request, object userState) {
            if ((this.onBeginRenewDelegate == null)) {
                this.onBeginRenewDelegate = new System.ServiceModel.ClientBase<SubscriptionManager>.BeginOperationDelegate(this.OnBeginRenew);
            }
            if ((this.onEndRenewDelegate == null)) {
                this.onEndRenewDelegate = new System.ServiceModel.ClientBase<SubscriptionManager>.EndOperationDelegate(this.OnEndRenew);
            }
            if ((this.onRenewCompletedDelegate == null)) {
                this.onRenewCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRenewCompleted);
            }
            base.InvokeAsync(this.onBeginRenewDelegate, new object[] {
                        request}, this.onEndRenewDelegate, this.onRenewCompletedDelegate, userState);
        }
        
        public UnsubscribeResponse Unsubscribe(UnsubscribeRequest request) {
            return base.Channel.Unsubscribe(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUnsubscribe(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public UnsubscribeResponse EndUnsubscribe(System.IAsyncResult result) {
            return base.Channel.EndUnsubscribe(result);
        }
        
        private System.IAsyncResult OnBeginUnsubscribe(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UnsubscribeRequest request = ((UnsubscribeRequest)(inValues[0]));
            return this.BeginUnsubscribe(request, callback, asyncState);
        }
        
        private object[] OnEndUnsubscribe(System.IAsyncResult result) {
            UnsubscribeResponse retVal = this.EndUnsubscribe(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUnsubscribeCompleted(object state) {
            if ((this.UnsubscribeCompleted != null)) {
                System.ServiceModel.ClientBase<SubscriptionManager>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SubscriptionManager>.InvokeAsyncCompletedEventArgs)(state));
                this.UnsubscribeCompleted(this, new UnsubscribeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UnsubscribeAsync(UnsubscribeRequest request) {
            this.UnsubscribeAsync(request, null);
        }
        
        public void UnsubscribeAsync(UnsubscribeRequest request, object userState) {
            if ((this.onBeginUnsubscribeDelegate == null)) {
                this.onBeginUnsubscribeDelegate = new System.ServiceModel.ClientBase<SubscriptionManager>.BeginOperationDelegate(this.OnBeginUnsubscribe);
            }
            if ((this.onEndUnsubscribeDelegate == null)) {
                this.onEndUnsubscribeDelegate = new System.ServiceModel.ClientBase<SubscriptionManager>.EndOperationDelegate(this.OnEndUnsubscribe);
            }
            if ((this.onUnsubscribeCompletedDelegate == null)) {
                this.onUnsubscribeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUnsubscribeCompleted);
            }
            base.InvokeAsync(this.onBeginUnsubscribeDelegate, new object[] {
                        request}, this.onEndUnsubscribeDelegate, this.onUnsubscribeCompletedDelegate, userState);
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PauseSubscriptionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PauseSubscriptionResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public onvif.services.PauseSubscriptionResponse PauseSubscriptionResponse1;
        
        public PauseSubscriptionResponse() {
        }
        
        public PauseSubscriptionResponse(onvif.services.PauseSubscriptionResponse PauseSubscriptionResponse1) {
            this.PauseSubscriptionResponse1 = PauseSubscriptionResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ResumeSubscriptionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeSubscriptionResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public onvif.services.ResumeSubscriptionResponse ResumeSubscriptionResponse1;
        
        public ResumeSubscriptionResponse() {
        }
        
        public ResumeSubscriptionResponse(onvif.services.ResumeSubscriptionResponse ResumeSubscriptionResponse1) {
            this.ResumeSubscriptionResponse1 = ResumeSubscriptionResponse1;
        }
    }
}
