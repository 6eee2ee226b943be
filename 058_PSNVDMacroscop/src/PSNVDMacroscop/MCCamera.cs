using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Web;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace PSNVDMacroscop
{
    /// <summary>
    /// One channel of a Macroscop server. Ident: http://login:password@host:port/?channel=N
    /// (https for a secured server); every stream URL carries the login and password in its query.
    /// </summary>
    public sealed class MCCamera : IPSMediaChannel
    {
        public MCDriver Driver { get; private set; }

        public string Scheme { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public int Channel { get; private set; }

        public MCCamera(MCDriver driver, Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            Driver = driver;
            try
            {
                Scheme = uri.Scheme;
                Host = uri.Host;
                Port = uri.Port;
                string[] user = uri.UserInfo.Split(new[] { ':' }, 2);
                Login = Uri.UnescapeDataString(user[0]);
                Password = user.Length > 1 ? Uri.UnescapeDataString(user[1]) : String.Empty;
                Channel = Int32.Parse(HttpUtility.ParseQueryString(uri.Query)["channel"]);
            }
            catch
            {
                throw new FormatException(String.Format("Неверный формат строки соединения {0}.", uri));
            }
            if (Channel <= 0)
                throw new ArgumentOutOfRangeException("uri", "Неверно указан номер канала.");
        }

        #region Stream URLs

        Uri CreateUrl(string path, string query)
        {
            var builder = new UriBuilder(Scheme, Host, Port, path);
            builder.Query = String.Format("channel={0}&login={1}&password={2}&{3}", Channel,
                Uri.EscapeDataString(Login), Uri.EscapeDataString(Password), query);
            return builder.Uri;
        }

        /// <summary>
        /// Live multipart stream of the channel, the sub stream when low quality is asked.
        /// </summary>
        public Uri CreateLiveUrl(bool sound, bool low_quality)
        {
            return CreateUrl("live", String.Format("sound={0}&quality={1}", sound ? "on" : "off", low_quality ? "low" : "high"));
        }

        /// <summary>
        /// Archive multipart stream from position at speed. The server keeps its own clock, so the
        /// start is sent shifted back by the server time zone that MCFrame adds to each timestamp.
        /// </summary>
        public Uri CreateArchiveUrl(DateTime position, float speed, bool sound, TimeSpan time_zone)
        {
            string start = (position - time_zone).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            return CreateUrl("archive", String.Format("start={0}&speed={1}&sound={2}", Uri.EscapeDataString(start),
                speed.ToString(CultureInfo.InvariantCulture), sound ? "on" : "off"));
        }

        #endregion

        #region IPSMediaChannel Members

        IPSDeviceDriver IPSDevice.Driver
        {
            get { return Driver; }
        }

        public IPSDeviceServer Server
        {
            get { return null; }
        }

        public bool CanCheckTypes
        {
            get { return false; }
        }

        public string Ident
        {
            get
            {
                var builder = new UriBuilder(Scheme, Host, Port) { UserName = Uri.EscapeDataString(Login), Password = Uri.EscapeDataString(Password) };
                builder.Query = "channel=" + Channel;
                return builder.Uri.ToString();
            }
        }

        public string Name
        {
            get { return String.Format("{0} Канал {1}", Host, Channel); }
        }

        public Guid[] GetPossibleTypes()
        {
            return new Guid[] { PSVideoType.ID };
        }

        public Task<Guid[]> GetTypes()
        {
            throw new NotSupportedException();
        }

        public bool PossiblySupportsType(Guid type)
        {
            return type == PSVideoType.ID;
        }

        public Task<bool> SupportsType(Guid type)
        {
            throw new NotSupportedException();
        }

        public IPSMediaSource CreateSource()
        {
            return new MCSource(this);
        }

        public IPSMediaExport[] GetExporters()
        {
            return new IPSMediaExport[] { };
        }

        /// <summary>
        /// The format is known only from the frames themselves.
        /// </summary>
        public bool GetVideoCaps(out PSVideoCaps caps)
        {
            caps = default(PSVideoCaps);
            return false;
        }

        #endregion
    }
}
