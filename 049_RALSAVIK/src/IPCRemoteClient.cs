/*
 * Connects over TCP to a remote host and port, writes the pipe name as the first data on each new
 * connection, then runs the shared packet receiver on that connection from a background thread.
 * Run repeats until Close sets f_closed. Each pass connects, receives until the stream fails,
 * drops the connection, raises ConnectionBroken and waits 250 ms before trying again. Send can
 * also open the connection on demand, so callers and the receiver thread both go through
 * ConnectClient and CloseClient, which take f_net_lock.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Net.Sockets;
using System.Diagnostics;

namespace RALSAVIK
{
    public class IPCRemoteClient: IPCSocket
    {
        private Thread f_receiver_thread;

        /// <summary>
        /// Хост клиента к которому осуществляется подключение.
        /// </summary>
        public string Host { get; private set; }
        /// <summary>
        /// Порт.
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// Имя именованного конвеера.
        /// </summary>
        public string PName { get; private set; }

        private TcpClient f_client;
        private NetworkStream f_stream;
        /// <summary>
        /// Set by Close and not cleared afterwards. Run reads it with Volatile.Read outside the
        /// lock, while ConnectClient, Send and Close check it under f_net_lock.
        /// </summary>
        private bool f_closed;
        /// <summary>
        /// Guards f_client, f_stream and f_closed. Send holds it for the whole of base.Send, so a
        /// reconnect cannot swap the streams in the middle of a write.
        /// </summary>
        private object f_net_lock = new object();


        public IPCRemoteClient(string host, int port, string pname)
        {
            if (host == null)
                throw new ArgumentNullException("host");
            if (pname == null)
                throw new ArgumentNullException("pname");

            this.Host = host;
            this.Port = port;
            this.PName = pname;

            // No streams exist until ConnectClient runs, so a Send made before the receiver thread
            // connects opens the connection itself.
            f_in_stream = null;
            f_out_stream = null;

            f_receiver_thread = new Thread(Run);
            f_receiver_thread.Name = "IPCClient";
            f_receiver_thread.IsBackground = true;
            f_receiver_thread.Start();
        }

        private void Run()
        {
            while (!Volatile.Read(ref f_closed))
            {
                try
                {
                    // RunReceiver returns when a read throws or the input stream is null, so even
                    // a normal return falls through to teardown and reconnection.
                    ConnectClient();
                    RunReceiver();
                }
                catch (ThreadAbortException) {
                    // An aborted thread closes the socket and leaves the loop without raising
                    // ConnectionBroken.
                    CloseClient();
                    break;
                }
                catch (Exception e)
                {
                    Trace.WriteLine(String.Format(
                        "IPCRemoteClient.Run: {0}: {1}", e.GetType(), e.Message
                    ));
                }
                // Reached after any failure or receiver exit. Nulling f_client here makes the next
                // ConnectClient build a fresh connection.
                CloseClient();
                if (this.ConnectionBroken != null)
                    ConnectionBroken(this, new EventArgs());
                // The 250 ms pause keeps a refused or dropped connection from being retried in a
                // tight loop.
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Осуществляет подключение клиента к серверу.
        /// </summary>
        private void ConnectClient()
        {
            lock (f_net_lock)
            {
                if (this.f_closed)
                    throw new ObjectDisposedException("IPCRemoteClient");

                // Connects only when no client exists, so Send and Run together cannot open two
                // sockets.
                if (f_client == null)
                {
                    f_client = new TcpClient(Host, Port);
                    // 0x400000 is 4,194,304 bytes, i.e. 4 MiB, for both receive and send buffers.
                    f_client.ReceiveBufferSize = 0x400000;
                    f_client.SendBufferSize = 0x400000;

                    f_stream = f_client.GetStream();

                    f_out_stream = f_stream;
                    f_in_stream = f_stream;

                    // Write(string) sends a length-prefixed UTF-8 string. leaveOpen true keeps the
                    // network stream open when the writer goes out of scope.
                    var writer = new BinaryWriter(f_stream, Encoding.UTF8, true);
                    writer.Write(this.PName);
                    writer.Flush();
                }
            }
        }

        /// <summary>
        /// Аварийно закрывает клиент после разрыва соединения.
        /// </summary>
        private void CloseClient()
        {
            lock (f_net_lock)
            {
                if (f_client != null)
                {
                    try
                    {
                        // Exceptions from closing an already broken socket are ignored, so
                        // f_client is always reset to null below.
                        f_client.Close();
                    }
                    catch { }
                    f_client = null;
                }
            }
        }

        

        #region IPCSocket

        /// <summary>
        /// Отправляет запрос.
        /// По необходимости производит подключение к удаленному серверу.
        /// </summary>
        /// <param name="request"></param>
        public override void Send(IPCRequest request)
        {
            try
            {
                lock (f_net_lock)
                {
                    if (this.f_closed)
                        throw new ObjectDisposedException("IPCRemoteClient");

                    // Connects on demand. The lock is re-entrant, so ConnectClient can take
                    // f_net_lock again on this thread.
                    if (f_client == null)
                        ConnectClient();

                    base.Send(request);
                }
            }
            catch
            {
                // Any failure, including a closed object, drops the connection and waits 250 ms
                // before the exception reaches the caller.
                CloseClient();
                Thread.Sleep(250);
                throw;
            }
        }

        public override void Close()
        {
            lock (f_net_lock)
            {
                // Makes repeated Close calls a no-op.
                if (this.f_closed)
                    return;

                this.f_closed = true;

                CloseClient();
            }
        }

        #endregion IPCSocket

        #region ConnectionBroken

        /// <summary>
        /// Raised on the receiver thread after each dropped connection, before the reconnect pause.
        /// </summary>
        public event EventHandler ConnectionBroken;

        #endregion ConnectionBroken

    }
}
