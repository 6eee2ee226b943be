namespace PSClient2.LoginService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MetadataExchangeClient : System.ServiceModel.ClientBase<IMetadataExchange>, IMetadataExchange {
        
        private BeginOperationDelegate onBeginGetDelegate;
        
        private EndOperationDelegate onEndGetDelegate;
        
        private System.Threading.SendOrPostCallback onGetCompletedDelegate;
        
        public MetadataExchangeClient() {
        }
        
        public MetadataExchangeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MetadataExchangeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MetadataExchangeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MetadataExchangeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetCompletedEventArgs> GetCompleted;
        
        public System.ServiceModel.Channels.Message Get(System.ServiceModel.Channels.Message request) {
            return base.Channel.Get(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGet(System.ServiceModel.Channels.Message request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGet(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.ServiceModel.Channels.Message EndGet(System.IAsyncResult result) {
            return base.Channel.EndGet(result);
        }
        
        private System.IAsyncResult OnBeginGet(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.ServiceModel.Channels.Message request = ((System.ServiceModel.Channels.Message)(inValues[0]));
            return this.BeginGet(request, callback, asyncState);
        }
        
        private object[] OnEndGet(System.IAsyncResult result) {
            System.ServiceModel.Channels.Message retVal = this.EndGet(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCompleted(object state) {
            if ((this.GetCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCompleted(this, new GetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAsync(System.ServiceModel.Channels.Message request) {
            this.GetAsync(request, null);
        }
        
        public void GetAsync(System.ServiceModel.Channels.Message request, object userState) {
            if ((this.onBeginGetDelegate == null)) {
                this.onBeginGetDelegate = new BeginOperationDelegate(this.OnBeginGet);
            }
            if ((this.onEndGetDelegate == null)) {
                this.onEndGetDelegate = new EndOperationDelegate(this.OnEndGet);
            }
            if ((this.onGetCompletedDelegate == null)) {
                this.onGetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCompleted);
            }
            base.InvokeAsync(this.onBeginGetDelegate, new object[] {
                        request}, this.onEndGetDelegate, this.onGetCompletedDelegate, userState);
        }
    }
}

namespace PSClient2.ServerHost {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MetadataExchangeClient : System.ServiceModel.ClientBase<IMetadataExchange>, IMetadataExchange {
        
        public MetadataExchangeClient() {
        }
        
        public MetadataExchangeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MetadataExchangeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MetadataExchangeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MetadataExchangeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.ServiceModel.Channels.Message Get(System.ServiceModel.Channels.Message request) {
            return base.Channel.Get(request);
        }
        
        public System.Threading.Tasks.Task<System.ServiceModel.Channels.Message> GetAsync(System.ServiceModel.Channels.Message request) {
            return base.Channel.GetAsync(request);
        }
    }
}
namespace PSClient2.ServerHost {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PSServer3HostClient : System.ServiceModel.DuplexClientBase<IPSServer3Host>, IPSServer3Host {
        
        public PSServer3HostClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public PSServer3HostClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public PSServer3HostClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public PSServer3HostClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public PSServer3HostClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void RegisterClient() {
            base.Channel.RegisterClient();
        }
        
        public System.Threading.Tasks.Task RegisterClientAsync() {
            return base.Channel.RegisterClientAsync();
        }
        
        public void UnregisterClient() {
            base.Channel.UnregisterClient();
        }
        
        public System.Threading.Tasks.Task UnregisterClientAsync() {
            return base.Channel.UnregisterClientAsync();
        }
        
        public void Ping() {
            base.Channel.Ping();
        }
        
        public System.Threading.Tasks.Task PingAsync() {
            return base.Channel.PingAsync();
        }
        
        public System.Version GetServerVersion() {
            return base.Channel.GetServerVersion();
        }
        
        public System.Threading.Tasks.Task<System.Version> GetServerVersionAsync() {
            return base.Channel.GetServerVersionAsync();
        }
        
        public int[] GetRefCodes(string ref_id) {
            return base.Channel.GetRefCodes(ref_id);
        }
        
        public System.Threading.Tasks.Task<int[]> GetRefCodesAsync(string ref_id) {
            return base.Channel.GetRefCodesAsync(ref_id);
        }
        
        public TORDENO.DataModel.PSTableInfo.Storage GetTableInfo(string table) {
            return base.Channel.GetTableInfo(table);
        }
        
        public System.Threading.Tasks.Task<TORDENO.DataModel.PSTableInfo.Storage> GetTableInfoAsync(string table) {
            return base.Channel.GetTableInfoAsync(table);
        }
        
        public TORDENO.DataModel.PSDBInfo.Storage GetCurrentDbInfo() {
            return base.Channel.GetCurrentDbInfo();
        }
        
        public System.Threading.Tasks.Task<TORDENO.DataModel.PSDBInfo.Storage> GetCurrentDbInfoAsync() {
            return base.Channel.GetCurrentDbInfoAsync();
        }
        
        public TORDENO.DataModel.PSDBInfo.Storage CreateDbInfo(bool include_db_meta, bool include_ref_codes, bool include_ref_names, bool include_driver) {
            return base.Channel.CreateDbInfo(include_db_meta, include_ref_codes, include_ref_names, include_driver);
        }
        
        public System.Threading.Tasks.Task<TORDENO.DataModel.PSDBInfo.Storage> CreateDbInfoAsync(bool include_db_meta, bool include_ref_codes, bool include_ref_names, bool include_driver) {
            return base.Channel.CreateDbInfoAsync(include_db_meta, include_ref_codes, include_ref_names, include_driver);
        }
        
        public void InstallDbInfo(TORDENO.DataModel.PSDBInfo.Storage dbi) {
            base.Channel.InstallDbInfo(dbi);
        }
        
        public System.Threading.Tasks.Task InstallDbInfoAsync(TORDENO.DataModel.PSDBInfo.Storage dbi) {
            return base.Channel.InstallDbInfoAsync(dbi);
        }
        
        public void ResetDbInfo() {
            base.Channel.ResetDbInfo();
        }
        
        public System.Threading.Tasks.Task ResetDbInfoAsync() {
            return base.Channel.ResetDbInfoAsync();
        }
        
        public void SetScenarioUpdateFlag() {
            base.Channel.SetScenarioUpdateFlag();
        }
        
        public System.Threading.Tasks.Task SetScenarioUpdateFlagAsync() {
            return base.Channel.SetScenarioUpdateFlagAsync();
        }
        
        public System.TimeSpan ServerTimeZone() {
            return base.Channel.ServerTimeZone();
        }
        
        public System.Threading.Tasks.Task<System.TimeSpan> ServerTimeZoneAsync() {
            return base.Channel.ServerTimeZoneAsync();
        }
        
        public void RestartServer() {
            base.Channel.RestartServer();
        }
        
        public System.Threading.Tasks.Task RestartServerAsync() {
            return base.Channel.RestartServerAsync();
        }
    }
}
