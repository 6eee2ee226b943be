/*
 * Builds a fresh division, region and server tree from the server list of
 * PSClientStatic.DiagnosticSrvManager on every call. Servers are grouped first by Division and
 * then by Region name, and new node objects are created each time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PSClientBase;

namespace PSClient2.DiagnosticTree
{
    public static class StaticDiagnostic
    {
        public static List<DivisionTreeElement> GetTreeDivisionElements()
        {
            List<DivisionTreeElement> result = new List<DivisionTreeElement>();

            var ss = PSClientStatic.DiagnosticSrvManager.Servers;
            // A null or empty server list yields an empty tree rather than an exception.
            if(ss == null || ss.Count() == 0)
            {
                return result;
            }

            var division_names = ss.Select(x => x.Division).Distinct();
            foreach(var d_name in division_names)
            {
                DivisionTreeElement dte = new DivisionTreeElement();
                dte.DivName = d_name;
                dte.Regions = new ObservableCollection<RegionTreeElement>();
                // Regions are grouped only within their own division, so the same region name
                // under two divisions produces two separate nodes.
                var temp_ss = ss.Where(x => x.Division == d_name);
                var names_region = temp_ss.Select(x => x.Region).Distinct();
                foreach(var n_reg in names_region)
                {
                    var df_ss = temp_ss.Where(x => x.Region == n_reg);
                    RegionTreeElement rte = new RegionTreeElement();
                    rte.RegName = n_reg;
                    // The servers are copied into a new collection, so the tree's collection is
                    // separate from the manager's list, although both hold the same server
                    // objects.
                    ObservableCollection<DiagnosticServer> ocds = new ObservableCollection<DiagnosticServer>();
                    foreach (var m in df_ss)
                    {
                        ocds.Add(m);
                    }
                    rte.Servers = ocds;
                    dte.Regions.Add(rte);
                }

                result.Add(dte);
            }

            return result;
        }
    }
}
