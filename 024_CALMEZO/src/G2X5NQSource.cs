/*
 * Builds two lookup tables for one source named "G2X5NQSource": numbered operation definitions and
 * named field types. Each operation definition pairs a numeric code with a semicolon-separated
 * list of field names. Each field type pairs one such name with a value kind: symbol set, integer,
 * string, date, float or hex. The tables are linked only by name, so every name used in an
 * operation list also has to be registered in CreateFieldTypes with exactly the same spelling. The
 * class keeps no state of its own and fills both tables only through AddOperDef and AddFieldType.
 */
namespace CALMEZO
{
    /// <inheritdoc/>
    public sealed class G2X5NQSource : G2X5Source
    {
        /// <summary>Инициализирует класс G2X5NQSource.</summary>
        public G2X5NQSource() : base("G2X5NQSource")
        {
        }

        /// <inheritdoc/>
        protected override void CreateOperDefs()
        {
            // Every list starts with the same eight names, ProtocolID through DateTime. All lists
            // except 6037 and 6038 then carry the three cashier names and end with ErrorCode.
            // Codes 1001 and 1003 hold just that header, which is 12 names in all.
            AddOperDef(new G2OperDef(this, 1001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ErrorCode", null));
            // Same list as 1001. Each code gets its own copy of the string, so editing one code's
            // list leaves the others unchanged.
            AddOperDef(new G2OperDef(this, 1003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ErrorCode", null));
            // Adds DocumentType, DocumentID and ShiftNumber between the cashier fields and
            // ErrorCode. Code 6001 below repeats this list exactly.
            AddOperDef(new G2OperDef(this, 1007, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ErrorCode", null));
            // Codes 2000 and 2001 share this list. It adds FODocumentNumber after DocumentID and
            // ExtraInfo (a string) before ErrorCode.
            AddOperDef(new G2OperDef(this, 2000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ExtraInfo;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 2001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ExtraInfo;ErrorCode", null));
            // This is the longest list, with 31 names. After the header it carries the document
            // fields, one goods position (GoodsPosID through GoodsAmount), Currency and Amount,
            // card data and discounts, and then GoodsType and PromoType, which no other goods list
            // has.
            AddOperDef(new G2OperDef(this, 2002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;InputKind;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;GoodsType;PromoType;ErrorCode", null));
            // Codes 2003, 2006, 2009 and 2012 share this 28-name list. It is the 2002 list without
            // InputKind, GoodsType and PromoType.
            AddOperDef(new G2OperDef(this, 2003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 2006, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 2009, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 2012, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode", null));
            // Carries both FODocumentNumber, typed as a symbol set, and FiscalDocNumber, typed as
            // an integer. The two are separate names, so they need separate entries in
            // CreateFieldTypes.
            AddOperDef(new G2OperDef(this, 2015, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;Currency;Amount;DiscountAmount;ErrorCode", null));
            // Codes 2016 and 2017 are identical. They match 1007 with FODocumentNumber added.
            AddOperDef(new G2OperDef(this, 2016, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 2017, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ErrorCode", null));
            // Holds the totals of a document (Currency, Amount, DiscountAmount) without any goods
            // position.
            AddOperDef(new G2OperDef(this, 2018, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;ErrorCode", null));
            // Like 2015, with CashRegisterMode (an integer) inserted before Currency.
            AddOperDef(new G2OperDef(this, 2022, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;DiscountAmount;ErrorCode", null));
            // Payment data follows the totals here: PayType, then UnknownSymbset1, then
            // OperationType. CardNumber comes before CardType in this list, the reverse of the
            // goods lists, so lists share a layout only in their common header.
            AddOperDef(new G2OperDef(this, 2024, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;PayType;UnknownSymbset1;OperationType;CardNumber;CardType;Payment;ErrorCode", null));
            // Text is registered as a string.
            AddOperDef(new G2OperDef(this, 2025, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;CashRegisterMode;Text;ErrorCode", null));
            // DiscountCode is an integer, while DiscountAmount is a float.
            AddOperDef(new G2OperDef(this, 2027, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;CardType;CardNumber;DiscountAmount;DiscountCode;ErrorCode", null));
            // Payback is a float, like Amount.
            AddOperDef(new G2OperDef(this, 2031, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;Payback;ErrorCode", null));
            // Holds only the document fields, ending at FODocumentNumber.
            AddOperDef(new G2OperDef(this, 3000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ErrorCode", null));
            // Codes 3001 and 3002 are identical. They match 2022 without DiscountAmount.
            AddOperDef(new G2OperDef(this, 3001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 3002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;ErrorCode", null));
            // Uses CashBoxAmount instead of Amount. That is a separate name with its own float
            // entry.
            AddOperDef(new G2OperDef(this, 4040, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;CashBoxAmount;ErrorCode", null));
            // Card input data (InputKind, CardType, CardNumber) plus OperationType, with no
            // amounts.
            AddOperDef(new G2OperDef(this, 5000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;InputKind;CardType;CardNumber;OperationType;ErrorCode", null));
            // Same names as 1007.
            AddOperDef(new G2OperDef(this, 6001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ErrorCode", null));
            // Codes 6002 and 6003 are identical. ServiceCode and PayType are integers, and Amount
            // is a float.
            AddOperDef(new G2OperDef(this, 6002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;ErrorCode", null));
            // The 6002 list with PaymentCertificateNumber (a symbol set) added before ErrorCode.
            AddOperDef(new G2OperDef(this, 6004, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;PaymentCertificateNumber;ErrorCode", null));
            // From here on, most 6000-range lists skip the document fields and put ShiftNumber
            // right after the cashier fields. Codes 6005 and 6007 through 6017 all use this
            // 13-name list.
            AddOperDef(new G2OperDef(this, 6005, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
            // Adds two floats, CashBoxAmount and CashBoxDifference, to the shift header.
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
            // The shift header plus InputKind.
            AddOperDef(new G2OperDef(this, 6018, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;InputKind;ErrorCode", null));
            // Carries the goods position fields of 2002 but no document fields and no ShiftNumber.
            // It keeps GoodsType and leaves out PromoType.
            AddOperDef(new G2OperDef(this, 6019, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;InputKind;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;GoodsType;ErrorCode", null));
            // KeyState is the only key field any list uses.
            AddOperDef(new G2OperDef(this, 6020, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;KeyState;ErrorCode", null));
            // DeniedOperaton is spelled here exactly as in CreateFieldTypes. Correcting the
            // spelling in only one place would break the match between the two tables.
            AddOperDef(new G2OperDef(this, 6021, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DeniedOperaton;Text;ErrorCode", null));
            // The shift header plus PaymentCertificateNumber, with no amount.
            AddOperDef(new G2OperDef(this, 6023, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;PaymentCertificateNumber;ErrorCode", null));
            // Codes 6024, 6025 and 6026 share this list, which is the shift header plus
            // DiscountAmount.
            AddOperDef(new G2OperDef(this, 6024, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6025, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6026, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode", null));
            // Codes 6027 through 6031 repeat the plain 13-name shift list used by 6005.
            AddOperDef(new G2OperDef(this, 6027, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6028, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6029, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6030, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
            AddOperDef(new G2OperDef(this, 6031, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode", null));
            // DeviceID is registered as an integer and DeviceData as a symbol set.
            AddOperDef(new G2OperDef(this, 6033, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DeviceID;DeviceData;ErrorCode", null));
            // GoodsQuant appears here without any other goods field.
            AddOperDef(new G2OperDef(this, 6034, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;GoodsQuant;ErrorCode", null));
            // This list has no ShiftNumber. Text comes before GoodsQuant and Amount.
            AddOperDef(new G2OperDef(this, 6035, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;Text;GoodsQuant;Amount;ErrorCode", null));
            // Codes 6036 and 6039 are identical: the cashier header plus DeviceData, with no
            // ShiftNumber.
            AddOperDef(new G2OperDef(this, 6036, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DeviceData;ErrorCode", null));
            // Codes 6037 and 6038 are the only lists without the cashier fields and without
            // ErrorCode. They hold the eight-name header plus Text, 9 names in all.
            AddOperDef(new G2OperDef(this, 6037, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;Text", null));
            AddOperDef(new G2OperDef(this, 6038, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;Text", null));
            AddOperDef(new G2OperDef(this, 6039, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DeviceData;ErrorCode", null));
            // Action and Description are both strings. This is the only code above the 6000 range.
            AddOperDef(new G2OperDef(this, 9002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;Action;Description;ErrorCode", null));
        }

        /// <inheritdoc/>
        protected override void CreateFieldTypes()
        {
            // Each call registers one name with one value kind. Every name used in the lists above
            // has an entry here. Changing a kind affects every code that lists the name, for
            // example ProtocolID in all of them.
            AddFieldType(new G2Symbset(this, "ProtocolID"));
            // ProtocolVer and EventID are integers, while ProtocolID next to them is a symbol set.
            AddFieldType(new G2Integer(this, "ProtocolVer"));
            AddFieldType(new G2Integer(this, "EventID"));
            AddFieldType(new G2Symbset(this, "Manufactured"));
            AddFieldType(new G2Symbset(this, "ModelID"));
            AddFieldType(new G2String(this, "RetailerName"));
            AddFieldType(new G2Symbset(this, "CashRegisterID"));
            // DateTime is the only name registered with the date kind.
            AddFieldType(new G2DATE(this, "DateTime"));
            // The three cashier names begin with the same non-Latin letter С here and in every
            // list. A name retyped with a Latin C would be a different string and would no longer
            // match.
            AddFieldType(new G2Symbset(this, "СashierID"));
            AddFieldType(new G2String(this, "СashierName"));
            AddFieldType(new G2Integer(this, "СashierType"));
            AddFieldType(new G2Integer(this, "DocumentType"));
            // DocumentID and FODocumentNumber are symbol sets, while the neighbouring
            // FiscalDocNumber and ShiftNumber are integers.
            AddFieldType(new G2Symbset(this, "DocumentID"));
            AddFieldType(new G2Symbset(this, "FODocumentNumber"));
            AddFieldType(new G2Integer(this, "FiscalDocNumber"));
            AddFieldType(new G2Integer(this, "ShiftNumber"));
            AddFieldType(new G2Integer(this, "CashRegisterMode"));
            AddFieldType(new G2String(this, "ExtraInfo"));
            // GoodsPosID is an integer, while BarCode and GoodsItem are symbol sets.
            AddFieldType(new G2Integer(this, "GoodsPosID"));
            AddFieldType(new G2Symbset(this, "BarCode"));
            AddFieldType(new G2Symbset(this, "GoodsItem"));
            AddFieldType(new G2String(this, "GoodsName"));
            // Prices, quantities and all the amount-like names are floats, so GoodsQuant can hold
            // fractional values.
            AddFieldType(new G2Float(this, "GoodsPrice"));
            AddFieldType(new G2Float(this, "GoodsQuant"));
            AddFieldType(new G2Float(this, "GoodsAmount"));
            AddFieldType(new G2Float(this, "Amount"));
            AddFieldType(new G2Integer(this, "InputKind"));
            AddFieldType(new G2Integer(this, "CardType"));
            // CardNumber is a symbol set, while CardType and InputKind are integers.
            AddFieldType(new G2Symbset(this, "CardNumber"));
            AddFieldType(new G2Integer(this, "OperationType"));
            AddFieldType(new G2Float(this, "GoodsPosDiscount"));
            AddFieldType(new G2Float(this, "DiscountAmount"));
            AddFieldType(new G2Integer(this, "PayType"));
            AddFieldType(new G2Float(this, "Payment"));
            AddFieldType(new G2Float(this, "Payback"));
            // Currency is an integer code kept separate from the float Amount it accompanies.
            AddFieldType(new G2Integer(this, "Currency"));
            AddFieldType(new G2Integer(this, "FreeFieldLen"));
            // FreeField is the only name registered with the hex kind.
            AddFieldType(new G2HEX(this, "FreeField"));
            AddFieldType(new G2String(this, "Action"));
            AddFieldType(new G2String(this, "Description"));
            AddFieldType(new G2String(this, "Text"));
            // CashBoxAmount and CashBoxDifference are floats, as used by 4040 and 6006.
            AddFieldType(new G2Float(this, "CashBoxAmount"));
            AddFieldType(new G2Float(this, "CashBoxDifference"));
            AddFieldType(new G2Integer(this, "DiscountCode"));
            AddFieldType(new G2Integer(this, "GoodsType"));
            AddFieldType(new G2Integer(this, "KeyCode"));
            AddFieldType(new G2Integer(this, "KeyState"));
            // The spelling matches the 6021 list exactly.
            AddFieldType(new G2Integer(this, "DeniedOperaton"));
            // PaymentCertificateNumber is a symbol set, as used by 6004 and 6023.
            AddFieldType(new G2Symbset(this, "PaymentCertificateNumber"));
            AddFieldType(new G2Integer(this, "ServiceCode"));
            // ErrorCode is an integer. It is the last name in every list except 6037 and 6038.
            AddFieldType(new G2Integer(this, "ErrorCode"));
            AddFieldType(new G2Integer(this, "PromoType"));
            // UnknownSymbset1 is used only in the 2024 list.
            AddFieldType(new G2Symbset(this, "UnknownSymbset1"));
            AddFieldType(new G2Integer(this, "DeviceID"));
            // DeviceData is a symbol set, used by 6033, 6036 and 6039.
            AddFieldType(new G2Symbset(this, "DeviceData"));
        }
    }
}
