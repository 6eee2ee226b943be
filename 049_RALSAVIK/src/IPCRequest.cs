/*
 * Describes one remote delegate call: the delegate, its arguments, a sequential ID, a timeout and
 * whether a reply is expected. The sending side keeps the local object, whose ManualResetEvent is
 * signalled when the receiver loop stores a matching IPCResponse. Socket, event and response are
 * NonSerialized, so only the call itself crosses the stream. On the executing side,
 * RequestProcessor binds the request to the current thread, so code inside the delegate can read
 * IPCRequest.Current.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace RALSAVIK
{
    [Serializable()]
    public sealed class IPCRequest: IDisposable
    {
        /// <summary>
        /// Shared by all instances. Interlocked.Increment yields 1, 2, 3 and so on, so IDs are
        /// unique within one process.
        /// </summary>
        static int f_generate_id = 0;

        static object f_thread_map_lock = new object();
        /// <summary>
        /// Maps a managed thread ID to the request that thread is currently executing.
        /// RequestProcessor removes its entry in a finally block.
        /// </summary>
        static Dictionary<int, IPCRequest> f_thread_map = new Dictionary<int, IPCRequest>();

        [NonSerialized()]
        volatile IPCResponse f_response;
        [NonSerialized()]
        volatile internal IPCSocket f_socket;
        /// <summary>
        /// A deserialized copy has no event, because this field is NonSerialized and the
        /// constructor does not run during BinaryFormatter deserialization.
        /// </summary>
        [NonSerialized()]
        ManualResetEvent f_event;

        internal void RegisterThread()
        {
            lock (f_thread_map_lock)
                f_thread_map[Thread.CurrentThread.ManagedThreadId] = this;
        }
        internal void UnregisterThread() 
        {
            lock (f_thread_map_lock)
                f_thread_map.Remove(Thread.CurrentThread.ManagedThreadId);
        }
        /// <summary>
        /// Returns null on any thread that is not running a request inside RequestProcessor.
        /// </summary>
        public static IPCRequest Current
        {
            get 
            {
                lock (f_thread_map_lock)
                {
                    IPCRequest request;
                    f_thread_map.TryGetValue(Thread.CurrentThread.ManagedThreadId, out request);
                    return request;
                }
            }
        }



        /// <summary>
        /// Уникальный идентификатор, автоматически генерируется для каждого нового объекта.
        /// </summary>
        public int ID { get; private set; }
        /// <summary>
        /// Делегат который выполняет команду на получателе.
        /// </summary>
        public Delegate _Delegate { get; private set; }
        /// <summary>
        /// параметры делегата.
        /// </summary>
        public object[] Parameters { get; private set; }
        public int Timeout { get; private set; }

        /// <summary>
        /// The default timeout of 60000 ms is the wait, in milliseconds, that Invoke passes to
        /// Event.WaitOne.
        /// </summary>
        public IPCRequest(Delegate _delegate, object[] parameters, int timeout = 60000, bool is_one_way = false)
        {
            if (_delegate == null)
                throw new ArgumentNullException("_delegate");

            // A null array becomes zero arguments for DynamicInvoke. Null elements are allowed,
            // and only non-null values are checked for serializability.
            if (parameters == null)
                parameters = new object[0];
            else if (parameters.Any(i => i != null && !i.GetType().IsSerializable))
                throw new InvalidOperationException("IPCRequest: один или более параметров не сериализуемы.");

            this._Delegate = _delegate;
            this.Parameters = parameters;
            this.ID = Interlocked.Increment(ref f_generate_id);
            this.Event = new ManualResetEvent(false);
            this.Timeout = timeout;
            this.IsOneWay = is_one_way;
        }

        /// <summary>
        /// Результат выполнения.
        /// </summary>
        public IPCResponse Response
        {
            get { return f_response; }
            set 
            {
                f_response = value;
            }
        }

        public ManualResetEvent Event 
        {
            get { return f_event; } 
            private set { f_event = value; }
        }

        public IPCSocket Socket {
            get { return f_socket; }
        }

        /// <summary>
        /// Возвращает или задает значение, указывающее, что не требуется возвращать значение.
        /// </summary>
        public bool IsOneWay { get; private set; }

        /// <summary>
        /// Removes the request from its socket's pending map, so a late response is dropped, then
        /// releases the wait handle.
        /// </summary>
        public void Dispose()
        {
            if (f_socket != null)
            {
                f_socket.UnRegister(this);
                f_socket = null;
            }
            this.Event.Dispose();
        }

    }
}
