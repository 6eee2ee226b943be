// Stands in for SQL Server Reporting Services: the start of the stand-in server (see ReportServerHost.cs).
using System;

namespace ReportServer
{
    static class Program
    {
        /// <summary>
        /// ReportServer.exe [prefix]: serves until Enter is pressed (default http://127.0.0.1:8090/ReportServer/).
        /// </summary>
        static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/ReportServer/";
            using (var host = new ReportServerHost(prefix))
            {
                host.Start();
                Console.WriteLine("Report server stand-in on {0}", prefix);
                Console.ReadLine();
            }
        }
    }
}
