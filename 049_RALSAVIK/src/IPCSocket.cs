/*
 * Implements request/response calls over a pair of streams using packets made of one type byte, an
 * Int32 length and a payload. Send serializes an IPCRequest with BinaryFormatter, writes it and
 * records it in f_process_requests. RunReceiver reads packets in a loop: it runs incoming requests
 * as tasks through RequestProcessor, and matches incoming responses by ID to fill in and signal
 * the waiting request. Invoke chains these into a blocking call, and UserData packets skip
 * serialization and go to UserDataReceived. f_sender_lock guards writes and the pending map, while
 * f_receiver_lock guards the input stream reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;

namespace RALSAVIK
{
    /// <summary>
    /// Header byte of each packet. ReadPacket rejects every value except Object and UserData,
    /// including 0x00.
    /// </summary>
    public enum IPCDataType: byte
    {
        Unknwon     = 0x00,
        /// <summary>
        /// Последовательный объект.
        /// </summary>
        Object      = 0x7B,
        /// <summary>
        /// Пользовательские данные.
        /// </summary>
        UserData    = 0xDE
    }

    /// <summary>
    /// Базовый класс для IPCServer и IPCClient.
    /// </summary>
    public class IPCSocket: IDisposable
    {
        protected Stream f_in_stream;
        protected Stream f_out_stream;

        /// <summary>
        /// A single formatter is shared by every socket and by concurrent sends and receives.
        /// </summary>
        static BinaryFormatter f_formatter = new BinaryFormatter();

        protected object f_receiver_lock = new object();
        protected object f_sender_lock = new object();

        /// <summary>
        /// Requests waiting for a response, keyed by ID. Read and changed only under f_sender_lock.
        /// </summary>
        Dictionary<int, IPCRequest> f_process_requests = new Dictionary<int, IPCRequest>();

        public IPCSocket(Stream in_stream, Stream out_stream)
        {
            if (in_stream == null) throw new ArgumentNullException("in_stream");
            if (out_stream == null) throw new ArgumentNullException("out_stream");
            f_in_stream = in_stream;
            f_out_stream = out_stream;
        }

        /// <summary>
        /// For subclasses that assign the streams later, as the remote client does after
        /// connecting.
        /// </summary>
        protected IPCSocket() {
            f_in_stream = null;
            f_out_stream = null;
        }

        public static void WritePacket(Stream out_stream, IPCDataType type, byte[] data, int index, int count)
        {
            var writer = new BinaryWriter(out_stream, Encoding.UTF8, true);
            writer.Write(((byte)type));
            // BinaryWriter writes the Int32 count in little-endian order, so a 10-byte payload
            // becomes 1 + 4 + 10 = 15 bytes on the stream.
            writer.Write(count);
            writer.Write(data, index, count);
            writer.Flush();
        }

        public static void WritePacket(Stream out_stream, IPCDataType type, byte[] data)
        {
            WritePacket(out_stream, type, data, 0, data.Length);
        }

        public static IPCDataType ReadPacket(Stream in_stream, out byte[] data)
        {
            var reader = new BinaryReader(in_stream, Encoding.UTF8, true);
            var type = (IPCDataType)reader.ReadByte();
            switch (type)
            {
                case IPCDataType.Object:
                case IPCDataType.UserData:
                    // The length is read as written by WritePacket, and ReadBytes then reads that
                    // many payload bytes.
                    int length = reader.ReadInt32();
                    data = reader.ReadBytes(length);
                    return type;

                default:
                    // Any unknown header byte throws, which ends RunReceiver through its outer
                    // catch.
                    throw new FormatException("IPCSocket: invalid packet header.");
            }
        }

        /// <summary>
        /// Отправляет специальный запрос.
        /// </summary>
        /// <param name="request"></param>
        public virtual void Send(IPCRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            // Waits at most 30 seconds for the writer lock, then gives up with TimeoutException.
            if (Monitor.TryEnter(f_sender_lock, 30000) == false)
                throw new TimeoutException("IPCSocket.Send: Failed to get lock.");

            try
            {
                if (f_out_stream == null)
                    throw new ObjectDisposedException("IPCSocket");

                // Sending the same request object twice while it is still pending is rejected by
                // ID.
                if (f_process_requests.ContainsKey(request.ID))
                    throw new InvalidOperationException("IPCSocket: Запрос уже зарегистрирован.");

                //Сериализуем запрос и передаем его вместе с длинной.
                try
                {
                    var stream = new MemoryStream();
                    f_formatter.Serialize(stream, request);
                    
                    //Отправляем заголовок, длину и данные.
                    WritePacket(f_out_stream, IPCDataType.Object, stream.ToArray());

                }
                catch (Exception e)
                {
                    Trace.WriteLine(String.Format(
                        "IPCSocket.Send: Serialize failed: {0}: {1}.",
                        e.GetType(), e.Message
                    ));
                    throw;
                }
                
                // Registration happens under the same lock the receiver takes to match a response,
                // so a reply arriving right after the write still finds the entry. A failed write
                // skips registration.
                request.f_socket = this;
                f_process_requests.Add(request.ID, request);
            }
            finally
            {
                Monitor.Exit(f_sender_lock);
            }
        }

        /// <summary>
        /// Отправляет пользовательские данные.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public void Send(byte[] data, int index, int count)
        {
            lock (f_sender_lock)
            {
                WritePacket(f_out_stream, IPCDataType.UserData, data, index, count);
            }
        }

        /// <summary>
        /// Отправляет пользовательские данные.
        /// </summary>
        /// <param name="data"></param>
        public void Send(byte[] data)
        {
            Send(data, 0, data.Length);
        }


        /// <summary>
        /// Запускается только при поиске запросов.
        /// </summary>
        public event EventHandler<IPCUserDataEventArgs> UserDataReceived;

        /// <summary>
        /// Выполняет вызов делегата в асинхронном режиме.
        /// </summary>
        /// <param name="d">делегат</param>
        /// <param name="args">параметры</param>
        public void BeginInvoke(Delegate d, params object[] args)
        {
            // One-way call: the request is disposed right after sending, which removes it from the
            // pending map, so nothing waits for a reply.
            using (var request = new IPCRequest(d, args, 60000, true))
                Send(request);
        }

        /// <summary>
        /// Выполняет вызов делегата в синхронном режиме.
        /// Ожидает завершения другой стороной вызова.
        /// </summary>
        /// <param name="d">делегат</param>
        /// <param name="args">параметры</param>
        public object Invoke(Delegate d, params object[] args)
        {
            if (d == null)
                throw new ArgumentNullException("d");

            using(var request = new IPCRequest(d, args, 60000, false)) {
                Send(request);
                // Blocks for up to the request timeout, 60000 ms here, until RunReceiver or
                // CloseSender sets the event.
                if (request.Event.WaitOne(request.Timeout))
                {
                    var r = request.Response;
                    // A remote failure, or a closed socket from CloseSender, is thrown in the
                    // caller as the stored exception object.
                    if (r.Error != null)
                        throw r.Error;
                    else
                        return r.Result;
                }
                else
                {
                    // On timeout the entry is dropped, so a reply that comes later is discarded by
                    // RunReceiver.
                    lock (f_sender_lock) {
                        f_process_requests.Remove(request.ID);
                    }
                    throw new TimeoutException();
                }
            }
        }

        /// <summary>
        /// Закрывает соединение сокета, при этом поиск сокета прерывается и ресурсы освобождаются.
        /// </summary>
        public virtual void Close()
        {
            // The sender closes first, so every pending Invoke is released with
            // ObjectDisposedException before the input stream is disposed.
            CloseSender();
            CloseReceiver();
        }

        protected virtual void CloseReceiver()
        {
            lock (f_receiver_lock)
            {
                if (f_in_stream != null)
                {
                    f_in_stream.Dispose();
                    f_in_stream = null;
                }
            }
        }

        protected virtual void CloseSender()
        {
            lock (f_sender_lock)
            {
                if (f_out_stream != null)
                {
                    f_out_stream.Dispose();
                    f_out_stream = null;

                    //Отменим все запросы.
                    foreach (var r in f_process_requests.Values)
                    {
                        // Each waiting caller gets an error response, so its WaitOne returns at
                        // once instead of running out its timeout.
                        r.Response = IPCResponse.CreateError(r, new ObjectDisposedException("IPCSocket"));
                        r.Event.Set();
                    }
                    f_process_requests.Clear();
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        protected virtual void RunReceiver()
        {
            Trace.WriteLine("IPCSocket.RunReceiver: Поток запущен.");
            try
            {
                //Ищем запросы.
                while (true)
                {
                    Stream in_stream;
                    byte[] data;
                    IPCDataType packet_type;

                    // The stream is captured under the lock but read outside it, so CloseReceiver
                    // does not have to wait for a blocked read to finish.
                    lock (f_receiver_lock)
                        if (f_in_stream == null)
                            break;
                        else
                            in_stream = f_in_stream;

                    packet_type = ReadPacket(in_stream, out data);

                    // If the socket was closed during the read, the packet is discarded and the
                    // loop ends.
                    lock (f_receiver_lock)
                        if (f_in_stream == null)
                            break;

                    switch (packet_type)
                    {
                        case IPCDataType.Object:
                            //Ищем последовательный объект для разбора.
                            var o = f_formatter.Deserialize(new MemoryStream(data, false));
                            if (o is IPCRequest)
                            {
                                var request = (IPCRequest)o;
                                // Lets the executing delegate reach this socket through the Socket
                                // property, for example to send data back.
                                request.f_socket = this;
                                //Выполняем его в новом потоке.
                                var task = new Task(RequestProcessor, request);
                                task.Start();
                            }
                            else if (o is IPCResponse)
                            {
                                var response = (IPCResponse)o;
                                lock (f_sender_lock)
                                {
                                    if (f_out_stream != null)
                                    {
                                        IPCRequest r;
                                        // A response whose ID is not pending, because it timed out
                                        // or was disposed, is ignored.
                                        if (f_process_requests.TryGetValue(response.ID, out r))
                                        {
                                            f_process_requests.Remove(response.ID);
                                            r.Response = response;
                                            r.Event.Set();
                                        }
                                    }
                                }
                            }
                            else throw new Exception(
                                "IPCSocket.RunReceiver: Invalid object type.");
                            break;


                        case IPCDataType.UserData:
                            // The handler runs on the receiver thread, so no further packets are
                            // read until it returns.
                            if (this.UserDataReceived != null)
                                UserDataReceived(this, new IPCUserDataEventArgs(data));
                            break;

                        default:
                            throw new Exception("IPCSocket.RunReceiver: Invalid packet type.");
                    }
                }

            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format(
                    "IPCSocket.RunReceiver: {0}: {1}", e.GetType(), e.Message
                ));
            }
            Trace.WriteLine("IPCSocket.RunReceiver: Поток завершен.");
        }

        /// <summary>
        /// Runs one incoming request on a task thread and, unless it is one-way, writes the
        /// response back on the same output stream.
        /// </summary>
        void RequestProcessor(object state)
        {
            var request = (IPCRequest)state;
            request.RegisterThread();
            try
            {
                try
                {
                    var result = request._Delegate.DynamicInvoke(request.Parameters);
                    request.Response = IPCResponse.CreateSuccess(request, result);
                }
                catch (TargetInvocationException e)
                {
                    // DynamicInvoke wraps exceptions thrown by the target, so the inner exception
                    // is the one sent back.
                    request.Response = IPCResponse.CreateError(request, e.InnerException);
                }
                catch (Exception e)
                {
                    request.Response = IPCResponse.CreateError(request, e);
                }

                //Отправляем результат, если необходимо.
                if (request.IsOneWay == false)
                    try
                    {
                        if (Monitor.TryEnter(f_sender_lock, 30000) == false)
                            throw new TimeoutException("Response lock take timeout."); 
                        try
                        {
                            // If the socket closed while the call ran, the result is dropped. The
                            // outer finally still unregisters the thread.
                            if (f_out_stream == null)
                                return;

                            //Сериализуем и отправляем ответ.
                            var stream = new MemoryStream();
                            f_formatter.Serialize(stream, request.Response);
                            WritePacket(f_out_stream, IPCDataType.Object, stream.ToArray());
                        }
                        finally
                        {
                            Monitor.Exit(f_sender_lock);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
            }
            finally
            {
                request.UnregisterThread();
            }
        }

        /// <summary>
        /// Called from IPCRequest.Dispose. Removing an ID that is not present does nothing.
        /// </summary>
        internal void UnRegister(IPCRequest request)
        {
            lock (f_sender_lock)
            {
                f_process_requests.Remove(request.ID);
            }
        }
    }
}
