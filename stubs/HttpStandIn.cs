// Shared by the HTTP stand-ins of stubs/ (compiled into each of them): the listener on 127.0.0.1 and its request loop.
using System;
using System.Net;
using System.Threading;

namespace StandIns
{
    /// <summary>
    /// Listens on http://127.0.0.1:port/ and hands each request to Serve until disposed.
    /// </summary>
    public abstract class HttpStandIn : IDisposable
    {
        readonly HttpListener f_listener = new HttpListener();
        bool f_one_at_a_time;

        /// <summary>
        /// Called at the end of the stand-in's constructor. one_at_a_time: each request is served before the next is
        /// taken; else each on a thread of its own.
        /// </summary>
        protected void Start(int port, bool one_at_a_time = false)
        {
            f_one_at_a_time = one_at_a_time;
            f_listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            f_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        protected abstract void Serve(HttpListenerContext context);

        void Listen()
        {
            while (f_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = f_listener.GetContext(); }
                catch (Exception) { return; }
                if (f_one_at_a_time)
                    Serve(context);
                else
                    new Thread(() => Serve(context)) { IsBackground = true }.Start();
            }
        }

        public void Dispose()
        {
            f_listener.Close();
        }
    }
}
