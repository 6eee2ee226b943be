namespace PSClient2.LoginService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PSLoginServiceClient : System.ServiceModel.ClientBase<PSClient2.LoginService.IPSLoginService>, PSClient2.LoginService.IPSLoginService {
        private BeginOperationDelegate onBeginGetUserNamesDelegate;
        
        private EndOperationDelegate onEndGetUserNamesDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserNamesCompletedDelegate;

        private BeginOperationDelegate onBeginLoginDelegate;
        
        private EndOperationDelegate onEndLoginDelegate;
        
        private System.Threading.SendOrPostCallback onLoginCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetRoleManagerDelegate;
        
        private EndOperationDelegate onEndGetRoleManagerDelegate;
        
        private System.Threading.SendOrPostCallback onGetRoleManagerCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetUserManagerDelegate;
        
        private EndOperationDelegate onEndGetUserManagerDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserManagerCompletedDelegate;
        
        private BeginOperationDelegate onBeginSetUserDelegate;
        
        private EndOperationDelegate onEndSetUserDelegate;
        
        private System.Threading.SendOrPostCallback onSetUserCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteUserDelegate;
        
        private EndOperationDelegate onEndDeleteUserDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteUserCompletedDelegate;
        
        private BeginOperationDelegate onBeginCreateClientDataProviderDelegate;
        
        private EndOperationDelegate onEndCreateClientDataProviderDelegate;
        
        private System.Threading.SendOrPostCallback onCreateClientDataProviderCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCurrentDbInfoDelegate;
        
        private EndOperationDelegate onEndGetCurrentDbInfoDelegate;
        
        private System.Threading.SendOrPostCallback onGetCurrentDbInfoCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetServerVersionDelegate;
        
        private EndOperationDelegate onEndGetServerVersionDelegate;
        
        private System.Threading.SendOrPostCallback onGetServerVersionCompletedDelegate;
        
        public PSLoginServiceClient() {
        }
        
        public PSLoginServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PSLoginServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PSLoginServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PSLoginServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetUserNamesCompletedEventArgs> GetUserNamesCompleted;
        
        public event System.EventHandler<LoginCompletedEventArgs> LoginCompleted;
        
        public event System.EventHandler<GetRoleManagerCompletedEventArgs> GetRoleManagerCompleted;
        
        public event System.EventHandler<GetUserManagerCompletedEventArgs> GetUserManagerCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SetUserCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteUserCompleted;
        
        public event System.EventHandler<CreateClientDataProviderCompletedEventArgs> CreateClientDataProviderCompleted;
        
        public event System.EventHandler<GetCurrentDbInfoCompletedEventArgs> GetCurrentDbInfoCompleted;
        
        public event System.EventHandler<GetServerVersionCompletedEventArgs> GetServerVersionCompleted;
        
        public string[] GetUserNames() {
            return base.Channel.GetUserNames();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetUserNames(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserNames(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string[] EndGetUserNames(System.IAsyncResult result) {
            return base.Channel.EndGetUserNames(result);
        }
        
        private System.IAsyncResult OnBeginGetUserNames(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetUserNames(callback, asyncState);
        }
        
        private object[] OnEndGetUserNames(System.IAsyncResult result) {
            string[] retVal = this.EndGetUserNames(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserNamesCompleted(object state) {
            if ((this.GetUserNamesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserNamesCompleted(this, new GetUserNamesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserNamesAsync() {
            this.GetUserNamesAsync(null);
        }
        
        public void GetUserNamesAsync(object userState) {
            if ((this.onBeginGetUserNamesDelegate == null)) {
                this.onBeginGetUserNamesDelegate = new BeginOperationDelegate(this.OnBeginGetUserNames);
            }
            if ((this.onEndGetUserNamesDelegate == null)) {
                this.onEndGetUserNamesDelegate = new EndOperationDelegate(this.OnEndGetUserNames);
            }
            if ((this.onGetUserNamesCompletedDelegate == null)) {
                this.onGetUserNamesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserNamesCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserNamesDelegate, null, this.onEndGetUserNamesDelegate, this.onGetUserNamesCompletedDelegate, userState);
        }

        public SOLLERO.PSACUser Login(string user_name, byte[] pwd_hash) {
            return base.Channel.Login(user_name, pwd_hash);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLogin(string user_name, byte[] pwd_hash, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogin(user_name, pwd_hash, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SOLLERO.PSACUser EndLogin(System.IAsyncResult result) {
            return base.Channel.EndLogin(result);
        }
        
        private System.IAsyncResult OnBeginLogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string user_name = ((string)(inValues[0]));
            byte[] pwd_hash = ((byte[])(inValues[1]));
            return this.BeginLogin(user_name, pwd_hash, callback, asyncState);
        }
        
        private object[] OnEndLogin(System.IAsyncResult result) {
            SOLLERO.PSACUser retVal = this.EndLogin(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLoginCompleted(object state) {
            if ((this.LoginCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LoginCompleted(this, new LoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoginAsync(string user_name, byte[] pwd_hash) {
            this.LoginAsync(user_name, pwd_hash, null);
        }
        
        public void LoginAsync(string user_name, byte[] pwd_hash, object userState) {
            if ((this.onBeginLoginDelegate == null)) {
                this.onBeginLoginDelegate = new BeginOperationDelegate(this.OnBeginLogin);
            }
            if ((this.onEndLoginDelegate == null)) {
                this.onEndLoginDelegate = new EndOperationDelegate(this.OnEndLogin);
            }
            if ((this.onLoginCompletedDelegate == null)) {
                this.onLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginCompleted);
            }
            base.InvokeAsync(this.onBeginLoginDelegate, new object[] {
                        user_name,
                        pwd_hash}, this.onEndLoginDelegate, this.onLoginCompletedDelegate, userState);
        }
        
        public byte[] GetRoleManager(string user_name, byte[] pwd_hash) {
            return base.Channel.GetRoleManager(user_name, pwd_hash);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetRoleManager(string user_name, byte[] pwd_hash, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRoleManager(user_name, pwd_hash, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] EndGetRoleManager(System.IAsyncResult result) {
            return base.Channel.EndGetRoleManager(result);
        }
        
        private System.IAsyncResult OnBeginGetRoleManager(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string user_name = ((string)(inValues[0]));
            byte[] pwd_hash = ((byte[])(inValues[1]));
            return this.BeginGetRoleManager(user_name, pwd_hash, callback, asyncState);
        }
        
        private object[] OnEndGetRoleManager(System.IAsyncResult result) {
            byte[] retVal = this.EndGetRoleManager(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRoleManagerCompleted(object state) {
            if ((this.GetRoleManagerCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetRoleManagerCompleted(this, new GetRoleManagerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRoleManagerAsync(string user_name, byte[] pwd_hash) {
            this.GetRoleManagerAsync(user_name, pwd_hash, null);
        }
        
        public void GetRoleManagerAsync(string user_name, byte[] pwd_hash, object userState) {
            if ((this.onBeginGetRoleManagerDelegate == null)) {
                this.onBeginGetRoleManagerDelegate = new BeginOperationDelegate(this.OnBeginGetRoleManager);
            }
            if ((this.onEndGetRoleManagerDelegate == null)) {
                this.onEndGetRoleManagerDelegate = new EndOperationDelegate(this.OnEndGetRoleManager);
            }
            if ((this.onGetRoleManagerCompletedDelegate == null)) {
                this.onGetRoleManagerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRoleManagerCompleted);
            }
            base.InvokeAsync(this.onBeginGetRoleManagerDelegate, new object[] {
                        user_name,
                        pwd_hash}, this.onEndGetRoleManagerDelegate, this.onGetRoleManagerCompletedDelegate, userState);
        }
        
        public byte[] GetUserManager(string user_name, byte[] pwd_hash) {
            return base.Channel.GetUserManager(user_name, pwd_hash);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetUserManager(string user_name, byte[] pwd_hash, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserManager(user_name, pwd_hash, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] EndGetUserManager(System.IAsyncResult result) {
            return base.Channel.EndGetUserManager(result);
        }
        
        private System.IAsyncResult OnBeginGetUserManager(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string user_name = ((string)(inValues[0]));
            byte[] pwd_hash = ((byte[])(inValues[1]));
            return this.BeginGetUserManager(user_name, pwd_hash, callback, asyncState);
        }
        
        private object[] OnEndGetUserManager(System.IAsyncResult result) {
            byte[] retVal = this.EndGetUserManager(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserManagerCompleted(object state) {
            if ((this.GetUserManagerCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserManagerCompleted(this, new GetUserManagerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserManagerAsync(string user_name, byte[] pwd_hash) {
            this.GetUserManagerAsync(user_name, pwd_hash, null);
        }
        
        public void GetUserManagerAsync(string user_name, byte[] pwd_hash, object userState) {
            if ((this.onBeginGetUserManagerDelegate == null)) {
                this.onBeginGetUserManagerDelegate = new BeginOperationDelegate(this.OnBeginGetUserManager);
            }
            if ((this.onEndGetUserManagerDelegate == null)) {
                this.onEndGetUserManagerDelegate = new EndOperationDelegate(this.OnEndGetUserManager);
            }
            if ((this.onGetUserManagerCompletedDelegate == null)) {
                this.onGetUserManagerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserManagerCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserManagerDelegate, new object[] {
                        user_name,
                        pwd_hash}, this.onEndGetUserManagerDelegate, this.onGetUserManagerCompletedDelegate, userState);
        }
        
        public void SetUser(string user_name, byte[] pwd_hash, byte[] modify_user) {
            base.Channel.SetUser(user_name, pwd_hash, modify_user);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetUser(string user_name, byte[] pwd_hash, byte[] modify_user, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetUser(user_name, pwd_hash, modify_user, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSetUser(System.IAsyncResult result) {
            base.Channel.EndSetUser(result);
        }
        
        private System.IAsyncResult OnBeginSetUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string user_name = ((string)(inValues[0]));
            byte[] pwd_hash = ((byte[])(inValues[1]));
            byte[] modify_user = ((byte[])(inValues[2]));
            return this.BeginSetUser(user_name, pwd_hash, modify_user, callback, asyncState);
        }
        
        private object[] OnEndSetUser(System.IAsyncResult result) {
            this.EndSetUser(result);
            return null;
        }
        
        private void OnSetUserCompleted(object state) {
            if ((this.SetUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetUserCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetUserAsync(string user_name, byte[] pwd_hash, byte[] modify_user) {
            this.SetUserAsync(user_name, pwd_hash, modify_user, null);
        }
        
        public void SetUserAsync(string user_name, byte[] pwd_hash, byte[] modify_user, object userState) {
            if ((this.onBeginSetUserDelegate == null)) {
                this.onBeginSetUserDelegate = new BeginOperationDelegate(this.OnBeginSetUser);
            }
            if ((this.onEndSetUserDelegate == null)) {
                this.onEndSetUserDelegate = new EndOperationDelegate(this.OnEndSetUser);
            }
            if ((this.onSetUserCompletedDelegate == null)) {
                this.onSetUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetUserCompleted);
            }
            base.InvokeAsync(this.onBeginSetUserDelegate, new object[] {
                        user_name,
                        pwd_hash,
                        modify_user}, this.onEndSetUserDelegate, this.onSetUserCompletedDelegate, userState);
        }
        
        public void DeleteUser(string user_name, byte[] pwd_hash, System.Guid id) {
            base.Channel.DeleteUser(user_name, pwd_hash, id);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDeleteUser(string user_name, byte[] pwd_hash, System.Guid id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteUser(user_name, pwd_hash, id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndDeleteUser(System.IAsyncResult result) {
            base.Channel.EndDeleteUser(result);
        }
        
        private System.IAsyncResult OnBeginDeleteUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string user_name = ((string)(inValues[0]));
            byte[] pwd_hash = ((byte[])(inValues[1]));
            System.Guid id = ((System.Guid)(inValues[2]));
            return this.BeginDeleteUser(user_name, pwd_hash, id, callback, asyncState);
        }
        
        private object[] OnEndDeleteUser(System.IAsyncResult result) {
            this.EndDeleteUser(result);
            return null;
        }
        
        private void OnDeleteUserCompleted(object state) {
            if ((this.DeleteUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteUserCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteUserAsync(string user_name, byte[] pwd_hash, System.Guid id) {
            this.DeleteUserAsync(user_name, pwd_hash, id, null);
        }
        
        public void DeleteUserAsync(string user_name, byte[] pwd_hash, System.Guid id, object userState) {
            if ((this.onBeginDeleteUserDelegate == null)) {
                this.onBeginDeleteUserDelegate = new BeginOperationDelegate(this.OnBeginDeleteUser);
            }
            if ((this.onEndDeleteUserDelegate == null)) {
                this.onEndDeleteUserDelegate = new EndOperationDelegate(this.OnEndDeleteUser);
            }
            if ((this.onDeleteUserCompletedDelegate == null)) {
                this.onDeleteUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteUserCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteUserDelegate, new object[] {
                        user_name,
                        pwd_hash,
                        id}, this.onEndDeleteUserDelegate, this.onDeleteUserCompletedDelegate, userState);
        }
        
        public string CreateClientDataProvider(string server_host) {
            return base.Channel.CreateClientDataProvider(server_host);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreateClientDataProvider(string server_host, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateClientDataProvider(server_host, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndCreateClientDataProvider(System.IAsyncResult result) {
            return base.Channel.EndCreateClientDataProvider(result);
        }
        
        private System.IAsyncResult OnBeginCreateClientDataProvider(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string server_host = ((string)(inValues[0]));
            return this.BeginCreateClientDataProvider(server_host, callback, asyncState);
        }
        
        private object[] OnEndCreateClientDataProvider(System.IAsyncResult result) {
            string retVal = this.EndCreateClientDataProvider(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreateClientDataProviderCompleted(object state) {
            if ((this.CreateClientDataProviderCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateClientDataProviderCompleted(this, new CreateClientDataProviderCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateClientDataProviderAsync(string server_host) {
            this.CreateClientDataProviderAsync(server_host, null);
        }
        
        public void CreateClientDataProviderAsync(string server_host, object userState) {
            if ((this.onBeginCreateClientDataProviderDelegate == null)) {
                this.onBeginCreateClientDataProviderDelegate = new BeginOperationDelegate(this.OnBeginCreateClientDataProvider);
            }
            if ((this.onEndCreateClientDataProviderDelegate == null)) {
                this.onEndCreateClientDataProviderDelegate = new EndOperationDelegate(this.OnEndCreateClientDataProvider);
            }
            if ((this.onCreateClientDataProviderCompletedDelegate == null)) {
                this.onCreateClientDataProviderCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateClientDataProviderCompleted);
            }
            base.InvokeAsync(this.onBeginCreateClientDataProviderDelegate, new object[] {
                        server_host}, this.onEndCreateClientDataProviderDelegate, this.onCreateClientDataProviderCompletedDelegate, userState);
        }
        
        public TORDENO.DataModel.PSDBInfo.Storage GetCurrentDbInfo() {
            return base.Channel.GetCurrentDbInfo();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCurrentDbInfo(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCurrentDbInfo(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public TORDENO.DataModel.PSDBInfo.Storage EndGetCurrentDbInfo(System.IAsyncResult result) {
            return base.Channel.EndGetCurrentDbInfo(result);
        }
        
        private System.IAsyncResult OnBeginGetCurrentDbInfo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetCurrentDbInfo(callback, asyncState);
        }
        
        private object[] OnEndGetCurrentDbInfo(System.IAsyncResult result) {
            TORDENO.DataModel.PSDBInfo.Storage retVal = this.EndGetCurrentDbInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCurrentDbInfoCompleted(object state) {
            if ((this.GetCurrentDbInfoCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCurrentDbInfoCompleted(this, new GetCurrentDbInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCurrentDbInfoAsync() {
            this.GetCurrentDbInfoAsync(null);
        }
        
        public void GetCurrentDbInfoAsync(object userState) {
            if ((this.onBeginGetCurrentDbInfoDelegate == null)) {
                this.onBeginGetCurrentDbInfoDelegate = new BeginOperationDelegate(this.OnBeginGetCurrentDbInfo);
            }
            if ((this.onEndGetCurrentDbInfoDelegate == null)) {
                this.onEndGetCurrentDbInfoDelegate = new EndOperationDelegate(this.OnEndGetCurrentDbInfo);
            }
            if ((this.onGetCurrentDbInfoCompletedDelegate == null)) {
                this.onGetCurrentDbInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCurrentDbInfoCompleted);
            }
            base.InvokeAsync(this.onBeginGetCurrentDbInfoDelegate, null, this.onEndGetCurrentDbInfoDelegate, this.onGetCurrentDbInfoCompletedDelegate, userState);
        }
        
        public System.Version GetServerVersion() {
            return base.Channel.GetServerVersion();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetServerVersion(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServerVersion(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Version EndGetServerVersion(System.IAsyncResult result) {
            return base.Channel.EndGetServerVersion(result);
        }
        
        private System.IAsyncResult OnBeginGetServerVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetServerVersion(callback, asyncState);
        }
        
        private object[] OnEndGetServerVersion(System.IAsyncResult result) {
            System.Version retVal = this.EndGetServerVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetServerVersionCompleted(object state) {
            if ((this.GetServerVersionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetServerVersionCompleted(this, new GetServerVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetServerVersionAsync() {
            this.GetServerVersionAsync(null);
        }
        
        public void GetServerVersionAsync(object userState) {
            if ((this.onBeginGetServerVersionDelegate == null)) {
                this.onBeginGetServerVersionDelegate = new BeginOperationDelegate(this.OnBeginGetServerVersion);
            }
            if ((this.onEndGetServerVersionDelegate == null)) {
                this.onEndGetServerVersionDelegate = new EndOperationDelegate(this.OnEndGetServerVersion);
            }
            if ((this.onGetServerVersionCompletedDelegate == null)) {
                this.onGetServerVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetServerVersionCompleted);
            }
            base.InvokeAsync(this.onBeginGetServerVersionDelegate, null, this.onEndGetServerVersionDelegate, this.onGetServerVersionCompletedDelegate, userState);
        }
    }
}

namespace PSClient2.LoginService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.ServiceModel.Channels.Message Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.ServiceModel.Channels.Message)(this.results[0]));
            }
        }
    }
}
