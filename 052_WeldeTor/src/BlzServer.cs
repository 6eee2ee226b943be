using System;
using System.Collections.Generic;
using System.Diagnostics;
using iVMS5200;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace WeldeTor
{
    /// <summary>
    /// An iVMS5200 CMS and its account. Its cameras share one login: Userhandle is that login's handle, 0 until
    /// LoginBlazer succeeds.
    /// </summary>
    public sealed class BlzServer : IPSDeviceServer
    {
        #region Error codes
        /// <summary>The CMS refused the password.</summary>
        public const int LOGIN_PSWERROR = 2;
        /// <summary>The CMS account is not active (locked).</summary>
        public const int LOGIN_NOACTIVE = 10;
        #endregion

        readonly object f_lock = new object();

        public BlzServer(BlzDriver driver, string host, int port, string login, string password)
        {
            if (driver == null) throw new ArgumentNullException(nameof(driver));
            if (string.IsNullOrWhiteSpace(host)) throw new FormatException("Не задан сервер.");
            Driver = driver;
            Host = host;
            Port = port;
            Login = login ?? "";
            Password = password ?? "";
        }

        public BlzDriver Driver { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public int Userhandle { get; private set; }

        /// <summary>
        /// Logs in to the CMS unless a login is held: the handle (above 0), or what the SDK returned with its error code.
        /// A refused password sets BlzGlobal.ServerLoginError, a locked account BlzGlobal.ServerLocked.
        /// </summary>
        public int LoginBlazer(BlzCamera camera, out int errorcode)
        {
            lock (f_lock)
            {
                errorcode = 0;
                if (Userhandle > 0)
                    return Userhandle;
                int handle = CShapeSDK.LoginCMS(Host, Port, Login, Password);
                if (handle <= 0)
                {
                    errorcode = CShapeSDK.GetLastError();
                    Trace.WriteLine(string.Format("BlzDriver: LoginCMS {0}:{1} for '{2}' failed: {3}", Host, Port, camera, errorcode));
                    if (errorcode == LOGIN_PSWERROR)
                        BlzGlobal.ServerLoginError = true;
                    else if (errorcode == LOGIN_NOACTIVE)
                        BlzGlobal.ServerLocked = true;
                    return handle;
                }
                Userhandle = handle;
                return handle;
            }
        }

        public void Logout()
        {
            lock (f_lock)
            {
                if (Userhandle > 0)
                    CShapeSDK.LogoutCMS(Userhandle);
                Userhandle = 0;
            }
        }

        #region IPSDeviceServer
        IPSDeviceDriver IPSDeviceServer.Driver { get { return Driver; } }
        public Guid[] SupportedTypes { get { return new[] { PSVideoType.ID }; } }
        public string Ident { get { return new UriBuilder(BlzCamera.Scheme, Host, Port) { UserName = Login, Password = Password }.Uri.ToString(); } }
        public string Name { get { return ToString(); } }
        public bool IsDeviceEnumSupported { get { return false; } }

        public IEnumerable<IPSDevice> EnumDevices(Guid[] device_types = null)
        {
            throw new NotSupportedException();
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}:{1}", Host, Port);
        }
    }
}
