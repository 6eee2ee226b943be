using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using LORSAVIO;
using PSBase;
using PSClientBase;
using SOLLERO;
using TORDENO.DataModel;

namespace PSClient2
{
    /// <summary>
    /// The client's sign-in over the server's login service (LoginWindow): the password goes as its MD5 hash
    /// (as PasswordDialog and PSServerConnector hash it). The first sign-in also takes the database: the provider
    /// the server gives (unless the client's settings name one) with the server's database description; a change
    /// of user keeps the database. The user and role then go to PSClientStatic and the reference cache is loaded.
    /// </summary>
    public static class ClientLogin
    {
        public static void Login(LoginService.PSLoginServiceClient login_svc, string login, string password, bool set_provider)
        {
            byte[] pwd_hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(password));
            if (set_provider)
            {
                if (!PSClientConfig.Current.HasProvider)
                    PSClientConfig.Current.ProviderObject = PSObject.CreateFromConfig(XElement.Parse(login_svc.CreateClientDataProvider(PSClientConfig.Current.ServerHost)));
                PSStatic.SetDefaultDataProvider(PSClientConfig.Current.Provider, (PSDBInfo)login_svc.GetCurrentDbInfo());
                PSStatic.CheckDatabase();
            }
            PSACUser user = login_svc.Login(login, pwd_hash);
            user.RoleManager = (PSACRoleManager)PSBinary.Deserialize(login_svc.GetRoleManager(login, pwd_hash));
            PSClientStatic.Login(user, pwd_hash);
            PSClientStatic.ClientContent.Reload();
        }
    }
}
