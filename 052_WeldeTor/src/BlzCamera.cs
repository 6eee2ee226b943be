using System;
using System.Threading.Tasks;
using PSDeviceIntrf;
using PSVideoIntrf;
using SELRABEX;

namespace WeldeTor
{
    /// <summary>
    /// A camera of an iVMS5200 CMS: its server and its number there (the camera key id). Ident:
    /// blz://login:password@host:port/?chID=N.
    /// </summary>
    public sealed class BlzCamera : IPSMediaChannel, IPSDevice
    {
        public const string Scheme = "blz";

        public BlzCamera(BlzDriver driver, Uri uri)
        {
            if (driver == null) throw new ArgumentNullException(nameof(driver));
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            try
            {
                Server = driver.GetServer(uri);
                Channel = int.Parse(new UriQueryEditor(uri.Query)["chID"]);
            }
            catch (Exception e)
            {
                throw new FormatException(string.Format("Неверный формат строки соединения {0}.", uri), e);
            }
            if (Channel <= 0)
                throw new ArgumentOutOfRangeException(nameof(uri), "Неверно указан номер канала.");
        }

        public BlzServer Server { get; private set; }
        public int Channel { get; private set; }

        public Uri URI
        {
            get
            {
                var query = new UriQueryEditor();
                query["chID"] = Channel.ToString();
                return new UriBuilder(Scheme, Server.Host, Server.Port)
                {
                    UserName = Server.Login, Password = Server.Password, Query = query.ToString()
                }.Uri;
            }
        }

        #region IPSMediaChannel
        public IPSMediaSource CreateSource()
        {
            return new BlzSource(Server.Driver, this);
        }

        public IPSMediaExport[] GetExporters()
        {
            return new IPSMediaExport[0];
        }

        public bool GetVideoCaps(out PSVideoCaps caps)
        {
            caps = default(PSVideoCaps);
            return false;
        }
        #endregion

        #region IPSDevice
        public IPSDeviceDriver Driver { get { return Server.Driver; } }
        IPSDeviceServer IPSDevice.Server { get { return Server; } }
        public bool CanCheckTypes { get { return false; } }
        public string Ident { get { return URI.ToString(); } }
        public string Name { get { return string.Format("{0} Канал {1}", Server, Channel); } }

        public Guid[] GetPossibleTypes()
        {
            return new[] { PSVideoType.ID };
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
        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
