using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Threading.Tasks;

namespace PSAPIServer
{
  /// <summary>
  /// Интерфейс основного класса сервера, занимается обработкой запросов.
  /// </summary>
  public interface IHttpAsyncHost
  {
    List<string> Prefixes { get; }

    /// <summary>
    /// Each argument is a prefix in the form HttpListener expects.
    /// </summary>
    void Run(params string[] uriPrefixes);
  }

  /// <summary>
  /// Интерфейс обработчика запросов.
  /// </summary>
  public interface IHttpAsyncHandler
  {
    /// <summary>
    /// Produces an action for the request. Writing the response is left to that action, which
    /// receives the response context.
    /// </summary>
    Task<IHttpResponseAction> Execute(IHttpRequestContext state);
  }

  /// <summary>
  /// Интерфейс контекста запроса.
  /// </summary>
  public interface IHttpRequestContext
  {
    /// <summary>
    /// Gives the handler access to the host it runs in, and to that host's handler.
    /// </summary>
    IHttpAsyncHostHandlerContext HostContext { get; }
    HttpListenerRequest Request { get; }
    IPrincipal User { get; }
  }

  /// <summary>
  /// Интерфейс контекста запроса-ответа.
  /// </summary>
  public interface IHttpRequestResponseContext
  {
    IHttpAsyncHostHandlerContext HostContext { get; }
    Stream OutputStream { get; }
    HttpListenerRequest Request { get; }
    HttpListenerResponse Response { get; }
    IPrincipal User { get; }
  }

  /// <summary>
  /// Интерфейс контекста обработчика запросов сервера. 
  /// </summary>
  public interface IHttpAsyncHostHandlerContext
  {
    IHttpAsyncHandler Handler { get; }
    IHttpAsyncHost Host { get; }
  }

  /// <summary>
  /// Интерфейс для создания действий.
  /// </summary>
  public interface IHttpResponseAction
  {
    /// <summary>
    /// Writes the response, typically through OutputStream or Response, once the handler has
    /// decided what to send.
    /// </summary>
    Task Execute(IHttpRequestResponseContext context);
  }
}
