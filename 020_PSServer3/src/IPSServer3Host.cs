/*
 * Declares a WCF duplex contract pair: the operations a client calls on its server session, and in
 * the callback interface the operations the server calls back on that client over the same
 * channel. Because SessionMode is Required, the contract can only be hosted on a binding that
 * supports sessions.
 */
using System;
using System.ServiceModel;

using TORDENO.DataModel;

namespace PSServer3
{
    /// <summary>
    /// Основная служба сервера для клиентов (net.tcp://host:port/PSServer3/PSServer3Host/): сессия на
    /// клиента, через IPSServer3HostCallback сервер передает клиенту данные и состояние лицензии.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPSServer3HostCallback), SessionMode = SessionMode.Required)]
    public interface IPSServer3Host
    {
        /// <summary>
        /// Two-way, unlike UnregisterClient, so the caller waits for the server to finish and
        /// receives any fault it raises.
        /// </summary>
        [OperationContract]
        void RegisterClient();

        /// <summary>
        /// One-way: the client returns as soon as the message is sent and gets no reply or fault
        /// back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UnregisterClient();

        [OperationContract]
        void Ping();

        [OperationContract]
        Version GetServerVersion();

        [OperationContract]
        int[] GetRefCodes(string ref_id);

        [OperationContract]
        PSTableInfo.Storage GetTableInfo(string table);

        [OperationContract]
        PSDBInfo.Storage GetCurrentDbInfo();

        [OperationContract]
        PSDBInfo.Storage CreateDbInfo(bool include_db_meta, bool include_ref_codes, bool include_ref_names, bool include_driver);

        [OperationContract]
        void InstallDbInfo(PSDBInfo.Storage dbi);

        [OperationContract]
        void ResetDbInfo();

        [OperationContract]
        void SetScenarioUpdateFlag();

        [OperationContract]
        TimeSpan ServerTimeZone();

        [OperationContract]
        void RestartServer();
    }

    /// <summary>
    /// Вызовы сервера клиенту; все односторонние.
    /// </summary>
    public interface IPSServer3HostCallback
    {
        /// <summary>
        /// Объект, сериализованный BinaryFormatter.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendPacket(byte[] packet_data);

        /// <summary>
        /// end_date is nullable, so license info can be sent without an end date.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendLicenseInfo(bool is_demo_mode, bool is_valid, bool is_expired, int cash_num, int rclient_num, DateTime? end_date);

        /// <summary>
        /// Сервер отказал клиенту в соединении (ограничение лицензии).
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Disconnect();

        [OperationContract(IsOneWay = true)]
        void SendAccepted();

        /// <summary>
        /// Like every callback here, one-way, so the server does not wait for the client to handle
        /// it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetKeyState(bool is_connected);
    }
}
