using System;
using System.IO;
using System.Linq;
using Microsoft.Reporting.WinForms;

using PSBase;
using PS3Intrf;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the jobs that every day at Time render a report over the day before and save it in
	/// PathSave. The report definition (RDLC) is a resource of an assembly file; a subclass names
	/// the file it is saved as and fills the report's parameters and data.
	/// </summary>
	public abstract class PSLastDayReportJob : PSJob
	{
		private readonly string f_assembly_file;
		private readonly string f_resource;
		private readonly bool f_excel;

		/// <param name="assembly_file">the assembly file holding the definition</param>
		/// <param name="resource">the definition's full manifest resource name</param>
		/// <param name="excel">true - the report is rendered for Excel (.xls), false - for Word (.doc)</param>
		protected PSLastDayReportJob(string name, string assembly_file, string resource, bool excel)
			: base(name, new PSAlarmSheduler(), PSJobFlags.None)
		{
			f_assembly_file = assembly_file;
			f_resource = resource;
			f_excel = excel;
		}

		[PSObjectConfigField(true)]
		public TimeSpan Time
		{
			get { return ((PSAlarmSheduler)Sheduler).Time; }
			set { ((PSAlarmSheduler)Sheduler).Time = value; }
		}

		/// <summary>
		/// The folder the reports are saved in; it is created when missing.
		/// </summary>
		[PSObjectConfigField(true)]
		public string PathSave { get; set; }

		/// <summary>
		/// date is the start of the current day: the report is over the day that ended then.
		/// </summary>
		public override void Run()
		{
			DateTime date = DateTime.Now.Date;
			var report = new LocalReport();
			report.LoadEmbedded(f_assembly_file, f_resource);
			InitReport(report, date);
			byte[] data = report.Render(f_excel ? "EXCEL" : "WORD");

			// A date written with the culture's separators may hold characters a file name can't.
			var invalid = Path.GetInvalidFileNameChars();
			string name = new string(GenerateFileNameWithoutExtension(date).Select(i => invalid.Contains(i) ? '.' : i).ToArray());
			Directory.CreateDirectory(PathSave);
			string file = Path.Combine(PathSave, name + (f_excel ? ".xls" : ".doc"));
			File.WriteAllBytes(file, data);
			Log("Отчёт сохранён в {0}.", file);
		}

		protected abstract string GenerateFileNameWithoutExtension(DateTime date);

		protected abstract void InitReport(LocalReport report, DateTime date);
	}
}
