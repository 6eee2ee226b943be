using System;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using LORSAVIO;
using PSBase;
using PSClient2.LoginService;
using PSClientBase;
using PSSDB;
using SOLLERO;
using TORDENO.DataModel;
using Xunit;

namespace PSClient2.Tests
{
    /// <summary>
    /// The sign-in of LoginWindow (ClientLogin) against a login service on 127.0.0.1 that answers the client's
    /// contract as the server does: the provider of the test database, one user "Оператор" with password "123".
    /// Mono has no reliable sessions, so the client here uses the plain TCP binding (PSServer's adds them).
    /// </summary>
    [Collection("PostgreSQL")]
    public class LoginTests : IDisposable
    {
        [ServiceContract(Name = "IPSLoginService")]
        public interface ILoginServer
        {
            [OperationContract(Action = "http://tempuri.org/IPSLoginService/GetUserNames", ReplyAction = "http://tempuri.org/IPSLoginService/GetUserNamesResponse")]
            string[] GetUserNames();

            [OperationContract(Action = "http://tempuri.org/IPSLoginService/Login", ReplyAction = "http://tempuri.org/IPSLoginService/LoginResponse")]
            PSACUser Login(string user_name, byte[] pwd_hash);

            [OperationContract(Action = "http://tempuri.org/IPSLoginService/GetRoleManager", ReplyAction = "http://tempuri.org/IPSLoginService/GetRoleManagerResponse")]
            byte[] GetRoleManager(string user_name, byte[] pwd_hash);

            [OperationContract(Action = "http://tempuri.org/IPSLoginService/CreateClientDataProvider", ReplyAction = "http://tempuri.org/IPSLoginService/CreateClientDataProviderResponse")]
            string CreateClientDataProvider(string server_host);

            [OperationContract(Action = "http://tempuri.org/IPSLoginService/GetCurrentDbInfo", ReplyAction = "http://tempuri.org/IPSLoginService/GetCurrentDbInfoResponse")]
            PSDBInfo.Storage GetCurrentDbInfo();
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class LoginServer : ILoginServer
        {
            public string ConnectionString;
            public int ProviderRequests;
            static readonly byte[] Hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("123"));

            public string[] GetUserNames() { return new[] { "Оператор" }; }

            public PSACUser Login(string user_name, byte[] pwd_hash)
            {
                if (user_name != "Оператор" || !Hash.SequenceEqual(pwd_hash))
                    throw new FaultException("Неверное имя пользователя или пароль.");
                return new PSACUser(PSDBUser.SYSTEM_UUID, new PSACRole(1, "Администратор"), user_name);
            }

            public byte[] GetRoleManager(string user_name, byte[] pwd_hash)
            {
                Login(user_name, pwd_hash);
                return PSBinary.Serialize(new PSACRoleManager(new[] { new PSACRole(1, "Администратор") }));
            }

            public string CreateClientDataProvider(string server_host)
            {
                ProviderRequests++;
                return "<PSObject assembly=\"DataProvider.PostgreSQL.dll\" type=\"DataProviders.PostgreSQL.PGSQLProvider\">" +
                    "<ConnectionString is_null=\"false\">" + ConnectionString + "</ConnectionString></PSObject>";
            }

            public PSDBInfo.Storage GetCurrentDbInfo() { return null; }
        }

        const string ADDRESS = "net.tcp://127.0.0.1:19979/PSServer3/PSLoginService/";
        readonly LoginServer f_server;
        readonly ServiceHost f_host;

        public LoginTests(ClientDatabase db)
        {
            f_server = new LoginServer { ConnectionString = db.ConnectionString };
            f_host = new ServiceHost(f_server);
            f_host.AddServiceEndpoint(typeof(ILoginServer), new NetTcpBinding(SecurityMode.None), ADDRESS);
            f_host.Open();
            PSClientStatic.Logout();
            PSClientConfig.Current.ProviderObject = null;
        }

        static PSLoginServiceClient Client()
        {
            return new PSLoginServiceClient(new NetTcpBinding(SecurityMode.None), new EndpointAddress(ADDRESS));
        }

        [Fact]
        public void SignInTakesTheServersDatabaseThenTheUserWithRoleAndTheReferences()
        {
            using (var client = Client())
            {
                Assert.Equal(new[] { "Оператор" }, client.GetUserNames());
                ClientLogin.Login(client, "Оператор", "123", true);
            }

            Assert.Equal(1, f_server.ProviderRequests);
            Assert.IsType<DataProviders.PostgreSQL.PGSQLProvider>(PSStatic.DataProvider);
            Assert.Equal("Оператор", PSClientStatic.User.Name);
            Assert.Equal("Администратор", PSClientStatic.User.RoleManager[1].Name);
            Assert.Equal(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("123")), PSClientStatic.PasswordHash);
            Assert.Equal(1, PSClientStatic.ClientContent.Cashes.Single().Code);
            // The user's own parameters are now read and written.
            PSClientStatic.DBParamManager.WriteUser("MAINWINDOW_TAB_SHOWN", 3);
            Assert.Equal(3, PSClientStatic.DBParamManager.ReadUser("MAINWINDOW_TAB_SHOWN", 0));
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndAChangeOfUserKeepsTheDatabase()
        {
            // One connection for both sign-ins: Mono's net.tcp listener now and then leaves a second connection
            // to the same host unaccepted, and the client then waits for ever.
            using (var client = Client())
            {
                Assert.ThrowsAny<FaultException>(() => ClientLogin.Login(client, "Оператор", "12", true));
                Assert.Null(PSClientStatic.User);

                // A change of user (the main window's button) does not ask for the database again.
                PSClientConfig.Current.ProviderObject = null;
                int requests = f_server.ProviderRequests;
                ClientLogin.Login(client, "Оператор", "123", false);
                Assert.Equal(requests, f_server.ProviderRequests);
            }
            Assert.Equal("Оператор", PSClientStatic.User.Name);
        }

        public void Dispose()
        {
            f_host.Close();
        }
    }
}
