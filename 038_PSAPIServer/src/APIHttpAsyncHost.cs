/*
 * Runs an HttpListener accept loop on the thread that calls Run and hands each request to the
 * handler on a pool task. A semaphore of max_concurrent slots is taken before each GetContext and
 * released when that request's task ends, so at most that many requests are in progress and the
 * loop waits while all slots are busy. Each request gets one RequestContext that is both the
 * handler's input and the response action's output: the handler returns an action, the action
 * writes the response, and the response is closed on every path. When the listener is closed,
 * GetContext throws and Run returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace PSAPIServer
{
  /// <summary>
  /// HTTP-сервер API на HttpListener. Run блокирует вызывающий поток и принимает запросы, пока
  /// слушатель открыт; каждый запрос обрабатывается асинхронно, одновременно не более
  /// max_concurrent запросов.
  /// </summary>
  public class APIHttpAsyncHost : IHttpAsyncHost, IHttpAsyncHostHandlerContext
  {
    private IHttpAsyncHandler f_handler;
    /// <summary>
    /// Must be at least 1: SemaphoreSlim refuses a negative count, and with 0 the first Wait blocks
    /// the loop for good.
    /// </summary>
    private int f_max_concurrent;
    /// <summary>
    /// Prefixes passed to Run are added here and to the listener; the list is a record, and entries
    /// added to it later do not reach the listener.
    /// </summary>
    private List<string> f_prefixes = new List<string>();
    private HttpListener f_listener;

    public APIHttpAsyncHost(IHttpAsyncHandler handler, int max_concurrent)
    {
      if (handler == null) throw new ArgumentNullException("handler");
      f_handler = handler;
      f_max_concurrent = max_concurrent;
    }

    public List<string> Prefixes
    {
      get { return f_prefixes; }
    }

    public IHttpAsyncHandler Handler
    {
      get { return f_handler; }
    }

    public IHttpAsyncHost Host
    {
      get { return this; }
    }

    public void Run(params string[] uriPrefixes)
    {
      f_listener = new HttpListener();
      foreach (var prefix in uriPrefixes)
      {
        f_prefixes.Add(prefix);
        f_listener.Prefixes.Add(prefix);
      }
      f_listener.Start();

      using (var slots = new SemaphoreSlim(f_max_concurrent))
        while (f_listener.IsListening)
        {
          slots.Wait();
          HttpListenerContext context;
          try
          {
            context = f_listener.GetContext();
          }
          catch (HttpListenerException)
          {
            // Слушатель закрыт.
            break;
          }
          // Task.Run with an async lambda returns the inner task, so the slot is freed when
          // processing ends, whether it succeeded or threw, not at its first await. The loop does
          // not wait for the task and goes back to accepting at once.
          Task.Run(() => ProcessRequest(context)).ContinueWith(t => slots.Release());
        }
    }

    private async Task ProcessRequest(HttpListenerContext listener_context)
    {
      var context = new RequestContext(this, listener_context);
      try
      {
        IHttpResponseAction action = await f_handler.Execute(context);
        // A null action leaves the default status 200 and an empty body.
        if (action != null)
          await action.Execute(context);
      }
      catch (Exception)
      {
        // Failures of the handler or the action go no further; the client gets status 500.
        listener_context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
      }
      finally
      {
        // Closing in finally ends every response, so no client is left waiting.
        listener_context.Response.Close();
      }
    }

    #region Контекст запроса

    /// <summary>
    /// One object serves both interfaces, so the same context goes to the handler and then to its
    /// action.
    /// </summary>
    private sealed class RequestContext : IHttpRequestContext, IHttpRequestResponseContext
    {
      private IHttpAsyncHostHandlerContext f_host_context;
      private HttpListenerContext f_context;

      public RequestContext(IHttpAsyncHostHandlerContext host_context, HttpListenerContext context)
      {
        f_host_context = host_context;
        f_context = context;
      }

      public IHttpAsyncHostHandlerContext HostContext { get { return f_host_context; } }
      public HttpListenerRequest Request { get { return f_context.Request; } }
      public HttpListenerResponse Response { get { return f_context.Response; } }
      public Stream OutputStream { get { return f_context.Response.OutputStream; } }
      public IPrincipal User { get { return f_context.User; } }
    }

    #endregion
  }
}
