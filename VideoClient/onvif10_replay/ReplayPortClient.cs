namespace onvif10_replay {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ReplayPortClient : System.ServiceModel.ClientBase<ReplayPort>, ReplayPort {
        
        private System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate onBeginGetServiceCapabilitiesDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate onEndGetServiceCapabilitiesDelegate;
        
        private System.Threading.SendOrPostCallback onGetServiceCapabilitiesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate onBeginGetReplayUriDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate onEndGetReplayUriDelegate;
        
        private System.Threading.SendOrPostCallback onGetReplayUriCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate onBeginGetReplayConfigurationDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate onEndGetReplayConfigurationDelegate;
        
        private System.Threading.SendOrPostCallback onGetReplayConfigurationCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate onBeginSetReplayConfigurationDelegate;
        
        private System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate onEndSetReplayConfigurationDelegate;
        
        private System.Threading.SendOrPostCallback onSetReplayConfigurationCompletedDelegate;
        
        public ReplayPortClient() {
        }
        
        public ReplayPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ReplayPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReplayPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReplayPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetServiceCapabilitiesCompletedEventArgs> GetServiceCapabilitiesCompleted;
        
        public event System.EventHandler<GetReplayUriCompletedEventArgs> GetReplayUriCompleted;
        
        public event System.EventHandler<GetReplayConfigurationCompletedEventArgs> GetReplayConfigurationCompleted;
        
        public event System.EventHandler<SetReplayConfigurationCompletedEventArgs> SetReplayConfigurationCompleted;
        
        public GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request) {
            return base.Channel.GetServiceCapabilities(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result) {
            return base.Channel.EndGetServiceCapabilities(result);
        }
        
        private System.IAsyncResult OnBeginGetServiceCapabilities(object[] inValues, System.AsyncCallback callback, object asyncState) {
            onvif10_replay.GetServiceCapabilitiesRequest request = ((onvif10_replay.GetServiceCapabilitiesRequest)(inValues[0]));
            return this.BeginGetServiceCapabilities(request, callback, asyncState);
        }
        
        private object[] OnEndGetServiceCapabilities(System.IAsyncResult result) {
            onvif10_replay.GetServiceCapabilitiesResponse retVal = this.EndGetServiceCapabilities(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetServiceCapabilitiesCompleted(object state) {
            if ((this.GetServiceCapabilitiesCompleted != null)) {
                System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetServiceCapabilitiesCompleted(this, new GetServiceCapabilitiesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request) {
            this.GetServiceCapabilitiesAsync(request, null);
        }
        
        public void GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request, object userState) {
            if ((this.onBeginGetServiceCapabilitiesDelegate == null)) {
                this.onBeginGetServiceCapabilitiesDelegate = new System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate(this.OnBeginGetServiceCapabilities);
            }
            if ((this.onEndGetServiceCapabilitiesDelegate == null)) {
                this.onEndGetServiceCapabilitiesDelegate = new System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate(this.OnEndGetServiceCapabilities);
            }
            if ((this.onGetServiceCapabilitiesCompletedDelegate == null)) {
                this.onGetServiceCapabilitiesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetServiceCapabilitiesCompleted);
            }
            base.InvokeAsync(this.onBeginGetServiceCapabilitiesDelegate, new object[] {
                        request}, this.onEndGetServiceCapabilitiesDelegate, this.onGetServiceCapabilitiesCompletedDelegate, userState);
        }
        
        public GetReplayUriResponse GetReplayUri(GetReplayUriRequest request) {
            return base.Channel.GetReplayUri(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReplayUri(GetReplayUriRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReplayUri(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetReplayUriResponse EndGetReplayUri(System.IAsyncResult result) {
            return base.Channel.EndGetReplayUri(result);
        }
        
        private System.IAsyncResult OnBeginGetReplayUri(object[] inValues, System.AsyncCallback callback, object asyncState) {
            onvif10_replay.GetReplayUriRequest request = ((onvif10_replay.GetReplayUriRequest)(inValues[0]));
            return this.BeginGetReplayUri(request, callback, asyncState);
        }
        
        private object[] OnEndGetReplayUri(System.IAsyncResult result) {
            onvif10_replay.GetReplayUriResponse retVal = this.EndGetReplayUri(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReplayUriCompleted(object state) {
            if ((this.GetReplayUriCompleted != null)) {
                System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetReplayUriCompleted(this, new GetReplayUriCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReplayUriAsync(GetReplayUriRequest request) {
            this.GetReplayUriAsync(request, null);
        }
        
        public void GetReplayUriAsync(GetReplayUriRequest request, object userState) {
            if ((this.onBeginGetReplayUriDelegate == null)) {
                this.onBeginGetReplayUriDelegate = new System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate(this.OnBeginGetReplayUri);
            }
            if ((this.onEndGetReplayUriDelegate == null)) {
                this.onEndGetReplayUriDelegate = new System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate(this.OnEndGetReplayUri);
            }
            if ((this.onGetReplayUriCompletedDelegate == null)) {
                this.onGetReplayUriCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReplayUriCompleted);
            }
            base.InvokeAsync(this.onBeginGetReplayUriDelegate, new object[] {
                        request}, this.onEndGetReplayUriDelegate, this.onGetReplayUriCompletedDelegate, userState);
        }
        
        public GetReplayConfigurationResponse GetReplayConfiguration(GetReplayConfigurationRequest request) {
            return base.Channel.GetReplayConfiguration(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReplayConfiguration(GetReplayConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReplayConfiguration(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetReplayConfigurationResponse EndGetReplayConfiguration(System.IAsyncResult result) {
            return base.Channel.EndGetReplayConfiguration(result);
        }
        
        private System.IAsyncResult OnBeginGetReplayConfiguration(object[] inValues, System.AsyncCallback callback, object asyncState) {
            onvif10_replay.GetReplayConfigurationRequest request = ((onvif10_replay.GetReplayConfigurationRequest)(inValues[0]));
            return this.BeginGetReplayConfiguration(request, callback, asyncState);
        }
        
        private object[] OnEndGetReplayConfiguration(System.IAsyncResult result) {
            onvif10_replay.GetReplayConfigurationResponse retVal = this.EndGetReplayConfiguration(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReplayConfigurationCompleted(object state) {
            if ((this.GetReplayConfigurationCompleted != null)) {
                System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetReplayConfigurationCompleted(this, new GetReplayConfigurationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReplayConfigurationAsync(GetReplayConfigurationRequest request) {
            this.GetReplayConfigurationAsync(request, null);
        }
        
        public void GetReplayConfigurationAsync(GetReplayConfigurationRequest request, object userState) {
            if ((this.onBeginGetReplayConfigurationDelegate == null)) {
                this.onBeginGetReplayConfigurationDelegate = new System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate(this.OnBeginGetReplayConfiguration);
            }
            if ((this.onEndGetReplayConfigurationDelegate == null)) {
                this.onEndGetReplayConfigurationDelegate = new System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate(this.OnEndGetReplayConfiguration);
            }
            if ((this.onGetReplayConfigurationCompletedDelegate == null)) {
                this.onGetReplayConfigurationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReplayConfigurationCompleted);
            }
            base.InvokeAsync(this.onBeginGetReplayConfigurationDelegate, new object[] {
                        request}, this.onEndGetReplayConfigurationDelegate, this.onGetReplayConfigurationCompletedDelegate, userState);
        }
        
        public SetReplayConfigurationResponse SetReplayConfiguration(SetReplayConfigurationRequest request) {
            return base.Channel.SetReplayConfiguration(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetReplayConfiguration(SetReplayConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetReplayConfiguration(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SetReplayConfigurationResponse EndSetReplayConfiguration(System.IAsyncResult result) {
            return base.Channel.EndSetReplayConfiguration(result);
        }
        
        private System.IAsyncResult OnBeginSetReplayConfiguration(object[] inValues, System.AsyncCallback callback, object asyncState) {
            onvif10_replay.SetReplayConfigurationRequest request = ((onvif10_replay.SetReplayConfigurationRequest)(inValues[0]));
            return this.BeginSetReplayConfiguration(request, callback, asyncState);
        }
        
        private object[] OnEndSetReplayConfiguration(System.IAsyncResult result) {
            onvif10_replay.SetReplayConfigurationResponse retVal = this.EndSetReplayConfiguration(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetReplayConfigurationCompleted(object state) {
            if ((this.SetReplayConfigurationCompleted != null)) {
                System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<onvif10_replay.ReplayPort>.InvokeAsyncCompletedEventArgs)(state));
                this.SetReplayConfigurationCompleted(this, new SetReplayConfigurationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetReplayConfigurationAsync(SetReplayConfigurationRequest request) {
            this.SetReplayConfigurationAsync(request, null);
        }
        
        public void SetReplayConfigurationAsync(SetReplayConfigurationRequest request, object userState) {
            if ((this.onBeginSetReplayConfigurationDelegate == null)) {
                this.onBeginSetReplayConfigurationDelegate = new System.ServiceModel.ClientBase<ReplayPort>.BeginOperationDelegate(this.OnBeginSetReplayConfiguration);
            }
            if ((this.onEndSetReplayConfigurationDelegate == null)) {
                this.onEndSetReplayConfigurationDelegate = new System.ServiceModel.ClientBase<ReplayPort>.EndOperationDelegate(this.OnEndSetReplayConfiguration);
            }
            if ((this.onSetReplayConfigurationCompletedDelegate == null)) {
                this.onSetReplayConfigurationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetReplayConfigurationCompleted);
            }
            base.InvokeAsync(this.onBeginSetReplayConfigurationDelegate, new object[] {
                        request}, this.onEndSetReplayConfigurationDelegate, this.onSetReplayConfigurationCompletedDelegate, userState);
        }
    }
}
