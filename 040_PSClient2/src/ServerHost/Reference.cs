/*
 * Describes two service contracts used by the client: the standard WS-MetadataExchange contract
 * for fetching service metadata, and a duplex, session-bound server host contract. Every host
 * operation comes in a blocking form and a Task-returning form with the same action, and WCF
 * treats each pair as one operation. IPSServer3Host names IPSServer3HostCallback as its callback
 * contract, so a client can only open it through a duplex channel that supplies an object
 * implementing the callback interface. For as long as the session lives, the server pushes
 * packets, license state and disconnect notices through that object.
 */
namespace PSClient2.ServerHost {
    
    
    /// <summary>
    /// Its Namespace is the WS-MetadataExchange namespace rather than the default, which the
    /// standard metadata endpoint needs in order to recognise the request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/2006/04/mex", ConfigurationName="ServerHost.IMetadataExchange")]
    public interface IMetadataExchange {
        
        /// <summary>
        /// Works on raw Message objects, so the caller builds the transfer Get request and parses
        /// the returned metadata itself; no typed serialization takes place.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.xmlsoap.org/ws/2004/09/transfer/Get", ReplyAction="http://schemas.xmlsoap.org/ws/2004/09/transfer/GetResponse")]
        System.ServiceModel.Channels.Message Get(System.ServiceModel.Channels.Message request);
        
        /// <summary>
        /// Shares the Get action; awaiting the Task yields the same reply Message and surfaces the
        /// same faults as the blocking call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.xmlsoap.org/ws/2004/09/transfer/Get", ReplyAction="http://schemas.xmlsoap.org/ws/2004/09/transfer/GetResponse")]
        System.Threading.Tasks.Task<System.ServiceModel.Channels.Message> GetAsync(System.ServiceModel.Channels.Message request);
    }
}

namespace PSClient2.ServerHost {
    
    
    /// <summary>
    /// SessionMode.Required makes WCF refuse any binding that cannot keep a session, such as
    /// BasicHttpBinding. It also ties every call and callback to one channel instance.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServerHost.IPSServer3Host", CallbackContract=typeof(PSClient2.ServerHost.IPSServer3HostCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IPSServer3Host {
        
        /// <summary>
        /// A two-way call: it does not return until the server replies, so a server-side fault
        /// reaches the caller as an exception.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/RegisterClient", ReplyAction="http://tempuri.org/IPSServer3Host/RegisterClientResponse")]
        void RegisterClient();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/RegisterClient", ReplyAction="http://tempuri.org/IPSServer3Host/RegisterClientResponse")]
        System.Threading.Tasks.Task RegisterClientAsync();
        
        /// <summary>
        /// IsOneWay means no reply message exists, so the call returns once the message is sent and
        /// any error the server hits while handling it is never reported back. One-way operations
        /// must return void, which is why the async form is a bare Task.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/UnregisterClient")]
        void UnregisterClient();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/UnregisterClient")]
        System.Threading.Tasks.Task UnregisterClientAsync();
        
        /// <summary>
        /// Has no payload and no result; a successful return shows only that a round trip through
        /// the session completed.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/Ping", ReplyAction="http://tempuri.org/IPSServer3Host/PingResponse")]
        void Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/Ping", ReplyAction="http://tempuri.org/IPSServer3Host/PingResponse")]
        System.Threading.Tasks.Task PingAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetServerVersion", ReplyAction="http://tempuri.org/IPSServer3Host/GetServerVersionResponse")]
        System.Version GetServerVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetServerVersion", ReplyAction="http://tempuri.org/IPSServer3Host/GetServerVersionResponse")]
        System.Threading.Tasks.Task<System.Version> GetServerVersionAsync();
        
        /// <summary>
        /// ref_id is passed through unchanged, and the reply is a plain int array whose meaning the
        /// contract does not give.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetRefCodes", ReplyAction="http://tempuri.org/IPSServer3Host/GetRefCodesResponse")]
        int[] GetRefCodes(string ref_id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetRefCodes", ReplyAction="http://tempuri.org/IPSServer3Host/GetRefCodesResponse")]
        System.Threading.Tasks.Task<int[]> GetRefCodesAsync(string ref_id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetTableInfo", ReplyAction="http://tempuri.org/IPSServer3Host/GetTableInfoResponse")]
        TORDENO.DataModel.PSTableInfo.Storage GetTableInfo(string table);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetTableInfo", ReplyAction="http://tempuri.org/IPSServer3Host/GetTableInfoResponse")]
        System.Threading.Tasks.Task<TORDENO.DataModel.PSTableInfo.Storage> GetTableInfoAsync(string table);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetCurrentDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/GetCurrentDbInfoResponse")]
        TORDENO.DataModel.PSDBInfo.Storage GetCurrentDbInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/GetCurrentDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/GetCurrentDbInfoResponse")]
        System.Threading.Tasks.Task<TORDENO.DataModel.PSDBInfo.Storage> GetCurrentDbInfoAsync();
        
        /// <summary>
        /// The four flags are forwarded unchanged. The result has the same Storage type that
        /// InstallDbInfo accepts, so it can be passed straight back to that call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/CreateDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/CreateDbInfoResponse")]
        TORDENO.DataModel.PSDBInfo.Storage CreateDbInfo(bool include_db_meta, bool include_ref_codes, bool include_ref_names, bool include_driver);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/CreateDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/CreateDbInfoResponse")]
        System.Threading.Tasks.Task<TORDENO.DataModel.PSDBInfo.Storage> CreateDbInfoAsync(bool include_db_meta, bool include_ref_codes, bool include_ref_names, bool include_driver);
        
        /// <summary>
        /// Returns nothing on success; because the operation is two-way, a rejection of dbi
        /// surfaces as an exception.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/InstallDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/InstallDbInfoResponse")]
        void InstallDbInfo(TORDENO.DataModel.PSDBInfo.Storage dbi);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/InstallDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/InstallDbInfoResponse")]
        System.Threading.Tasks.Task InstallDbInfoAsync(TORDENO.DataModel.PSDBInfo.Storage dbi);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/ResetDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/ResetDbInfoResponse")]
        void ResetDbInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/ResetDbInfo", ReplyAction="http://tempuri.org/IPSServer3Host/ResetDbInfoResponse")]
        System.Threading.Tasks.Task ResetDbInfoAsync();
        
        /// <summary>
        /// Takes and returns nothing, like ResetDbInfo, so its effect is visible only through later
        /// calls or callbacks.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/SetScenarioUpdateFlag", ReplyAction="http://tempuri.org/IPSServer3Host/SetScenarioUpdateFlagResponse")]
        void SetScenarioUpdateFlag();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/SetScenarioUpdateFlag", ReplyAction="http://tempuri.org/IPSServer3Host/SetScenarioUpdateFlagResponse")]
        System.Threading.Tasks.Task SetScenarioUpdateFlagAsync();
        
        /// <summary>
        /// The offset arrives as a TimeSpan, which the data contract serializer carries as an XML
        /// duration, not as a time zone identifier.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/ServerTimeZone", ReplyAction="http://tempuri.org/IPSServer3Host/ServerTimeZoneResponse")]
        System.TimeSpan ServerTimeZone();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/ServerTimeZone", ReplyAction="http://tempuri.org/IPSServer3Host/ServerTimeZoneResponse")]
        System.Threading.Tasks.Task<System.TimeSpan> ServerTimeZoneAsync();
        
        /// <summary>
        /// Declared two-way, so the caller blocks until the server sends a reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/RestartServer", ReplyAction="http://tempuri.org/IPSServer3Host/RestartServerResponse")]
        void RestartServer();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPSServer3Host/RestartServer", ReplyAction="http://tempuri.org/IPSServer3Host/RestartServerResponse")]
        System.Threading.Tasks.Task RestartServerAsync();
    }

    /// <summary>
    /// Implemented by the client, not the server: WCF dispatches these operations to the object
    /// passed in the InstanceContext when the duplex channel is created. It has no ServiceContract
    /// attribute of its own because it is bound only through CallbackContract.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IPSServer3HostCallback {
        
        /// <summary>
        /// Every callback here is one-way, so the server never waits for the client's handler, and
        /// the handler cannot return a value or a fault to it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/SendPacket")]
        void SendPacket(byte[] packet_data);
        
        /// <summary>
        /// end_date is nullable, so the implementation must cope with null; the two counts arrive
        /// as plain ints with no range check in the contract.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/SendLicenseInfo")]
        void SendLicenseInfo(bool is_demo_mode, bool is_valid, bool is_expired, int cash_num, int rclient_num, System.Nullable<System.DateTime> end_date);
        
        /// <summary>
        /// Has no arguments, and nothing in the contract closes the channel, so any teardown is
        /// left to the client's implementation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/Disconnect")]
        void Disconnect();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/SendAccepted")]
        void SendAccepted();
        
        /// <summary>
        /// IPSServer3Host has no matching request for this state, so the client learns it only when
        /// the server pushes it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPSServer3Host/SetKeyState")]
        void SetKeyState(bool is_connected);
    }
}
