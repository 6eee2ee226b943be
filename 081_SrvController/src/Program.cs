/*
 * Restarts the Windows service named by the second command-line argument when the first is
 * "restart". A stopped service is just started, and a running one is stopped, then started again
 * after a pause. Services in any other status are left alone. Any failure prints its message and
 * pauses before exit.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

// ReSharper disable LocalizableElement

namespace SrvController
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Count() != 0 && args[0] == "restart")
            {
                try
                {
                    // If only "restart" is given, reading args[1] throws, and the catch below
                    // reports it.
                    var srv = new ServiceController(args[1].Trim());

                    if (srv.Status == ServiceControllerStatus.Stopped)
                    {
                        Console.WriteLine("Запуск службы ...");
                        srv.Start();
                        // WaitForStatus throws a timeout exception if the status isn't reached in
                        // time, which also ends in the catch.
                        srv.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                        Console.WriteLine("Служба запущена");
                    }
                    else if (srv.Status == ServiceControllerStatus.Running)
                    {
                        Console.WriteLine("Остановка службы ...");
                        srv.Stop();
                        srv.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                        Console.WriteLine("Служба остановлена");
                        Console.WriteLine("Запуск службы ...");
                        Thread.Sleep(3000);
                        srv.Start();
                        srv.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                        Console.WriteLine("Служба запущена");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка перезапуска службы! {ex.Message}");
                    // Keeps the error text visible for five seconds before the process exits.
                    Thread.Sleep(5000);
                }
            }
        }
    }
}
