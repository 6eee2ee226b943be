/*
 * Describes one channel of an LTV device as an "ltv" URI carrying host, port, login, password and
 * a chID query value, and exposes it through the device interfaces. The URI getter and the Uri
 * constructor form a round trip: Ident is the built URI string, and
 * LTVDriver.CreateDeviceFromIdent parses it back into an equal camera. Parsed or given values are
 * checked once at construction and are read-only afterwards. Media is produced by CreateSource,
 * which hands the owning driver and this camera to a new LTVSource.
 */
using System;
using System.Threading.Tasks;

using PSDeviceIntrf;
using PSVideoIntrf;
using SELRABEX;

namespace SELNOVIK
{
    public sealed class LTVCamera : IPSMediaChannel, IPSDevice
    {
        public Uri URI
        {
            get
            {
                UriBuilder u_builder = new UriBuilder()
                {
                    Scheme = "ltv",
                    Host = Host,
                    Port = Port,
                    UserName = Login,
                    Password = Password
                };
                UriQueryEditor query = new UriQueryEditor();
                query["chID"] = Channel.ToString();
                u_builder.Query = query.ToString();
                return u_builder.Uri;
            }
        }

        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public int Channel { get; private set; }

        public LTVDriver mDriver { get; private set; }

        /// <summary>
        /// Parses an ident back into fields; driver is stored as given and not checked for null.
        /// </summary>
        public LTVCamera(LTVDriver driver, Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            UriBuilder u_builder = new UriBuilder(uri);
            // The path is discarded; only host, port, credentials and the query are read.
            u_builder.Path = "";

            mDriver = driver;

            try
            {
                Host = u_builder.Host;
                Port = u_builder.Port;
                Login = u_builder.UserName;
                Password = u_builder.Password;

                // With no query Channel stays 0, which is rejected below with
                // ArgumentOutOfRangeException.
                if (!string.IsNullOrEmpty(uri.Query))
                {
                    UriQueryEditor query = new UriQueryEditor(uri.Query);
                    Channel = int.Parse(query["chID"]);
                }
            }
            catch
            {
                // Any failure inside the try, including a chID that int.Parse rejects, is reported
                // as FormatException with the whole URI in the message.
                throw new FormatException(string.Format("Неверный формат строки соединения {0}.", uri));
            }

            if (Channel <= 0)
                throw new ArgumentOutOfRangeException("uri", "Неверно указан номер канала.");
        }

        /// <summary>
        /// Builds a camera from separate fields and leaves mDriver unset.
        /// </summary>
        public LTVCamera(string host, int port, string login, string password, int channel)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentOutOfRangeException("ip", "Не указан ip адрес.");
            if (channel <= 0)
                throw new ArgumentOutOfRangeException("channel", "Неверно указан номер канала.");
            Channel = channel;
            // A port of zero or less becomes 8000, for example (host "cam1", port 0, channel 2)
            // gives Port 8000.
            if (port <= 0)
                port = 8000;
            Host = host;
            Port = port;
            Login = login;
            Password = password;
        }

        #region IPSDevice 

        public bool CanCheckTypes
        {
            get { return false; }
        }

        public IPSDeviceDriver Driver
        {
            get { return mDriver; }
        }

        public string Ident
        {
            get { return URI.ToString(); }
        }

        public string Name
        {
            // For example host "cam1" and channel 2 produce "cam1 Канал 2".
            get { return string.Format("{0} Канал {1}", Host, Channel); }
        }

        public IPSDeviceServer Server
        {
            get { return null; }
        }

        public IPSMediaSource CreateSource()
        {
            return new LTVSource(mDriver, this);
        }

        public IPSMediaExport[] GetExporters()
        {
            return new IPSMediaExport[0];
        }

        public Guid[] GetPossibleTypes()
        {
            return new Guid[] { PSVideoType.ID };
        }

        public Task<Guid[]> GetTypes()
        {
            throw new NotImplementedException();
        }

        public bool GetVideoCaps(out PSVideoCaps caps)
        {
            caps = new PSVideoCaps();
            return false;
        }

        public bool PossiblySupportsType(Guid type)
        {
            return type == PSVideoType.ID;
        }

        public Task<bool> SupportsType(Guid type)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
