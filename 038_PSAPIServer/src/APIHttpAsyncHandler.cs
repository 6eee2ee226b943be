/*
 * Answers API requests by taking the first segment of the URL path as the query name and building
 * an XML result element from the database, the machine or a new XmlResponses. Execute moves the
 * work to a pool task; CreateAction picks the query, adds its child elements and wraps the element
 * in an XmlResponseAction, which the host runs to write the body. An exception while building a
 * known query replaces the element's content with the message and sets error="true", but the
 * status stays 200; only an unknown name gives 404. Ticket queries find the ticket by its Guid,
 * and setting a state writes the new number back through the ticket.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.VisualBasic.Devices;
using PSSDB;
using SELRABEX;

namespace PSAPIServer
{
  /// <summary>
  /// Обработчик запросов API. Первая часть пути - имя запроса (ping, info, dbsize, cashes,
  /// videostatus, cashstatus, bolidstatus, objinfo, alarmflag, api_test, get_ticket_state/{id},
  /// set_ticket_state?id=&amp;state=). Ответ - &lt;result query="имя"&gt; с данными; при ошибке
  /// атрибут error="true" и текст ошибки. На неизвестный запрос - тот же ответ с кодом 404.
  /// </summary>
  public class APIHttpAsyncHandler : IHttpAsyncHandler
  {
    /// <summary>
    /// Database used by every request; it is set once in the constructor and never replaced.
    /// </summary>
    private SELRABEXDatabase f_db;

    public APIHttpAsyncHandler(SELRABEXDatabase db)
    {
      f_db = db;
    }

    public Task<IHttpResponseAction> Execute(IHttpRequestContext state)
    {
      // CreateAction runs synchronously, database queries included, so Task.Run keeps that work
      // off the caller's thread; the task's result is the action the host then executes.
      return Task.Run(() => CreateAction(state.Request));
    }

    private IHttpResponseAction CreateAction(HttpListenerRequest request)
    {
      // Example: "/get_ticket_state/abc/" trims to "get_ticket_state/abc" and splits into
      // ["get_ticket_state", "abc"]. A bare "/" gives [""], so path[0] always exists and an empty
      // name falls to the 404 branch. The query string is not part of AbsolutePath.
      string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
      string query = path[0];
      // The query attribute echoes the requested name, unknown names included.
      XElement result = new XElement("result", new XAttribute("query", query));
      // XmlResponses хранит менеджер параметров между вызовами, поэтому свой на каждый запрос.
      XmlResponses responses = new XmlResponses(f_db);
      try
      {
        switch (query)
        {
          // These two add nothing, so their answer is an empty result element that only shows the
          // server responds.
          case "ping":
          case "api_test":
            break;
          case "info":
            result.Add(CreateInfo());
            break;
          case "dbsize":
            result.Add(new XElement("db_size", GetDBSizeMB()));
            break;
          case "cashes":
            result.Add(CreateCashes());
            break;
          case "videostatus":
            result.Add(responses.CreateVideoStatusResponse());
            break;
          case "cashstatus":
            result.Add(responses.CreateCashStatusResponse());
            break;
          case "bolidstatus":
            result.Add(responses.CreateBolidStatusResponse());
            break;
          case "objinfo":
            result.Add(responses.CreateObjInfoResponse());
            break;
          case "alarmflag":
            result.Add(responses.CreateAlarmFlagServer());
            break;
          case "get_ticket_state":
            // The id comes from the second path segment when there is one, otherwise from ?id=; a
            // missing id fails Guid.TryParse in FindTicket and becomes an error answer.
            result.Add(GetTicketState(path.Length > 1 ? path[1] : request.QueryString["id"]));
            break;
          case "set_ticket_state":
            result.Add(SetTicketState(request.QueryString["id"], request.QueryString["state"]));
            break;
          default:
            // Only this branch returns early with 404; every other branch, failed ones included,
            // reaches the 200 reply below.
            return new XmlResponseAction(HttpStatusCode.NotFound, SetError(result, "Неизвестный запрос"));
        }
      }
      catch (Exception e)
      {
        // SetError drops any children already added, so a half-built answer never goes out
        // together with the error flag.
        SetError(result, e.Message);
      }
      return new XmlResponseAction(HttpStatusCode.OK, result);
    }

    /// <summary>
    /// Removes child nodes, sets error="true" and makes the message the only text, keeping the
    /// query attribute; it returns the same element so it can go straight into a response.
    /// </summary>
    private static XElement SetError(XElement result, string message)
    {
      result.RemoveNodes();
      result.SetAttributeValue("error", true);
      result.SetValue(message);
      return result;
    }

    #region Запросы

    /// <summary>
    /// Сведения о сервере: память "всего:занято" и диски "имя:всего:свободно" в МБ.
    /// </summary>
    private XElement[] CreateInfo()
    {
      const long MB = 1024 * 1024;
      var computer = new ComputerInfo();
      // Memory sizes are byte counts divided by MB before the cast, which truncates: 17179869184
      // bytes gives 16384. The ram element is "total:used", used being total minus available, so
      // 16384 total and 4096 free give "16384:12288".
      long ram_total = (long)(computer.TotalPhysicalMemory / MB);
      long ram_free = (long)(computer.AvailablePhysicalMemory / MB);
      // The entry assembly is null when the code is started from unmanaged code, so the executing
      // assembly's version is reported then.
      var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

      // Addresses list only IPv4 unicast addresses of interfaces that are up and not loopback.
      // Disks list fixed, ready drives, the name stripped of trailing backslash and colon, so
      // "C:\" becomes "C".
      return new[]
      {
        new XElement("os", Environment.OSVersion.VersionString),
        new XElement("processors", new XElement("processor", string.Format("{0} ({1})",
          Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "CPU", Environment.ProcessorCount))),
        new XElement("ram", string.Format("{0}:{1}", ram_total, ram_total - ram_free)),
        new XElement("addresses", NetworkInterface.GetAllNetworkInterfaces()
          .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
          .SelectMany(i => i.GetIPProperties().UnicastAddresses)
          .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
          .Select(a => new XElement("address", a.Address))),
        new XElement("disks", DriveInfo.GetDrives()
          .Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
          .Select(d => new XElement("disk", string.Format("{0}:{1}:{2}", d.Name.TrimEnd('\\', ':'), d.TotalSize / MB, d.AvailableFreeSpace / MB)))),
        new XElement("vm_params",
          new XElement("version", assembly.GetName().Version),
          new XElement("db_size", GetDBSizeMB()))
      };
    }

    private long GetDBSizeMB()
    {
      bool is_mssql;
      // The connection is only used to learn the provider's type and is disposed at once; a
      // SqlConnection means SQL Server, anything else is treated as PostgreSQL.
      using (DbConnection connection = f_db.Provider.GetConnection())
        is_mssql = connection is SqlConnection;
      // sys.database_files counts size in 8 KB pages, so pages * 8 / 1024 gives MB: 12800 pages
      // give 100. The bigint cast keeps the sum from overflowing int. pg_database_size returns
      // bytes, divided by 1048576.
      string sql = is_mssql
        ? "SELECT SUM(CAST(size AS bigint)) * 8 / 1024 FROM sys.database_files"
        : "SELECT pg_database_size(current_database()) / 1048576";
      using (DbDataReader reader = f_db.Provider.Select(sql))
      {
        // Each query returns one row; the value is read from its first column and converted to
        // long.
        reader.Read();
        return Convert.ToInt64(reader.GetValue(0));
      }
    }

    private XElement CreateCashes()
    {
      // ToArray runs the query before the XML is built. Null names and IPs become empty
      // attributes, since XAttribute refuses a null value.
      return new XElement("cashes", f_db.Cashes.SelectWithAutoSort().ToArray()
        .Select(c => new XElement("cash",
          new XAttribute("id", c.Code),
          new XAttribute("name", c.Name ?? ""),
          new XAttribute("ip", c.IP ?? ""))));
    }

    private PSDBTicket FindTicket(string id)
    {
      Guid ticket_id;
      // Both failures throw a plain Exception whose message becomes the error text of the answer.
      if (!Guid.TryParse(id, out ticket_id))
        throw new Exception("Неверный идентификатор заявки");
      PSDBTicket ticket = f_db.Tickets.Select(i => i.ID == ticket_id).FirstOrDefault();
      if (ticket == null)
        throw new Exception("Заявка не найдена");
      return ticket;
    }

    private XElement[] GetTicketState(string id)
    {
      PSDBTicket ticket = FindTicket(id);
      // The answer gives the ticket's external ID, not the Guid used to find it, and the state as
      // its description text.
      return new[]
      {
        new XElement("id", ticket.ExternalID),
        new XElement("name", ticket.Name),
        new XElement("state", EnumUtils.GetDescription(ticket.StateType))
      };
    }

    /// <summary>
    /// Состояние задаётся именем TicketState без учёта регистра (sendconfirm, inwork, completed, Closed).
    /// </summary>
    private XElement SetTicketState(string id, string state)
    {
      TicketState ticket_state;
      // Enum.TryParse also accepts numbers and comma lists, so IsDefined rejects input such as
      // "99" that parses but names no member; "INWORK" passes because case is ignored.
      if (state == null || !Enum.TryParse(state, true, out ticket_state) || !Enum.IsDefined(typeof(TicketState), ticket_state))
        throw new Exception("Неверное состояние заявки");
      PSDBTicket ticket = FindTicket(id);
      // The number is stored on the ticket and written with Update before SaveTicketChange; the
      // reply reads StateType back, so it shows the state as the ticket now reports it.
      ticket.StateNum = (int)ticket_state;
      ticket.Update();
      ticket.SaveTicketChange();
      return new XElement("state", EnumUtils.GetDescription(ticket.StateType));
    }

    #endregion

    /// <summary>
    /// Пишет ответ в UTF-8 с заданным кодом HTTP.
    /// </summary>
    private sealed class XmlResponseAction : IHttpResponseAction
    {
      private HttpStatusCode f_status;
      private XElement f_result;

      public XmlResponseAction(HttpStatusCode status, XElement result)
      {
        f_status = status;
        f_result = result;
      }

      public async Task Execute(IHttpRequestResponseContext context)
      {
        // Content length is the UTF-8 byte count, not the character count, because Cyrillic text
        // takes two bytes per letter; status and headers are set before the body, which is compact
        // XML without a declaration.
        byte[] data = Encoding.UTF8.GetBytes(f_result.ToString(SaveOptions.DisableFormatting));
        context.Response.StatusCode = (int)f_status;
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength64 = data.Length;
        await context.OutputStream.WriteAsync(data, 0, data.Length);
      }
    }
  }
}
