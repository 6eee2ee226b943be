/// @file TCP.cs
/// Файл содержит определение фильтра TCP, являющегося источником данных.

using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PSNetFilters
{

/// <summary>
/// Клиентский канал связи.
/// </summary>
internal sealed class Channel : PSObject, IDisposable
{
  #region Закрытые переменные.

  TCP f_owner;
  Thread f_thread;
  TcpClient f_client;
  IPAddressIdent f_ident;
  #endregion

  #region Закрытые функции.

  /// <summary>
  /// Рабочая функция потока-обработчика канала.
  /// </summary>
  void ThreadProc()
  {
    try
    {
      NetworkStream ns = f_client.GetStream();
      // Reads come as TCP stream chunks of up to 65535 bytes; message boundaries are not
      // preserved, so one chunk may hold part of a record or several records.
      byte[] b = new byte[65535];
      while(true)
      {
        int l = ns.Read(b, 0, b.Length);
        // Zero bytes means the peer closed the connection; the channel removes itself so
        // FilterStop can stop waiting.
        if(l <= 0)
        {
          ns.Close();
          f_client.Close();
          f_owner.RemoveClient(this);
          return;
        }
        LogDebug("Принято {0} байт.", l);
        // A copy is made because the read buffer is reused by the next Read.
        byte[] data = new byte[l];
        Array.Copy(b, data, data.Length);
        f_owner.Process(new PSData(data, f_ident));
      }
    }
    catch(Exception e)
    {
      f_client.Close();
      f_owner.RemoveClient(this);
      Log("Рабочий поток прекращен принудительно: {0}.", e.Message);
    }
  }
  #endregion

  /// <summary>
  /// Конструктор.
  /// </summary>
  /// <param name="client">Подключенный клиент.</param>
  /// <param name="logger">Интерфейс протоколирования.</param>
  public Channel(TCP owner, TcpClient client, PS3Intrf.ILogger logger)
    : base("TCPCLIENT")
  {
    f_name = client.Client.RemoteEndPoint.ToString();
    f_client = client;
    f_owner = owner;
    f_thread = new Thread(ThreadProc);
    f_ident = new IPAddressIdent(f_owner, (((IPEndPoint)f_client.Client.RemoteEndPoint).Address));
    // Registration happens before the thread starts so RemoveClient can never run for a channel
    // that is not yet in the list.
    f_owner.RegisterClient(this);
    f_thread.Start();
  }

  /// <summary>
  /// Закрывает канал связи.
  /// </summary>
  internal void Close()
  {
    f_client.Close();
  }
  #region IDisposable.

  /// <summary>
  /// Освобождение ресурсов.
  /// </summary>
  public void Dispose()
  {
    Close();
  }
  #endregion
}

/// <summary>
/// Принимает данный по протоколу TCP/IPv4 в качестве сервера.
/// </summary>
public sealed class TCP : PSSourceFilter
{
  #region Закрытые переменные.

  List<Channel> f_channels; // Список существующих каналов.
  object f_channels_lock = new object(); // Объект синхронизации списка каналоd.
  AutoResetEvent f_channel_removed_event = new AutoResetEvent(false); // Событие, возникающие при удалении канала.
  TcpListener f_listener;
  #endregion

  #region Открытые свойства.

  int f_port;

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
          if(State != PSServerIntrf.PSFilterState.Stopped) throw new PSObjectException(this, "Невозможно установить номер порта в активном режиме.");
          f_port = value;
          f_name = string.Format("TCPS[{0}]", Port);
        }
      }
    }
  }
  #endregion

  #region Инициализация и финализация.

  /// <summary>
  /// Конструктор.
  /// </summary>
  /// <param name="port">Порт, на котором слушать входящие соединения</param>
  public TCP(int port)
    : base("TCPS")
  {
    Port = port;
    f_channels = new List<Channel>();
  }

  /// <summary>
  /// Конструктор по умолчанию.
  /// </summary>
  public TCP()
    : this(0)
  {
  }
  #endregion

  #region Работа с каналами.

  /// <summary>
  /// Закрывает конкретный канал.
  /// </summary>
  /// <param name="channel"></param>
  internal void RemoveClient(Channel channel)
  {
    lock(f_channels_lock)
    {
      f_channels.Remove(channel);
    }
    // Wakes FilterStop so it rechecks the channel count without waiting out its timeout.
    f_channel_removed_event.Set();
  }

  /// <summary>
  /// Регистрация канала.
  /// </summary>
  /// <param name="channel">Канал связи.</param>
  internal void RegisterClient(Channel channel)
  {
    lock(f_channels_lock)
    {
      f_channels.Add(channel);
    }
  }

  /// <summary>
  /// Обрабатывает принятые данные на месте (в вызывающем потоке).
  /// </summary>
  /// <param name="data">Принятые данные.</param>
  internal void Process(PSData data)
  {
    if(Destination != null)
    {
      try
      {
        Destination.PushData(data);
      }
      catch(Exception e)
      {
        LogError(e);
      }
    }
    else
    {
      LogWarning("Не подключен к приемнику.");
    }
  }
  #endregion

  #region PSSourceFilter members.

  /// <summary>
  /// Запускает фильтр в работу.
  /// </summary>
  protected override void FilterStart()
  {
    f_listener = new TcpListener(IPAddress.Any, Port);
    f_listener.Start();
    f_listener.BeginAcceptTcpClient(EndAccept, f_listener);
    Log("Слушатель запущен");
  }

  /// <summary>
  /// Запрашивает фильтр на остановку.
  /// </summary>
  protected override void FilterAskStop()
  {
    if(f_listener != null) f_listener.Stop();
    lock(f_channels_lock)
    {
      // Closing each client ends its reading thread; the list is emptied later by the threads
      // themselves through RemoveClient.
      foreach(var ch in f_channels) ch.Close();
    }
  }

  /// <summary>
  /// Останавливает фильтр.
  /// </summary>
  protected override void FilterStop()
  {
    bool non_empty;
    do
    {
      lock(f_channels_lock)
      {
        non_empty = (f_channels.Count > 0);
      }
      if(non_empty)
      {
        Log("Еще не все каналы связи закрыты. Ожидание закрытия...");
        // The timeout bounds each wait so a missed signal costs at most ten seconds before the
        // count is checked again.
        f_channel_removed_event.WaitOne(10000);
      }
    }
    while(non_empty);
    f_channel_removed_event.Reset();
    f_listener = null;
  }
  #endregion

  /// <summary>
  /// Вызывается, когда происходит подключение к предоставляемому сервису.
  /// </summary>
  /// <param name="ar">Параметры события.</param>
  private void EndAccept(IAsyncResult ar)
  {
    using(GetReaderStateLock())
    {
      // Once stopping has begun, the callback fired by listener shutdown returns without calling
      // EndAcceptTcpClient and does not rearm accept.
      if(State != PSServerIntrf.PSFilterState.Running) return;
      TcpClient client = null;
      try
      {
        client = f_listener.EndAcceptTcpClient(ar);
        // The channel registers itself and starts its own thread, so no reference is kept here.
        new Channel(this, client, Logger);
      }
      catch(Exception e)
      {
        if(client != null) client.Close();
        LogError(e);
      }
      try
      {
        // Accept is rearmed after every connection; if this fails, no further clients are accepted
        // until restart.
        f_listener.BeginAcceptTcpClient(EndAccept, f_listener);
      }
      catch(Exception e)
      {
        LogError(e);
      }
    }
  }
}
}
