/*
 * Describes one channel of a Domination server as a media channel and device: host, port, login,
 * password and channel number. The channel converts to and from a dom-scheme URI that carries the
 * channel number in its chID query key. The URI getter produces the text used as Ident, and
 * DomDriver.CreateDeviceFromIdent feeds that text back into the Uri constructor, so the two must
 * keep the same layout. CreateSource hands the camera and its driver to a DomSource, which does
 * the streaming. Type checks give answers only for the video type.
 */
using PSDeviceIntrf;
using PSVideoIntrf;
using System;
using System.Threading.Tasks;

namespace PSNVDDomination
{
    public sealed class DomCamera : IPSMediaChannel, IPSDevice
    {
        public String Host { get; private set; }

        public int Port { get; private set; }

        public String Login { get; private set; }

        public String Password { get; private set; }

        public int Channel { get; private set; }

        public DomDriver mDriver { get; private set; }

        /// <summary>
        /// Rebuilt on each read from the current properties. For example, host cam1, port 7000 and
        /// channel 2 give a URI with scheme dom, the login and password as user info, and chID set
        /// to 2 in the query.
        /// </summary>
        public Uri URI
        {
            get
            {
                UriBuilder builder = new UriBuilder()
                {
                    Scheme = "dom",
                    Host = this.Host,
                    Port = this.Port,
                    UserName = this.Login,
                    Password = this.Password,
                };
                var query = new SELRABEX.UriQueryEditor();
                query["chID"] = Channel.ToString();
                builder.Query = query.ToString();
                return builder.Uri;
            }
        }

        /// <summary>
        /// Parses a URI made by the URI getter. Any failure while reading the parts, such as a chID
        /// value that does not parse as a number, is rethrown as FormatException naming the URI. A
        /// URI with no query leaves Channel at 0, which the check after the try rejects as out of
        /// range. That check is outside the try, so its exception is not turned into a
        /// FormatException.
        /// </summary>
        public DomCamera(DomDriver driver, Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            UriBuilder builder = new UriBuilder(uri);
            builder.Path = String.Empty;
            
            this.mDriver = driver;
            try
            {
                this.Host = builder.Host;
                this.Port = builder.Port;
                this.Login = builder.UserName;
                this.Password = builder.Password;
                if (!String.IsNullOrEmpty(uri.Query))
                {
                    SELRABEX.UriQueryEditor query = new SELRABEX.UriQueryEditor(uri.Query);
                    this.Channel = Int32.Parse(query["chID"]);
                }
            }
            catch
            {
                throw new FormatException(String.Format("Неверный формат строки соединения {0}.", uri));
            }
            if (this.Channel <= 0)
                throw new ArgumentOutOfRangeException("uri", "Неверно указан номер канала.");
        }

        /// <summary>
        /// Builds a camera from editor fields. Host and a positive channel are required, a port of
        /// zero or below becomes 7000, and login and password are taken as given. The driver stays
        /// unset, so Driver returns null for a camera made this way; the editor uses such cameras
        /// only to build the URI.
        /// </summary>
        public DomCamera(String host, int port, String login, String password, int channel)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentOutOfRangeException("host", "Не указан хост сервера Domination.");
            if (channel <= 0)
                throw new ArgumentOutOfRangeException("channel", "Неверно указан номер канала.");
            Channel = channel;
            if (port <= 0)
                port = 7000;
            Host = host;
            Port = port;
            Login = login;
            Password = password;
        }

        #region IPSMediaChannel Members

        /// <summary>
        /// False because GetTypes and SupportsType throw NotSupportedException. Only
        /// GetPossibleTypes and PossiblySupportsType give answers, and both name only the video
        /// type.
        /// </summary>
        public bool CanCheckTypes
        {
            get { return false; }
        }

        public IPSDeviceDriver Driver
        {
            get { return this.mDriver; }
        }

        /// <summary>
        /// Same text as URI, so DomDriver.CreateDeviceFromIdent can rebuild an equal camera from
        /// it.
        /// </summary>
        public String Ident
        {
            get { return this.URI.ToString(); }
        }

        public String Name
        {
            // For host cam1 and channel 3 this gives "cam1 Канал 3".
            get { return String.Format("{0} Канал {1}", this.Host, this.Channel); }
        }

        public IPSDeviceServer Server
        {
            get { return null; }
        }

        public IPSMediaSource CreateSource()
        {
            return new DomSource(this.mDriver, this);
        }

        public IPSMediaExport[] GetExporters()
        {
            return new IPSMediaExport[] { };
        }

        public Guid[] GetPossibleTypes()
        {
            return new Guid[] { PSVideoType.ID };
        }

        public Task<Guid[]> GetTypes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No capabilities are known in advance: caps is left at its default and false is returned.
        /// </summary>
        public bool GetVideoCaps(out PSVideoCaps caps)
        {
            caps = default(PSVideoCaps);
            return false;
        }

        public bool PossiblySupportsType(Guid type)
        {
            return PSVideoType.ID == type;
        }

        public Task<bool> SupportsType(Guid type)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
