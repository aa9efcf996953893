namespace onvif10_imaging {
    using System.Diagnostics;
    using System.ComponentModel;
    using System;
    using System.Xml.Serialization;

    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ImagingPortClient : System.ServiceModel.ClientBase<ImagingPort>, ImagingPort {
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginGetServiceCapabilitiesDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndGetServiceCapabilitiesDelegate;
        
        private System.Threading.SendOrPostCallback onGetServiceCapabilitiesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginGetImagingSettingsDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndGetImagingSettingsDelegate;
        
        private System.Threading.SendOrPostCallback onGetImagingSettingsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginSetImagingSettingsDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndSetImagingSettingsDelegate;
        
        private System.Threading.SendOrPostCallback onSetImagingSettingsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginGetOptionsDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndGetOptionsDelegate;
        
        private System.Threading.SendOrPostCallback onGetOptionsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginMoveDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndMoveDelegate;
        
        private System.Threading.SendOrPostCallback onMoveCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginGetMoveOptionsDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndGetMoveOptionsDelegate;
        
        private System.Threading.SendOrPostCallback onGetMoveOptionsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginStopDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndStopDelegate;
        
        private System.Threading.SendOrPostCallback onStopCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.BeginOperationDelegate onBeginGetStatusDelegate;
        
        private System.ServiceModel.ClientBase<ImagingPort>.EndOperationDelegate onEndGetStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetStatusCompletedDelegate;
        
        public ImagingPortClient() {
        }
        
        public ImagingPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ImagingPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ImagingPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ImagingPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetServiceCapabilitiesCompletedEventArgs> GetServiceCapabilitiesCompleted;
        
        public event System.EventHandler<GetImagingSettingsCompletedEventArgs> GetImagingSettingsCompleted;
        
        public event System.EventHandler<SetImagingSettingsCompletedEventArgs> SetImagingSettingsCompleted;
        
        public event System.EventHandler<GetOptionsCompletedEventArgs> GetOptionsCompleted;
        
        public event System.EventHandler<MoveCompletedEventArgs> MoveCompleted;
        
        public event System.EventHandler<GetMoveOptionsCompletedEventArgs> GetMoveOptionsCompleted;
        
        public event System.EventHandler<StopCompletedEventArgs> StopCompleted;
        
        public event System.EventHandler<GetStatusCompletedEventArgs> GetStatusCompleted;
        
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
            GetServiceCapabilitiesRequest request0 = ((GetServiceCapabilitiesRequest)(inValues[0]));
            return this.BeginGetServiceCapabilities(request0, callback, asyncState);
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
        
        public GetImagingSettingsResponse GetImagingSettings(GetImagingSettingsRequest request) {
            return base.Channel.GetImagingSettings(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetImagingSettings(GetImagingSettingsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetImagingSettings(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetImagingSettingsResponse EndGetImagingSettings(System.IAsyncResult result) {
            return base.Channel.EndGetImagingSettings(result);
        }
        
        private System.IAsyncResult OnBeginGetImagingSettings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetImagingSettingsRequest request0 = ((GetImagingSettingsRequest)(inValues[0]));
            return this.BeginGetImagingSettings(request0, callback, asyncState);
        }
        
        private object[] OnEndGetImagingSettings(System.IAsyncResult result) {
            GetImagingSettingsResponse retVal = this.EndGetImagingSettings(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetImagingSettingsCompleted(object state) {
            if ((this.GetImagingSettingsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetImagingSettingsCompleted(this, new GetImagingSettingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetImagingSettingsAsync(GetImagingSettingsRequest request) {
            this.GetImagingSettingsAsync(request, null);
        }
        
        public void GetImagingSettingsAsync(GetImagingSettingsRequest request, object userState) {
            if ((this.onBeginGetImagingSettingsDelegate == null)) {
                this.onBeginGetImagingSettingsDelegate = new BeginOperationDelegate(this.OnBeginGetImagingSettings);
            }
            if ((this.onEndGetImagingSettingsDelegate == null)) {
                this.onEndGetImagingSettingsDelegate = new EndOperationDelegate(this.OnEndGetImagingSettings);
            }
            if ((this.onGetImagingSettingsCompletedDelegate == null)) {
                this.onGetImagingSettingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetImagingSettingsCompleted);
            }
            base.InvokeAsync(this.onBeginGetImagingSettingsDelegate, new object[] {
                        request}, this.onEndGetImagingSettingsDelegate, this.onGetImagingSettingsCompletedDelegate, userState);
        }
        
        public SetImagingSettingsResponse SetImagingSettings(SetImagingSettingsRequest request) {
            return base.Channel.SetImagingSettings(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetImagingSettings(SetImagingSettingsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetImagingSettings(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SetImagingSettingsResponse EndSetImagingSettings(System.IAsyncResult result) {
            return base.Channel.EndSetImagingSettings(result);
        }
        
        private System.IAsyncResult OnBeginSetImagingSettings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetImagingSettingsRequest request0 = ((SetImagingSettingsRequest)(inValues[0]));
            return this.BeginSetImagingSettings(request0, callback, asyncState);
        }
        
        private object[] OnEndSetImagingSettings(System.IAsyncResult result) {
            SetImagingSettingsResponse retVal = this.EndSetImagingSettings(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetImagingSettingsCompleted(object state) {
            if ((this.SetImagingSettingsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetImagingSettingsCompleted(this, new SetImagingSettingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetImagingSettingsAsync(SetImagingSettingsRequest request) {
            this.SetImagingSettingsAsync(request, null);
        }
        
        public void SetImagingSettingsAsync(SetImagingSettingsRequest request, object userState) {
            if ((this.onBeginSetImagingSettingsDelegate == null)) {
                this.onBeginSetImagingSettingsDelegate = new BeginOperationDelegate(this.OnBeginSetImagingSettings);
            }
            if ((this.onEndSetImagingSettingsDelegate == null)) {
                this.onEndSetImagingSettingsDelegate = new EndOperationDelegate(this.OnEndSetImagingSettings);
            }
            if ((this.onSetImagingSettingsCompletedDelegate == null)) {
                this.onSetImagingSettingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetImagingSettingsCompleted);
            }
            base.InvokeAsync(this.onBeginSetImagingSettingsDelegate, new object[] {
                        request}, this.onEndSetImagingSettingsDelegate, this.onSetImagingSettingsCompletedDelegate, userState);
        }
        
        public GetOptionsResponse GetOptions(GetOptionsRequest request) {
            return base.Channel.GetOptions(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetOptions(GetOptionsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetOptions(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetOptionsResponse EndGetOptions(System.IAsyncResult result) {
            return base.Channel.EndGetOptions(result);
        }
        
        private System.IAsyncResult OnBeginGetOptions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetOptionsRequest request0 = ((GetOptionsRequest)(inValues[0]));
            return this.BeginGetOptions(request0, callback, asyncState);
        }
        
        private object[] OnEndGetOptions(System.IAsyncResult result) {
            GetOptionsResponse retVal = this.EndGetOptions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetOptionsCompleted(object state) {
            if ((this.GetOptionsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetOptionsCompleted(this, new GetOptionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetOptionsAsync(GetOptionsRequest request) {
            this.GetOptionsAsync(request, null);
        }
        
        public void GetOptionsAsync(GetOptionsRequest request, object userState) {
            if ((this.onBeginGetOptionsDelegate == null)) {
                this.onBeginGetOptionsDelegate = new BeginOperationDelegate(this.OnBeginGetOptions);
            }
            if ((this.onEndGetOptionsDelegate == null)) {
                this.onEndGetOptionsDelegate = new EndOperationDelegate(this.OnEndGetOptions);
            }
            if ((this.onGetOptionsCompletedDelegate == null)) {
                this.onGetOptionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetOptionsCompleted);
            }
            base.InvokeAsync(this.onBeginGetOptionsDelegate, new object[] {
                        request}, this.onEndGetOptionsDelegate, this.onGetOptionsCompletedDelegate, userState);
        }
        
        public MoveResponse Move(MoveRequest request) {
            return base.Channel.Move(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginMove(MoveRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginMove(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public MoveResponse EndMove(System.IAsyncResult result) {
            return base.Channel.EndMove(result);
        }
        
        private System.IAsyncResult OnBeginMove(object[] inValues, System.AsyncCallback callback, object asyncState) {
            MoveRequest request0 = ((MoveRequest)(inValues[0]));
            return this.BeginMove(request0, callback, asyncState);
        }
        
        private object[] OnEndMove(System.IAsyncResult result) {
            MoveResponse retVal = this.EndMove(result);
            return new object[] {
                    retVal};
        }
        
        private void OnMoveCompleted(object state) {
            if ((this.MoveCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.MoveCompleted(this, new MoveCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void MoveAsync(MoveRequest request) {
            this.MoveAsync(request, null);
        }
        
        public void MoveAsync(MoveRequest request, object userState) {
            if ((this.onBeginMoveDelegate == null)) {
                this.onBeginMoveDelegate = new BeginOperationDelegate(this.OnBeginMove);
            }
            if ((this.onEndMoveDelegate == null)) {
                this.onEndMoveDelegate = new EndOperationDelegate(this.OnEndMove);
            }
            if ((this.onMoveCompletedDelegate == null)) {
                this.onMoveCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnMoveCompleted);
            }
            base.InvokeAsync(this.onBeginMoveDelegate, new object[] {
                        request}, this.onEndMoveDelegate, this.onMoveCompletedDelegate, userState);
        }
        
        public GetMoveOptionsResponse GetMoveOptions(GetMoveOptionsRequest request) {
            return base.Channel.GetMoveOptions(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetMoveOptions(GetMoveOptionsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMoveOptions(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetMoveOptionsResponse EndGetMoveOptions(System.IAsyncResult result) {
            return base.Channel.EndGetMoveOptions(result);
        }
        
        private System.IAsyncResult OnBeginGetMoveOptions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMoveOptionsRequest request0 = ((GetMoveOptionsRequest)(inValues[0]));
            return this.BeginGetMoveOptions(request0, callback, asyncState);
        }
        
        private object[] OnEndGetMoveOptions(System.IAsyncResult result) {
            GetMoveOptionsResponse retVal = this.EndGetMoveOptions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMoveOptionsCompleted(object state) {
            if ((this.GetMoveOptionsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetMoveOptionsCompleted(this, new GetMoveOptionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMoveOptionsAsync(GetMoveOptionsRequest request) {
            this.GetMoveOptionsAsync(request, null);
        }
        
        public void GetMoveOptionsAsync(GetMoveOptionsRequest request, object userState) {
            if ((this.onBeginGetMoveOptionsDelegate == null)) {
                this.onBeginGetMoveOptionsDelegate = new BeginOperationDelegate(this.OnBeginGetMoveOptions);
            }
            if ((this.onEndGetMoveOptionsDelegate == null)) {
                this.onEndGetMoveOptionsDelegate = new EndOperationDelegate(this.OnEndGetMoveOptions);
            }
            if ((this.onGetMoveOptionsCompletedDelegate == null)) {
                this.onGetMoveOptionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMoveOptionsCompleted);
            }
            base.InvokeAsync(this.onBeginGetMoveOptionsDelegate, new object[] {
                        request}, this.onEndGetMoveOptionsDelegate, this.onGetMoveOptionsCompletedDelegate, userState);
        }
        
        public StopResponse Stop(StopRequest request) {
            return base.Channel.Stop(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginStop(StopRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginStop(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public StopResponse EndStop(System.IAsyncResult result) {
            return base.Channel.EndStop(result);
        }
        
        private System.IAsyncResult OnBeginStop(object[] inValues, System.AsyncCallback callback, object asyncState) {
            StopRequest request0 = ((StopRequest)(inValues[0]));
            return this.BeginStop(request0, callback, asyncState);
        }
        
        private object[] OnEndStop(System.IAsyncResult result) {
            StopResponse retVal = this.EndStop(result);
            return new object[] {
                    retVal};
        }
        
        private void OnStopCompleted(object state) {
            if ((this.StopCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.StopCompleted(this, new StopCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void StopAsync(StopRequest request) {
            this.StopAsync(request, null);
        }
        
        public void StopAsync(StopRequest request, object userState) {
            if ((this.onBeginStopDelegate == null)) {
                this.onBeginStopDelegate = new BeginOperationDelegate(this.OnBeginStop);
            }
            if ((this.onEndStopDelegate == null)) {
                this.onEndStopDelegate = new EndOperationDelegate(this.OnEndStop);
            }
            if ((this.onStopCompletedDelegate == null)) {
                this.onStopCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnStopCompleted);
            }
            base.InvokeAsync(this.onBeginStopDelegate, new object[] {
                        request}, this.onEndStopDelegate, this.onStopCompletedDelegate, userState);
        }
        
        public GetStatusResponse GetStatus(GetStatusRequest request) {
            return base.Channel.GetStatus(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetStatus(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetStatusResponse EndGetStatus(System.IAsyncResult result) {
            return base.Channel.EndGetStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetStatusRequest request0 = ((GetStatusRequest)(inValues[0]));
            return this.BeginGetStatus(request0, callback, asyncState);
        }
        
        private object[] OnEndGetStatus(System.IAsyncResult result) {
            GetStatusResponse retVal = this.EndGetStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetStatusCompleted(object state) {
            if ((this.GetStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetStatusCompleted(this, new GetStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetStatusAsync(GetStatusRequest request) {
            this.GetStatusAsync(request, null);
        }
        
        public void GetStatusAsync(GetStatusRequest request, object userState) {
            if ((this.onBeginGetStatusDelegate == null)) {
                this.onBeginGetStatusDelegate = new BeginOperationDelegate(this.OnBeginGetStatus);
            }
            if ((this.onEndGetStatusDelegate == null)) {
                this.onEndGetStatusDelegate = new EndOperationDelegate(this.OnEndGetStatus);
            }
            if ((this.onGetStatusCompletedDelegate == null)) {
                this.onGetStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetStatusDelegate, new object[] {
                        request}, this.onEndGetStatusDelegate, this.onGetStatusCompletedDelegate, userState);
        }
    }
}
