/*
 * Sets up one concrete source on the G2X5Source base by filling two tables through protected
 * overrides. The first table holds operation layouts, keyed by numeric code, each given as a
 * semicolon-separated list of field names. The second binds each field name to a typed field
 * object. Every definition in both tables receives the instance itself, and the two tables are
 * tied together only by the field names, so a name must be spelled the same way in both.
 */
namespace CALMEZO {
    /// <summary>
    /// The class is sealed, so the two overrides below are final for this set of codes and fields;
    /// a variant with different layouts needs its own subclass of G2X5Source.
    /// </summary>
    public sealed class G2X5GKSource: G2X5Source {
        /// <summary>
        /// The base receives the identifying string "G2X5GKSource", which is spelled like the class
        /// name. The constructor does nothing else, so all of this source's content comes from the
        /// two overrides.
        /// </summary>
        public G2X5GKSource(): base("G2X5GKSource") {
        }

        /// <summary>
        /// Registers 51 layouts, one per numeric code, and no code appears twice. Every layout
        /// starts with the same eleven header fields, ProtocolID through СashierType, and ends with
        /// ErrorCode; only the fields between them differ. Adding a code means adding one
        /// AddOperDef call whose list follows that same header and ending.
        /// </summary>
        protected override void CreateOperDefs() {
            // Codes 1001 and 1003 share this minimal layout, in which the header is followed
            // directly by ErrorCode with no document or shift fields.
            AddOperDef(new G2OperDef(this, 1001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ErrorCode"));
            AddOperDef(new G2OperDef(this, 1003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ErrorCode"));
            // 1007 is the only 1xxx layout with document fields, adding DocumentType, DocumentID
            // and ShiftNumber after the header.
            AddOperDef(new G2OperDef(this, 1007, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ErrorCode"));
            // 2000 and 2001 have identical lists and are the only layouts that include ExtraInfo;
            // they place ShiftNumber after FODocumentNumber.
            AddOperDef(new G2OperDef(this, 2000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ExtraInfo;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ShiftNumber;ExtraInfo;ErrorCode"));
            // 2002 is the longest layout, at thirty names. Compared with 2003 it adds InputKind
            // between Amount and CardType, and GoodsType just before ErrorCode. Its goods section,
            // from GoodsPosID through GoodsType, reappears unchanged in 6019.
            AddOperDef(new G2OperDef(this, 2002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;InputKind;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;GoodsType;ErrorCode"));
            // 2003, 2006, 2009 and 2012 share this exact 28-name list. Each call passes its own
            // string, so editing one of them leaves the others as they are.
            AddOperDef(new G2OperDef(this, 2003, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2006, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2009, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2012, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode"));
            // 2015 adds FiscalDocNumber after FODocumentNumber but carries no goods fields. 2018
            // below is the same list without FiscalDocNumber, and 2022 is the same list with
            // CashRegisterMode inserted after FiscalDocNumber.
            AddOperDef(new G2OperDef(this, 2015, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;Currency;Amount;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2018, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2022, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;DiscountAmount;ErrorCode"));
            // 2024 is the only layout with Payment and the only one with UnknownSymbset1. It lists
            // CardNumber before CardType, the reverse of the goods-line layouts, so keep each
            // list's own order when copying names between them.
            AddOperDef(new G2OperDef(this, 2024, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;PayType;UnknownSymbset1;OperationType;CardNumber;CardType;Payment;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2025, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;CashRegisterMode;Text;ErrorCode"));
            AddOperDef(new G2OperDef(this, 2027, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;CardType;CardNumber;DiscountAmount;DiscountCode;ErrorCode"));
            // 2031 is the 2018 list with Payback inserted before ErrorCode, and it is the only
            // layout that uses Payback.
            AddOperDef(new G2OperDef(this, 2031, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;Currency;Amount;DiscountAmount;Payback;ErrorCode"));
            // 3000 ends its document fields at FODocumentNumber and carries no amount at all.
            AddOperDef(new G2OperDef(this, 3000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;ErrorCode"));
            // 3001 and 3002 are identical. 4040 below repeats them, except that CashBoxAmount
            // takes the place of Amount.
            AddOperDef(new G2OperDef(this, 3001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 3002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;Amount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 4040, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;FiscalDocNumber;CashRegisterMode;Currency;CashBoxAmount;ErrorCode"));
            // 5000 carries InputKind, CardType, CardNumber and OperationType after the document
            // fields, with no amount or goods fields.
            AddOperDef(new G2OperDef(this, 5000, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;FODocumentNumber;InputKind;CardType;CardNumber;OperationType;ErrorCode"));
            // Most 6xxx layouts drop the document fields and follow the header with ShiftNumber.
            // Codes 6001, 6005, 6007 to 6013, 6017, 6027 to 6029 and 6031 all use exactly this
            // header-plus-ShiftNumber list.
            AddOperDef(new G2OperDef(this, 6001, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            // 6004 is the only 6xxx layout that keeps DocumentType and DocumentID. It omits
            // FODocumentNumber and places ShiftNumber directly after DocumentID.
            AddOperDef(new G2OperDef(this, 6004, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;DocumentType;DocumentID;ShiftNumber;ServiceCode;Amount;PayType;PaymentCertificateNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6005, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            // 6006 adds CashBoxAmount and CashBoxDifference after ShiftNumber.
            AddOperDef(new G2OperDef(this, 6006, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;CashBoxAmount;CashBoxDifference;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6007, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6008, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6009, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6010, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6011, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6012, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6013, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6017, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6018, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;InputKind;ErrorCode"));
            // 6019 reuses the 2002 goods section but has neither document fields nor ShiftNumber,
            // so its goods fields follow the header directly.
            AddOperDef(new G2OperDef(this, 6019, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Currency;Amount;InputKind;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;GoodsType;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6020, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;KeyState;ErrorCode"));
            // DeniedOperaton is spelled here exactly as it is registered in CreateFieldTypes.
            AddOperDef(new G2OperDef(this, 6021, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DeniedOperaton;Text;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6023, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;PaymentCertificateNumber;ErrorCode"));
            // 6024, 6025 and 6026 share one list: the header plus ShiftNumber and DiscountAmount.
            AddOperDef(new G2OperDef(this, 6024, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6025, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6026, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DiscountAmount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6027, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6028, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6029, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6031, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6033, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;DeviceID;DeviceData;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6034, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;ShiftNumber;GoodsQuant;ErrorCode"));
            // 6035 and 6036 omit ShiftNumber; 6035 carries Text, GoodsQuant and Amount, while 6036
            // carries only BarCode.
            AddOperDef(new G2OperDef(this, 6035, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;Text;GoodsQuant;Amount;ErrorCode"));
            AddOperDef(new G2OperDef(this, 6036, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;BarCode;ErrorCode"));
            // 9002 is the only layout with Action and Description, both of which are registered as
            // G2String.
            AddOperDef(new G2OperDef(this, 9002, "ProtocolID;ProtocolVer;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;СashierID;СashierName;СashierType;Action;Description;ErrorCode"));
        }

        /// <summary>
        /// Registers 55 field types, one per name, with no name repeated. Each entry pairs a name
        /// with an object of type G2Symbset, G2Integer, G2String, G2DATE, G2Float or G2HEX. Every
        /// name used in CreateOperDefs has an entry here; keep that true when a new name is added
        /// to a layout.
        /// </summary>
        protected override void CreateFieldTypes() {
            // The header mixes types: ProtocolID, Manufactured, ModelID and CashRegisterID are
            // G2Symbset, while ProtocolVer and EventID are G2Integer.
            AddFieldType(new G2Symbset(this, "ProtocolID"));
            AddFieldType(new G2Integer(this, "ProtocolVer"));
            AddFieldType(new G2Integer(this, "EventID"));
            AddFieldType(new G2Symbset(this, "Manufactured"));
            AddFieldType(new G2Symbset(this, "ModelID"));
            AddFieldType(new G2String(this, "RetailerName"));
            AddFieldType(new G2Symbset(this, "CashRegisterID"));
            // DateTime is the only field of type G2DATE.
            AddFieldType(new G2DATE(this, "DateTime"));
            // In the three cashier names, the first letter is the Cyrillic Es rather than the
            // Latin C, both here and in every layout. A name retyped with a Latin C would be a
            // different string from the one the layouts use.
            AddFieldType(new G2Symbset(this, "СashierID"));
            AddFieldType(new G2String(this, "СashierName"));
            AddFieldType(new G2Integer(this, "СashierType"));
            AddFieldType(new G2Integer(this, "DocumentType"));
            // The document identifiers differ in type: DocumentID and FODocumentNumber are
            // G2Symbset, whereas FiscalDocNumber below is G2Integer.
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
            // The price, quantity and amount fields from GoodsPrice through Amount use G2Float, as
            // do GoodsPosDiscount, DiscountAmount, Payment, Payback, CashBoxAmount and
            // CashBoxDifference.
            AddFieldType(new G2Float(this, "GoodsPrice"));
            AddFieldType(new G2Float(this, "GoodsQuant"));
            AddFieldType(new G2Float(this, "GoodsAmount"));
            AddFieldType(new G2Float(this, "Amount"));
            AddFieldType(new G2Integer(this, "InputKind"));
            AddFieldType(new G2Integer(this, "CardType"));
            // CardNumber is a G2Symbset while CardType is a G2Integer, so these two neighbours in
            // a layout take different types.
            AddFieldType(new G2Symbset(this, "CardNumber"));
            AddFieldType(new G2Integer(this, "OperationType"));
            AddFieldType(new G2Float(this, "GoodsPosDiscount"));
            AddFieldType(new G2Float(this, "DiscountAmount"));
            AddFieldType(new G2Integer(this, "PayType"));
            AddFieldType(new G2Float(this, "Payment"));
            AddFieldType(new G2Float(this, "Payback"));
            // Currency is a G2Integer, unlike the G2Float amounts that follow it in the layouts.
            AddFieldType(new G2Integer(this, "Currency"));
            AddFieldType(new G2Integer(this, "FreeFieldLen"));
            // FreeField is the only field of type G2HEX.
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
            // PaymentCertificateNumber is a G2Symbset, while the other 6004 values around it,
            // ServiceCode, Amount and PayType, are G2Integer or G2Float.
            AddFieldType(new G2Symbset(this, "PaymentCertificateNumber"));
            AddFieldType(new G2Integer(this, "ServiceCode"));
            // ErrorCode, the last name in every layout, is a G2Integer.
            AddFieldType(new G2Integer(this, "ErrorCode"));
            AddFieldType(new G2Integer(this, "PromoType"));
            AddFieldType(new G2Symbset(this, "UnknownSymbset1"));
            // DeviceID is a G2Integer and DeviceData a G2Symbset; 6033 is the only layout that
            // uses them.
            AddFieldType(new G2Integer(this, "DeviceID"));
            AddFieldType(new G2Symbset(this, "DeviceData"));
        }
    }
}
