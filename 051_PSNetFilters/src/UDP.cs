/// @file UDP.cs
/// Файл содержит определение фильтра UDP, предназначенного для приема данных протокола UDP.

using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PSNetFilters
{
/// <summary>
/// Фильтр, обеспечивающий прием данных по протоколу UDP.
/// </summary>
public sealed class UDP : PSSourceFilter
{
  /// <summary>
  /// Caps the number of queued datagrams; once the queue holds this many, each new datagram is
  /// dropped with an error log instead of being enqueued.
  /// </summary>
  static readonly int MAX_QUEUE_SIZE = 65535;

  #region Закрытые переменные.

  Socket f_socket;
  Thread f_receiver_thread;
  Thread f_sender_thread;
  /// <summary>
  /// Set once per enqueued datagram so the sender wakes early; the sender also wakes every 100 ms
  /// on its own to recheck State.
  /// </summary>
  AutoResetEvent f_sender_event = new AutoResetEvent(false);
  ConcurrentQueue<PSData> f_sender_queue;
  #endregion

  #region Открытые свойства.

  int f_port;
  int f_buffer_size = 65535;

  /// <summary>
  /// Порт, на котором слушается соединение.
  /// </summary>
  [PSObjectConfigField(true)]
  public int Port
  {
    get { return f_port; }
    set
    {
      using(GetReaderStateLock())
      {
        if(f_port != value)
        {
          // Changing the port is only allowed while Stopped, but assigning the current value is a
          // no-op and never throws; for example, port 5000 renames the filter to "UDP[5000]".
          if(State != PSServerIntrf.PSFilterState.Stopped) throw new PSObjectException(this, "Невозможно установить номер порта в активном режиме.");
          f_port = value;
          f_name = string.Format("UDP[{0}]", Port);
        }
      }
    }
  }

  /// <summary>
  /// Размер приемного буфера сокета.
  /// </summary>
  [PSObjectConfigField(false)]
  public int BufferSize
  {
    get { return f_buffer_size; }
    set
    {
      // The range check runs before taking the state lock, so a zero or negative size throws in
      // any state.
      if(value <= 0) throw new ArgumentOutOfRangeException("value");
      using(GetReaderStateLock())
      {
        if(f_buffer_size != value)
        {
          if(State != PSServerIntrf.PSFilterState.Stopped) throw new PSObjectException(this, "Невозможно установить размер буфера в активном режиме.");
          f_buffer_size = value;
        }
      }
    }
  }
  #endregion

  #region Инициализация и финализация.

  /// <summary>
  /// Конструктор по умолчанию.
  /// </summary>
  public UDP()
    : base("UDP")
  {
  }

  /// <summary>
  /// Конструктор. Предназначен для быстрой инициализации.
  /// </summary>
  /// <param name="port">Порт прослушивания (номер принадлежит диапазону 1025-65535).</param>
  public UDP(int port)
    : this() 
  {
    Port = port;
  }
  #endregion
  #region Закрытые фукнции.

  void ReceiverProc()
  {
    try
    {
      Log("Поток приема запущен.");
      int rcvd_length;
      // Only a placeholder for the ref argument; ReceiveFrom overwrites it with the sender's
      // endpoint on each call.
      EndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
      // A datagram longer than BufferSize makes ReceiveFrom throw; such a datagram is dropped.
      byte[] buffer = new byte[BufferSize];
      while(true)
      {
        try
        {
          // When FilterAskStop closes the socket, this call throws a non-MessageSize error, which
          // ends the loop through the outer catch.
          rcvd_length = f_socket.ReceiveFrom(buffer, ref endpoint);
        }
        catch(SocketException se)
        {
          if(se.SocketErrorCode != SocketError.MessageSize) throw;
          LogError("Получена датаграмма, превышающая размер буфера.");
          continue;
        }
        // Empty datagrams produce no PSData.
        if(rcvd_length == 0) continue;
        IPEndPoint ipendpoint = (IPEndPoint)endpoint;
        if(Logger.MaxLogLevel >= 3) LogDebug("Получено {0} байт от {1}.", rcvd_length, ipendpoint);
        byte[] data_to_send = new byte[rcvd_length];
        // A copy is needed because the buffer is reused by the next receive and would overwrite
        // data still waiting in the queue.
        Array.Copy(buffer, data_to_send, rcvd_length);
        // Формирование данных.
        PSData data = new PSData(data_to_send, new IPAddressIdent(this, ipendpoint.Address));
        // Добавление данных в очередь отправки.
        if(f_sender_queue.Count >= MAX_QUEUE_SIZE)
        {
          LogError("Очередь отправки переполнена.");
        }
        else
        {
          f_sender_queue.Enqueue(data);
          f_sender_event.Set();
        }
      }
    }
    catch(Exception e)
    {
      Log("Поток приема завершен: {0}.", e.Message);
    }
  }

  void SenderProc()
  {
    Log("Поток отправки запущен");
    // When State becomes Stopping, both loops exit and any datagrams still queued are never
    // pushed.
    while(State != PSServerIntrf.PSFilterState.Stopping)
    {
      f_sender_event.WaitOne(100);
      PSData data;
      // Drains everything queued, not just one item per wake-up, because the AutoResetEvent
      // collapses several Sets into one signal.
      while(f_sender_queue.TryDequeue(out data) && State != PSServerIntrf.PSFilterState.Stopping)
      {
        if(Destination != null)
        {
          try
          {
            Destination.PushData(data);
          }
          catch(Exception e) { LogError(e); }
        }
      }
    }
    Log("Поток отправки завершен");
  }
  #endregion

  #region PSSourceFilter members.

  /// <summary>
  /// Запуск фильтра в работу.
  /// </summary>
  protected override void FilterStart()
  {
    EndPoint endpoint = new IPEndPoint(IPAddress.Any, Port);
    // An IPv4 datagram socket bound on all interfaces, so the IPAddressIdent values it produces
    // carry IPv4 addresses.
    f_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
    f_socket.Bind(endpoint);
    f_sender_queue = new ConcurrentQueue<PSData>();
    f_sender_thread = new Thread(SenderProc);
    f_receiver_thread = new Thread(ReceiverProc);
    // The queue is created before either thread starts, so both threads always see a non-null
    // queue.
    f_sender_thread.Start();
    f_receiver_thread.Start();
    Log("Прослушивание: {0}", endpoint);
  }

  /// <summary>
  /// Запрашивает фильтр на остановку.
  /// </summary>
  protected override void FilterAskStop()
  {
    // Closing the socket is what unblocks the receiver thread waiting in ReceiveFrom.
    f_socket.Close();
  }

  /// <summary>
  /// Останавливает фильтр.
  /// </summary>
  protected override void FilterStop()
  {
    // The receiver is joined before f_socket is cleared, so it cannot touch a null socket.
    f_receiver_thread.Join();
    f_receiver_thread = null;
    f_socket = null;
    // This Join returns once the sender thread sees the Stopping state.
    f_sender_thread.Join();
    f_sender_thread = null;
    f_sender_event.Reset();
    f_sender_queue = null;
  }
  #endregion
}
}
