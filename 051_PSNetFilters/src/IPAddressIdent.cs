/// @file IPAddressIdent.cs
/// Файл содержит определение IP-адреса как идентификатора канала данных.

using PSServerIntrf;
using System;
using System.Net;

namespace PSNetFilters
{
/// <summary>
/// Идентификатор канала, соответствующий IP-адресу.
/// </summary>
public sealed class IPAddressIdent : PSChannelIdent
{
  #region Инициализация и финализация.

  /// <summary>
  /// Конструктор.
  /// </summary>
  /// <param name="source">Источник, который сформировал данный идентификатор.</param>
  /// <param name="address">Адрес устрйства.</param>
  public IPAddressIdent(IPSFilter source, IPAddress address)
    : base(source, null)
  {
    // A null address is rejected because Equals and GetHashCode dereference it without checks.
    if(address == null) throw new ArgumentNullException("address");
    Address = address;
  }
  #endregion

  /// <summary>
  /// Проверяет, соответствует ли данный идентификатор указанному.
  /// </summary>
  /// <param name="other">Объект для сравнения с данным.</param>
  /// <returns>true - данный экземпляр соответствует другому, false - нет.</returns>
  public override bool Equals(PSChannelIdent other)
  {
    // Any other identifier type never matches, so channels from different sources are never
    // merged.
    if(!(other is IPAddressIdent)) return false;
    return Address.Equals(((IPAddressIdent)other).Address);
  }

  /// <summary>
  /// Возвращает код хэша объекта. Переопределяется, т.к. перегружается Equals().
  /// </summary>
  /// <returns>Код хэша объекта.</returns>
  public override int GetHashCode()
  {
    // Hash uses only the address, so equal identifiers from different sources land in the same
    // bucket, as Equals requires.
    return Address.GetHashCode();
  }

  /// <summary>
  /// IP-адрес устройства, отправившего данные.
  /// </summary>
  public IPAddress Address { get; private set; }
}
}
