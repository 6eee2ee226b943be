/*
 * A diagnostic tree node for one division that groups its regions. Count and IconState are both
 * derived from the servers of every region each time they are read, so nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PSClient2.DiagnosticTree
{
    public class DivisionTreeElement
    {
        public string DivName { get; set; }
        public ObservableCollection<RegionTreeElement> Regions { get; set; } = new ObservableCollection<RegionTreeElement>();
        public string IconState
        {
            get
            {
                return GetIconState();
            }
        }
        /// <summary>
        /// This sums the server counts of all regions and is recomputed on each get. The class
        /// raises no change notification.
        /// </summary>
        public int Count
        {
            get
            {
                int result = 0;
                if (Regions.Count() > 0)
                {
                    foreach (var reg in Regions)
                    {
                        result += reg.Servers.Count;
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// All servers from all regions are gathered, and the alarm icon path is returned if any
        /// server has IsAlarm equal to true. A null or false value counts as no alarm, and the
        /// result is an empty string otherwise.
        /// </summary>
        string GetIconState()
        {
            string result = "";
            if (Regions.Count > 0)
            {
                List<PSClientBase.DiagnosticServer> ss = new List<PSClientBase.DiagnosticServer>();
                foreach(var reg in Regions)
                {
                    if (reg.Servers.Count > 0)
                    {
                        ss.AddRange(reg.Servers);
                    }
                }

                if (ss.Any(x => x.IsAlarm != null && x.IsAlarm == true))
                {
                    result = "Icons/alarm.ico";
                }
            }

            return result;
        }
    }
}
