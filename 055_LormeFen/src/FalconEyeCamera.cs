/*
 * Describes one channel of a FalconEye device for the host application: host, port, credentials
 * and channel number. These values round-trip through a falconeye URI: Uri builds it, Ident is its
 * string form, and FalconEyeDriver.CreateDeviceFromIdent parses such a string back through the Uri
 * constructor here. Only the video type is offered, and sources and export are handed to
 * FalconEyeSource and FalconEyeExport.
 */
using System;
using System.Globalization;
using PSDeviceIntrf;
using PSSDB;
using PSVideoIntrf;
using PS3Intrf;
using System.Threading.Tasks;

namespace LormeFen
{
    public sealed class FalconEyeCamera : IPSMediaChannel, IPSDevice
    {
        public FalconEyeDriver MediaDriver
        {
            get { return driver; }
        }

        public IPSDeviceDriver Driver
        {
            get { return MediaDriver; }
        }

        #region IPSMediaChannel Members

        public Guid[] GetPossibleTypes()
        {
            return new Guid[] { PSVideoType.ID };
        }

        #endregion

        #region IPSDevice Members

        /// <summary>
        /// Host, port and credentials go into the authority, and the channel becomes the query; for
        /// example, channel 2 yields channelId=2.
        /// </summary>
        public Uri Uri
        {
            get
            {
                UriBuilder ub = new UriBuilder();
                ub.Scheme = "falconeye";
                ub.Host = this.Host;
                ub.Port = this.Port;
                ub.UserName = this.UserName;
                ub.Password = this.Password;
                SELRABEX.UriQueryEditor qe = new SELRABEX.UriQueryEditor();
                qe["channelId"] = ChannelNumber.ToString();
                ub.Query = qe.ToString();
                return ub.Uri;
            }
        }

        public string Ident
        {
            get { return Uri.ToString(); }
        }

        /// <summary>
        /// Display text joins the host and the channel number; for example, channel 3 gives the
        /// host followed by "Канал 3".
        /// </summary>
        public string Name
        {
            get { return string.Format("{0} Канал {1}", Host, ChannelNumber); }
        }

        public int ChannelNumber { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        #endregion

        public bool CanCheckTypes
        {
            get { return false; }
        }

        private FalconEyeDriver driver { get; set; }

        /// <summary>
        /// Any failure while reading the parts, such as a missing or non-numeric channelId, becomes
        /// a FormatException naming the whole URI. With no query at all, ChannelNumber stays 0. A
        /// negative channel is rejected after parsing, with ArgumentOutOfRangeException.
        /// </summary>
        public FalconEyeCamera(FalconEyeDriver driver, Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            this.driver = driver;

            UriBuilder ub = new UriBuilder(uri);
            ub.Path = "";

            try
            {
                this.Host = ub.Host;
                this.Port = ub.Port;
                this.UserName = ub.UserName;
                this.Password = ub.Password;
                if (!string.IsNullOrEmpty(uri.Query))
                {
                    var qi = new SELRABEX.UriQueryEditor(uri.Query);
                    this.ChannelNumber = int.Parse(qi["channelId"]);
                }
            }
            catch
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "Неверный формат строки соединения {0}.", uri));
            }
            if (ChannelNumber < 0)
                throw new ArgumentOutOfRangeException("uri", "Неверно указан номер канала.");
        }

        /// <summary>
        /// Validates the host and channel but not the credentials. A port that is 0, negative or
        /// above 65535 falls back to 37777; for example, 70000 becomes 37777.
        /// </summary>
        public FalconEyeCamera(string host, int port, string userName, string password, int channelNumber)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentOutOfRangeException("host", "Не указан хост сервера Falcone Eye.");
            if (channelNumber < 0)
                throw new ArgumentOutOfRangeException("channelNumber", "Неверно указан номер канала.");
            if (port <= 0 || port > 65535)
                port = (int)37777;
            
            this.ChannelNumber = channelNumber;
            this.Host = host;
            this.Port = port;
            this.UserName = userName;
            this.Password = password;
        }

        #region IPSMediaChannel Members

        public bool PossiblySupportsType(Guid type)
        {
            if (type == PSVideoType.ID)
                return true;
            return false;
        }

        public IPSMediaSource CreateSource()
        {
            return new FalconEyeSource(driver, this);
        }

        public bool GetVideoCaps(out PSVideoCaps caps)
        {
            // Returns false with a default-constructed caps, so no capabilities are reported.
            caps = new PSVideoCaps();
            return false;
        }

        /// <summary>
        /// result is set to true before the dialog opens, whatever the export then does.
        /// </summary>
        public void SetExporter(DateTime start, PSDBCamera camera, out bool result)
        {
            result = true;
            FalconEyeExport exporter = new FalconEyeExport(start, camera, this);
            exporter.ShowDialog();
        }

        public IPSMediaExport[] GetExporters()
        {
            return new IPSMediaExport[0];
        }

        #endregion

        #region IPSDevice Members


        /// <summary>
        /// No server object; devices are created from idents, and the driver reports server
        /// enumeration as unsupported.
        /// </summary>
        public IPSDeviceServer Server
        {
            get { return null; }
        }

        public System.Threading.Tasks.Task<Guid[]> GetTypes()
        {
            throw new NotImplementedException();
        }

        public System.Threading.Tasks.Task<bool> SupportsType(Guid type)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
