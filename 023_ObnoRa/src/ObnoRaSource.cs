/*
 * Describes one event source entirely as data. It holds 57 event definitions, each pairing a
 * numeric code with an ordered, semicolon-separated list of field names, and 61 field types that
 * give each name a value kind. ObnoRaSource overrides two protected hooks of ObnoRa_BaseSource and
 * fills them through AddOperDef and AddFieldType, passing itself to every definition and field
 * type. It keeps no state of its own beyond what those calls register. Every definition opens with
 * the same eleven names, ProtocolID through СashierType, and closes with ErrorCode, so the
 * event-specific names always sit between those two.
 */
namespace ObnoRa
{
  /// <summary>
  /// Sealed, so both catalogues are fixed here. Adding or changing an event means editing the lists
  /// below rather than overriding them.
  /// </summary>
  public sealed class ObnoRaSource : ObnoRa_BaseSource
  {
    /// <summary>
    /// The string handed to the base constructor spells the class name exactly. It is the only
    /// thing the base receives from this class at construction.
    /// </summary>
    public ObnoRaSource() : base("ObnoRaSource") { }

    /// <summary>
    /// Codes 2000 to 5000 all carry DocumentType, DocumentID and FODocumentNumber right after the
    /// common prefix. Codes 1007 and 6001 to 6004 carry DocumentType, DocumentID and ShiftNumber
    /// instead. Codes 6005 to 6034, except 6019, put ShiftNumber directly after the prefix. Every
    /// definition passes null as its last constructor argument.
    /// </summary>
    protected override void CreateOperDefs()
    {
      // Codes 1001 and 1003 share the bare twelve-name list: the eleven prefix names plus
      // ErrorCode. Each code has its own literal, so editing one line does not change the other.
      AddOperDef(new G2OperDef(this, 1001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 1003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ErrorCode", null));
      // Worked count: the 11 prefix names, plus DocumentType, DocumentID and ShiftNumber, plus
      // ErrorCode, give 15 names for code 1007.
      AddOperDef(new G2OperDef(this, 1007, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ErrorCode", null));
      // Codes 2000 and 2001 are identical. Unknown, Unknown1 and Unknown2 hold three positions
      // before ErrorCode. Removing one would move ErrorCode one place earlier in the list.
      AddOperDef(new G2OperDef(this, 2000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Unknown;Unknown1;Unknown2;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Unknown;Unknown1;Unknown2;ErrorCode", null));
      // Code 2002 has 29 names. There are 14 prefix and document names, then the goods block from
      // GoodsPosID to GoodsAmount at places 15 to 21, Currency and Amount at 22 and 23, five
      // Unknown slots, and ErrorCode at 29.
      AddOperDef(new G2OperDef(this, 2002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;Unknown;Unknown1;Unknown2;Unknown3;Unknown4;ErrorCode", null));
      // Here Unknown, Unknown1 and Unknown2 stand where 2002 has BarCode, GoodsItem and GoodsName,
      // so GoodsPrice is 19th in both. The Unknown names are positional per event. Unknown is 16th
      // here but 24th in 2002, and the total is still 29.
      AddOperDef(new G2OperDef(this, 2003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;Unknown;Unknown1;Unknown2;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;Unknown3;Unknown4;Unknown5;Unknown6;DiscountAmount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2006, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;Unknown;Unknown1;Unknown2;Unknown3;DiscountAmount;ErrorCode", null));
      // Code 2009 fills the slots after Amount with CardType, CardNumber and GoodsPosDiscount,
      // then DiscountAmount and ErrorCode. That makes 28 names, one fewer than 2002.
      AddOperDef(new G2OperDef(this, 2009, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2012, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Unknown;Unknown1;Unknown2;Unknown3;Unknown4;DiscountAmount;ErrorCode", null));
      // Worked count for 2015: 11 prefix names, plus DocumentType, DocumentID, FODocumentNumber,
      // Amount, DiscountAmount and ErrorCode, give 17 names.
      AddOperDef(new G2OperDef(this, 2015, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Amount;DiscountAmount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2016, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2017, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2018, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;ErrorCode", null));
      // Two Unknown slots at places 15 and 16 push CashRegisterMode to 17th. In 2025 the same name
      // sits 15th, right after FODocumentNumber.
      AddOperDef(new G2OperDef(this, 2022, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Unknown;Unknown1;CashRegisterMode;Currency;Amount;DiscountAmount;ErrorCode", null));
      // Payment sits 25th, after PayType and six Unknown slots. PayType is typed as an integer,
      // while Payment is a float like the other amounts.
      AddOperDef(new G2OperDef(this, 2024, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;PayType;Unknown;Unknown1;Unknown2;Unknown3;Unknown4;Unknown5;Payment;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2025, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;CashRegisterMode;Text;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2027, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;CardType;CardNumber;DiscountAmount;DiscountCode;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 2031, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;Payback;ErrorCode", null));
      // Code 3000 is just the document prefix and ErrorCode: 15 names.
      AddOperDef(new G2OperDef(this, 3000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ErrorCode", null));
      // Codes 3001 and 3002 are identical. FiscalDocNumber is an integer here, while
      // FODocumentNumber before it is a G2Symbset.
      AddOperDef(new G2OperDef(this, 3001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 3002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;ErrorCode", null));
      // Code 4040 keeps the same positions as 3001 but puts CashBoxAmount in the 18th place where
      // 3001 has Amount.
      AddOperDef(new G2OperDef(this, 4040, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;CashBoxAmount;ErrorCode", null));
      // CardType and CardNumber also appear in 2009, 2027 and 6019. Each name has one entry in
      // CreateFieldTypes, so they share a single kind across all four events.
      AddOperDef(new G2OperDef(this, 5000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;InputKind;CardType;CardNumber;OperationType;ErrorCode", null));
      // Codes 6001 to 6004 carry ShiftNumber where the 2xxx codes carry FODocumentNumber. Codes
      // 6002 and 6003 are identical, and 6004 adds PaymentCertificateNumber before ErrorCode.
      AddOperDef(new G2OperDef(this, 6001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6004, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;PaymentCertificateNumber;ErrorCode", null));
      // From here on, definitions have no document fields. Codes 6005, 6007 to 6017 and 6027 to
      // 6031 all use the 13-name list of prefix, ShiftNumber and ErrorCode.
      AddOperDef(new G2OperDef(this, 6005, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6006, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;CashBoxAmount;CashBoxDifference;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6007, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6008, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6009, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6010, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6011, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6012, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6013, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6014, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6015, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6016, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6017, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      // Code 6018 inserts only InputKind between ShiftNumber and ErrorCode, giving 14 names.
      AddOperDef(new G2OperDef(this, 6018, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;InputKind;ErrorCode", null));
      // Code 6019 is the one 6xxx code without ShiftNumber. It combines goods, amount, card and
      // discount names in one record, ending with GoodsType. Counting from GoodsPosID at 12th, it
      // has 27 names.
      AddOperDef(new G2OperDef(this, 6019, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;InputKind;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;GoodsType;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6020, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;KeyState;ErrorCode", null));
      // DeniedOperaton is written identically here and in CreateFieldTypes. Text is a G2String, as
      // in 2025.
      AddOperDef(new G2OperDef(this, 6021, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DeniedOperaton;Text;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6023, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;PaymentCertificateNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6024, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6025, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6026, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6027, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6028, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6029, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6030, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6031, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
      // DeviceID and DeviceData appear together only in 6033. The first is an integer and the
      // second a G2Symbset.
      AddOperDef(new G2OperDef(this, 6033, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DeviceID;DeviceData;ErrorCode", null));
      AddOperDef(new G2OperDef(this, 6034, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;GoodsQuant;ErrorCode", null));
      // Code 9002 is the only one outside the 1xxx–6xxx ranges. After the prefix it carries just
      // Action and Description, both free strings, with no shift or document names.
      AddOperDef(new G2OperDef(this, 9002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;Action;Description;ErrorCode", null));
    }

    /// <summary>
    /// One entry per name, 61 in all, with no name repeated. Every name used in CreateOperDefs has
    /// exactly one entry here.
    /// </summary>
    protected override void CreateFieldTypes()
    {
      // Identifier-like names such as ProtocolID, CashRegisterID, DocumentID, BarCode and
      // CardNumber use G2Symbset. Counters such as EventID, ShiftNumber and FiscalDocNumber use
      // G2Integer.
      AddFieldType(new G2Symbset(this, "ProtocolID"));
      AddFieldType(new G2Integer(this, "ProtocolVer"));
      AddFieldType(new G2Integer(this, "EventID"));
      AddFieldType(new G2Symbset(this, "Manufactured"));
      AddFieldType(new G2Symbset(this, "ModelID"));
      AddFieldType(new G2String(this, "RetailerName"));
      AddFieldType(new G2Symbset(this, "CashRegisterID"));
      // DateTime is the one G2DATE entry. Here it is a field name string, not the System.DateTime
      // type.
      AddFieldType(new G2DATE(this, "DateTime"));
      // The cashier names begin with a Cyrillic С, and the definition strings use the same letter.
      // Retyping either with a Latin C would produce a different string.
      AddFieldType(new G2Symbset(this, "СashierID"));
      AddFieldType(new G2String(this, "СashierName"));
      AddFieldType(new G2Integer(this, "СashierType"));
      AddFieldType(new G2Integer(this, "DocumentType"));
      AddFieldType(new G2Symbset(this, "DocumentID"));
      AddFieldType(new G2Symbset(this, "FODocumentNumber"));
      AddFieldType(new G2Integer(this, "FiscalDocNumber"));
      AddFieldType(new G2Integer(this, "ShiftNumber"));
      AddFieldType(new G2Integer(this, "CashRegisterMode"));
      AddFieldType(new G2String(this, "ExtraInfo"));
      AddFieldType(new G2Integer(this, "GoodsPosID"));
      AddFieldType(new G2Symbset(this, "BarCode"));
      AddFieldType(new G2Symbset(this, "GoodsItem"));
      AddFieldType(new G2String(this, "GoodsName"));
      // All money and quantity names use G2Float: GoodsPrice, GoodsQuant, GoodsAmount, Amount,
      // GoodsPosDiscount, DiscountAmount, Payment, Payback, CashBoxAmount and CashBoxDifference.
      AddFieldType(new G2Float(this, "GoodsPrice"));
      AddFieldType(new G2Float(this, "GoodsQuant"));
      AddFieldType(new G2Float(this, "GoodsAmount"));
      AddFieldType(new G2Float(this, "Amount"));
      AddFieldType(new G2Integer(this, "InputKind"));
      AddFieldType(new G2Integer(this, "CardType"));
      AddFieldType(new G2Symbset(this, "CardNumber"));
      AddFieldType(new G2Integer(this, "OperationType"));
      AddFieldType(new G2Float(this, "GoodsPosDiscount"));
      AddFieldType(new G2Float(this, "DiscountAmount"));
      AddFieldType(new G2Integer(this, "PayType"));
      AddFieldType(new G2Float(this, "Payment"));
      AddFieldType(new G2Float(this, "Payback"));
      // Currency is typed as an integer, unlike the float Amount that follows it in every
      // definition that carries both.
      AddFieldType(new G2Integer(this, "Currency"));
      AddFieldType(new G2Integer(this, "FreeFieldLen"));
      // FreeField is the only G2HEX entry in the list.
      AddFieldType(new G2HEX(this, "FreeField"));
      AddFieldType(new G2String(this, "Action"));
      AddFieldType(new G2String(this, "Description"));
      AddFieldType(new G2String(this, "Text"));
      AddFieldType(new G2Float(this, "CashBoxAmount"));
      AddFieldType(new G2Float(this, "CashBoxDifference"));
      AddFieldType(new G2Integer(this, "DiscountCode"));
      AddFieldType(new G2Integer(this, "GoodsType"));
      AddFieldType(new G2Integer(this, "KeyCode"));
      AddFieldType(new G2Integer(this, "KeyState"));
      AddFieldType(new G2Integer(this, "DeniedOperaton"));
      AddFieldType(new G2Symbset(this, "PaymentCertificateNumber"));
      AddFieldType(new G2Integer(this, "ServiceCode"));
      // ErrorCode has its own G2ErrorCode kind and is the last name of every definition.
      AddFieldType(new G2ErrorCode(this, "ErrorCode"));
      AddFieldType(new G2Integer(this, "PromoType"));
      // Unknown through Unknown6 are all G2Symbset. A placeholder slot therefore has the same kind
      // whichever event and position it fills.
      AddFieldType(new G2Symbset(this, "Unknown"));
      AddFieldType(new G2Symbset(this, "Unknown1"));
      AddFieldType(new G2Symbset(this, "Unknown2"));
      AddFieldType(new G2Symbset(this, "Unknown3"));
      AddFieldType(new G2Symbset(this, "Unknown4"));
      AddFieldType(new G2Symbset(this, "Unknown5"));
      AddFieldType(new G2Symbset(this, "Unknown6"));
      // DeviceID is an integer, while its companion DeviceData is a G2Symbset.
      AddFieldType(new G2Integer(this, "DeviceID"));
      AddFieldType(new G2Symbset(this, "DeviceData"));
    }
  }
}
