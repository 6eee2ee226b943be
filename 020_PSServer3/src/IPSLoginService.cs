/*
 * Declares the WCF contract for operator login and user administration. GetUserNames takes no
 * credentials, while Login, the two manager reads, SetUser and DeleteUser each take the user name
 * and password hash again. Role and user managers travel as byte arrays, and SetUser takes the
 * changed user the same way.
 */
using System;
using System.ServiceModel;

using SOLLERO;
using TORDENO.DataModel;

namespace PSServer3
{
    /// <summary>
    /// Вход операторов и управление пользователями (net.tcp://host:port/PSServer3/PSLoginService/).
    /// Каждый вызов, читающий или меняющий пользователей, передает имя и хэш пароля заново.
    /// </summary>
    [ServiceContract]
    public interface IPSLoginService
    {
        [OperationContract]
        string[] GetUserNames();

        [OperationContract]
        PSACUser Login(string user_name, byte[] pwd_hash);

        [OperationContract]
        byte[] GetRoleManager(string user_name, byte[] pwd_hash);

        [OperationContract]
        byte[] GetUserManager(string user_name, byte[] pwd_hash);

        [OperationContract]
        void SetUser(string user_name, byte[] pwd_hash, byte[] modify_user);

        /// <summary>
        /// The user to delete is named by its Guid, not by its name.
        /// </summary>
        [OperationContract]
        void DeleteUser(string user_name, byte[] pwd_hash, Guid id);

        [OperationContract]
        string CreateClientDataProvider(string server_host);

        [OperationContract]
        PSDBInfo.Storage GetCurrentDbInfo();

        [OperationContract]
        Version GetServerVersion();
    }
}
