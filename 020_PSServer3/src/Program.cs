using System;
using System.ServiceProcess;
using System.Threading;

using PSBase;

namespace PSServer3
{
	internal static class Program
	{
		/// <summary>
		/// Without arguments the program runs as the service; with "/console" it runs the same
		/// start in the console, logging there too, until Ctrl+C.
		/// </summary>
		private static int Main(string[] args)
		{
			var service = new PSServer3Service();
			if (args.Length == 0)
			{
				ServiceBase.Run(service);
				return 0;
			}
			if (args[0] != "/console")
			{
				Console.WriteLine("PSServer3 [/console]");
				return 1;
			}

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};

			PSStatic.AddLogger(new ConsoleLogger(PSObject.LOG_LEVEL_MESSAGE));
			try
			{
				service.StartServer();
			}
			catch (Exception xcp)
			{
				Console.WriteLine("{0}: {1}", xcp.GetType(), xcp.Message);
				service.StopServer();
				return 1;
			}
			Console.WriteLine("Сервер работает; Ctrl+C - остановка.");
			stop.WaitOne();
			service.StopServer();
			return 0;
		}
	}
}
