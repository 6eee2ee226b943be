/*
 * Installs report content onto a local SQL Server Reporting Services instance. Install gathers the
 * .rdl templates from a Reports folder beside the assembly, reads the MSSQL connection string from
 * PSServerConfig.xml, derives the instance name from it and resolves the ReportService2010
 * endpoint from the registry. Each step passes its results to the next through the fields, and a
 * failed required step prints a console message and ends the install. With the endpoint known, it
 * may add the built-in Users group to the root policies, creates the /Nordavo/PSSDB6 folders when
 * missing, uploads a data source and the reports, and runs the SQL batches from
 * FunctionReports.sql.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Configuration.Install;
using System.Collections;
using System.Reflection;
using ReportLib.WebReference;
using System.Net;
using System.Linq;
using ReportLib.Properties;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using Microsoft.Win32;
using PSBase;
using PSServerBase;
using PSSDB;
using System.ComponentModel;


namespace ReportLib
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find this class and call its
    /// Install and Uninstall overrides.
    /// </summary>
    [RunInstaller(true)]
    public class InstallReports : Installer
    {
        /// <summary>
        /// True once the Install scan finds a /Nordavo folder at the server root;
        /// Rep_CreateItemsSSRS uses this and folder_db to decide which folders to create.
        /// </summary>
        private bool folder_vm;
        /// <summary>
        /// True once PSSDB6 is found inside /Nordavo; it is only set while folder_vm is true.
        /// </summary>
        private bool folder_db;
        private ReportingService2010 rs;
        /// <summary>
        /// Report names, being the .rdl file names without extension, filled by Install and
        /// uploaded one by one in Rep_CreateReport.
        /// </summary>
        private List<string> def_reports;
        /// <summary>
        /// Assembly folder with a trailing backslash, e.g. C:\App\ for C:\App\ReportLib.dll;
        /// PSServerConfig.xml is read from here.
        /// </summary>
        private string path_dll;
        private string reports_has;
        /// <summary>
        /// Folder holding the .rdl files and FunctionReports.sql, kept without a trailing
        /// backslash, so callers append one.
        /// </summary>
        private string path_reports;
        private string con_string;
        /// <summary>
        /// Database-backed settings; CreateWebReference reads ReportURL from it and UpdateRepConfig
        /// writes ReportURL and ReportCredentials.
        /// </summary>
        private PSDBParamManager db_params;

        /// <summary>
        /// Kept as object because it holds either the string from the installer's port parameter or
        /// an int chosen in CreateWebReference.
        /// </summary>
        private object f_port;
        /// <summary>
        /// Full ReportService2010.asmx address built in CreateWebReference; UpdateRepConfig cuts
        /// its last segment off, so it must be set first.
        /// </summary>
        private string web_ref;

        public override void Install(IDictionary savedState)
        {
            // Read before the base installer runs; an absent or empty value lets
            // CreateWebReference choose the port.
            f_port = Context.Parameters["port"];

            base.Install(savedState);

            // Makes the assembly folder the working directory when the installer starts elsewhere,
            // so relative paths used afterwards resolve beside the DLL.
            var dir_exe = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var w_dir = Directory.GetCurrentDirectory();

            if (dir_exe != w_dir)
            {
                Directory.SetCurrentDirectory(dir_exe);
            }

            // Configuration and the default data provider must be set up before GetDatabase, which
            // supplies the parameter manager used by CreateWebReference and UpdateRepConfig.
            PSServerConfig.InitConfig();
            PSBase.PSStatic.SetDefaultDataProvider(PSServerBase.PSServerConfig.Current.Provider, null);
            db_params = PSStatic.GetDatabase(false).CreateParamManager();

            #region Загрузка отчетов по файлам шаблонов
            try
            {
                path_dll = Assembly.GetExecutingAssembly().Location;
                // Cutting after the last backslash keeps the trailing separator, so the second cut
                // below returns the same folder and Reports is appended to it, e.g.
                // C:\App\Reports.
                path_dll = path_dll.Substring(0, path_dll.LastIndexOf("\\") + 1);
                path_reports = path_dll.Substring(0, path_dll.LastIndexOf("\\") + 1) + @"Reports";

                DirectoryInfo p = new DirectoryInfo(path_reports);

                def_reports = new List<string>();

                foreach (var item in p.GetFiles())
                {
                    // The comparison is case-sensitive, so only files ending exactly in .rdl
                    // become reports.
                    if (Path.GetExtension(item.FullName).Equals(".rdl"))
                    {
                        def_reports.Add(Path.GetFileNameWithoutExtension(item.FullName));
                    }
                }

                // With no templates the install ends here, and neither SSRS items nor SQL
                // functions are created.
                if (def_reports.Count() == 0)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    string.Format(@"{0}ОШИБКА  {0}" + ex.Message + @"{0}", Environment.NewLine)
                    );
                return;
            }
            #endregion

            // Order matters: the instance name comes from the connection string, the endpoint from
            // the instance name, and UpdateRepConfig needs the web_ref set by CreateWebReference.
            if (!LoadConnectionString())
            {
                return;
            }

            var sql_name = GetNameSQL();

            // GetNameSQL returns an empty string when the Data Source part cannot be parsed.
            if (sql_name == "")
            {
                Console.WriteLine(
                        string.Format(@"{0}ОШИБКА Не удалось получить SQL экземпляр {0}", Environment.NewLine)
                        );
                return;
            }

            if (!CreateWebReference(sql_name))
            {
                return;
            }

            // A failure here is only printed, and the install goes on.
            UpdateRepConfig();

            // Reset before the scan below, so the flags reflect only what this run finds on the
            // server.
            folder_vm = false;
            folder_db = false;
            reports_has = "";

            try
            {
                rs = new ReportingService2010();
                // Service calls run as the Windows identity of the installing process.
                rs.Credentials = CredentialCache.DefaultCredentials;

                Console.WriteLine(
                    string.Format(@"{0}Обновление пользователей... {0}", Environment.NewLine)
                );
                UpdateServerUser();

                // Walks the root for /Nordavo, then its children for PSSDB6, collecting the names
                // of reports already there; each loop stops at its first match.
                foreach (CatalogItem item in rs.ListChildren("/", false))
                {
                    if (item.TypeName == "Folder" && item.Name == "Nordavo")
                    {
                        folder_vm = true;

                        foreach (CatalogItem item1 in rs.ListChildren(InstallParameters.folder_root, false))
                        {
                            if (item.TypeName == "Folder" && item1.Name == "PSSDB6")
                            {
                                folder_db = true;

                                foreach (CatalogItem item2 in rs.ListChildren(InstallParameters.folder_child1, false))
                                {
                                    if (item2.TypeName == "Report")
                                    {
                                        reports_has += item2.Name;
                                    }
                                }

                                break;
                            }
                        }
                        break;
                    }
                }
                // Folder, data source and report creation run inside this try, so an exception
                // those methods do not catch ends the install before the SQL functions.
                Rep_CreateItemsSSRS();
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    string.Format(@"{0}ОШИБКА  {0}" + ex.Message + @"{0}", Environment.NewLine)
                    );
                return;
            }

            // Reached only when the SSRS steps above did not throw.
            Rep_CreateSqlFunctions();
            
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        /// <summary>
        /// Deletes the whole /Nordavo tree, including any reports added to it after installation.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            rs = new ReportingService2010();
            rs.Credentials = CredentialCache.DefaultCredentials;

            foreach (var item in rs.ListChildren("/", false))
            {
                if (item.Name == "Nordavo")
                {
                    rs.DeleteItem("/Nordavo");
                }
            }

            base.Uninstall(savedState);
        }

        /// <summary>
        /// Takes the text after "Data Source=" up to the next ';', e.g. "srv\SQL2012;..." gives
        /// "SQL2012". A host with no backslash, e.g. "srv", and "." or "(local)"
        /// map to the default instance name.
        /// </summary>
        private string GetNameSQL()
        {
            // A string without Data Source, or with no ';' after it, makes Substring throw, and
            // the catch turns that into an empty name.
            try
            {
                var ss = con_string.Substring(con_string.IndexOf("Data Source"))
                    .Replace("Data Source=", "");
                ss = ss.Substring(0, ss.IndexOf(";")).Trim();
                // Local shorthand and a bare host name both mean the default instance.
                if (ss == "." || ss == "(local)" || !ss.Contains(@"\"))
                {
                    return "MSSQLSERVER";
                }
                ss = ss.Substring(ss.IndexOf(@"\") + 1);
                return ss;
            }
            catch
            {
                return "";
            }
        }

        public bool LoadConnectionString()
        {
            // The file is expected beside the DLL in path_dll, not in the working directory.
            if (!File.Exists(path_dll + "PSServerConfig.xml"))
            {
                Console.WriteLine(
                        string.Format(@"{0}ОШИБКА  {0} Не найден файл PSServerConfig.xml{0}", Environment.NewLine)
                        );
                return false;
            }
            try
            {
                XDocument doc = XDocument.Load(path_dll + @"PSServerConfig.xml");

                // Takes the first PSObject of type DataProviders.MSSQL.MSSQLProvider; when none
                // exists, FirstOrDefault yields null, the Element call throws and the catch
                // reports failure.
                con_string = doc.Root.Element("ProviderObject").Elements("PSObject")
                    .Where(d => d.Attribute("type").Value == "DataProviders.MSSQL.MSSQLProvider")
                    .FirstOrDefault()
                    .Element("ConnectionString").Value;
            }
            catch (Exception ex)
            {

                Console.WriteLine(
                        string.Format(@"{0}ОШИБКА LoadConnectionString {0}" + ex.Message + @"{0}", Environment.NewLine)
                        );
                return false;
            }

            Console.WriteLine(
                        string.Format(@"{0}ВЫПОЛНЕНО  Загружена строка подключения '{1}'{0}", Environment.NewLine, con_string)
                        );
            return true;
        }

        /// <summary>
        /// Создание/обновление отчетов на сервере 
        /// </summary>
        public void Rep_CreateItemsSSRS()
        {
            #region Создание папок
            // Creates only what is missing: both folders when /Nordavo is absent, otherwise just
            // PSSDB6.
            if (!folder_db || !folder_vm)
            {
                try
                {
                    if (!folder_vm)
                    {
                        rs.CreateFolder("Nordavo", "/", null);
                        rs.CreateFolder("PSSDB6", InstallParameters.folder_root, null);
                        Console.WriteLine(
                            string.Format(@"{0}ВЫПОЛНЕНО  Созданы папки Nordavo и PSSDB6{0}", Environment.NewLine)
                            );
                    }
                    if (folder_vm && !folder_db)
                    {
                        rs.CreateFolder("PSSDB6", InstallParameters.folder_root, null);
                        Console.WriteLine(
                            string.Format(@"{0}ВЫПОЛНЕНО  Создана папка PSSDB6{0}", Environment.NewLine)
                            );
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(
                        string.Format(@"{0}ОШИБКА Rep_CreateItemsSSRS {0}" + ex.Message + @"{0}", Environment.NewLine)
                        );
                    // Without the folders there is nowhere to place the data source and reports,
                    // so both are skipped.
                    return;
                }
            }
            #endregion

            // Runs only after the folders exist, since both calls place items in
            // InstallParameters.folder_child1.
            Rep_CreateDataSource();
            Rep_CreateReport();
        }

        /// <summary>
        /// Создание/обновление источника данных
        /// </summary>
        public void Rep_CreateDataSource()
        {
            try
            {
                DataSourceDefinition definition = new DataSourceDefinition();
                // Integrated retrieval makes the report server connect with the Windows
                // credentials of the user who runs a report.
                definition.CredentialRetrieval = CredentialRetrievalEnum.Integrated;
                definition.ConnectString = con_string;
                definition.Enabled = true;
                definition.EnabledSpecified = true;
                definition.Extension = "SQL";
                definition.ImpersonateUserSpecified = false;
                definition.Prompt = null;
                definition.WindowsCredentials = false;

                // The overwrite flag is true, so an existing PSSDB6 data source is replaced and a
                // reinstall updates its connection string.
                rs.CreateDataSource("PSSDB6", InstallParameters.folder_child1, true, definition, null);
                Console.WriteLine(
                    string.Format(@"{0}ВЫПОЛНЕНО  Создан источник данных PSSDB6{0}", Environment.NewLine)
                    );
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Console.WriteLine(
                    string.Format(@"{0}ОШИБКА Rep_CreateItemsSSRS {0}" + ex.Message + @"{0}", Environment.NewLine)
                    );
            }
        }

        /// <summary>
        /// Создание/обновление отчета на сервере
        /// </summary>
        public void Rep_CreateReport()
        {
            // def_reports is filled by Install; with it empty, nothing is uploaded.
            if (def_reports.Count() == 0)
                return;
            Byte[] definition = null;
            Warning[] warnings = null;

            foreach (var d_rep in def_reports)
            {
                #region Получение файла
                try
                {
                    // A file that cannot be read is reported and skipped, and the remaining
                    // reports are still processed.
                    FileStream stream = File.OpenRead(path_reports + @"\" + d_rep + ".rdl");

                    definition = new Byte[stream.Length];
                    stream.Read(definition, 0, (int)stream.Length);
                    stream.Close();
                }
                catch (IOException e)
                {
                    Console.WriteLine(
                        string.Format(@"{0}ОШИБКА Rep_CreateReport {0}" + e.Message + @"{0}", Environment.NewLine)
                        );
                    continue;
                }
                #endregion

                #region Создание отчета
                try
                {
                    // Overwrite is true, so an existing report with the same name gets the new
                    // definition.
                    rs.CreateCatalogItem("Report", d_rep, InstallParameters.folder_child1, true, definition, null, out warnings);
                    Console.WriteLine(
                        string.Format(@"{0}ВЫПОЛНЕНО  Загружен отчет {1}{0}", Environment.NewLine, d_rep)
                        );
                }
                catch (System.Web.Services.Protocols.SoapException ex)
                {
                    Console.WriteLine(
                        string.Format(@"{0}ОШИБКА Rep_CreateReport {0}" + ex.Message + @"{0}", Environment.NewLine)
                        );
                }
                #endregion
            }
        }

        public void Rep_CreateSqlFunctions()
        {
            string path = path_reports + @"\FunctionReports.sql";
            try
            {
                if (!File.Exists(path))
                {
                    Console.WriteLine(
                            string.Format(@"{0}ОШИБКА  {0} Не найден файл " + path + @"{0}", Environment.NewLine)
                            );
                    return;
                }

                FileInfo file = new FileInfo(path);

                var sql_text = file.OpenText().ReadToEnd();
                // The script is cut at each occurrence of the text GO, because GO is a client
                // batch separator that ExecuteNonQuery does not accept; pieces that are empty
                // strings are skipped.
                var sep = new string[] { "GO" };
                String[] cmdtxt = sql_text.Split(sep, StringSplitOptions.None);

                using (SqlConnection con = new SqlConnection(con_string))
                {
                    con.Open();
                    SqlCommand com = new SqlCommand();
                    com.Connection = con;
                    // Batches run in file order on one open connection; a failing batch throws out
                    // of the loop, so later batches are not run.
                    for (int i = 0; i < cmdtxt.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(cmdtxt[i]))
                        {
                            com.CommandText = cmdtxt[i];
                            com.ExecuteNonQuery();
                        }
                    }
                }

                Console.WriteLine(
                    string.Format(@"{0}ВЫПОЛНЕНО  Функции загружены{0}", Environment.NewLine)
                    );
            }
            catch (SqlException ex)
            {
                Console.WriteLine(
                        string.Format(@"{0}Rep_CreateSqlFunctions {0}" + ex.Message + @"{0}", Environment.NewLine)
                        );
            }
        }

        private bool CreateWebReference(string sql_name)
        {
            RegistryKey hklm;

            // Chooses the registry view by operating system bitness, not by the bitness of the
            // process.
            if (Environment.Is64BitOperatingSystem)
            {
                hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            #region Проверка службы
            // The RS key maps each Reporting Services instance name to an instance ID; a missing
            // key means SSRS is not installed.
            RegistryKey path_MSk = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\RS");

            if (path_MSk == null)
            {
                Console.WriteLine(
                       string.Format(@"{0}ОШИБКА  Не установлена служба SSRS{0}", Environment.NewLine)
                       );
                return false;
            }

            // Looks up the ID for the instance name taken from the connection string, e.g.
            // MSSQLSERVER.
            string value = path_MSk.GetValue(sql_name, "").ToString();

            if (value == "")
            {
                Console.WriteLine(
                        string.Format(@"{0}ОШИБКА Не найден экземпляр {2}{1}Instance Names{1}RS{1}{3}{0}",
                        Environment.NewLine, @"\", @"SOFTWARE\Microsoft\Microsoft SQL Server", sql_name)
                        );
                return false;
            }
            #endregion

            #region Проверка пути
            // The instance ID names the subkey whose Setup values describe that Reporting Services
            // installation.
            RegistryKey path_rs = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + value + @"\Setup");
            if (path_rs == null)
            {
                Console.WriteLine(
                       string.Format(@"{0}ОШИБКА  Не найден путь " + value + @"\Setup{0}", Environment.NewLine)
                       );
                return false;
            }

            // RSVirtualRootServer holds the virtual directory of the report server web service,
            // which becomes the path of the endpoint.
            string s_rs = path_rs.GetValue("RSVirtualRootServer", "").ToString();
            if (s_rs == "")
            {
                Console.WriteLine(
                    string.Format(@"{0}ОШИБКА Не найден виртуальный каталог{0}", Environment.NewLine)
                    );
                return false;
            }
            #endregion

            #region Ссылка для сервиса
            if (f_port == null || f_port.ToString() == "")
            {
                if (db_params.ReportURL == "")
                {
                    f_port = 80;
                }
                else
                {
                    f_port = new Uri(db_params.ReportURL).Port;
                }
            }

            web_ref = Settings.Default.WebReference_RS2010 =
                    string.Format("http://127.0.0.1:{0}/", f_port) +
                    s_rs + "/ReportService2010.asmx";

            Settings.Default.Save();

            Console.WriteLine(
                string.Format(@"{0}ВЫПОЛНЕНО Подключена служба{0}" + web_ref + @"{0}", Environment.NewLine)
            );
            #endregion

            return true;
        }

        private void UpdateServerUser()
        {
            bool inherit;
            bool flag = false;
            Policy user_new = null;

            // Policies on the root item, which hold the role assignments for the catalog root.
            List<Policy> polli = rs.GetPolicies("/", out inherit).ToList();

            // Any existing policy whose group name contains BUILTIN\Пользователи, the
            // Russian-language name of the built-in Users group, stops the method, so repeated
            // installs add nothing.
            if (polli.Where(x => x.GroupUserName.Contains(@"BUILTIN\Пользователи")).FirstOrDefault() != null)
            {
                return;
            }

            foreach (var item in polli)
            {
                // The first policy whose name contains Администраторы, the Russian-language
                // Administrators group name, gives its roles to the new Users policy; without such
                // a policy nothing changes.
                if (item.GroupUserName.Contains(@"Администраторы"))
                {
                    user_new = new Policy()
                    {
                        GroupUserName = @"BUILTIN\Пользователи",
                        Roles = item.Roles
                    };
                    polli.Add(user_new);
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                // The whole list, the old policies plus the new one, is written back, since
                // SetPolicies sets the item's complete policy list.
                rs.SetPolicies("/", polli.ToArray());
                Console.WriteLine(
                    string.Format(@"{0}ВЫПОЛНЕНО  Добавлена группа SSRS {1}{0}",
                    Environment.NewLine, user_new.GroupUserName)
                );
            }
        }

        private void UpdateRepConfig()
        {
            /// Параметры БД

            try
            {
                string r_url = web_ref.Substring(0, web_ref.LastIndexOf("/"));

                // An empty stored URL takes the loopback address as it is.
                if (db_params.ReportURL == "")
                {
                    db_params.ReportURL = r_url;
                }
                else
                {
                    Uri exam1 = new Uri(r_url);
                    UriBuilder exam = new UriBuilder(db_params.ReportURL);
                    exam.Path = exam1.AbsolutePath;

                    if (f_port != null && f_port.ToString() != "")
                    {
                        // A port value that is not a number throws here and is reported by the
                        // catch.
                        exam.Port = int.Parse(f_port.ToString());
                    }

                    db_params.ReportURL = exam.ToString();
                }

                if (db_params.ReportCredentials == "")
                {
                    // The default is machine name and user name, followed by an empty last field,
                    // all separated by colons.
                    db_params.ReportCredentials = Environment.MachineName + ":" + Environment.UserName + ":";
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine(
                        string.Format(@"{0}ОШИБКА UpdateRepConfig {0}" + ex.Message + @"{0}", Environment.NewLine)
                        );
                return;
            }

            Console.WriteLine(
                string.Format(@"{0}ВЫПОЛНЕНО  Параметры БД обновлены", Environment.NewLine)
            );
        }
    }

    /// <summary>
    /// Catalog paths of the product folder and its PSSDB6 subfolder; they must agree with the
    /// literal names Nordavo and PSSDB6 used in Install and Rep_CreateItemsSSRS.
    /// </summary>
    public static class InstallParameters
    {
        public static string folder_root = "/Nordavo";
        public static string folder_child1 = "/Nordavo/PSSDB6";
    }
}
