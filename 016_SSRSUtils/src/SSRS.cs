/*
 * Talks to a report server through two SOAP endpoints: the management service checks connectivity
 * and whether a report exists, and the execution service renders a report to a file. Initialize
 * must succeed first, because it stores the URL and credentials, probes the server and sets
 * IsInitialize. RenderReport then calls CheckReport, loads the report, sets its parameters,
 * renders it and writes the bytes under a name built from the start and end parameters. Failures
 * come back as a false return, with the exception message in LastError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SSRSUtils.WebReference;
using System.IO;
using Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution;
using ParameterValue = Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.ParameterValue;

namespace SSRSUtils
{
    public class SSRS
    {
        public bool IsInitialize { get; private set; }

        ReportingService2010 ssrs;
        /// <summary>
        /// Holds the message of the last failure. Initialize and CheckReport clear it on their
        /// success paths.
        /// </summary>
        string f_error;
        string f_url;
        public string LastError
        {
            get
            {
                return f_error;
            }
        }

        System.Net.NetworkCredential f_credential;

        public string ReportExecuteURL
        {
            get
            {
                // Keeps everything up to and including the last '/' of the management URL and
                // appends the execution endpoint name, so .../ReportServer/ReportService2010.asmx
                // becomes .../ReportServer/ReportExecution2005.asmx. It needs Initialize to have
                // created ssrs.
                return ssrs.Url.Remove(ssrs.Url.LastIndexOf('/')+1) + "ReportExecution2005.asmx";
            }
        }

        public SSRS()
        {

        }

        /// <summary>
        /// Настраивает WebAPI ReportServer. При неудачной настройке поясняет ошибку через LastError
        /// </summary>
        /// <returns>True - Если настройка прошла успешно. Иначе False</returns>
        public bool Initialize(string url, System.Net.NetworkCredential credential)
        {
            try
            {
                f_url = url;
                // Explicit credentials are used only when the domain, user and password are all
                // non-empty. Otherwise the process's default network credentials are used, which
                // is the same rule ReportsConfigurator applies.
                if(credential != null && !String.IsNullOrEmpty(credential.Domain) && !String.IsNullOrEmpty(credential.UserName) && !String.IsNullOrEmpty(credential.Password))
                {
                    f_credential = credential;
                } else {
                    f_credential = System.Net.CredentialCache.DefaultNetworkCredentials;
                }

                ssrs = new ReportingService2010();
                ssrs.Url = System.IO.Path.Combine(url, "ReportService2010.asmx");
                ssrs.Credentials = f_credential;

                // A cheap call that makes the server check the URL and credentials now. Any
                // failure lands in the catch and leaves IsInitialize unchanged.
                ssrs.ListChildren("/", false);
            }
            catch (Exception ex)
            {
                f_error = ex.Message;
                return false;
            }

            IsInitialize = true;
            f_error = "";
            return true;
        }

        /// <summary>
        /// Проверка наличия файла отчета на сервере
        /// </summary>
        public bool CheckReport(String report_path)
        {
            // Retries Initialize with the URL and credentials from the previous call, so a server
            // that failed earlier can still be reached later.
            if (!IsInitialize) {  if (!Initialize(f_url, f_credential))
                { 
                    return false; 
                }
            }

            f_error = "";
            try
            {
                // Searches the report's folder (the path up to its last '/'; the root for "/Rep"),
                // one level deep, by exact name (the text after the last '/').
                int slash = report_path.LastIndexOf('/');
                var res = ssrs.ListChildren(slash > 0 ? report_path.Remove(slash) : "/", false).FirstOrDefault(i => i.Name == report_path.Substring(slash + 1)); ;

                // The result is null when no item in that folder has exactly the requested name.
                // The message names only the file part.
                if (res == null)
                {
                    f_error = String.Format("Не найден файл '{0}'", report_path.Substring(slash + 1));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                f_error = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Генерирует файл отчета на диск
        /// </summary>
        /// <param name="file">Полный путь к файлу созданного отчета</param>
        public bool RenderReport(SSRSReport report, string render_dir, out string file)
        {
            file = null;

            if (!IsInitialize)
            {
                f_error = "Сервер отчетов не инициализирован";
                return false;
            }
            if (!CheckReport(report.Path))
            {
                return false;
            }

            Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.Warning[] warnings = null;
            string streamID = string.Empty;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            try
            {
                var rs = new Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution.ReportExecutionService();

                rs.Credentials = this.f_credential;
                rs.Url = ReportExecuteURL;

                byte[] data = null;

                String path = report.Path;
                // The format is the enum name in upper case, so ReportExtension.PDF is sent as
                // PDF.
                String format = report.RepExtension.ToString().ToUpper();
                String showMode = null;
                String deviceInfo = @"<DeviceInfo><Toolbar>False</Toolbar></DeviceInfo>";
                string[] streamIDs = null;

                // Parameters
                int argParamsCount = report.ReportParameters.Count();
                ParameterValue[] reportParamsWithValues = new ParameterValue[argParamsCount];
                if (argParamsCount > 0)
                {
                    for (int i = 0; i < argParamsCount; i++)
                    {
                        // Parameters are sent in list order, each labelled with its index. A null
                        // Value throws here, and the catch turns that into a false return.
                        reportParamsWithValues[i] =
                                          new ParameterValue()
                                          {
                                              Label = i.ToString(),
                                              Name = report.ReportParameters[i].Name,
                                              Value = report.ReportParameters[i].Value.ToString()
                                          };
                    }
                }

                ExecutionInfo executionInfo = new ExecutionInfo();
                ExecutionHeader executionHeader = new ExecutionHeader();

                rs.ExecutionHeaderValue = executionHeader;
                // LoadReport must come first, because it fills the execution header with the
                // session ID that SetExecutionParameters and Render then use on the same service
                // object.
                rs.LoadReport(path, showMode);

                // The current culture name is passed so the server interprets values such as dates
                // in that culture.
                rs.SetExecutionParameters(reportParamsWithValues, System.Globalization.CultureInfo.CurrentCulture.ToString());
                string executionID = rs.ExecutionHeaderValue.ExecutionID;

                // Render
                data = rs.Render(format, deviceInfo, out extension, out mimeType, out encoding, out warnings, out streamIDs);
                executionInfo = rs.GetExecutionInfo();

                // The file name is built after rendering. If start or end is missing or cannot be
                // parsed, the exception surfaces here and no file is written.
                string save_path = GetSaveFileName(report, render_dir);
                System.IO.File.WriteAllBytes(save_path, data);
                file = save_path;
            }
            catch (Exception ex)
            {
                f_error = ex.Message;
                return false;
            }

            return true;
        }

        private string GetSaveFileName(SSRSReport rep, String dir)
        {
            string daterange;
            string format = "dd.MM.yyyy";
            // A missing parameter comes back as an empty string, so DateTime.Parse throws
            // FormatException. Both dates are parsed in the current culture.
            DateTime start = DateTime.Parse(rep.GetParameter("start").ToString());
            DateTime end = DateTime.Parse(rep.GetParameter("end").ToString());

            // Dates more than one day apart give Name[start - end]. Exactly one day apart, such as
            // midnight to the next midnight, still gives the single form Name[start].
            if ((end - start).TotalDays > 1)
            {
                daterange = String.Format("[{0} - {1}]", start.ToString(format), end.ToString(format));
            }
            else
            {
                daterange = String.Format("[{0}]", start.ToString(format));
            }

            String save_dir = dir;
            String filename = String.Format("{0}{1}{2}", rep.Name, daterange, rep.StrExtension);

            // A null or empty directory falls back to the user's Personal (My Documents) folder.
            if (String.IsNullOrEmpty(dir)) {
                save_dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            return Path.Combine(save_dir, filename);
        }
    }
}
