using System;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
  /// <summary>
  /// Обертка для IPSField для работы c полями в пакете
  /// </summary>
  class TransactionPacketField : IPSField
  {
    /// <summary>
    /// Поле, завернутое в класс
    /// </summary>
    public Field Field { get; private set; }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="field">Данные поля</param>
    public TransactionPacketField(Field field)
    {
      if (field == null)
        throw new ArgumentNullException("field");

      // Only fields of a transaction record are accepted, because Packet casts the record to
      // EntityRecord<PSDBTransaction>; any other record type is rejected here rather than failing
      // later.
      if (!(field.Record is EntityRecord<PSDBTransaction>))
        throw new ArgumentOutOfRangeException("field");

      Field = field;
    }

    /// <summary>
    /// пакет
    /// </summary>
    public IPSPacket Packet
    {
      // The constructor guarantees the record type, so this cast does not yield null.
      get { return (Field.Record as EntityRecord<PSDBTransaction>).Value; }
    }

    /// <summary>
    /// имя
    /// </summary>
    public string Name
    {
      get
      {
        return Field.Name;
      }
    }

    /// <summary>
    /// тип данных поля
    /// </summary>
    public PSFieldType Type
    {
      get
      {
        // Name matching ignores case, so "OPER", "Cash_No" or "DATE" get the same types as their
        // lower-case forms.
        if (Name.Equals("Oper", StringComparison.InvariantCultureIgnoreCase))
          return PS3Intrf.PSFieldType.Event;
        if (Name.Equals("cash_no", StringComparison.InvariantCultureIgnoreCase))
          return PS3Intrf.PSFieldType.SourceID;
        if (Name.Equals("date", StringComparison.InvariantCultureIgnoreCase))
          return PS3Intrf.PSFieldType.DateTime;

        // Every field not named above is reported as a string, whatever the stored value is.
        return PS3Intrf.PSFieldType.Normal;
      }
    }
   
    /// <summary>
    /// только для чтения
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Значение поля
    /// </summary>
    public object Value
    {
      get
      {
        return Field.Value;
      }
      set
      {
        Field.Value = value;
      }
    }

    /// <summary>
    /// Пустое?
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        // A field without a value counts as empty even though Value may still be read.
        return !Field.HasValue;
      }
    }

    /// <summary>
    /// Как Int32
    /// </summary>
    public Int32 AsInt32
    {
      get
      {
        // Convert.ToInt32 returns 0 for a null value and throws on text that is not a number or on
        // values beyond the Int32 range.
        return Convert.ToInt32(Value);
      }
      set
      {
        Value = value;
      }
    }
    
    /// <summary>
    /// Как Int64
    /// </summary>
    /// <returns></returns>
    public Int64 AsInt64
    {
      get
      {
        return Convert.ToInt64(Value);
      }
      set
      {
        Value = value;
      }
    }

    /// <summary>
    /// Как String
    /// </summary>
    public String AsString
    {
      get
      {
        // A null value stays null here instead of becoming an empty string.
        if (Value == null) return null;
        return Value.ToString();
      }
      set
      {
        Value = value;
      }
    }
    
    /// <summary>
    /// Как Decimal
    /// </summary>
    public Decimal AsDecimal
    {
      get
      {
        return Convert.ToDecimal(Value);
      }
      set
      {
        Value = value;
      }
    }
    
    /// <summary>
    /// Как DateTime
    /// </summary>
    public DateTime AsDateTime
    {
      get
      {
        return Convert.ToDateTime(Value);
      }
      set
      {
        Value = value;
      }
    }

    /// <summary>
    /// Как TimeSpan
    /// </summary>
    public TimeSpan AsTimeSpan
    {
      get
      {
        // Unlike the other typed getters, no conversion is attempted: a string such as "01:00:00"
        // throws instead of being parsed.
        if (!(Value is TimeSpan))
          throw new InvalidCastException("Невозможно привечти значение к TimeSpan.");
        return (TimeSpan)Value;
      }
      set
      {
        Value = value;
      }
    }
    
    /// <summary>
    /// Сделать копию
    /// </summary>
    /// <param name="new_owner">Владелец итогового поля</param>
    /// <returns>Скопированное поле</returns>
    public IPSField MakeCopy(IPSPacket new_owner)
    {
      // Copying is not supported, so callers must not rely on MakeCopy for transaction packet
      // fields.
      throw new NotImplementedException("Невозможно сделать копию PSDBTransactionPacketField.");
    }
  }
}
