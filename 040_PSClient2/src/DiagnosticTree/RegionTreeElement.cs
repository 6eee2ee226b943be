/*
 * A diagnostic tree node for one region that holds its servers. IconState gives the alarm icon
 * path when any server's IsAlarm is true and an empty string otherwise, with null counting as no
 * alarm. Count is the number of servers.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace PSClient2.DiagnosticTree
{
    public class RegionTreeElement
    {
        public string RegName { get; set; }
        public ObservableCollection<PSClientBase.DiagnosticServer> Servers { get; set; } = new ObservableCollection<PSClientBase.DiagnosticServer>();
        public string IconState
        {
            get
            {
                string result = "";
                if (Servers.Any(x => x.IsAlarm != null && x.IsAlarm == true))
                {
                    result = "Icons/alarm.ico";
                }

                return result;
            }
        }
        public int Count
        {
            get
            {
                return Servers.Count;
            }
        }
    }
}
