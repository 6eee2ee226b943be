using System;
using System.IO;
using System.ServiceProcess;

using PSBase;
using PSServerBase;

namespace PSServer3
{
	/// <summary>
	/// The Windows service "PSServer3" (installed by PServerInstaller). Start: the config
	/// (PSServerConfig.xml next to the program), the log, the default data provider and the check of
	/// the database, then the filter graph of the config is joined and started. Stop goes the other
	/// way.
	/// </summary>
	public class PSServer3Service : ServiceBase
	{
		public const string SERVICE_NAME = "PSServer3";
		public const string LOG_FILE = "PSServer3.log";

		private PSFilterGraph f_graph;
		private PSJobDispatcher f_jobs;

		public PSServer3Service()
		{
			ServiceName = SERVICE_NAME;
			CanStop = true;
		}

		protected override void OnStart(string[] args)
		{
			StartServer();
		}

		protected override void OnStop()
		{
			StopServer();
		}

		public void StartServer()
		{
			// A service starts in the system folder; the config, the log and the plug-ins of the
			// graph are found next to the program.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

			PSServerConfig.InitConfig();
			PSStatic.AddLogger(new TextLogger(LOG_FILE, PSObject.LOG_LEVEL_MESSAGE));
			PSStatic.Logger.Log(SERVICE_NAME, "Запуск сервера.", PSObject.LOG_LEVEL_MESSAGE);

			PSStatic.SetDefaultDataProvider(PSServerConfig.Current.Provider, null);
			PSStatic.CheckDatabase();

			// Users: with new standard users the DB gets them all; the roles and the system user always.
			if (PSServerStatic.LoadUsers())
				PSLoginService.UpdateDBUsers();
			PSLoginService.UpdateDBRoles();
			PSLoginService.UpdateSystemUser(PSStatic.GetDatabase(false));
			PSServiceHosts.Open(PSServerConfig.Current.ServerHost, PSServerConfig.Current.ServerPort);

			f_graph = PSServerConfig.Current.Graph;
			if (f_graph == null)
				throw new PSException(string.Format("В {0} не задан граф фильтров (Graph).", PSServerConfig.Current.ConfigFile));
			f_graph.LoadGraph();
			f_graph.Start();

			// The jobs: the HTTP API and those of the job_config table.
			f_jobs = new PSJobDispatcher();
			f_jobs.Add(new PSHttpHostJob());
			f_jobs.LoadJobs(PSStatic.GetDatabase(false));
			f_jobs.Start();
			PSStatic.Logger.Log(SERVICE_NAME, "Сервер запущен.", PSObject.LOG_LEVEL_MESSAGE);
		}

		public void StopServer()
		{
			PSServiceHosts.Close();
			if (f_jobs != null)
			{
				f_jobs.Stop();
				f_jobs = null;
			}
			if (f_graph != null)
			{
				f_graph.Stop();
				f_graph = null;
			}
			PSStatic.Logger.Log(SERVICE_NAME, "Сервер остановлен.", PSObject.LOG_LEVEL_MESSAGE);
			PSStatic.Finish();
		}
	}
}
