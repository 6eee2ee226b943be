namespace PSNVDTrassir
{
    using System;
    using System.Threading.Tasks;
    using System.Web;

    using PSDeviceIntrf;
    using PSVideoIntrf;

    /// <summary>
    /// One channel of a Trassir server. Ident: http://login:password@host:port/?channel=N (https for
    /// a secured server).
    /// </summary>
    public sealed class TrassirCamera : IPSMediaChannel
    {
        public TrassirDriver Driver { get; private set; }
        public Uri ServerAddress { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public int Channel { get; private set; }

        /// <summary>
        /// Token of the stream made last by CreateLiveUrl or CreateArchiveUrl.
        /// </summary>
        public string Token { get; private set; }

        public TrassirCamera(TrassirDriver driver, Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            Driver = driver;
            try
            {
                ServerAddress = new UriBuilder(uri.Scheme, uri.Host, uri.Port).Uri;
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

        public Uri CreateLiveUrl(bool low_quality)
        {
            var server = Driver.GetServer(this);
            Token = server.GetVideoToken(Channel, low_quality, false);
            return server.CreateStreamUrl(Token);
        }

        /// <summary>
        /// The archive stream plays only after TrassirServer.ArchivePlay for this Token.
        /// </summary>
        public Uri CreateArchiveUrl(bool low_quality)
        {
            var server = Driver.GetServer(this);
            Token = server.GetVideoToken(Channel, low_quality, true);
            return server.CreateStreamUrl(Token);
        }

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
                var builder = new UriBuilder(ServerAddress) { UserName = Uri.EscapeDataString(Login), Password = Uri.EscapeDataString(Password) };
                builder.Query = "channel=" + Channel;
                return builder.Uri.ToString();
            }
        }

        public string Name
        {
            get { return String.Format("{0} Канал {1}", ServerAddress.Host, Channel); }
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
            return new TrassirSource(this);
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
