/// @file PSIPIdentDisrtibutor.cs
/// Файл содержит определение фильтра PSIPIdentDisrtibutor, который распределяет данные, приходящие по IP-адресу, на обработку по кассам.

using PSBase;
using PSServerBase;
using PSServerIntrf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace PSNetFilters
{
/// <summary>
/// Фильтр, распределяющий данные, приходящие по IP-адресу, на обработку по кассам.
/// Работа с фильтром:
/// - создание в БД IP-адресов касс (SELECT * FROM PSCashes);
/// - создание фильтров NetFilter и подключение его к приемнику PSIPIdentDisrtibutor;
/// - запуск фильтров.
/// </summary>
/// <remarks>
/// Конфигурационные данные фильтра NetFilter хранятся в таблице PSCashes поля IP, а именно:
///   один адрес - по нему назначается среагирующая касса с соответствующим номером.
/// </remarks>
public sealed class PSIPIdentDisrtibutor : PSTransformFilter
{
  int f_default_cash_no;
  Dictionary<IPAddress, int> f_map = null;
  List<IPAddress> f_map_error = null;

  /// <summary>
  /// Конструктор.
  /// </summary>
  public PSIPIdentDisrtibutor()
    : base("PSIPIdentDisrtibutor")
  {
  }

  /// <summary>
  /// Реализация обработки данных.
  /// </summary>
  /// <param name="input">Входные данные, подлежащие обработке.</param>
  /// <returns>true - фильтр получает права на обработку, false - фильтр отказывается от обработки.</returns>
  protected override bool ProcessData(PSData input)
  {
    // Returning true here consumes data with a foreign identifier instead of passing it to another
    // receiver.
    if(!(input.ChannelIdent is IPAddressIdent))
    {
      LogError("Выходной идентификатор канала не является IPAddressIdent.");
      return true;
    }
    IPAddressIdent channel = (IPAddressIdent)input.ChannelIdent;
    int cash_code;
    // The same remote address may arrive as plain IPv4 or as IPv4 mapped to IPv6, so both forms
    // are keys in the map.
    if(!f_map.TryGetValue(channel.Address, out cash_code))
    {
      // Each unknown address is logged only once per start; later packets from it fall through
      // silently.
      if(!f_map_error.Contains(channel.Address))
      {
        LogError("Не найдено соответствие {0} кассе.", channel.Address);
        f_map_error.Add(channel.Address);
        if(f_default_cash_no > 0)
        {
          LogWarning("Для {0} используется соответствие по-умолчанию {1}.", channel.Address, f_default_cash_no);
        }
        else
        {
          LogWarning(string.Format("Данные от кассы {0}  не обрабатываются.", channel.Address));
        }
      }
      // Unknown addresses get the default register number; with the default at zero their data is
      // dropped below.
      cash_code = f_default_cash_no;
    }
    // Only positive register numbers are forwarded; zero or negative means the data is discarded
    // while the filter still reports it as handled.
    if(cash_code > 0)
    {
      SendData(new PSData(input.Data, new PSSourceIDIdent(cash_code, this, input.ChannelIdent)));
    }
    return true;
  }

  /// <summary>
  /// Запускает фильтр в работу.
  /// Переопределяется наследниками для предоставления их внутренних функций.
  /// </summary>
  protected override void FilterStart()
  {
    IEnumerable<PSSDB.PSDBCash> cashes = from i in PSBase.PSStatic.GetDatabase(true).Cashes.SelectWithAutoSort() where !string.IsNullOrEmpty(i.IP) select i;
    f_map = new Dictionary<IPAddress, int>();
    f_map_error = new List<IPAddress>();
    foreach(PSSDB.PSDBCash c in cashes)
    {
      try
      {
        IPAddress address;
        // Entries that do not parse as a literal address are skipped, so the DNS lookup below only
        // ever receives an address string.
        if(!IPAddress.TryParse(c.IP, out address))
        {
          LogError(string.Format("Неверный IP адрес '{0}'", c.IP));
          continue;
        }
        List<IPAddress> ips = new List<IPAddress>(Dns.GetHostAddresses(c.IP));
        // The length is fixed before the loop so the mapped IPv6 entries appended here are not
        // visited again. Example: one IPv4 entry gives a list of two.
        for(int i = 0, length = ips.Count; i < length; i++)
        {
          IPAddress ip = ips[i];
          if(ip.AddressFamily == AddressFamily.InterNetwork)
          {
            ips.Add(ip.MapToIPv6());
          }
        }
        int code = c.Code;
        foreach(IPAddress a in ips)
        {
          int d;
          // A repeated address with the same register number is allowed; a different number aborts
          // only the current register, whose earlier addresses stay mapped.
          if(f_map.TryGetValue(a, out d))
          {
            if(code != d)
            {
              throw new PSObjectException(this, string.Format("Для адреса {0} уже задано соответствие кассе {1}.", a, d));
            }
          }
          else
          {
            f_map.Add(a, code);
            Log("Добавлено соответствие {0} кассе {1}.", a, code);
          }
        }
      }
      catch(Exception e)
      {
        LogError(e.Message);
      }
    }
  }

  /// <summary>
  /// Запрашивает фильтр на остановку.
  /// Переопределяется наследниками для предоставления их внутренних функций.
  /// </summary>
  protected override void FilterAskStop()
  {
  }

  /// <summary>
  /// Останавливает фильтр.
  /// Переопределяется наследниками для предоставления их внутренних функций.
  /// </summary>
  protected override void FilterStop()
  {
    // Maps are dropped on stop and rebuilt on the next start, so database changes take effect
    // after a restart.
    f_default_cash_no = 0;
    f_map = null;
    f_map_error = null;
  }
}
}
