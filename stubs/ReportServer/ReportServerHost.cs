// Stands in for SQL Server Reporting Services: the catalog (ReportService2010.asmx) and execution (ReportExecution2005.asmx) SOAP calls the product makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Reporting.WinForms;

namespace ReportServer
{
    /// <summary>
    /// A report server on an HTTP prefix such as http://127.0.0.1:8090/ReportServer/: a catalog of folders, data sources
    /// and reports kept in memory, and executions of its reports. Reports are rendered with the parameters given and
    /// no data: the data sources they name (a database server elsewhere) are not queried here.
    /// </summary>
    public sealed class ReportServerHost : IDisposable
    {
        public const string CATALOG_NS = "http://schemas.microsoft.com/sqlserver/reporting/2010/03/01/ReportServer";
        public const string EXECUTION_NS = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";
        static readonly XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";

        sealed class Item
        {
            public string ID = Guid.NewGuid().ToString();
            public string Path;
            public string TypeName;
            public byte[] Definition;
            public XElement Policies;
            public string Name { get { return Path == "/" ? "" : Path.Substring(Path.LastIndexOf('/') + 1); } }
            public string Parent { get { return Path == "/" ? null : Path.Substring(0, Math.Max(1, Path.LastIndexOf('/'))); } }
        }

        sealed class Execution
        {
            public string ID = Guid.NewGuid().ToString("N");
            public Item Report;
            public List<ReportParameter> Parameters = new List<ReportParameter>();
        }

        readonly HttpListener f_listener = new HttpListener();
        readonly Dictionary<string, Item> f_items = new Dictionary<string, Item>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Execution> f_executions = new Dictionary<string, Execution>();
        readonly object f_lock = new object();
        Thread f_thread;

        /// <param name="prefix">The server's address, ending with '/'.</param>
        /// <param name="admin_group">The group that a new server's root grants the Content Manager role.</param>
        public ReportServerHost(string prefix, string admin_group = @"BUILTIN\Администраторы")
        {
            f_listener.Prefixes.Add(prefix);
            f_items["/"] = new Item
            {
                Path = "/",
                TypeName = "Folder",
                Policies = new XElement("Policies", new XElement("Policy", new XElement("GroupUserName", admin_group),
                    new XElement("Roles", new XElement("Role", new XElement("Name", "Content Manager")))))
            };
        }

        public void Start()
        {
            f_listener.Start();
            f_thread = new Thread(Listen) { IsBackground = true, Name = "ReportServer" };
            f_thread.Start();
        }

        public void Dispose()
        {
            f_listener.Close();
        }

        void Listen()
        {
            while (f_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = f_listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { }
            }
        }

        void Answer(HttpListenerContext context)
        {
            var page = context.Request.Url.AbsolutePath;
            string ns = page.EndsWith("/ReportService2010.asmx", StringComparison.OrdinalIgnoreCase) ? CATALOG_NS
                : page.EndsWith("/ReportExecution2005.asmx", StringComparison.OrdinalIgnoreCase) ? EXECUTION_NS : null;
            XElement header = null, body;
            int status = 200;
            if (ns == null)
            {
                status = 404;
                body = Fault("Not found: " + page);
            }
            else
            {
                try
                {
                    var envelope = XDocument.Load(context.Request.InputStream).Root;
                    var request = envelope.Element(SOAP + "Body").Elements().First();
                    // Callers are not authenticated and policies are never checked here, unlike
                    // the real server, which enforces the roles they grant.
                    lock (f_lock)
                        body = Call(ns, request, envelope.Element(SOAP + "Header"), out header);
                }
                catch (Exception ex)
                {
                    status = 500;
                    body = Fault(ex.Message);
                }
            }
            var response = new XDocument(new XElement(SOAP + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SOAP),
                header == null ? null : new XElement(SOAP + "Header", header), new XElement(SOAP + "Body", body)));
            var bytes = Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static XElement Fault(string message)
        {
            // Faults from the real server also carry a detail element with an error code such as
            // rsItemNotFound; here they carry only the message.
            return new XElement(SOAP + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", message));
        }

        /// <summary>
        /// Answers one call: the response element holds the results in the call's namespace, without it for the
        /// elements of the wrapped call itself.
        /// </summary>
        XElement Call(XNamespace ns, XElement request, XElement request_header, out XElement header)
        {
            header = null;
            string method = request.Name.LocalName;
            Func<string, string> arg = name => (string)request.Element(ns + name);
            var results = new List<object>();
            switch (method)
            {
                case "ListChildren":
                    {
                        var folder = Get(arg("ItemPath"), "Folder");
                        bool recursive = (bool?)request.Element(ns + "Recursive") ?? false;
                        var prefix = folder.Path == "/" ? "/" : folder.Path + "/";
                        results.Add(new XElement(ns + "CatalogItems", f_items.Values
                            .Where(i => i.Path != "/" && (recursive ? i.Path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) : string.Equals(i.Parent, folder.Path, StringComparison.OrdinalIgnoreCase)))
                            .OrderBy(i => i.Path).Select(i => ToXml(ns, i, "CatalogItem"))));
                        break;
                    }
                case "CreateFolder":
                    results.Add(ToXml(ns, Add(arg("Parent"), arg("Folder"), "Folder", false, null), "ItemInfo"));
                    break;
                case "CreateDataSource":
                    results.Add(ToXml(ns, Add(arg("Parent"), arg("DataSource"), "DataSource", (bool)request.Element(ns + "Overwrite"),
                        Encoding.UTF8.GetBytes(request.Element(ns + "Definition").ToString())), "ItemInfo"));
                    break;
                case "CreateCatalogItem":
                    {
                        // Only the root element's name is checked below; the real server validates
                        // the whole definition against the report definition schema.
                        var definition = Convert.FromBase64String(arg("Definition"));
                        // A report's definition must be a report: XML whose root is Report.
                        if (arg("ItemType") == "Report" && XDocument.Load(new MemoryStream(definition)).Root.Name.LocalName != "Report")
                            throw new InvalidOperationException("The report definition is not valid.");
                        results.Add(ToXml(ns, Add(arg("Parent"), arg("Name"), arg("ItemType"), (bool)request.Element(ns + "Overwrite"), definition), "ItemInfo"));
                        results.Add(new XElement(ns + "Warnings"));
                        break;
                    }
                case "GetPolicies":
                    {
                        var item = Get(arg("ItemPath"), null);
                        var owner = item;
                        while (owner.Policies == null)
                            owner = f_items[owner.Parent];
                        results.Add(Rename(ns, owner.Policies));
                        results.Add(new XElement(ns + "InheritParent", owner != item));
                        break;
                    }
                case "SetPolicies":
                    Get(arg("ItemPath"), null).Policies = Rename(XNamespace.None, request.Element(ns + "Policies"));
                    break;
                case "DeleteItem":
                    {
                        var item = Get(arg("ItemPath"), null);
                        if (item.Path == "/")
                            throw new InvalidOperationException("The root folder cannot be deleted.");
                        foreach (var i in f_items.Values.Where(i => i == item || i.Path.StartsWith(item.Path + "/", StringComparison.OrdinalIgnoreCase)).ToArray())
                            f_items.Remove(i.Path);
                        break;
                    }
                case "LoadReport":
                    {
                        var execution = new Execution { Report = Get(arg("Report"), "Report") };
                        // Executions are never removed here, while the real server expires them
                        // after its session timeout.
                        f_executions[execution.ID] = execution;
                        header = new XElement(ns + "ExecutionHeader", new XElement(ns + "ExecutionID", execution.ID));
                        results.Add(ToXml(ns, execution, "executionInfo"));
                        break;
                    }
                case "SetExecutionParameters":
                    {
                        var execution = GetExecution(ns, request_header);
                        execution.Parameters = request.Element(ns + "Parameters").Elements(ns + "ParameterValue")
                            .Select(i => new ReportParameter((string)i.Element(ns + "Name"), (string)i.Element(ns + "Value"))).ToList();
                        results.Add(ToXml(ns, execution, "executionInfo"));
                        break;
                    }
                case "Render":
                    {
                        var execution = GetExecution(ns, request_header);
                        var format = arg("Format");
                        var report = new LocalReport();
                        report.LoadReportDefinition(new MemoryStream(execution.Report.Definition));
                        report.SetParameters(execution.Parameters);
                        var definition = XDocument.Load(new MemoryStream(execution.Report.Definition)).Root;
                        foreach (var data_set in definition.Descendants().Where(i => i.Name.LocalName == "DataSet"))
                            report.DataSources.Add(new ReportDataSource((string)data_set.Attribute("Name"), new object[0]));
                        results.Add(new XElement(ns + "Result", Convert.ToBase64String(report.Render(format))));
                        // Every format but PDF and EXCEL gets the extension doc, and every format
                        // but PDF the MIME type text/html; the real server gives each format its
                        // own, such as application/vnd.ms-excel for EXCEL.
                        results.Add(new XElement(ns + "Extension", format == "PDF" ? "pdf" : format == "EXCEL" ? "xls" : "doc"));
                        results.Add(new XElement(ns + "MimeType", format == "PDF" ? "application/pdf" : "text/html"));
                        results.Add(new XElement(ns + "Encoding", "utf-8"));
                        results.Add(new XElement(ns + "Warnings"));
                        results.Add(new XElement(ns + "StreamIds"));
                        break;
                    }
                case "GetExecutionInfo":
                    results.Add(ToXml(ns, GetExecution(ns, request_header), "executionInfo"));
                    break;
                default:
                    throw new NotSupportedException("Unknown call " + method);
            }
            return new XElement(ns + (method + "Response"), results);
        }

        Item Get(string path, string type)
        {
            Item item;
            if (path == null || !f_items.TryGetValue(path, out item) || (type != null && item.TypeName != type))
                throw new InvalidOperationException(string.Format("The item '{0}' cannot be found.", path));
            return item;
        }

        Item Add(string parent, string name, string type, bool overwrite, byte[] definition)
        {
            var folder = Get(parent, "Folder");
            var path = (folder.Path == "/" ? "" : folder.Path) + "/" + name;
            Item item;
            if (f_items.TryGetValue(path, out item) && (!overwrite || item.TypeName != type))
                throw new InvalidOperationException(string.Format("The item '{0}' already exists.", path));
            if (item == null)
                f_items[path] = item = new Item { Path = path, TypeName = type };
            item.Definition = definition;
            return item;
        }

        Execution GetExecution(XNamespace ns, XElement request_header)
        {
            Execution execution;
            var id = request_header == null ? null : (string)request_header.Descendants(ns + "ExecutionID").FirstOrDefault();
            if (id == null || !f_executions.TryGetValue(id, out execution))
                throw new InvalidOperationException("The report execution has expired or cannot be found.");
            return execution;
        }

        static XElement ToXml(XNamespace ns, Item item, string name)
        {
            return new XElement(ns + name, new XElement(ns + "ID", item.ID), new XElement(ns + "Name", item.Name),
                new XElement(ns + "Path", item.Path), new XElement(ns + "TypeName", item.TypeName));
        }

        static XElement ToXml(XNamespace ns, Execution execution, string name)
        {
            // NumPages is always 1 and there is never a document map, whatever the report renders
            // to.
            return new XElement(ns + name, new XElement(ns + "ExecutionID", execution.ID), new XElement(ns + "ReportPath", execution.Report.Path),
                new XElement(ns + "HasDocumentMap", false), new XElement(ns + "NumPages", 1));
        }

        /// <summary>
        /// A copy of the element with every element put in the namespace.
        /// </summary>
        static XElement Rename(XNamespace ns, XElement element)
        {
            return new XElement(ns + element.Name.LocalName, element.Elements().Any()
                ? (object)element.Elements().Select(i => Rename(ns, i)) : element.Value);
        }
    }
}
