/*
 * Describes one channel of a Midavo server, given by host, port, user name, password and channel
 * number, and converts it to and from an "md"-scheme Uri whose channelId query holds the channel.
 * The driver's CreateDeviceFromIdent parses an ident string into a Uri and calls the Uri
 * constructor. Ident returns the string form of the Uri property, so the two round-trip. As a
 * media channel it reports only the video type, creates an MDSource bound to the driver and
 * itself, and opens an MDExport window for export. Several interface members throw
 * NotSupportedException.
 */
using System;

using PSDeviceIntrf;
using PSSDB;
using PSVideoIntrf;
using System.Globalization;
using System.Threading.Tasks;

namespace PSNVDMidavo
{
    public sealed class MDCamera : IPSMediaChannel, IPSDevice
    {
        /// <summary>
        /// Set only by the Uri constructor; the host/port constructor leaves it null, and Driver
        /// and CreateSource pass on whatever is stored.
        /// </summary>
        private MDDriver f_driver;
        private String f_host;
        private int f_port;
        private int f_ch_num;
        private String f_user;
        private String f_pass;

        public int ChannelNumber
        {
            get { return f_ch_num; }
        }

        public String Host
        {
            get { return f_host; }
        }

        public int Port
        {
            get { return f_port; }
        }

        public String UserName
        {
            get { return f_user; }
        }

        public String Password
        {
            get { return f_pass; }
        }

        public Uri Uri
        {
            get
            {
                var res = new UriBuilder();

                res.Scheme = "md";
                res.Host = this.Host;
                res.Port = this.Port;
                res.UserName = this.UserName;
                res.Password = this.Password;

                var q = new SELRABEX.UriQueryEditor();
                q["channelId"] = this.ChannelNumber.ToString();

                res.Query = q.ToString();

                return res.Uri;
            }
        }

        public String Ident
        {
            get { return Uri.ToString(); }
        }

        /// <summary>
        /// Any exception while reading the parts, such as a missing or non-numeric channelId, is
        /// rethrown as a FormatException that names the whole uri.
        /// </summary>
        public MDCamera(MDDriver driver, Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            f_driver = driver;

            var uriBuilder = new UriBuilder(uri);
            uriBuilder.Path = "";

            try
            {
                f_host = uriBuilder.Host;
                f_port = uriBuilder.Port;
                f_user = uriBuilder.UserName;
                f_pass = uriBuilder.Password;

                // With no query the channel number keeps its default of 0.
                if (!String.IsNullOrEmpty(uri.Query))
                {
                    var uriQuery = new SELRABEX.UriQueryEditor(uri.Query);
                    f_ch_num = Int32.Parse(uriQuery["channelId"]);
                }
            }
            catch
            {
                throw new FormatException(String.Format(
                    CultureInfo.CurrentCulture, "Неверный формат строки соединения {0}.", uri));
            }

            // This check sits outside the try block, so a negative channel surfaces as
            // ArgumentOutOfRangeException and is not turned into a FormatException.
            if (ChannelNumber < 0)
                throw new ArgumentOutOfRangeException("uri", "Неверно указан номер канала.");
        }

        /// <summary>
        /// The fields are stored before validation; an empty host or a negative channel then
        /// throws.
        /// </summary>
        public MDCamera(string host, int port, string user, string password, int ch)
        {
            this.f_host = host;
            this.f_port = port;
            this.f_user = user;
            this.f_pass = password;
            this.f_ch_num = ch;

            if (String.IsNullOrEmpty(host))
                throw new ArgumentOutOfRangeException("host", "Не указан хост сервера Midavo.");

            if (ch < 0)
                throw new ArgumentOutOfRangeException("ch", "Неверно указан номер канала.");

            // An out-of-range port is replaced by 5445, the same value the editor uses as its
            // default; for example, port 0 becomes 5445.
            if (port <= 0 || port > 65536)
                f_port = 5445;
        }


        #region IPSDevice

        public bool CanCheckTypes
        {
            get { return false; }
        }

        public IPSDeviceDriver Driver
        {
            get { return f_driver; }
        }

        public String Name
        {
            get
            {
                return String.Format("{0} Канал {1}", f_host, f_ch_num);
            }
        }

        public IPSDeviceServer Server
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IPSMediaChannel

        public IPSMediaSource CreateSource()
        {
            return new MDSource(f_driver, this);
        }

        public IPSMediaExport[] GetExporters()
        {
            throw new NotSupportedException();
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
        /// Always returns false with default caps, so the channel reports no video capabilities.
        /// </summary>
        public bool GetVideoCaps(out PSVideoIntrf.PSVideoCaps caps)
        {
            caps = new PSVideoIntrf.PSVideoCaps();
            return false;
        }

        public bool PossiblySupportsType(Guid type)
        {
            if (type == PSVideoType.ID)
                return true;
            else
                return false;
        }
        /// <summary>
        /// result is set to true before the export window is created, whatever the window later
        /// does.
        /// </summary>
        public void SetExporter(DateTime start, PSDBCamera camera, out bool result)
        {
            result = true;
            var window = new MDExport(start, this, camera);
            window.ShowDialog();
        }

        public Task<bool> SupportsType(Guid type)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
