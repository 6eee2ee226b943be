/*
 * Runs a machine and software diagnostic, either through a modal DiagnosticsForm or, with the
 * "/console" argument, as a console sequence. In console mode StartMaskSystem calls the
 * DiagnosticUtils checks in a fixed order and passes each ResultDiagnostic to WriteResult.
 * WriteResult prints it and also appends it to the shared static builder f_strbuild. Later
 * branches read VMTypeInstall, SrvConfActivate and DBConnectAccess, and the code reads each of
 * them only after TypeInstall, LoadServerConfig and TestConnection have been called. The
 * accumulated text is saved to ITContext/DgnResult.txt. A ResultForm is then shown, and Explorer
 * may be opened on ITContextFile.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;

namespace VMDiagnostics
{
    internal class Program
    {
        /// <summary>
        /// Created lazily by the first WriteResult call. It collects the separator, heading and
        /// status text of every result, and this text becomes the content of DgnResult.txt.
        /// </summary>
        private static StringBuilder f_strbuild;
        /// <summary>
        /// Separator printed before a result whose Error is null. f_error below is used when an
        /// Error is present.
        /// </summary>
        private const string f_access = "= = = = = = = = = = = = = = = = =";
        private const string f_error = "! ! ! ! ! ! ! ! ! ! ! ! ! ! ! ! !";

        /// <summary>
        /// nCmdShow values for ShowWindow, where 0 hides the window.
        /// </summary>
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [STAThread]
        private static void Main(string[] args)
        {
            // With no arguments the window dialog runs. With "/console" as the first argument the
            // console sequence runs. Any other first argument matches neither branch, so Main
            // returns without doing anything.
            if (args.Count() == 0)
            {
                // Hides the console window so that only the modal form is visible while it is
                // open.
                ShowWindow(GetConsoleWindow(), SW_HIDE);
                DiagnosticsForm f = new DiagnosticsForm();
                f.ShowDialog();
            }
            else if (args[0] == "/console")
            {
                StartMaskSystem();
            }
        }

        /// <summary>
        /// Prints one result and mirrors most of it into f_strbuild: a separator chosen by Error,
        /// the "ElementName: TestName" heading, and a "+" status built from Information or a "-"
        /// status built from Error.
        /// </summary>
        private static void WriteResult(DiagnosticUtils.ResultDiagnostic rd)
        {
            if (f_strbuild == null)
            {
                f_strbuild = new StringBuilder();
            }
            if (rd.Error != null)
            {
                Console.WriteLine(f_error);
                f_strbuild.AppendLine(f_error);
            }
            else
            {
                Console.WriteLine(f_access);
                f_strbuild.AppendLine(f_access);
            }
            try
            {
                string str = rd.ElementName + ": " + rd.TestName;
                Console.WriteLine(str);
                f_strbuild.AppendLine(str);
                if (rd.Error == null)
                {
                    if (rd.Information != null)
                    {
                        // In the format, {1} is the newline. Information "OK" therefore becomes "+
                        // Статус: ", newline, "OK", newline, and AppendLine adds one more newline.
                        str = string.Format("+ Статус: {1}{0}{1}", rd.Information, Environment.NewLine);
                        Console.WriteLine(str);
                        f_strbuild.AppendLine(str);
                    }
                }
                else
                {
                    // Error and Information are joined with CRLF. A null Information concatenates
                    // as an empty string, so only Error and a trailing line break remain.
                    str = string.Format("- Статус: {1}{0}{1}", rd.Error + "\r\n" + rd.Information, Environment.NewLine);
                    Console.WriteLine(str);
                    f_strbuild.AppendLine(str);
                }
                // Recommendations go to the console only and never into f_strbuild, so they do not
                // appear in the saved report.
                if (rd.Recomendation != null)
                {
                    str = string.Format("Рекомендации: {0}{1}", rd.Recomendation, Environment.NewLine);
                    Console.WriteLine(str);
                }
                else
                    Console.WriteLine();
            }
            catch (Exception e)
            {
                // A failure while writing is reported on the console only, after the separator has
                // already been printed and appended.
                Console.WriteLine("Ошибка записи{0}{1}{0}", Environment.NewLine, e.Message);
            }
        }

        private static void StartMaskSystem()
        {
            // Диагностика ПО оборудования

            WriteResult(DiagnosticUtils.DiagnosticHardware.OperationSystem());
            WriteResult(DiagnosticUtils.DiagnosticHardware.Processor());
            WriteResult(DiagnosticUtils.DiagnosticHardware.RAM());
            WriteResult(DiagnosticUtils.DiagnosticHardware.HardDisks());
            WriteResult(DiagnosticUtils.DiagnosticHardware.IPAdresses());

            WriteResult(DiagnosticUtils.DiagnosticVM.TypeInstall());
            WriteResult(DiagnosticUtils.DiagnosticVM.VersionVM());

            DiagnosticUtils.Utility.ITContextDirCheck();

            //=== Приложение ===

            Console.WriteLine("Сбор информации{0}", Environment.NewLine);

            // Office and codec checks run for Server and WorkPlace installs. SQL and SSRS checks
            // run for SuperServer and Server installs, so a Server install gets both groups.
            if (DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.Server || DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.WorkPlace)
            {
                WriteResult(DiagnosticUtils.DiagnosticApp.OpenOfficeInstall());
                WriteResult(DiagnosticUtils.DiagnosticApp.CodecsInstall());
            }

            if (DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.SuperServer
                || DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.Server)
            {
                WriteResult(DiagnosticUtils.DiagnosticApp.MSSQLInstall());
                WriteResult(DiagnosticUtils.DiagnosticApp.MSSQLRun());

                WriteResult(DiagnosticUtils.DiagnosticApp.SSRSInstall());
                WriteResult(DiagnosticUtils.DiagnosticApp.SSRSRun());

                DiagnosticUtils.Configurator.LoadServerConfig();
                // The steps that depend on the server configuration run only when LoadServerConfig
                // left SrvConfActivate true. Otherwise the else branch reports SrvError.
                if (DiagnosticUtils.Configurator.SrvConfActivate)
                {
                    WriteResult(DiagnosticUtils.DiagnosticApp.VMRun());

                    WriteResult(DiagnosticUtils.DiagnosticApp.TestConnection());

                    // Database version and size run only when the DBConnectAccess flag is set. The
                    // same guard is repeated for the violation, cash and video-channel checks
                    // below.
                    if (DiagnosticUtils.DiagnosticApp.DBConnectAccess)
                    {
                        WriteResult(DiagnosticUtils.DiagnosticVM.VersionDB());
                        WriteResult(DiagnosticUtils.DiagnosticApp.DBSize());
                    }

                    WriteResult(DiagnosticUtils.DiagnosticVM.LicInformation());

                    string Tmp = "";
                    // Any mode string containing "System" is reported as correction disabled. Any
                    // other mode is printed as it is.
                    if (DiagnosticUtils.Configurator.SrvTimeCorMode.Contains("System"))
                    {
                        Tmp += string.Format("Параметры синхронизации времени:{0}Режим коррекции времени: отключен{0}", Environment.NewLine);
                    }
                    else
                    {
                        Tmp += string.Format("Параметры синхронизации времени:{0}Режим коррекции времени: {1}{0}",
                            Environment.NewLine,
                            DiagnosticUtils.Configurator.SrvTimeCorMode);
                    }
                    Tmp += string.Format("Период проверки, мс: {1}{0}", Environment.NewLine, DiagnosticUtils.Configurator.SrvTimeCorMin);
                    // The format uses only {1}, so this last line has no trailing newline. The "+
                    // Статус" format in WriteResult adds one.
                    Tmp += string.Format("Допуск отклонения, мс: {1}", Environment.NewLine, DiagnosticUtils.Configurator.SrvTimeAccuracy);

                    // The time settings are wrapped in a ResultDiagnostic built on the spot, so
                    // they are printed and saved like any probe result.
                    WriteResult(new DiagnosticUtils.ResultDiagnostic("ServerConfigurator", "Получение конфигурации серверной компоненты ПО\"ВидеоМаркет\"") { Information = Tmp });

                    if (DiagnosticUtils.DiagnosticApp.DBConnectAccess)
                    {
                        WriteResult(DiagnosticUtils.DiagnosticVM.ViolationActive());
                    }

                    if (DiagnosticUtils.DiagnosticApp.DBConnectAccess)
                    {
                        WriteResult(DiagnosticUtils.DiagnosticVM.CashInSystem());
                    }

                    WriteResult(DiagnosticUtils.DiagnosticVM.IPCashMap());
                    if (DiagnosticUtils.DiagnosticApp.DBConnectAccess)
                    {
                        WriteResult(DiagnosticUtils.DiagnosticTests.VideoChInformation());

                        // Video channel analysis runs only for Server installs, even though
                        // SuperServer also reaches this block.
                        if (DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.Server)
                        {
                            Console.WriteLine("Анализ видео каналов...");
                            WriteResult(DiagnosticUtils.DiagnosticTests.VideoTest());
                        }
                    }
                }
                else
                {
                    WriteResult(new DiagnosticUtils.ResultDiagnostic("ServerConfigurator", "Получение конфигурации серверной компоненты ПО\"ВидеоМаркет\"") { Error = DiagnosticUtils.Configurator.SrvError });
                }
            }

            if (DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.Server || DiagnosticUtils.DiagnosticVM.VMTypeInstall == DiagnosticUtils.VMType.WorkPlace)
            {
                // диагностирование рабочего места

                DiagnosticUtils.Configurator.LoadClientConfig();
                // When LoadClientConfig left ClientConfActivate true, the server host, the
                // MaxHighCam value and the video source are reported. Otherwise ClientError is
                // reported.
                if (DiagnosticUtils.Configurator.ClientConfActivate)
                {
                    string Res = string.Format(
                        "IP-адрес серверной компоненты ПО \"ВидеоМаркет\": {1}{0}" +
                        "{0}" +
                        "Максимальное число видеокамер в раскладке, когда видео выводится в максимальном разрешении (MaxHighCam): {2}{0}" +
                        "{0}"
                        , Environment.NewLine, DiagnosticUtils.Configurator.ClientSrvHost, DiagnosticUtils.Configurator.ClientMaxCamHigh
                        );
                    // ClientMediaProxy picks which of the two fixed video-source texts is
                    // appended.
                    if (DiagnosticUtils.Configurator.ClientMediaProxy)
                    {
                        Res = Res + "Источник видео (MediaProxy): ВидеоМаркет Сервер";
                    }
                    else
                    {
                        Res = Res + "Источник видео (MediaProxy): Сервер Видеосистемы";
                    }
                    WriteResult(new DiagnosticUtils.ResultDiagnostic("ClientConfigurator", "Получение конфигурации клиентского приложения ПО \"ВидеоМаркет\"") { Information = Res });

                }
                else
                {
                    WriteResult(new DiagnosticUtils.ResultDiagnostic("ClientConfigurator", "Получение конфигурации клиентского приложения ПО \"ВидеоМаркет\"") { Error = DiagnosticUtils.Configurator.ClientError });
                }

                WriteResult(DiagnosticUtils.DiagnosticVM.ReportConfig());
            }

            // Passing false overwrites any earlier DgnResult.txt. The file is placed in the
            // ITContext folder under the directory returned by GetPath.
            using (StreamWriter sw = new StreamWriter(Path.Combine(DiagnosticUtils.Utility.GetPath(), @"ITContext/DgnResult.txt"), false))
            {
                sw.Write(f_strbuild.ToString());
            }

            Console.WriteLine("Просмотр журнала событий...");
            // The event-log and save-configuration results are appended to f_strbuild only after
            // the file was written. They therefore reach the console but not DgnResult.txt.
            WriteResult(DiagnosticUtils.DiagnosticVM.LogEventError());
            WriteResult(DiagnosticUtils.DiagnosticVM.SaveConfiguration());

            // Blocks until the result window is closed, and only then is Explorer considered.
            ResultForm rf = new ResultForm();
            rf.ShowDialog();

            // When ITContextFile exists, Explorer is started with "/select," so the file opens
            // highlighted in its folder.
            if (File.Exists(DiagnosticUtils.DiagnosticVM.ITContextFile))
            {
                Process.Start(new ProcessStartInfo("explorer.exe", @" /select, " + DiagnosticUtils.DiagnosticVM.ITContextFile));
            }
        }
    }
}
