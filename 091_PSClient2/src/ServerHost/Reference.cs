namespace PSClient2.ServerHost {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServerHost.IPSLoginService")]
    public interface IPSLoginService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetUserNames", ReplyAction="http://tempuri.org/IPSLoginService/GetUserNamesResponse")]
        string[] GetUserNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetUserNames", ReplyAction="http://tempuri.org/IPSLoginService/GetUserNamesResponse")]
        System.Threading.Tasks.Task<string[]> GetUserNamesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/Login", ReplyAction="http://tempuri.org/IPSLoginService/LoginResponse")]
        SOLLERO.PSACUser Login(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/Login", ReplyAction="http://tempuri.org/IPSLoginService/LoginResponse")]
        System.Threading.Tasks.Task<SOLLERO.PSACUser> LoginAsync(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetRoleManager", ReplyAction="http://tempuri.org/IPSLoginService/GetRoleManagerResponse")]
        byte[] GetRoleManager(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetRoleManager", ReplyAction="http://tempuri.org/IPSLoginService/GetRoleManagerResponse")]
        System.Threading.Tasks.Task<byte[]> GetRoleManagerAsync(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetUserManager", ReplyAction="http://tempuri.org/IPSLoginService/GetUserManagerResponse")]
        byte[] GetUserManager(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetUserManager", ReplyAction="http://tempuri.org/IPSLoginService/GetUserManagerResponse")]
        System.Threading.Tasks.Task<byte[]> GetUserManagerAsync(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/SetUser", ReplyAction="http://tempuri.org/IPSLoginService/SetUserResponse")]
        void SetUser(string user_name, byte[] pwd_hash, byte[] modify_user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/SetUser", ReplyAction="http://tempuri.org/IPSLoginService/SetUserResponse")]
        System.Threading.Tasks.Task SetUserAsync(string user_name, byte[] pwd_hash, byte[] modify_user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/DeleteUser", ReplyAction="http://tempuri.org/IPSLoginService/DeleteUserResponse")]
        void DeleteUser(string user_name, byte[] pwd_hash, System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/DeleteUser", ReplyAction="http://tempuri.org/IPSLoginService/DeleteUserResponse")]
        System.Threading.Tasks.Task DeleteUserAsync(string user_name, byte[] pwd_hash, System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/CreateClientDataProvider", ReplyAction="http://tempuri.org/IPSLoginService/CreateClientDataProviderResponse")]
        string CreateClientDataProvider(string server_host);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/CreateClientDataProvider", ReplyAction="http://tempuri.org/IPSLoginService/CreateClientDataProviderResponse")]
        System.Threading.Tasks.Task<string> CreateClientDataProviderAsync(string server_host);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PSLoginServiceClient : System.ServiceModel.ClientBase<IPSLoginService>, IPSLoginService {
        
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
        
        public string[] GetUserNames() {
            return base.Channel.GetUserNames();
        }

        public System.Threading.Tasks.Task<string[]> GetUserNamesAsync() {
            return base.Channel.GetUserNamesAsync();
        }

        public SOLLERO.PSACUser Login(string user_name, byte[] pwd_hash) {
            return base.Channel.Login(user_name, pwd_hash);
        }

        public System.Threading.Tasks.Task<SOLLERO.PSACUser> LoginAsync(string user_name, byte[] pwd_hash) {
            return base.Channel.LoginAsync(user_name, pwd_hash);
        }
        
        public byte[] GetRoleManager(string user_name, byte[] pwd_hash) {
            return base.Channel.GetRoleManager(user_name, pwd_hash);
        }

        public System.Threading.Tasks.Task<byte[]> GetRoleManagerAsync(string user_name, byte[] pwd_hash) {
            return base.Channel.GetRoleManagerAsync(user_name, pwd_hash);
        }
        
        public byte[] GetUserManager(string user_name, byte[] pwd_hash) {
            return base.Channel.GetUserManager(user_name, pwd_hash);
        }

        public System.Threading.Tasks.Task<byte[]> GetUserManagerAsync(string user_name, byte[] pwd_hash) {
            return base.Channel.GetUserManagerAsync(user_name, pwd_hash);
        }
        
        public void SetUser(string user_name, byte[] pwd_hash, byte[] modify_user) {
            base.Channel.SetUser(user_name, pwd_hash, modify_user);
        }

        public System.Threading.Tasks.Task SetUserAsync(string user_name, byte[] pwd_hash, byte[] modify_user) {
            return base.Channel.SetUserAsync(user_name, pwd_hash, modify_user);
        }
        
        public void DeleteUser(string user_name, byte[] pwd_hash, System.Guid id) {
            base.Channel.DeleteUser(user_name, pwd_hash, id);
        }

        public System.Threading.Tasks.Task DeleteUserAsync(string user_name, byte[] pwd_hash, System.Guid id) {
            return base.Channel.DeleteUserAsync(user_name, pwd_hash, id);
        }
        
        public string CreateClientDataProvider(string server_host) {
            return base.Channel.CreateClientDataProvider(server_host);
        }

        public System.Threading.Tasks.Task<string> CreateClientDataProviderAsync(string server_host) {
            return base.Channel.CreateClientDataProviderAsync(server_host);
        }
    }
}
