using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

using LORSAVIO;
using PSBase;
using PSServerBase;
using TORDENO.DataModel;

namespace PSServer3
{
    /// <summary>
    /// Основная служба сервера: экземпляр на сессию клиента. Зарегистрированные клиенты получают
    /// данные графа (SendObject) и состояние ключа защиты (SendKeyConnected). При регистрации клиент
    /// получает сведения о лицензии; удаленный клиент сверх числа удаленных клиентов лицензии
    /// получает отказ (Disconnect), остальные - SendAccepted. Она же - служба входа (PSLoginService):
    /// обе службы слушают один адрес (PSServiceHosts); GetServerVersion и GetCurrentDbInfo у них общие.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public sealed class PSServer3Host : PSLoginService, IPSServer3Host
    {
        #region Clients

        private sealed class Client
        {
            public IPSServer3HostCallback Callback;
            public bool IsRemote;
        }

        private static readonly List<Client> f_clients = new List<Client>();

        private Client f_client;

        /// <summary>
        /// Передает объект (PSBinary) всем зарегистрированным клиентам. Объект, который не
        /// сериализуется, не передается.
        /// </summary>
        public static void SendObject(object obj)
        {
            Client[] clients;
            lock (f_clients)
                clients = f_clients.ToArray();
            if (clients.Length == 0)
                return;

            byte[] data;
            try
            {
                data = PSBinary.Serialize(obj);
            }
            catch (SerializationException)
            {
                return;
            }
            foreach (Client client in clients)
                Send(client, i => i.SendPacket(data));
        }

        public static void SendKeyConnected(bool is_connected)
        {
            Client[] clients;
            lock (f_clients)
                clients = f_clients.ToArray();
            foreach (Client client in clients)
                Send(client, i => i.SetKeyState(is_connected));
        }

        /// <summary>
        /// Клиент, вызов которого не проходит, больше не получает данных.
        /// </summary>
        private static void Send(Client client, Action<IPSServer3HostCallback> call)
        {
            try
            {
                call(client.Callback);
            }
            catch (Exception xcp)
            {
                PSStatic.Logger.Log("PSServer3Host", string.Format("Клиент отключен: {0}", xcp.Message), PSObject.LOG_LEVEL_WARNING);
                lock (f_clients)
                    f_clients.Remove(client);
            }
        }

        public void RegisterClient()
        {
            var callback = OperationContext.Current.GetCallbackChannel<IPSServer3HostCallback>();
            PSLic lic = PSServerStatic.GetLicense(false);
            callback.SendLicenseInfo(lic.IsDemo, lic.IsApproved, lic.IsExpired, lic.CashCount, lic.RemoteClientCount, lic.EndDate);

            var client = new Client { Callback = callback, IsRemote = IsRemoteClient() };
            lock (f_clients)
            {
                f_clients.Remove(f_client);
                if (client.IsRemote && f_clients.Count(i => i.IsRemote) >= lic.RemoteClientCount)
                {
                    f_client = null;
                    callback.Disconnect();
                    return;
                }
                f_client = client;
                f_clients.Add(client);
            }
            callback.SendAccepted();
        }

        public void UnregisterClient()
        {
            lock (f_clients)
                f_clients.Remove(f_client);
            f_client = null;
        }

        public void Ping()
        {
        }

        /// <summary>
        /// Клиент на этой же машине - не удаленный. Под Mono net.tcp не сообщает адреса клиента:
        /// тогда к службе, слушающей адрес этой машины, подключены только локальные клиенты.
        /// </summary>
        private static bool IsRemoteClient()
        {
            OperationContext context = OperationContext.Current;
            object property;
            string address = context.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out property)
                ? ((RemoteEndpointMessageProperty)property).Address
                : context.Channel.LocalAddress.Uri.Host;
            IPAddress[] local = Dns.GetHostAddresses(Dns.GetHostName());
            return !Dns.GetHostAddresses(address).All(i => IPAddress.IsLoopback(i) || local.Contains(i));
        }

        #endregion
        #region Server

        public TimeSpan ServerTimeZone()
        {
            return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        public void SetScenarioUpdateFlag()
        {
            PSGraphBuilder.ReloadScenarios();
        }

        /// <summary>
        /// Перезапуск службы утилитой SrvController.exe из папки сервера.
        /// </summary>
        public void RestartServer()
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SrvController.exe"), "restart " + PSServer3Service.SERVICE_NAME);
        }

        #endregion
        #region Database configuration

        public int[] GetRefCodes(string ref_id)
        {
            return PSDicPacketTransformer.GetRefCodes(ref_id);
        }

        /// <summary>
        /// Таблица установленной конфигурации БД, иначе - по метаданным.
        /// </summary>
        public PSTableInfo.Storage GetTableInfo(string table)
        {
            PSDBInfo info = PSFilterGraph.GetCurrentDbInfo();
            if (!info.Contains(table))
                info = PSStatic.DataModel.CreateDBInfo();
            return info.Contains(table) ? info[table] : null;
        }

        /// <summary>
        /// include_driver: для справочников, коды которых заданы драйверами графа (SetRefCodes),
        /// допустимы только эти коды.
        /// </summary>
        public PSDBInfo.Storage CreateDbInfo(bool include_db_meta, bool include_ref_codes, bool include_ref_names, bool include_driver)
        {
            PSDBInfo info = PSStatic.GetDatabase(false).CreateDBInfo(include_db_meta, include_ref_codes, include_ref_names);
            if (include_driver)
            {
                foreach (string table in PSDicPacketTransformer.GetRefTables())
                {
                    if (!info.Contains(table))
                        info.Add(new PSTableInfo(table));
                    info[table].AllowedCodes = new SortedSet<int>(PSDicPacketTransformer.GetRefCodes(table));
                }
            }
            return info;
        }

        public void InstallDbInfo(PSDBInfo.Storage dbi)
        {
            ((PSDBInfo)dbi).Save(PSFilterGraph.DB_INFO_FILE);
        }

        public void ResetDbInfo()
        {
            File.Delete(PSFilterGraph.DB_INFO_FILE);
        }

        #endregion
    }
}
