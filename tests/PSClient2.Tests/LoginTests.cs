using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using LORSAVIO;
using PSBase;
using PSClient2.LoginService;
using PSClientBase;
using Shared.Tests;
using SOLLERO;
using Xunit;

namespace PSClient2.Tests
{
    /// <summary>
    /// The sign-in of LoginWindow (ClientLogin) against the real server: PSServer3.exe started as its README says
    /// (`PSServer3.exe /console`) from a copy of its folder, its PSServerConfig.xml pointed at the test database and at
    /// free ports; its users are the standard ones. The provider it describes is loaded from the test folder, where
    /// only 040's references put it. Mono has no reliable sessions, so the client here uses the plain TCP binding
    /// (PSServer's adds them; the server's binding goes without them under Mono).
    /// </summary>
    [Collection("PostgreSQL")]
    public class LoginTests : IDisposable
    {
        readonly string f_folder = Path.Combine(Path.GetTempPath(), "psserver3_" + Guid.NewGuid().ToString("N"));
        readonly Process f_server;
        readonly int f_port;

        public LoginTests(ClientDatabase db)
        {
            // 020's output folder beside this one (tests/PSClient2.Tests/bin/Debug/net48).
            var bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../020_PSServer3/bin/Debug/net48");
            Directory.CreateDirectory(f_folder);
            foreach (var file in Directory.GetFiles(bin))
                if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config"))
                    File.Copy(file, Path.Combine(f_folder, Path.GetFileName(file)));
            var config = XDocument.Load(Path.Combine(bin, "PSServerConfig.xml"));
            config.Root.Element("ProviderObject").Element("PSObject").Element("ConnectionString").Value = db.ConnectionString;
            config.Root.Element("ServerPort").Value = (f_port = Ports.Free()).ToString();
            config.Root.Element("APIHostPrefix").Value = string.Format("http://127.0.0.1:{0}/", Ports.Free());
            config.Root.Element("Graph").Element("PSObject").Element("Sources").Element("PSObject").Element("Port").Value = Ports.Free().ToString();
            config.Save(Path.Combine(f_folder, "PSServerConfig.xml"));

            var mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(mono ? "mono" : Path.Combine(f_folder, "PSServer3.exe"), (mono ? "PSServer3.exe " : "") + "/console")
            {
                WorkingDirectory = f_folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            var output = new StringBuilder();
            var started = new ManualResetEvent(false);
            f_server = new Process { StartInfo = psi };
            f_server.OutputDataReceived += (sender, e) =>
            {
                lock (output)
                    output.AppendLine(e.Data);
                if (e.Data == null || e.Data.StartsWith("Сервер работает"))
                    started.Set();
            };
            f_server.Start();
            f_server.BeginOutputReadLine();
            bool running = started.WaitOne(60000) && !f_server.HasExited;
            if (!running)
                Dispose();
            Assert.True(running, output.ToString());
            PSClientStatic.Logout();
            PSClientConfig.Current.ProviderObject = null;
        }

        PSLoginServiceClient Client()
        {
            return new PSLoginServiceClient(new NetTcpBinding(SecurityMode.None), new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/PSServer3/PSLoginService/", f_port)));
        }

        [Fact]
        public void SignInTakesTheServersDatabaseThenTheUserWithRoleAndTheReferences()
        {
            using (var client = Client())
            {
                Assert.Equal(new[] { "Администратор", "Аналитик", "Оператор" }, client.GetUserNames());
                ClientLogin.Login(client, "Оператор", "333", true);
            }

            Assert.IsType<DataProviders.PostgreSQL.PGSQLProvider>(PSStatic.DataProvider);
            Assert.Equal("Оператор", PSClientStatic.User.Role.Name);
            Assert.Equal(1, PSClientStatic.ClientContent.Cashes.Single().Code);
            // The user's own parameters are now read and written.
            PSClientStatic.DBParamManager.WriteUser("MAINWINDOW_TAB_SHOWN", 3);
            Assert.Equal(3, PSClientStatic.DBParamManager.ReadUser("MAINWINDOW_TAB_SHOWN", 0));
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheServersMessageAndAChangeOfUserKeepsTheDatabase()
        {
            // One connection for both sign-ins: Mono's net.tcp listener now and then leaves a second connection
            // to the same host unaccepted, and the client then waits for ever.
            using (var client = Client())
            {
                Assert.Equal("Неверный пароль.", Assert.ThrowsAny<FaultException>(() => ClientLogin.Login(client, "Оператор", "12", true)).Message);
                Assert.Null(PSClientStatic.User);

                // A change of user (the main window's button) does not ask for the database again.
                PSClientConfig.Current.ProviderObject = null;
                ClientLogin.Login(client, "Оператор", "333", false);
                Assert.Null(PSClientConfig.Current.ProviderObject);
            }
            Assert.Equal("Оператор", PSClientStatic.User.Name);
        }

        [Fact]
        public void OnlyARoleWithTheAdministrationTabReadsAndChangesTheUsers()
        {
            using (var client = Client())
            {
                ClientLogin.Login(client, "Администратор", "111", true);
                var users = (PSACUserManager)PSBinary.Deserialize(client.GetUserManager(PSClientStatic.User.Name, PSClientStatic.PasswordHash));
                var analyst = users.Single(i => i.Name == "Аналитик").ID;

                // The operator's role hides the administration tab, where the client reads and edits the users.
                ClientLogin.Login(client, "Оператор", "333", false);
                var me = PSClientStatic.User.MakeWritableCopy();
                me.Role = PSClientStatic.User.RoleManager[1];
                Assert.Equal("Недостаточно прав для администрирования пользователей.",
                    Assert.ThrowsAny<FaultException>(() => client.SetUser(PSClientStatic.User.Name, PSClientStatic.PasswordHash, PSBinary.Serialize(me))).Message);
                Assert.ThrowsAny<FaultException>(() => client.DeleteUser(PSClientStatic.User.Name, PSClientStatic.PasswordHash, analyst));
                Assert.ThrowsAny<FaultException>(() => client.GetUserManager(PSClientStatic.User.Name, PSClientStatic.PasswordHash));

                // The administrator still edits them.
                ClientLogin.Login(client, "Администратор", "111", false);
                me.Role = PSClientStatic.User.RoleManager[3];
                me.FullName = "Оператор смены";
                client.SetUser(PSClientStatic.User.Name, PSClientStatic.PasswordHash, PSBinary.Serialize(me));
                users = (PSACUserManager)PSBinary.Deserialize(client.GetUserManager(PSClientStatic.User.Name, PSClientStatic.PasswordHash));
                Assert.Equal(3, users[me.ID].RoleID);
                Assert.Equal("Оператор смены", users[me.ID].FullName);
                Assert.Contains(users, i => i.ID == analyst);
            }
        }

        public void Dispose()
        {
            if (!f_server.HasExited)
                f_server.Kill();
            f_server.WaitForExit();
            Directory.Delete(f_folder, true);
        }
    }
}
