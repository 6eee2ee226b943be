/*
 * Holds shared data helpers. The connection string is read from the "PSSDB" entry in the
 * application configuration. ExecuteDataTable fills a new DataTable from a command through
 * SqlDataAdapter. RenameColumns replaces DataGrid column headers that match field names in a
 * TableDef with those fields' friendly names.
 */
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Windows.Controls;
using TORDENO.DataModel;

namespace PSClient2
{
    static class SqlTools
    {
        public static string ConnectionString
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["PSSDB"].ConnectionString;
            }
        }

        public static DataTable ExecuteDataTable(this SqlCommand cmd)
        {
            var adapter = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            return dt;
        }

        public static void RenameColumns(this DataGrid grid, TableDef def)
        {
            foreach (var col in grid.Columns)
            {
                FieldDef fdef;
                // Headers with no matching field definition keep their text.
                if (def.FieldDefs.TryGetValue(col.Header.ToString(), out fdef))
                {
                    col.Header = fdef.FriendlyName;
                }
            }
        }
    }  
}
