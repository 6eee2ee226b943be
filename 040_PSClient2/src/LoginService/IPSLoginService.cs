/*
 * Declares the client-side WCF contract for a login service. Each remote operation appears twice:
 * once as a blocking call, and once as a Begin/End pair in the asynchronous programming model.
 * Both forms use one SOAP action, so the service sees a single operation. The calls that read or
 * change user and role data carry the user name and password hash in every request, and the
 * contract itself holds no session state. Results come back as arrays, GUIDs, versions or types
 * from other assemblies, and the byte payloads are not interpreted here.
 */
namespace PSClient2.LoginService {
    
    
    /// <summary>
    /// WCF uses the ConfigurationName to match this contract to an endpoint element in the client
    /// configuration, so renaming it means changing the configuration too.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LoginService.IPSLoginService")]
    public interface IPSLoginService {
        
        /// <summary>
        /// Takes no arguments and no credentials; the reply is deserialized into a string array.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetUserNames", ReplyAction="http://tempuri.org/IPSLoginService/GetUserNamesResponse")]
        string[] GetUserNames();
        
        /// <summary>
        /// AsyncPattern=true tells WCF that this Begin method and EndGetUserNames are the
        /// asynchronous form of GetUserNames. Only the Begin half carries the attribute, and its
        /// Action must equal the synchronous one.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/GetUserNames", ReplyAction="http://tempuri.org/IPSLoginService/GetUserNamesResponse")]
        System.IAsyncResult BeginGetUserNames(System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Must be given the IAsyncResult returned by BeginGetUserNames. It blocks until the reply
        /// arrives and rethrows any fault or communication error raised by the call.
        /// </summary>
        string[] EndGetUserNames(System.IAsyncResult result);
        
        /// <summary>
        /// The password travels as a byte array rather than text, and the same user_name and
        /// pwd_hash pair is a parameter of each management call below.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/Login", ReplyAction="http://tempuri.org/IPSLoginService/LoginResponse")]
        SOLLERO.PSACUser Login(string user_name, byte[] pwd_hash);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/Login", ReplyAction="http://tempuri.org/IPSLoginService/LoginResponse")]
        System.IAsyncResult BeginLogin(string user_name, byte[] pwd_hash, System.AsyncCallback callback, object asyncState);
        
        SOLLERO.PSACUser EndLogin(System.IAsyncResult result);
        
        /// <summary>
        /// Returns the role data as an opaque byte array; the contract does not state its
        /// serialization, so the caller must decode it in whatever format the server wrote.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetRoleManager", ReplyAction="http://tempuri.org/IPSLoginService/GetRoleManagerResponse")]
        byte[] GetRoleManager(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/GetRoleManager", ReplyAction="http://tempuri.org/IPSLoginService/GetRoleManagerResponse")]
        System.IAsyncResult BeginGetRoleManager(string user_name, byte[] pwd_hash, System.AsyncCallback callback, object asyncState);
        
        byte[] EndGetRoleManager(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetUserManager", ReplyAction="http://tempuri.org/IPSLoginService/GetUserManagerResponse")]
        byte[] GetUserManager(string user_name, byte[] pwd_hash);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/GetUserManager", ReplyAction="http://tempuri.org/IPSLoginService/GetUserManagerResponse")]
        System.IAsyncResult BeginGetUserManager(string user_name, byte[] pwd_hash, System.AsyncCallback callback, object asyncState);
        
        byte[] EndGetUserManager(System.IAsyncResult result);
        
        /// <summary>
        /// modify_user is sent as raw bytes alongside the credentials. The call returns nothing, so
        /// a failure shows only as an exception from this two-way operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/SetUser", ReplyAction="http://tempuri.org/IPSLoginService/SetUserResponse")]
        void SetUser(string user_name, byte[] pwd_hash, byte[] modify_user);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/SetUser", ReplyAction="http://tempuri.org/IPSLoginService/SetUserResponse")]
        System.IAsyncResult BeginSetUser(string user_name, byte[] pwd_hash, byte[] modify_user, System.AsyncCallback callback, object asyncState);
        
        void EndSetUser(System.IAsyncResult result);
        
        /// <summary>
        /// The user to remove is identified by the Guid id, separately from the user_name and
        /// pwd_hash sent with it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/DeleteUser", ReplyAction="http://tempuri.org/IPSLoginService/DeleteUserResponse")]
        void DeleteUser(string user_name, byte[] pwd_hash, System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/DeleteUser", ReplyAction="http://tempuri.org/IPSLoginService/DeleteUserResponse")]
        System.IAsyncResult BeginDeleteUser(string user_name, byte[] pwd_hash, System.Guid id, System.AsyncCallback callback, object asyncState);
        
        void EndDeleteUser(System.IAsyncResult result);
        
        /// <summary>
        /// Unlike the other operations, it takes a host string rather than credentials and returns
        /// a string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/CreateClientDataProvider", ReplyAction="http://tempuri.org/IPSLoginService/CreateClientDataProviderResponse")]
        string CreateClientDataProvider(string server_host);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/CreateClientDataProvider", ReplyAction="http://tempuri.org/IPSLoginService/CreateClientDataProviderResponse")]
        System.IAsyncResult BeginCreateClientDataProvider(string server_host, System.AsyncCallback callback, object asyncState);
        
        string EndCreateClientDataProvider(System.IAsyncResult result);
        
        /// <summary>
        /// Returns the same Storage type as IPSServer3Host.GetCurrentDbInfo, so either service can
        /// be asked for it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetCurrentDbInfo", ReplyAction="http://tempuri.org/IPSLoginService/GetCurrentDbInfoResponse")]
        TORDENO.DataModel.PSDBInfo.Storage GetCurrentDbInfo();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/GetCurrentDbInfo", ReplyAction="http://tempuri.org/IPSLoginService/GetCurrentDbInfoResponse")]
        System.IAsyncResult BeginGetCurrentDbInfo(System.AsyncCallback callback, object asyncState);
        
        TORDENO.DataModel.PSDBInfo.Storage EndGetCurrentDbInfo(System.IAsyncResult result);
        
        /// <summary>
        /// Needs no duplex session, so a client can read the server version through this simpler
        /// service.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSLoginService/GetServerVersion", ReplyAction="http://tempuri.org/IPSLoginService/GetServerVersionResponse")]
        System.Version GetServerVersion();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPSLoginService/GetServerVersion", ReplyAction="http://tempuri.org/IPSLoginService/GetServerVersionResponse")]
        System.IAsyncResult BeginGetServerVersion(System.AsyncCallback callback, object asyncState);
        
        System.Version EndGetServerVersion(System.IAsyncResult result);
    }
}
