#pragma warning disable 1591

namespace onvif10_analyticsdevice {
    
    
    /// <summary>
    /// Klasse, die von einem auf WCF basierenden Client repräsentiert wird
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AnalyticsDevicePortClient : System.ServiceModel.ClientBase<AnalyticsDevicePort>, AnalyticsDevicePort {
        
        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetServiceCapabilitiesDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetServiceCapabilitiesDelegate;

        private System.Threading.SendOrPostCallback onGetServiceCapabilitiesCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginDeleteAnalyticsEngineControlDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndDeleteAnalyticsEngineControlDelegate;

        private System.Threading.SendOrPostCallback onDeleteAnalyticsEngineControlCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginCreateAnalyticsEngineControlDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndCreateAnalyticsEngineControlDelegate;

        private System.Threading.SendOrPostCallback onCreateAnalyticsEngineControlCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginSetAnalyticsEngineControlDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndSetAnalyticsEngineControlDelegate;

        private System.Threading.SendOrPostCallback onSetAnalyticsEngineControlCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsEngineControlDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsEngineControlDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsEngineControlCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsEngineControlsDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsEngineControlsDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsEngineControlsCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsEngineDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsEngineDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsEngineCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsEnginesDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsEnginesDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsEnginesCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginSetVideoAnalyticsConfigurationDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndSetVideoAnalyticsConfigurationDelegate;

        private System.Threading.SendOrPostCallback onSetVideoAnalyticsConfigurationCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginSetAnalyticsEngineInputDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndSetAnalyticsEngineInputDelegate;

        private System.Threading.SendOrPostCallback onSetAnalyticsEngineInputCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsEngineInputDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsEngineInputDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsEngineInputCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsEngineInputsDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsEngineInputsDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsEngineInputsCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsDeviceStreamUriDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsDeviceStreamUriDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsDeviceStreamUriCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetVideoAnalyticsConfigurationDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetVideoAnalyticsConfigurationDelegate;

        private System.Threading.SendOrPostCallback onGetVideoAnalyticsConfigurationCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginCreateAnalyticsEngineInputsDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndCreateAnalyticsEngineInputsDelegate;

        private System.Threading.SendOrPostCallback onCreateAnalyticsEngineInputsCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginDeleteAnalyticsEngineInputsDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndDeleteAnalyticsEngineInputsDelegate;

        private System.Threading.SendOrPostCallback onDeleteAnalyticsEngineInputsCompletedDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.BeginOperationDelegate onBeginGetAnalyticsStateDelegate;

        private System.ServiceModel.ClientBase<AnalyticsDevicePort>.EndOperationDelegate onEndGetAnalyticsStateDelegate;

        private System.Threading.SendOrPostCallback onGetAnalyticsStateCompletedDelegate;
        
        /// <summary>
        /// Erstellen Sie einen neuen AnalyticsDevicePortClient
        /// </summary>
        public AnalyticsDevicePortClient() {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen AnalyticsDevicePortClient
        /// </summary>
        public AnalyticsDevicePortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen AnalyticsDevicePortClient
        /// </summary>
        public AnalyticsDevicePortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen AnalyticsDevicePortClient
        /// </summary>
        public AnalyticsDevicePortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen AnalyticsDevicePortClient
        /// </summary>
        public AnalyticsDevicePortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Tritt auf, wenn der GetServiceCapabilities-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetServiceCapabilitiesCompletedEventArgs> GetServiceCapabilitiesCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der DeleteAnalyticsEngineControl-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<DeleteAnalyticsEngineControlCompletedEventArgs> DeleteAnalyticsEngineControlCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der CreateAnalyticsEngineControl-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<CreateAnalyticsEngineControlCompletedEventArgs> CreateAnalyticsEngineControlCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der SetAnalyticsEngineControl-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<SetAnalyticsEngineControlCompletedEventArgs> SetAnalyticsEngineControlCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsEngineControl-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsEngineControlCompletedEventArgs> GetAnalyticsEngineControlCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsEngineControls-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsEngineControlsCompletedEventArgs> GetAnalyticsEngineControlsCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsEngine-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsEngineCompletedEventArgs> GetAnalyticsEngineCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsEngines-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsEnginesCompletedEventArgs> GetAnalyticsEnginesCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der SetVideoAnalyticsConfiguration-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<SetVideoAnalyticsConfigurationCompletedEventArgs> SetVideoAnalyticsConfigurationCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der SetAnalyticsEngineInput-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<SetAnalyticsEngineInputCompletedEventArgs> SetAnalyticsEngineInputCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsEngineInput-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsEngineInputCompletedEventArgs> GetAnalyticsEngineInputCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsEngineInputs-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsEngineInputsCompletedEventArgs> GetAnalyticsEngineInputsCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsDeviceStreamUri-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsDeviceStreamUriCompletedEventArgs> GetAnalyticsDeviceStreamUriCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetVideoAnalyticsConfiguration-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetVideoAnalyticsConfigurationCompletedEventArgs> GetVideoAnalyticsConfigurationCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der CreateAnalyticsEngineInputs-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<CreateAnalyticsEngineInputsCompletedEventArgs> CreateAnalyticsEngineInputsCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der DeleteAnalyticsEngineInputs-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<DeleteAnalyticsEngineInputsCompletedEventArgs> DeleteAnalyticsEngineInputsCompleted;
        
        /// <summary>
        /// Tritt auf, wenn der GetAnalyticsState-Vorgang abgeschlossen wird.
        /// </summary>
        public event System.EventHandler<GetAnalyticsStateCompletedEventArgs> GetAnalyticsStateCompleted;
        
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
            GetServiceCapabilitiesRequest inValue = ((GetServiceCapabilitiesRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetServiceCapabilities(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetServiceCapabilities(System.IAsyncResult result) {
            GetServiceCapabilitiesResponse retVal = ((AnalyticsDevicePort)(this)).EndGetServiceCapabilities(result);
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
        
        public DeleteAnalyticsEngineControlResponse DeleteAnalyticsEngineControl(DeleteAnalyticsEngineControlRequest request) {
            return base.Channel.DeleteAnalyticsEngineControl(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDeleteAnalyticsEngineControl(DeleteAnalyticsEngineControlRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteAnalyticsEngineControl(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public DeleteAnalyticsEngineControlResponse EndDeleteAnalyticsEngineControl(System.IAsyncResult result) {
            return base.Channel.EndDeleteAnalyticsEngineControl(result);
        }
        
        private System.IAsyncResult OnBeginDeleteAnalyticsEngineControl(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteAnalyticsEngineControlRequest inValue = ((DeleteAnalyticsEngineControlRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginDeleteAnalyticsEngineControl(inValue, callback, asyncState);
        }
        
        private object[] OnEndDeleteAnalyticsEngineControl(System.IAsyncResult result) {
            DeleteAnalyticsEngineControlResponse retVal = ((AnalyticsDevicePort)(this)).EndDeleteAnalyticsEngineControl(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteAnalyticsEngineControlCompleted(object state) {
            if ((this.DeleteAnalyticsEngineControlCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteAnalyticsEngineControlCompleted(this, new DeleteAnalyticsEngineControlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteAnalyticsEngineControlAsync(DeleteAnalyticsEngineControlRequest request) {
            this.DeleteAnalyticsEngineControlAsync(request, null);
        }
        
        public void DeleteAnalyticsEngineControlAsync(DeleteAnalyticsEngineControlRequest request, object userState) {
            if ((this.onBeginDeleteAnalyticsEngineControlDelegate == null)) {
                this.onBeginDeleteAnalyticsEngineControlDelegate = new BeginOperationDelegate(this.OnBeginDeleteAnalyticsEngineControl);
            }
            if ((this.onEndDeleteAnalyticsEngineControlDelegate == null)) {
                this.onEndDeleteAnalyticsEngineControlDelegate = new EndOperationDelegate(this.OnEndDeleteAnalyticsEngineControl);
            }
            if ((this.onDeleteAnalyticsEngineControlCompletedDelegate == null)) {
                this.onDeleteAnalyticsEngineControlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteAnalyticsEngineControlCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteAnalyticsEngineControlDelegate, new object[] {
                        request}, this.onEndDeleteAnalyticsEngineControlDelegate, this.onDeleteAnalyticsEngineControlCompletedDelegate, userState);
        }
        
        public CreateAnalyticsEngineControlResponse CreateAnalyticsEngineControl(CreateAnalyticsEngineControlRequest request) {
            return base.Channel.CreateAnalyticsEngineControl(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreateAnalyticsEngineControl(CreateAnalyticsEngineControlRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateAnalyticsEngineControl(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CreateAnalyticsEngineControlResponse EndCreateAnalyticsEngineControl(System.IAsyncResult result) {
            return base.Channel.EndCreateAnalyticsEngineControl(result);
        }
        
        private System.IAsyncResult OnBeginCreateAnalyticsEngineControl(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreateAnalyticsEngineControlRequest inValue = ((CreateAnalyticsEngineControlRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginCreateAnalyticsEngineControl(inValue, callback, asyncState);
        }
        
        private object[] OnEndCreateAnalyticsEngineControl(System.IAsyncResult result) {
            CreateAnalyticsEngineControlResponse retVal = ((AnalyticsDevicePort)(this)).EndCreateAnalyticsEngineControl(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreateAnalyticsEngineControlCompleted(object state) {
            if ((this.CreateAnalyticsEngineControlCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateAnalyticsEngineControlCompleted(this, new CreateAnalyticsEngineControlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateAnalyticsEngineControlAsync(CreateAnalyticsEngineControlRequest request) {
            this.CreateAnalyticsEngineControlAsync(request, null);
        }
        
        public void CreateAnalyticsEngineControlAsync(CreateAnalyticsEngineControlRequest request, object userState) {
            if ((this.onBeginCreateAnalyticsEngineControlDelegate == null)) {
                this.onBeginCreateAnalyticsEngineControlDelegate = new BeginOperationDelegate(this.OnBeginCreateAnalyticsEngineControl);
            }
            if ((this.onEndCreateAnalyticsEngineControlDelegate == null)) {
                this.onEndCreateAnalyticsEngineControlDelegate = new EndOperationDelegate(this.OnEndCreateAnalyticsEngineControl);
            }
            if ((this.onCreateAnalyticsEngineControlCompletedDelegate == null)) {
                this.onCreateAnalyticsEngineControlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateAnalyticsEngineControlCompleted);
            }
            base.InvokeAsync(this.onBeginCreateAnalyticsEngineControlDelegate, new object[] {
                        request}, this.onEndCreateAnalyticsEngineControlDelegate, this.onCreateAnalyticsEngineControlCompletedDelegate, userState);
        }
        
        public SetAnalyticsEngineControlResponse SetAnalyticsEngineControl(SetAnalyticsEngineControlRequest request) {
            return base.Channel.SetAnalyticsEngineControl(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetAnalyticsEngineControl(SetAnalyticsEngineControlRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetAnalyticsEngineControl(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SetAnalyticsEngineControlResponse EndSetAnalyticsEngineControl(System.IAsyncResult result) {
            return base.Channel.EndSetAnalyticsEngineControl(result);
        }
        
        private System.IAsyncResult OnBeginSetAnalyticsEngineControl(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetAnalyticsEngineControlRequest inValue = ((SetAnalyticsEngineControlRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginSetAnalyticsEngineControl(inValue, callback, asyncState);
        }
        
        private object[] OnEndSetAnalyticsEngineControl(System.IAsyncResult result) {
            SetAnalyticsEngineControlResponse retVal = ((AnalyticsDevicePort)(this)).EndSetAnalyticsEngineControl(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetAnalyticsEngineControlCompleted(object state) {
            if ((this.SetAnalyticsEngineControlCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetAnalyticsEngineControlCompleted(this, new SetAnalyticsEngineControlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetAnalyticsEngineControlAsync(SetAnalyticsEngineControlRequest request) {
            this.SetAnalyticsEngineControlAsync(request, null);
        }
        
        public void SetAnalyticsEngineControlAsync(SetAnalyticsEngineControlRequest request, object userState) {
            if ((this.onBeginSetAnalyticsEngineControlDelegate == null)) {
                this.onBeginSetAnalyticsEngineControlDelegate = new BeginOperationDelegate(this.OnBeginSetAnalyticsEngineControl);
            }
            if ((this.onEndSetAnalyticsEngineControlDelegate == null)) {
                this.onEndSetAnalyticsEngineControlDelegate = new EndOperationDelegate(this.OnEndSetAnalyticsEngineControl);
            }
            if ((this.onSetAnalyticsEngineControlCompletedDelegate == null)) {
                this.onSetAnalyticsEngineControlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetAnalyticsEngineControlCompleted);
            }
            base.InvokeAsync(this.onBeginSetAnalyticsEngineControlDelegate, new object[] {
                        request}, this.onEndSetAnalyticsEngineControlDelegate, this.onSetAnalyticsEngineControlCompletedDelegate, userState);
        }
        
        public GetAnalyticsEngineControlResponse GetAnalyticsEngineControl(GetAnalyticsEngineControlRequest request) {
            return base.Channel.GetAnalyticsEngineControl(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsEngineControl(GetAnalyticsEngineControlRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsEngineControl(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsEngineControlResponse EndGetAnalyticsEngineControl(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsEngineControl(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsEngineControl(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsEngineControlRequest inValue = ((GetAnalyticsEngineControlRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsEngineControl(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsEngineControl(System.IAsyncResult result) {
            GetAnalyticsEngineControlResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsEngineControl(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsEngineControlCompleted(object state) {
            if ((this.GetAnalyticsEngineControlCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsEngineControlCompleted(this, new GetAnalyticsEngineControlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsEngineControlAsync(GetAnalyticsEngineControlRequest request) {
            this.GetAnalyticsEngineControlAsync(request, null);
        }
        
        public void GetAnalyticsEngineControlAsync(GetAnalyticsEngineControlRequest request, object userState) {
            if ((this.onBeginGetAnalyticsEngineControlDelegate == null)) {
                this.onBeginGetAnalyticsEngineControlDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsEngineControl);
            }
            if ((this.onEndGetAnalyticsEngineControlDelegate == null)) {
                this.onEndGetAnalyticsEngineControlDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsEngineControl);
            }
            if ((this.onGetAnalyticsEngineControlCompletedDelegate == null)) {
                this.onGetAnalyticsEngineControlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsEngineControlCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsEngineControlDelegate, new object[] {
                        request}, this.onEndGetAnalyticsEngineControlDelegate, this.onGetAnalyticsEngineControlCompletedDelegate, userState);
        }
        
        public GetAnalyticsEngineControlsResponse GetAnalyticsEngineControls(GetAnalyticsEngineControlsRequest request) {
            return base.Channel.GetAnalyticsEngineControls(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsEngineControls(GetAnalyticsEngineControlsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsEngineControls(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsEngineControlsResponse EndGetAnalyticsEngineControls(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsEngineControls(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsEngineControls(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsEngineControlsRequest inValue = ((GetAnalyticsEngineControlsRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsEngineControls(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsEngineControls(System.IAsyncResult result) {
            GetAnalyticsEngineControlsResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsEngineControls(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsEngineControlsCompleted(object state) {
            if ((this.GetAnalyticsEngineControlsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsEngineControlsCompleted(this, new GetAnalyticsEngineControlsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsEngineControlsAsync(GetAnalyticsEngineControlsRequest request) {
            this.GetAnalyticsEngineControlsAsync(request, null);
        }
        
        public void GetAnalyticsEngineControlsAsync(GetAnalyticsEngineControlsRequest request, object userState) {
            if ((this.onBeginGetAnalyticsEngineControlsDelegate == null)) {
                this.onBeginGetAnalyticsEngineControlsDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsEngineControls);
            }
            if ((this.onEndGetAnalyticsEngineControlsDelegate == null)) {
                this.onEndGetAnalyticsEngineControlsDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsEngineControls);
            }
            if ((this.onGetAnalyticsEngineControlsCompletedDelegate == null)) {
                this.onGetAnalyticsEngineControlsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsEngineControlsCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsEngineControlsDelegate, new object[] {
                        request}, this.onEndGetAnalyticsEngineControlsDelegate, this.onGetAnalyticsEngineControlsCompletedDelegate, userState);
        }
        
        public GetAnalyticsEngineResponse GetAnalyticsEngine(GetAnalyticsEngineRequest request) {
            return base.Channel.GetAnalyticsEngine(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsEngine(GetAnalyticsEngineRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsEngine(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsEngineResponse EndGetAnalyticsEngine(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsEngine(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsEngine(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsEngineRequest inValue = ((GetAnalyticsEngineRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsEngine(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsEngine(System.IAsyncResult result) {
            GetAnalyticsEngineResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsEngine(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsEngineCompleted(object state) {
            if ((this.GetAnalyticsEngineCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsEngineCompleted(this, new GetAnalyticsEngineCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsEngineAsync(GetAnalyticsEngineRequest request) {
            this.GetAnalyticsEngineAsync(request, null);
        }
        
        public void GetAnalyticsEngineAsync(GetAnalyticsEngineRequest request, object userState) {
            if ((this.onBeginGetAnalyticsEngineDelegate == null)) {
                this.onBeginGetAnalyticsEngineDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsEngine);
            }
            if ((this.onEndGetAnalyticsEngineDelegate == null)) {
                this.onEndGetAnalyticsEngineDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsEngine);
            }
            if ((this.onGetAnalyticsEngineCompletedDelegate == null)) {
                this.onGetAnalyticsEngineCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsEngineCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsEngineDelegate, new object[] {
                        request}, this.onEndGetAnalyticsEngineDelegate, this.onGetAnalyticsEngineCompletedDelegate, userState);
        }
        
        public GetAnalyticsEnginesResponse GetAnalyticsEngines(GetAnalyticsEnginesRequest request) {
            return base.Channel.GetAnalyticsEngines(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsEngines(GetAnalyticsEnginesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsEngines(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsEnginesResponse EndGetAnalyticsEngines(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsEngines(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsEngines(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsEnginesRequest inValue = ((GetAnalyticsEnginesRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsEngines(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsEngines(System.IAsyncResult result) {
            GetAnalyticsEnginesResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsEngines(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsEnginesCompleted(object state) {
            if ((this.GetAnalyticsEnginesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsEnginesCompleted(this, new GetAnalyticsEnginesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsEnginesAsync(GetAnalyticsEnginesRequest request) {
            this.GetAnalyticsEnginesAsync(request, null);
        }
        
        public void GetAnalyticsEnginesAsync(GetAnalyticsEnginesRequest request, object userState) {
            if ((this.onBeginGetAnalyticsEnginesDelegate == null)) {
                this.onBeginGetAnalyticsEnginesDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsEngines);
            }
            if ((this.onEndGetAnalyticsEnginesDelegate == null)) {
                this.onEndGetAnalyticsEnginesDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsEngines);
            }
            if ((this.onGetAnalyticsEnginesCompletedDelegate == null)) {
                this.onGetAnalyticsEnginesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsEnginesCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsEnginesDelegate, new object[] {
                        request}, this.onEndGetAnalyticsEnginesDelegate, this.onGetAnalyticsEnginesCompletedDelegate, userState);
        }
        
        public SetVideoAnalyticsConfigurationResponse SetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request) {
            return base.Channel.SetVideoAnalyticsConfiguration(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetVideoAnalyticsConfiguration(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SetVideoAnalyticsConfigurationResponse EndSetVideoAnalyticsConfiguration(System.IAsyncResult result) {
            return base.Channel.EndSetVideoAnalyticsConfiguration(result);
        }
        
        private System.IAsyncResult OnBeginSetVideoAnalyticsConfiguration(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetVideoAnalyticsConfigurationRequest inValue = ((SetVideoAnalyticsConfigurationRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginSetVideoAnalyticsConfiguration(inValue, callback, asyncState);
        }
        
        private object[] OnEndSetVideoAnalyticsConfiguration(System.IAsyncResult result) {
            SetVideoAnalyticsConfigurationResponse retVal = ((AnalyticsDevicePort)(this)).EndSetVideoAnalyticsConfiguration(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetVideoAnalyticsConfigurationCompleted(object state) {
            if ((this.SetVideoAnalyticsConfigurationCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetVideoAnalyticsConfigurationCompleted(this, new SetVideoAnalyticsConfigurationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetVideoAnalyticsConfigurationAsync(SetVideoAnalyticsConfigurationRequest request) {
            this.SetVideoAnalyticsConfigurationAsync(request, null);
        }
        
        public void SetVideoAnalyticsConfigurationAsync(SetVideoAnalyticsConfigurationRequest request, object userState) {
            if ((this.onBeginSetVideoAnalyticsConfigurationDelegate == null)) {
                this.onBeginSetVideoAnalyticsConfigurationDelegate = new BeginOperationDelegate(this.OnBeginSetVideoAnalyticsConfiguration);
            }
            if ((this.onEndSetVideoAnalyticsConfigurationDelegate == null)) {
                this.onEndSetVideoAnalyticsConfigurationDelegate = new EndOperationDelegate(this.OnEndSetVideoAnalyticsConfiguration);
            }
            if ((this.onSetVideoAnalyticsConfigurationCompletedDelegate == null)) {
                this.onSetVideoAnalyticsConfigurationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetVideoAnalyticsConfigurationCompleted);
            }
            base.InvokeAsync(this.onBeginSetVideoAnalyticsConfigurationDelegate, new object[] {
                        request}, this.onEndSetVideoAnalyticsConfigurationDelegate, this.onSetVideoAnalyticsConfigurationCompletedDelegate, userState);
        }
        
        public SetAnalyticsEngineInputResponse SetAnalyticsEngineInput(SetAnalyticsEngineInputRequest request) {
            return base.Channel.SetAnalyticsEngineInput(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetAnalyticsEngineInput(SetAnalyticsEngineInputRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetAnalyticsEngineInput(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SetAnalyticsEngineInputResponse EndSetAnalyticsEngineInput(System.IAsyncResult result) {
            return base.Channel.EndSetAnalyticsEngineInput(result);
        }
        
        private System.IAsyncResult OnBeginSetAnalyticsEngineInput(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetAnalyticsEngineInputRequest inValue = ((SetAnalyticsEngineInputRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginSetAnalyticsEngineInput(inValue, callback, asyncState);
        }
        
        private object[] OnEndSetAnalyticsEngineInput(System.IAsyncResult result) {
            SetAnalyticsEngineInputResponse retVal = ((AnalyticsDevicePort)(this)).EndSetAnalyticsEngineInput(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetAnalyticsEngineInputCompleted(object state) {
            if ((this.SetAnalyticsEngineInputCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetAnalyticsEngineInputCompleted(this, new SetAnalyticsEngineInputCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetAnalyticsEngineInputAsync(SetAnalyticsEngineInputRequest request) {
            this.SetAnalyticsEngineInputAsync(request, null);
        }
        
        public void SetAnalyticsEngineInputAsync(SetAnalyticsEngineInputRequest request, object userState) {
            if ((this.onBeginSetAnalyticsEngineInputDelegate == null)) {
                this.onBeginSetAnalyticsEngineInputDelegate = new BeginOperationDelegate(this.OnBeginSetAnalyticsEngineInput);
            }
            if ((this.onEndSetAnalyticsEngineInputDelegate == null)) {
                this.onEndSetAnalyticsEngineInputDelegate = new EndOperationDelegate(this.OnEndSetAnalyticsEngineInput);
            }
            if ((this.onSetAnalyticsEngineInputCompletedDelegate == null)) {
                this.onSetAnalyticsEngineInputCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetAnalyticsEngineInputCompleted);
            }
            base.InvokeAsync(this.onBeginSetAnalyticsEngineInputDelegate, new object[] {
                        request}, this.onEndSetAnalyticsEngineInputDelegate, this.onSetAnalyticsEngineInputCompletedDelegate, userState);
        }
        
        public GetAnalyticsEngineInputResponse GetAnalyticsEngineInput(GetAnalyticsEngineInputRequest request) {
            return base.Channel.GetAnalyticsEngineInput(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsEngineInput(GetAnalyticsEngineInputRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsEngineInput(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsEngineInputResponse EndGetAnalyticsEngineInput(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsEngineInput(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsEngineInput(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsEngineInputRequest inValue = ((GetAnalyticsEngineInputRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsEngineInput(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsEngineInput(System.IAsyncResult result) {
            GetAnalyticsEngineInputResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsEngineInput(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsEngineInputCompleted(object state) {
            if ((this.GetAnalyticsEngineInputCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsEngineInputCompleted(this, new GetAnalyticsEngineInputCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsEngineInputAsync(GetAnalyticsEngineInputRequest request) {
            this.GetAnalyticsEngineInputAsync(request, null);
        }
        
        public void GetAnalyticsEngineInputAsync(GetAnalyticsEngineInputRequest request, object userState) {
            if ((this.onBeginGetAnalyticsEngineInputDelegate == null)) {
                this.onBeginGetAnalyticsEngineInputDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsEngineInput);
            }
            if ((this.onEndGetAnalyticsEngineInputDelegate == null)) {
                this.onEndGetAnalyticsEngineInputDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsEngineInput);
            }
            if ((this.onGetAnalyticsEngineInputCompletedDelegate == null)) {
                this.onGetAnalyticsEngineInputCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsEngineInputCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsEngineInputDelegate, new object[] {
                        request}, this.onEndGetAnalyticsEngineInputDelegate, this.onGetAnalyticsEngineInputCompletedDelegate, userState);
        }
        
        public GetAnalyticsEngineInputsResponse GetAnalyticsEngineInputs(GetAnalyticsEngineInputsRequest request) {
            return base.Channel.GetAnalyticsEngineInputs(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsEngineInputs(GetAnalyticsEngineInputsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsEngineInputs(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsEngineInputsResponse EndGetAnalyticsEngineInputs(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsEngineInputs(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsEngineInputs(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsEngineInputsRequest inValue = ((GetAnalyticsEngineInputsRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsEngineInputs(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsEngineInputs(System.IAsyncResult result) {
            GetAnalyticsEngineInputsResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsEngineInputs(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsEngineInputsCompleted(object state) {
            if ((this.GetAnalyticsEngineInputsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsEngineInputsCompleted(this, new GetAnalyticsEngineInputsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsEngineInputsAsync(GetAnalyticsEngineInputsRequest request) {
            this.GetAnalyticsEngineInputsAsync(request, null);
        }
        
        public void GetAnalyticsEngineInputsAsync(GetAnalyticsEngineInputsRequest request, object userState) {
            if ((this.onBeginGetAnalyticsEngineInputsDelegate == null)) {
                this.onBeginGetAnalyticsEngineInputsDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsEngineInputs);
            }
            if ((this.onEndGetAnalyticsEngineInputsDelegate == null)) {
                this.onEndGetAnalyticsEngineInputsDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsEngineInputs);
            }
            if ((this.onGetAnalyticsEngineInputsCompletedDelegate == null)) {
                this.onGetAnalyticsEngineInputsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsEngineInputsCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsEngineInputsDelegate, new object[] {
                        request}, this.onEndGetAnalyticsEngineInputsDelegate, this.onGetAnalyticsEngineInputsCompletedDelegate, userState);
        }
        
        public GetAnalyticsDeviceStreamUriResponse GetAnalyticsDeviceStreamUri(GetAnalyticsDeviceStreamUriRequest request) {
            return base.Channel.GetAnalyticsDeviceStreamUri(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsDeviceStreamUri(GetAnalyticsDeviceStreamUriRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsDeviceStreamUri(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsDeviceStreamUriResponse EndGetAnalyticsDeviceStreamUri(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsDeviceStreamUri(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsDeviceStreamUri(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsDeviceStreamUriRequest inValue = ((GetAnalyticsDeviceStreamUriRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsDeviceStreamUri(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsDeviceStreamUri(System.IAsyncResult result) {
            GetAnalyticsDeviceStreamUriResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsDeviceStreamUri(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsDeviceStreamUriCompleted(object state) {
            if ((this.GetAnalyticsDeviceStreamUriCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsDeviceStreamUriCompleted(this, new GetAnalyticsDeviceStreamUriCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsDeviceStreamUriAsync(GetAnalyticsDeviceStreamUriRequest request) {
            this.GetAnalyticsDeviceStreamUriAsync(request, null);
        }
        
        public void GetAnalyticsDeviceStreamUriAsync(GetAnalyticsDeviceStreamUriRequest request, object userState) {
            if ((this.onBeginGetAnalyticsDeviceStreamUriDelegate == null)) {
                this.onBeginGetAnalyticsDeviceStreamUriDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsDeviceStreamUri);
            }
            if ((this.onEndGetAnalyticsDeviceStreamUriDelegate == null)) {
                this.onEndGetAnalyticsDeviceStreamUriDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsDeviceStreamUri);
            }
            if ((this.onGetAnalyticsDeviceStreamUriCompletedDelegate == null)) {
                this.onGetAnalyticsDeviceStreamUriCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsDeviceStreamUriCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsDeviceStreamUriDelegate, new object[] {
                        request}, this.onEndGetAnalyticsDeviceStreamUriDelegate, this.onGetAnalyticsDeviceStreamUriCompletedDelegate, userState);
        }
        
        public GetVideoAnalyticsConfigurationResponse GetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request) {
            return base.Channel.GetVideoAnalyticsConfiguration(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetVideoAnalyticsConfiguration(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetVideoAnalyticsConfigurationResponse EndGetVideoAnalyticsConfiguration(System.IAsyncResult result) {
            return base.Channel.EndGetVideoAnalyticsConfiguration(result);
        }
        
        private System.IAsyncResult OnBeginGetVideoAnalyticsConfiguration(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetVideoAnalyticsConfigurationRequest inValue = ((GetVideoAnalyticsConfigurationRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetVideoAnalyticsConfiguration(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetVideoAnalyticsConfiguration(System.IAsyncResult result) {
            GetVideoAnalyticsConfigurationResponse retVal = ((AnalyticsDevicePort)(this)).EndGetVideoAnalyticsConfiguration(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetVideoAnalyticsConfigurationCompleted(object state) {
            if ((this.GetVideoAnalyticsConfigurationCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetVideoAnalyticsConfigurationCompleted(this, new GetVideoAnalyticsConfigurationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetVideoAnalyticsConfigurationAsync(GetVideoAnalyticsConfigurationRequest request) {
            this.GetVideoAnalyticsConfigurationAsync(request, null);
        }
        
        public void GetVideoAnalyticsConfigurationAsync(GetVideoAnalyticsConfigurationRequest request, object userState) {
            if ((this.onBeginGetVideoAnalyticsConfigurationDelegate == null)) {
                this.onBeginGetVideoAnalyticsConfigurationDelegate = new BeginOperationDelegate(this.OnBeginGetVideoAnalyticsConfiguration);
            }
            if ((this.onEndGetVideoAnalyticsConfigurationDelegate == null)) {
                this.onEndGetVideoAnalyticsConfigurationDelegate = new EndOperationDelegate(this.OnEndGetVideoAnalyticsConfiguration);
            }
            if ((this.onGetVideoAnalyticsConfigurationCompletedDelegate == null)) {
                this.onGetVideoAnalyticsConfigurationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetVideoAnalyticsConfigurationCompleted);
            }
            base.InvokeAsync(this.onBeginGetVideoAnalyticsConfigurationDelegate, new object[] {
                        request}, this.onEndGetVideoAnalyticsConfigurationDelegate, this.onGetVideoAnalyticsConfigurationCompletedDelegate, userState);
        }
        
        public CreateAnalyticsEngineInputsResponse CreateAnalyticsEngineInputs(CreateAnalyticsEngineInputsRequest request) {
            return base.Channel.CreateAnalyticsEngineInputs(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreateAnalyticsEngineInputs(CreateAnalyticsEngineInputsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateAnalyticsEngineInputs(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CreateAnalyticsEngineInputsResponse EndCreateAnalyticsEngineInputs(System.IAsyncResult result) {
            return base.Channel.EndCreateAnalyticsEngineInputs(result);
        }
        
        private System.IAsyncResult OnBeginCreateAnalyticsEngineInputs(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreateAnalyticsEngineInputsRequest inValue = ((CreateAnalyticsEngineInputsRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginCreateAnalyticsEngineInputs(inValue, callback, asyncState);
        }
        
        private object[] OnEndCreateAnalyticsEngineInputs(System.IAsyncResult result) {
            CreateAnalyticsEngineInputsResponse retVal = ((AnalyticsDevicePort)(this)).EndCreateAnalyticsEngineInputs(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreateAnalyticsEngineInputsCompleted(object state) {
            if ((this.CreateAnalyticsEngineInputsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateAnalyticsEngineInputsCompleted(this, new CreateAnalyticsEngineInputsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateAnalyticsEngineInputsAsync(CreateAnalyticsEngineInputsRequest request) {
            this.CreateAnalyticsEngineInputsAsync(request, null);
        }
        
        public void CreateAnalyticsEngineInputsAsync(CreateAnalyticsEngineInputsRequest request, object userState) {
            if ((this.onBeginCreateAnalyticsEngineInputsDelegate == null)) {
                this.onBeginCreateAnalyticsEngineInputsDelegate = new BeginOperationDelegate(this.OnBeginCreateAnalyticsEngineInputs);
            }
            if ((this.onEndCreateAnalyticsEngineInputsDelegate == null)) {
                this.onEndCreateAnalyticsEngineInputsDelegate = new EndOperationDelegate(this.OnEndCreateAnalyticsEngineInputs);
            }
            if ((this.onCreateAnalyticsEngineInputsCompletedDelegate == null)) {
                this.onCreateAnalyticsEngineInputsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateAnalyticsEngineInputsCompleted);
            }
            base.InvokeAsync(this.onBeginCreateAnalyticsEngineInputsDelegate, new object[] {
                        request}, this.onEndCreateAnalyticsEngineInputsDelegate, this.onCreateAnalyticsEngineInputsCompletedDelegate, userState);
        }
        
        public DeleteAnalyticsEngineInputsResponse DeleteAnalyticsEngineInputs(DeleteAnalyticsEngineInputsRequest request) {
            return base.Channel.DeleteAnalyticsEngineInputs(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDeleteAnalyticsEngineInputs(DeleteAnalyticsEngineInputsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteAnalyticsEngineInputs(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public DeleteAnalyticsEngineInputsResponse EndDeleteAnalyticsEngineInputs(System.IAsyncResult result) {
            return base.Channel.EndDeleteAnalyticsEngineInputs(result);
        }
        
        private System.IAsyncResult OnBeginDeleteAnalyticsEngineInputs(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteAnalyticsEngineInputsRequest inValue = ((DeleteAnalyticsEngineInputsRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginDeleteAnalyticsEngineInputs(inValue, callback, asyncState);
        }
        
        private object[] OnEndDeleteAnalyticsEngineInputs(System.IAsyncResult result) {
            DeleteAnalyticsEngineInputsResponse retVal = ((AnalyticsDevicePort)(this)).EndDeleteAnalyticsEngineInputs(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteAnalyticsEngineInputsCompleted(object state) {
            if ((this.DeleteAnalyticsEngineInputsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteAnalyticsEngineInputsCompleted(this, new DeleteAnalyticsEngineInputsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteAnalyticsEngineInputsAsync(DeleteAnalyticsEngineInputsRequest request) {
            this.DeleteAnalyticsEngineInputsAsync(request, null);
        }
        
        public void DeleteAnalyticsEngineInputsAsync(DeleteAnalyticsEngineInputsRequest request, object userState) {
            if ((this.onBeginDeleteAnalyticsEngineInputsDelegate == null)) {
                this.onBeginDeleteAnalyticsEngineInputsDelegate = new BeginOperationDelegate(this.OnBeginDeleteAnalyticsEngineInputs);
            }
            if ((this.onEndDeleteAnalyticsEngineInputsDelegate == null)) {
                this.onEndDeleteAnalyticsEngineInputsDelegate = new EndOperationDelegate(this.OnEndDeleteAnalyticsEngineInputs);
            }
            if ((this.onDeleteAnalyticsEngineInputsCompletedDelegate == null)) {
                this.onDeleteAnalyticsEngineInputsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteAnalyticsEngineInputsCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteAnalyticsEngineInputsDelegate, new object[] {
                        request}, this.onEndDeleteAnalyticsEngineInputsDelegate, this.onDeleteAnalyticsEngineInputsCompletedDelegate, userState);
        }
        
        public GetAnalyticsStateResponse GetAnalyticsState(GetAnalyticsStateRequest request) {
            return base.Channel.GetAnalyticsState(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAnalyticsState(GetAnalyticsStateRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnalyticsState(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetAnalyticsStateResponse EndGetAnalyticsState(System.IAsyncResult result) {
            return base.Channel.EndGetAnalyticsState(result);
        }
        
        private System.IAsyncResult OnBeginGetAnalyticsState(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnalyticsStateRequest inValue = ((GetAnalyticsStateRequest)(inValues[0]));
            return ((AnalyticsDevicePort)(this)).BeginGetAnalyticsState(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetAnalyticsState(System.IAsyncResult result) {
            GetAnalyticsStateResponse retVal = ((AnalyticsDevicePort)(this)).EndGetAnalyticsState(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnalyticsStateCompleted(object state) {
            if ((this.GetAnalyticsStateCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnalyticsStateCompleted(this, new GetAnalyticsStateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnalyticsStateAsync(GetAnalyticsStateRequest request) {
            this.GetAnalyticsStateAsync(request, null);
        }
        
        public void GetAnalyticsStateAsync(GetAnalyticsStateRequest request, object userState) {
            if ((this.onBeginGetAnalyticsStateDelegate == null)) {
                this.onBeginGetAnalyticsStateDelegate = new BeginOperationDelegate(this.OnBeginGetAnalyticsState);
            }
            if ((this.onEndGetAnalyticsStateDelegate == null)) {
                this.onEndGetAnalyticsStateDelegate = new EndOperationDelegate(this.OnEndGetAnalyticsState);
            }
            if ((this.onGetAnalyticsStateCompletedDelegate == null)) {
                this.onGetAnalyticsStateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnalyticsStateCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnalyticsStateDelegate, new object[] {
                        request}, this.onEndGetAnalyticsStateDelegate, this.onGetAnalyticsStateCompletedDelegate, userState);
        }
    }
}
#pragma warning restore 1591
