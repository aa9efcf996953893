namespace onvif10_search {
    using System.Diagnostics;
    using System.ComponentModel;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SearchPortClient : System.ServiceModel.ClientBase<SearchPort>, SearchPort {
        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetServiceCapabilitiesDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetServiceCapabilitiesDelegate;

        private System.Threading.SendOrPostCallback onGetServiceCapabilitiesCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetRecordingSummaryDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetRecordingSummaryDelegate;

        private System.Threading.SendOrPostCallback onGetRecordingSummaryCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetRecordingInformationDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetRecordingInformationDelegate;

        private System.Threading.SendOrPostCallback onGetRecordingInformationCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetMediaAttributesDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetMediaAttributesDelegate;

        private System.Threading.SendOrPostCallback onGetMediaAttributesCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginFindRecordingsDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndFindRecordingsDelegate;

        private System.Threading.SendOrPostCallback onFindRecordingsCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetRecordingSearchResultsDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetRecordingSearchResultsDelegate;

        private System.Threading.SendOrPostCallback onGetRecordingSearchResultsCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginFindEventsDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndFindEventsDelegate;

        private System.Threading.SendOrPostCallback onFindEventsCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetEventSearchResultsDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetEventSearchResultsDelegate;

        private System.Threading.SendOrPostCallback onGetEventSearchResultsCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginFindPTZPositionDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndFindPTZPositionDelegate;

        private System.Threading.SendOrPostCallback onFindPTZPositionCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetPTZPositionSearchResultsDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetPTZPositionSearchResultsDelegate;

        private System.Threading.SendOrPostCallback onGetPTZPositionSearchResultsCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetSearchStateDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetSearchStateDelegate;

        private System.Threading.SendOrPostCallback onGetSearchStateCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginEndSearchDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndEndSearchDelegate;

        private System.Threading.SendOrPostCallback onEndSearchCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginFindMetadataDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndFindMetadataDelegate;

        private System.Threading.SendOrPostCallback onFindMetadataCompletedDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate onBeginGetMetadataSearchResultsDelegate;

        private System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate onEndGetMetadataSearchResultsDelegate;

        private System.Threading.SendOrPostCallback onGetMetadataSearchResultsCompletedDelegate;
        
        public SearchPortClient() {
        }
        
        public SearchPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SearchPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SearchPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SearchPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetServiceCapabilitiesCompletedEventArgs> GetServiceCapabilitiesCompleted;
        
        public event System.EventHandler<GetRecordingSummaryCompletedEventArgs> GetRecordingSummaryCompleted;
        
        public event System.EventHandler<GetRecordingInformationCompletedEventArgs> GetRecordingInformationCompleted;
        
        public event System.EventHandler<GetMediaAttributesCompletedEventArgs> GetMediaAttributesCompleted;
        
        public event System.EventHandler<FindRecordingsCompletedEventArgs> FindRecordingsCompleted;
        
        public event System.EventHandler<GetRecordingSearchResultsCompletedEventArgs> GetRecordingSearchResultsCompleted;
        
        public event System.EventHandler<FindEventsCompletedEventArgs> FindEventsCompleted;
        
        public event System.EventHandler<GetEventSearchResultsCompletedEventArgs> GetEventSearchResultsCompleted;
        
        public event System.EventHandler<FindPTZPositionCompletedEventArgs> FindPTZPositionCompleted;
        
        public event System.EventHandler<GetPTZPositionSearchResultsCompletedEventArgs> GetPTZPositionSearchResultsCompleted;
        
        public event System.EventHandler<GetSearchStateCompletedEventArgs> GetSearchStateCompleted;
        
        public event System.EventHandler<EndSearchCompletedEventArgs> EndSearchCompleted;
        
        public event System.EventHandler<FindMetadataCompletedEventArgs> FindMetadataCompleted;
        
        public event System.EventHandler<GetMetadataSearchResultsCompletedEventArgs> GetMetadataSearchResultsCompleted;
        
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
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetServiceCapabilitiesCompleted(this, new GetServiceCapabilitiesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request) {
            this.GetServiceCapabilitiesAsync(request, null);
        }
        
        public void GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request, object userState) {
            if ((this.onBeginGetServiceCapabilitiesDelegate == null)) {
                this.onBeginGetServiceCapabilitiesDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetServiceCapabilities);
            }
            if ((this.onEndGetServiceCapabilitiesDelegate == null)) {
                this.onEndGetServiceCapabilitiesDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetServiceCapabilities);
            }
            if ((this.onGetServiceCapabilitiesCompletedDelegate == null)) {
                this.onGetServiceCapabilitiesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetServiceCapabilitiesCompleted);
            }
            base.InvokeAsync(this.onBeginGetServiceCapabilitiesDelegate, new object[] {
                        request}, this.onEndGetServiceCapabilitiesDelegate, this.onGetServiceCapabilitiesCompletedDelegate, userState);
        }
        
        public GetRecordingSummaryResponse GetRecordingSummary(GetRecordingSummaryRequest request) {
            return base.Channel.GetRecordingSummary(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetRecordingSummary(GetRecordingSummaryRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRecordingSummary(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetRecordingSummaryResponse EndGetRecordingSummary(System.IAsyncResult result) {
            return base.Channel.EndGetRecordingSummary(result);
        }
        
        private System.IAsyncResult OnBeginGetRecordingSummary(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRecordingSummaryRequest request = ((GetRecordingSummaryRequest)(inValues[0]));
            return this.BeginGetRecordingSummary(request, callback, asyncState);
        }
        
        private object[] OnEndGetRecordingSummary(System.IAsyncResult result) {
            GetRecordingSummaryResponse retVal = this.EndGetRecordingSummary(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRecordingSummaryCompleted(object state) {
            if ((this.GetRecordingSummaryCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRecordingSummaryCompleted(this, new GetRecordingSummaryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRecordingSummaryAsync(GetRecordingSummaryRequest request) {
            this.GetRecordingSummaryAsync(request, null);
        }
        
        public void GetRecordingSummaryAsync(GetRecordingSummaryRequest request, object userState) {
            if ((this.onBeginGetRecordingSummaryDelegate == null)) {
                this.onBeginGetRecordingSummaryDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetRecordingSummary);
            }
            if ((this.onEndGetRecordingSummaryDelegate == null)) {
                this.onEndGetRecordingSummaryDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetRecordingSummary);
            }
            if ((this.onGetRecordingSummaryCompletedDelegate == null)) {
                this.onGetRecordingSummaryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRecordingSummaryCompleted);
            }
            base.InvokeAsync(this.onBeginGetRecordingSummaryDelegate, new object[] {
                        request}, this.onEndGetRecordingSummaryDelegate, this.onGetRecordingSummaryCompletedDelegate, userState);
        }
        
        public GetRecordingInformationResponse GetRecordingInformation(GetRecordingInformationRequest request) {
            return base.Channel.GetRecordingInformation(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetRecordingInformation(GetRecordingInformationRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRecordingInformation(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetRecordingInformationResponse EndGetRecordingInformation(System.IAsyncResult result) {
            return base.Channel.EndGetRecordingInformation(result);
        }
        
        private System.IAsyncResult OnBeginGetRecordingInformation(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRecordingInformationRequest request = ((GetRecordingInformationRequest)(inValues[0]));
            return this.BeginGetRecordingInformation(request, callback, asyncState);
        }
        
        private object[] OnEndGetRecordingInformation(System.IAsyncResult result) {
            GetRecordingInformationResponse retVal = this.EndGetRecordingInformation(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRecordingInformationCompleted(object state) {
            if ((this.GetRecordingInformationCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRecordingInformationCompleted(this, new GetRecordingInformationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRecordingInformationAsync(GetRecordingInformationRequest request) {
            this.GetRecordingInformationAsync(request, null);
        }
        
        public void GetRecordingInformationAsync(GetRecordingInformationRequest request, object userState) {
            if ((this.onBeginGetRecordingInformationDelegate == null)) {
                this.onBeginGetRecordingInformationDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetRecordingInformation);
            }
            if ((this.onEndGetRecordingInformationDelegate == null)) {
                this.onEndGetRecordingInformationDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetRecordingInformation);
            }
            if ((this.onGetRecordingInformationCompletedDelegate == null)) {
                this.onGetRecordingInformationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRecordingInformationCompleted);
            }
            base.InvokeAsync(this.onBeginGetRecordingInformationDelegate, new object[] {
                        request}, this.onEndGetRecordingInformationDelegate, this.onGetRecordingInformationCompletedDelegate, userState);
        }
        
        public GetMediaAttributesResponse GetMediaAttributes(GetMediaAttributesRequest request) {
            return base.Channel.GetMediaAttributes(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetMediaAttributes(GetMediaAttributesRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMediaAttributes(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetMediaAttributesResponse EndGetMediaAttributes(System.IAsyncResult result) {
            return base.Channel.EndGetMediaAttributes(result);
        }
        
        private System.IAsyncResult OnBeginGetMediaAttributes(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMediaAttributesRequest request = ((GetMediaAttributesRequest)(inValues[0]));
            return this.BeginGetMediaAttributes(request, callback, asyncState);
        }
        
        private object[] OnEndGetMediaAttributes(System.IAsyncResult result) {
            GetMediaAttributesResponse retVal = this.EndGetMediaAttributes(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMediaAttributesCompleted(object state) {
            if ((this.GetMediaAttributesCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMediaAttributesCompleted(this, new GetMediaAttributesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMediaAttributesAsync(GetMediaAttributesRequest request) {
            this.GetMediaAttributesAsync(request, null);
        }
        
        public void GetMediaAttributesAsync(GetMediaAttributesRequest request, object userState) {
            if ((this.onBeginGetMediaAttributesDelegate == null)) {
                this.onBeginGetMediaAttributesDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetMediaAttributes);
            }
            if ((this.onEndGetMediaAttributesDelegate == null)) {
                this.onEndGetMediaAttributesDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetMediaAttributes);
            }
            if ((this.onGetMediaAttributesCompletedDelegate == null)) {
                this.onGetMediaAttributesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMediaAttributesCompleted);
            }
            base.InvokeAsync(this.onBeginGetMediaAttributesDelegate, new object[] {
                        request}, this.onEndGetMediaAttributesDelegate, this.onGetMediaAttributesCompletedDelegate, userState);
        }
        
        public FindRecordingsResponse FindRecordings(FindRecordingsRequest request) {
            return base.Channel.FindRecordings(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginFindRecordings(FindRecordingsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginFindRecordings(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FindRecordingsResponse EndFindRecordings(System.IAsyncResult result) {
            return base.Channel.EndFindRecordings(result);
        }
        
        private System.IAsyncResult OnBeginFindRecordings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            FindRecordingsRequest request = ((FindRecordingsRequest)(inValues[0]));
            return this.BeginFindRecordings(request, callback, asyncState);
        }
        
        private object[] OnEndFindRecordings(System.IAsyncResult result) {
            FindRecordingsResponse retVal = this.EndFindRecordings(result);
            return new object[] {
                    retVal};
        }
        
        private void OnFindRecordingsCompleted(object state) {
            if ((this.FindRecordingsCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.FindRecordingsCompleted(this, new FindRecordingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void FindRecordingsAsync(FindRecordingsRequest request) {
            this.FindRecordingsAsync(request, null);
        }
        
        public void FindRecordingsAsync(FindRecordingsRequest request, object userState) {
            if ((this.onBeginFindRecordingsDelegate == null)) {
                this.onBeginFindRecordingsDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginFindRecordings);
            }
            if ((this.onEndFindRecordingsDelegate == null)) {
                this.onEndFindRecordingsDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndFindRecordings);
            }
            if ((this.onFindRecordingsCompletedDelegate == null)) {
                this.onFindRecordingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnFindRecordingsCompleted);
            }
            base.InvokeAsync(this.onBeginFindRecordingsDelegate, new object[] {
                        request}, this.onEndFindRecordingsDelegate, this.onFindRecordingsCompletedDelegate, userState);
        }
        
        public GetRecordingSearchResultsResponse GetRecordingSearchResults(GetRecordingSearchResultsRequest request) {
            return base.Channel.GetRecordingSearchResults(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetRecordingSearchResults(GetRecordingSearchResultsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRecordingSearchResults(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetRecordingSearchResultsResponse EndGetRecordingSearchResults(System.IAsyncResult result) {
            return base.Channel.EndGetRecordingSearchResults(result);
        }
        
        private System.IAsyncResult OnBeginGetRecordingSearchResults(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRecordingSearchResultsRequest request = ((GetRecordingSearchResultsRequest)(inValues[0]));
            return this.BeginGetRecordingSearchResults(request, callback, asyncState);
        }
        
        private object[] OnEndGetRecordingSearchResults(System.IAsyncResult result) {
            GetRecordingSearchResultsResponse retVal = this.EndGetRecordingSearchResults(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRecordingSearchResultsCompleted(object state) {
            if ((this.GetRecordingSearchResultsCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRecordingSearchResultsCompleted(this, new GetRecordingSearchResultsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRecordingSearchResultsAsync(GetRecordingSearchResultsRequest request) {
            this.GetRecordingSearchResultsAsync(request, null);
        }
        
        public void GetRecordingSearchResultsAsync(GetRecordingSearchResultsRequest request, object userState) {
            if ((this.onBeginGetRecordingSearchResultsDelegate == null)) {
                this.onBeginGetRecordingSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetRecordingSearchResults);
            }
            if ((this.onEndGetRecordingSearchResultsDelegate == null)) {
                this.onEndGetRecordingSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetRecordingSearchResults);
            }
            if ((this.onGetRecordingSearchResultsCompletedDelegate == null)) {
                this.onGetRecordingSearchResultsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRecordingSearchResultsCompleted);
            }
            base.InvokeAsync(this.onBeginGetRecordingSearchResultsDelegate, new object[] {
                        request}, this.onEndGetRecordingSearchResultsDelegate, this.onGetRecordingSearchResultsCompletedDelegate, userState);
        }
        
        public FindEventsResponse FindEvents(FindEventsRequest request) {
            return base.Channel.FindEvents(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginFindEvents(FindEventsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginFindEvents(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FindEventsResponse EndFindEvents(System.IAsyncResult result) {
            return base.Channel.EndFindEvents(result);
        }
        
        private System.IAsyncResult OnBeginFindEvents(object[] inValues, System.AsyncCallback callback, object asyncState) {
            FindEventsRequest request = ((FindEventsRequest)(inValues[0]));
            return this.BeginFindEvents(request, callback, asyncState);
        }
        
        private object[] OnEndFindEvents(System.IAsyncResult result) {
            FindEventsResponse retVal = this.EndFindEvents(result);
            return new object[] {
                    retVal};
        }
        
        private void OnFindEventsCompleted(object state) {
            if ((this.FindEventsCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.FindEventsCompleted(this, new FindEventsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void FindEventsAsync(FindEventsRequest request) {
            this.FindEventsAsync(request, null);
        }
        
        public void FindEventsAsync(FindEventsRequest request, object userState) {
            if ((this.onBeginFindEventsDelegate == null)) {
                this.onBeginFindEventsDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginFindEvents);
            }
            if ((this.onEndFindEventsDelegate == null)) {
                this.onEndFindEventsDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndFindEvents);
            }
            if ((this.onFindEventsCompletedDelegate == null)) {
                this.onFindEventsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnFindEventsCompleted);
            }
            base.InvokeAsync(this.onBeginFindEventsDelegate, new object[] {
                        request}, this.onEndFindEventsDelegate, this.onFindEventsCompletedDelegate, userState);
        }
        
        public GetEventSearchResultsResponse GetEventSearchResults(GetEventSearchResultsRequest request) {
            return base.Channel.GetEventSearchResults(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetEventSearchResults(GetEventSearchResultsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetEventSearchResults(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetEventSearchResultsResponse EndGetEventSearchResults(System.IAsyncResult result) {
            return base.Channel.EndGetEventSearchResults(result);
        }
        
        private System.IAsyncResult OnBeginGetEventSearchResults(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetEventSearchResultsRequest request = ((GetEventSearchResultsRequest)(inValues[0]));
            return this.BeginGetEventSearchResults(request, callback, asyncState);
        }
        
        private object[] OnEndGetEventSearchResults(System.IAsyncResult result) {
            GetEventSearchResultsResponse retVal = this.EndGetEventSearchResults(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetEventSearchResultsCompleted(object state) {
            if ((this.GetEventSearchResultsCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetEventSearchResultsCompleted(this, new GetEventSearchResultsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetEventSearchResultsAsync(GetEventSearchResultsRequest request) {
            this.GetEventSearchResultsAsync(request, null);
        }
        
        public void GetEventSearchResultsAsync(GetEventSearchResultsRequest request, object userState) {
            if ((this.onBeginGetEventSearchResultsDelegate == null)) {
                this.onBeginGetEventSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetEventSearchResults);
            }
            if ((this.onEndGetEventSearchResultsDelegate == null)) {
                this.onEndGetEventSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetEventSearchResults);
            }
            if ((this.onGetEventSearchResultsCompletedDelegate == null)) {
                this.onGetEventSearchResultsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetEventSearchResultsCompleted);
            }
            base.InvokeAsync(this.onBeginGetEventSearchResultsDelegate, new object[] {
                        request}, this.onEndGetEventSearchResultsDelegate, this.onGetEventSearchResultsCompletedDelegate, userState);
        }
        
        public FindPTZPositionResponse FindPTZPosition(FindPTZPositionRequest request) {
            return base.Channel.FindPTZPosition(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginFindPTZPosition(FindPTZPositionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginFindPTZPosition(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FindPTZPositionResponse EndFindPTZPosition(System.IAsyncResult result) {
            return base.Channel.EndFindPTZPosition(result);
        }
        
        private System.IAsyncResult OnBeginFindPTZPosition(object[] inValues, System.AsyncCallback callback, object asyncState) {
            FindPTZPositionRequest request = ((FindPTZPositionRequest)(inValues[0]));
            return this.BeginFindPTZPosition(request, callback, asyncState);
        }
        
        private object[] OnEndFindPTZPosition(System.IAsyncResult result) {
            FindPTZPositionResponse retVal = this.EndFindPTZPosition(result);
            return new object[] {
                    retVal};
        }
        
        private void OnFindPTZPositionCompleted(object state) {
            if ((this.FindPTZPositionCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.FindPTZPositionCompleted(this, new FindPTZPositionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void FindPTZPositionAsync(FindPTZPositionRequest request) {
            this.FindPTZPositionAsync(request, null);
        }
        
        public void FindPTZPositionAsync(FindPTZPositionRequest request, object userState) {
            if ((this.onBeginFindPTZPositionDelegate == null)) {
                this.onBeginFindPTZPositionDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginFindPTZPosition);
            }
            if ((this.onEndFindPTZPositionDelegate == null)) {
                this.onEndFindPTZPositionDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndFindPTZPosition);
            }
            if ((this.onFindPTZPositionCompletedDelegate == null)) {
                this.onFindPTZPositionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnFindPTZPositionCompleted);
            }
            base.InvokeAsync(this.onBeginFindPTZPositionDelegate, new object[] {
                        request}, this.onEndFindPTZPositionDelegate, this.onFindPTZPositionCompletedDelegate, userState);
        }
        
        public GetPTZPositionSearchResultsResponse GetPTZPositionSearchResults(GetPTZPositionSearchResultsRequest request) {
            return base.Channel.GetPTZPositionSearchResults(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetPTZPositionSearchResults(GetPTZPositionSearchResultsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPTZPositionSearchResults(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetPTZPositionSearchResultsResponse EndGetPTZPositionSearchResults(System.IAsyncResult result) {
            return base.Channel.EndGetPTZPositionSearchResults(result);
        }
        
        private System.IAsyncResult OnBeginGetPTZPositionSearchResults(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetPTZPositionSearchResultsRequest request = ((GetPTZPositionSearchResultsRequest)(inValues[0]));
            return this.BeginGetPTZPositionSearchResults(request, callback, asyncState);
        }
        
        private object[] OnEndGetPTZPositionSearchResults(System.IAsyncResult result) {
            GetPTZPositionSearchResultsResponse retVal = this.EndGetPTZPositionSearchResults(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetPTZPositionSearchResultsCompleted(object state) {
            if ((this.GetPTZPositionSearchResultsCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetPTZPositionSearchResultsCompleted(this, new GetPTZPositionSearchResultsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetPTZPositionSearchResultsAsync(GetPTZPositionSearchResultsRequest request) {
            this.GetPTZPositionSearchResultsAsync(request, null);
        }
        
        public void GetPTZPositionSearchResultsAsync(GetPTZPositionSearchResultsRequest request, object userState) {
            if ((this.onBeginGetPTZPositionSearchResultsDelegate == null)) {
                this.onBeginGetPTZPositionSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetPTZPositionSearchResults);
            }
            if ((this.onEndGetPTZPositionSearchResultsDelegate == null)) {
                this.onEndGetPTZPositionSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetPTZPositionSearchResults);
            }
            if ((this.onGetPTZPositionSearchResultsCompletedDelegate == null)) {
                this.onGetPTZPositionSearchResultsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPTZPositionSearchResultsCompleted);
            }
            base.InvokeAsync(this.onBeginGetPTZPositionSearchResultsDelegate, new object[] {
                        request}, this.onEndGetPTZPositionSearchResultsDelegate, this.onGetPTZPositionSearchResultsCompletedDelegate, userState);
        }
        
        public GetSearchStateResponse GetSearchState(GetSearchStateRequest request) {
            return base.Channel.GetSearchState(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetSearchState(GetSearchStateRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetSearchState(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetSearchStateResponse EndGetSearchState(System.IAsyncResult result) {
            return base.Channel.EndGetSearchState(result);
        }
        
        private System.IAsyncResult OnBeginGetSearchState(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetSearchStateRequest request = ((GetSearchStateRequest)(inValues[0]));
            return this.BeginGetSearchState(request, callback, asyncState);
        }
        
        private object[] OnEndGetSearchState(System.IAsyncResult result) {
            GetSearchStateResponse retVal = this.EndGetSearchState(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetSearchStateCompleted(object state) {
            if ((this.GetSearchStateCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetSearchStateCompleted(this, new GetSearchStateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetSearchStateAsync(GetSearchStateRequest request) {
            this.GetSearchStateAsync(request, null);
        }
        
        public void GetSearchStateAsync(GetSearchStateRequest request, object userState) {
            if ((this.onBeginGetSearchStateDelegate == null)) {
                this.onBeginGetSearchStateDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetSearchState);
            }
            if ((this.onEndGetSearchStateDelegate == null)) {
                this.onEndGetSearchStateDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetSearchState);
            }
            if ((this.onGetSearchStateCompletedDelegate == null)) {
                this.onGetSearchStateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSearchStateCompleted);
            }
            base.InvokeAsync(this.onBeginGetSearchStateDelegate, new object[] {
                        request}, this.onEndGetSearchStateDelegate, this.onGetSearchStateCompletedDelegate, userState);
        }
        
        public EndSearchResponse EndSearch(EndSearchRequest request) {
            return base.Channel.EndSearch(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginEndSearch(EndSearchRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginEndSearch(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public EndSearchResponse EndEndSearch(System.IAsyncResult result) {
            return base.Channel.EndEndSearch(result);
        }
        
        private System.IAsyncResult OnBeginEndSearch(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EndSearchRequest request = ((EndSearchRequest)(inValues[0]));
            return this.BeginEndSearch(request, callback, asyncState);
        }
        
        private object[] OnEndEndSearch(System.IAsyncResult result) {
            EndSearchResponse retVal = this.EndEndSearch(result);
            return new object[] {
                    retVal};
        }
        
        private void OnEndSearchCompleted(object state) {
            if ((this.EndSearchCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.EndSearchCompleted(this, new EndSearchCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void EndSearchAsync(EndSearchRequest request) {
            this.EndSearchAsync(request, null);
        }
        
        public void EndSearchAsync(EndSearchRequest request, object userState) {
            if ((this.onBeginEndSearchDelegate == null)) {
                this.onBeginEndSearchDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginEndSearch);
            }
            if ((this.onEndEndSearchDelegate == null)) {
                this.onEndEndSearchDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndEndSearch);
            }
            if ((this.onEndSearchCompletedDelegate == null)) {
                this.onEndSearchCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnEndSearchCompleted);
            }
            base.InvokeAsync(this.onBeginEndSearchDelegate, new object[] {
                        request}, this.onEndEndSearchDelegate, this.onEndSearchCompletedDelegate, userState);
        }
        
        public FindMetadataResponse FindMetadata(FindMetadataRequest request) {
            return base.Channel.FindMetadata(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginFindMetadata(FindMetadataRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginFindMetadata(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FindMetadataResponse EndFindMetadata(System.IAsyncResult result) {
            return base.Channel.EndFindMetadata(result);
        }
        
        private System.IAsyncResult OnBeginFindMetadata(object[] inValues, System.AsyncCallback callback, object asyncState) {
            FindMetadataRequest request = ((FindMetadataRequest)(inValues[0]));
            return this.BeginFindMetadata(request, callback, asyncState);
        }
        
        private object[] OnEndFindMetadata(System.IAsyncResult result) {
            FindMetadataResponse retVal = this.EndFindMetadata(result);
            return new object[] {
                    retVal};
        }
        
        private void OnFindMetadataCompleted(object state) {
            if ((this.FindMetadataCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.FindMetadataCompleted(this, new FindMetadataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void FindMetadataAsync(FindMetadataRequest request) {
            this.FindMetadataAsync(request, null);
        }
        
        public void FindMetadataAsync(FindMetadataRequest request, object userState) {
            if ((this.onBeginFindMetadataDelegate == null)) {
                this.onBeginFindMetadataDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginFindMetadata);
            }
            if ((this.onEndFindMetadataDelegate == null)) {
                this.onEndFindMetadataDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndFindMetadata);
            }
            if ((this.onFindMetadataCompletedDelegate == null)) {
                this.onFindMetadataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnFindMetadataCompleted);
            }
            base.InvokeAsync(this.onBeginFindMetadataDelegate, new object[] {
                        request}, this.onEndFindMetadataDelegate, this.onFindMetadataCompletedDelegate, userState);
        }
        
        public GetMetadataSearchResultsResponse GetMetadataSearchResults(GetMetadataSearchResultsRequest request) {
            return base.Channel.GetMetadataSearchResults(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetMetadataSearchResults(GetMetadataSearchResultsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMetadataSearchResults(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetMetadataSearchResultsResponse EndGetMetadataSearchResults(System.IAsyncResult result) {
            return base.Channel.EndGetMetadataSearchResults(result);
        }
        
        private System.IAsyncResult OnBeginGetMetadataSearchResults(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMetadataSearchResultsRequest request = ((GetMetadataSearchResultsRequest)(inValues[0]));
            return this.BeginGetMetadataSearchResults(request, callback, asyncState);
        }
        
        private object[] OnEndGetMetadataSearchResults(System.IAsyncResult result) {
            GetMetadataSearchResultsResponse retVal = this.EndGetMetadataSearchResults(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMetadataSearchResultsCompleted(object state) {
            if ((this.GetMetadataSearchResultsCompleted != null)) {
                System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<SearchPort>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMetadataSearchResultsCompleted(this, new GetMetadataSearchResultsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMetadataSearchResultsAsync(GetMetadataSearchResultsRequest request) {
            this.GetMetadataSearchResultsAsync(request, null);
        }
        
        public void GetMetadataSearchResultsAsync(GetMetadataSearchResultsRequest request, object userState) {
            if ((this.onBeginGetMetadataSearchResultsDelegate == null)) {
                this.onBeginGetMetadataSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.BeginOperationDelegate(this.OnBeginGetMetadataSearchResults);
            }
            if ((this.onEndGetMetadataSearchResultsDelegate == null)) {
                this.onEndGetMetadataSearchResultsDelegate = new System.ServiceModel.ClientBase<SearchPort>.EndOperationDelegate(this.OnEndGetMetadataSearchResults);
            }
            if ((this.onGetMetadataSearchResultsCompletedDelegate == null)) {
                this.onGetMetadataSearchResultsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMetadataSearchResultsCompleted);
            }
            base.InvokeAsync(this.onBeginGetMetadataSearchResultsDelegate, new object[] {
                        request}, this.onEndGetMetadataSearchResultsDelegate, this.onGetMetadataSearchResultsCompletedDelegate, userState);
        }
    }
}
