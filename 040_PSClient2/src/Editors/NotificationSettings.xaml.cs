/*
 * Edits notification settings bound to a PSDBParamManager and lets the user switch a single relay
 * line from a typed device list. TestLine_Click parses a line spec, GetDevice finds the matching
 * entry in npDevices, and the device type selects the NetPing or Rodos sender. CheckValues
 * validates the server field by parsing it.
 */
using static SELRABEX.SendersClass;
using PSSDB;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2.Editors
{
    public partial class NotificationSettings : UserControl, IPSDBParamEditor
    {
        PSDBParamManager f_manager;

        public NotificationSettings()
        {
            InitializeComponent();
        }

        public string Category { get { return "Уведомления"; } }

        public object Record
        {
            get { return f_manager; }
            set
            {
                if ((value == null) || (value is PSDBParamManager))
                {
                    f_manager = (value as PSDBParamManager);
                    this.DataContext = f_manager;
                }
                else
                    throw new InvalidCastException("Ожидалось PSDBParamManager");
            }
        }

        public event EventHandler Changed;
        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null) Changed(this, e);
        }

        /// <summary>
        /// tb_srv must be "IP:port"; IPAddress.Parse or Convert.ToInt32 throws on bad text, and the
        /// parsed values are discarded, so the exception is the validation result. Empty text
        /// passes.
        /// </summary>
        public void CheckValues()
        {
            string val = tb_srv.Text;
            if(!string.IsNullOrEmpty(val))
            {
                string[] v = val.Trim().Split(':');
                var tip = System.Net.IPAddress.Parse(v[0]);
                int p = Convert.ToInt32(v[1]);
            }
        }

        public void Refresh()
        {
        }

        private void TestLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's Tag holds the integer state to send.
                int state = Convert.ToInt32((sender as Button).Tag.ToString());
                string whole = npLine.Text.Trim().Replace(" ", "");
                string[] str = whole.Split('_');
                string Id = str[0];
                int Line = int.Parse(str[1]);
                int Timeout = 0;
                if (str.Count() == 3)
                {
                    Timeout = int.Parse(str[2]);
                }

                RelayDevice obj = GetDevice(Id);
                if (obj == null) throw new Exception(string.Format("Device with ID={0} not found", Id));

                string error;
                bool res;
                // Only NetPing receives the timeout; every other type goes to the Rodos sender.
                if (obj.DeviceType == SELRABEX.RelayDeviceType.NetPing)
                    res = NetPingSender.SendStateLine(obj.IP, obj.Login, obj.Pass, Line, state, out error, Timeout);
                else
                    res = RodosRelaySender.SendStateRelay(obj.IP, obj.Login, obj.Pass, Line, state, out error);
                string res_str;
                if (!res)
                    res_str = error;
                else
                    res_str = "Command OK";
                MessageBox.Show(res_str);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
                return;
            }
        }

        /// <summary>
        /// npDevices holds entries separated by ',' or ';', each "ID+Type+IP+Login+Pass" with Type
        /// an enum name. Each entry's type is parsed before its ID is compared, so a malformed
        /// entry ahead of the match throws; the error is shown and null returned, which
        /// TestLine_Click reports as not found.
        /// </summary>
        private RelayDevice GetDevice(string id)
        {
            RelayDevice obj = null;
            try
            {
                var split = npDevices.Text.Replace(" ", "").Replace(Environment.NewLine, "").Split(new char[] { ',', ';' });
                foreach (var el in split)
                {
                    var elsplit = el.Split('+');
                    string ID = elsplit[0];
                    SELRABEX.RelayDeviceType type = (SELRABEX.RelayDeviceType)Enum.Parse(typeof(SELRABEX.RelayDeviceType), elsplit[1]);

                    if (ID == id)
                    {
                        return new RelayDevice()
                        {
                            ID = ID,
                            DeviceType = type,
                            IP = elsplit[2],
                            Login = elsplit[3],
                            Pass = elsplit[4]
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
            return obj;
        }

        /// <summary>
        /// One parsed npDevices entry.
        /// </summary>
        private class RelayDevice
        {
            public string IP;
            public string Login;
            public string Pass;
            public string ID;
            public SELRABEX.RelayDeviceType DeviceType;
        }
    }
}
