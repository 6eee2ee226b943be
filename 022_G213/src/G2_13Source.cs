/*
 * Describes the G2_13 record layout to its base source class. CreateOperDefs gives each event code
 * a semicolon-separated list of the field names its record carries, and CreateFieldTypes binds
 * each field name to a G2FieldType subclass whose Parse turns that field's text into a value. The
 * two tables are joined only by field name: every name in an operation list has an entry in
 * CreateFieldTypes, so a field that is added or renamed has to change in both. Each definition and
 * field type receives this source as its owner, and the G2FieldType constructor rejects a null
 * owner or a blank name.
 */
using System;

using PSBase;
using PSSDB;
using TORDENO;
using TORDENO.DataModel;
using PS3Intrf;
using PSServer3;

namespace G2_13
{
	/// <summary>
	/// Sealed concrete source whose own code is just the constructor and the two table-building
	/// overrides; everything else comes from G2_13_BaseSource.
	/// </summary>
	public sealed class G2_13Source : G2_13_BaseSource
	{
		/// <summary>
		/// nameof yields the literal "G2_13Source" for the base constructor, so renaming the class
		/// also changes that string.
		/// </summary>
		public G2_13Source() : base(nameof(G2_13Source))
		{
		}
		
		/// <summary>
		/// Описания операций
		/// </summary>
		protected override void CreateOperDefs()
		{
			// Every list starts with
			// ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime and
			// ends with ErrorCode, and all but 9001 follow DateTime with
			// CASHIERID;CASHIERName;CASHIERType. 1001 and 1003 share one list and differ only in
			// the code.
			AddOperDef(new G2OperDef(this, 1001, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;ErrorCode")); //1001	«Открыть смену»
			AddOperDef(new G2OperDef(this, 1003, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;ErrorCode")); //1003	«Закрыть смену»
			// 2000 and 2001 add DocumentType, DocumentNumber and ExtraInfo; from here on most
			// operations carry DocumentType and DocumentNumber.
			AddOperDef(new G2OperDef(this, 2000, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;ExtraInfo;ErrorCode")); //2000	«Открыть документ»
			AddOperDef(new G2OperDef(this, 2001, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;ExtraInfo;ErrorCode")); //2001	«Аннулировать документ»
			// 2002 differs from the identical 2003, 2006, 2009 and 2012 lists only by InputKind
			// after Amount. It carries both GoodsPosDiscount and DiscountAmount, and the
			// transformer stores GoodsPosDiscount when it is present.
			AddOperDef(new G2OperDef(this, 2002, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Amount;InputKind;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode")); //2002	«Продажа»
			AddOperDef(new G2OperDef(this, 2003, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode")); //2003	«Возврат продажи»
			AddOperDef(new G2OperDef(this, 2006, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode")); //2006	«Сторно продажи»
			AddOperDef(new G2OperDef(this, 2009, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode")); //2009	«Сторно возврата»
			AddOperDef(new G2OperDef(this, 2012, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;GoodsPosID;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode")); //2012	«Сторно позиции»
			// 2015 and 2018 carry only document totals, Amount and DiscountAmount, with no
			// per-position goods fields.
			AddOperDef(new G2OperDef(this, 2015, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;Amount;DiscountAmount;ErrorCode")); //2015	«Скидка на документ»
			AddOperDef(new G2OperDef(this, 2018, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;Amount;DiscountAmount;ErrorCode")); //2018	«Скидка на сумму продажи»
			// CashRegisterMode appears only in the 2022, 2025, 3001, 3002, 4002, 4040 and 6000
			// lists.
			AddOperDef(new G2OperDef(this, 2022, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;Amount;DiscountAmount;ErrorCode")); //2022	«Отмена документа»
			// 2024 is the only operation with PayType, Payment and Payback.
			AddOperDef(new G2OperDef(this, 2024, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;Amount;DiscountAmount;PayType;CardType;CardNumber;Payment;Payback;ErrorCode")); //2024	«Расчет по документу»
			// DocumentTextLen comes directly before DocumentText, as FreeFieldLen comes before
			// FreeField in 9000 and before Text in 9001.
			AddOperDef(new G2OperDef(this, 2025, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;DocumentTextLen;DocumentText;ErrorCode")); //2025	«Печать текста»
			AddOperDef(new G2OperDef(this, 2027, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;Amount;CardType;CardNumber;DiscountAmount;ErrorCode")); //2027	«Секция»
			AddOperDef(new G2OperDef(this, 3000, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;ErrorCode")); //3000	«Начало закрытия смены»
			AddOperDef(new G2OperDef(this, 3001, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;Amount;ErrorCode")); //3001	«Внесение»
			AddOperDef(new G2OperDef(this, 3002, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;Amount;ErrorCode")); //3002	«Выплата»
			// 4002 has the goods fields without BarCode, and it puts CashRegisterMode before
			// GoodsPosID.
			AddOperDef(new G2OperDef(this, 4002, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;GoodsPosID;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsAmount;Amount;CardType;CardNumber;GoodsPosDiscount;DiscountAmount;ErrorCode"));
			// 4040 is the longest list at 27 names, and its shift totals and counts appear in no
			// other operation.
			AddOperDef(new G2OperDef(this, 4040, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;SaleAmount;ReturnAmount;CashReinforcement;CashCollect;DocsDrawUp;IncludingBills;SaleCount;ReturnCount;CashReinforcementCnt;CashCollectCnt;CashBoxAmount;AllSaleAmount;AllReturn;ErrorCode")); //4040	«X-отчет по открытой смене»
			// 5000 and 5001 share one list and are the only ones with CardHolderName.
			AddOperDef(new G2OperDef(this, 5000, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;InputKind;CardType;CardNumber;CardHolderName;ErrorCode")); //5000	«Ввод карты»
			AddOperDef(new G2OperDef(this, 5001, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;InputKind;CardType;CardNumber;CardHolderName;ErrorCode")); //5001	«Проверка карты диллера»
			AddOperDef(new G2OperDef(this, 6000, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;DocumentType;DocumentNumber;CashRegisterMode;ErrorCode")); //6000	«Конец регистрации документа»
			AddOperDef(new G2OperDef(this, 7000, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;Activity;ErrorCode")); //7000	«Ответ на ENQ»
			AddOperDef(new G2OperDef(this, 9000, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;CASHIERID;CASHIERName;CASHIERType;FreeFieldLen;FreeField;ErrorCode")); //9000	«Свободное поле запроса»
			// 9001 is the only list without the cashier fields, and its free text goes into Text
			// rather than FreeField.
			AddOperDef(new G2OperDef(this, 9001, "ProtocolID;EventID;Manufactured;ModelID;RetailerName;CashRegisterID;DateTime;FreeFieldLen;Text;ErrorCode")); //9001	«Свободное поле»
		}

		/// <summary>
		/// Each name here gets one of G2Symbset, G2Integer, G2String, G2Float, G2DATE, G2ErrorCode
		/// or G2HEX, and that one entry serves every operation list above that names it.
		/// </summary>
		protected override void CreateFieldTypes()
		{
			AddFieldType(new G2Symbset(this, "ProtocolID"));
			AddFieldType(new G2Integer(this, "EventID"));
			AddFieldType(new G2Symbset(this, "Manufactured"));
			AddFieldType(new G2Symbset(this, "ModelID"));
			AddFieldType(new G2String(this, "RetailerName"));
			AddFieldType(new G2Symbset(this, "CashRegisterID"));
			AddFieldType(new G2DATE(this, "DateTime"));
			AddFieldType(new G2Symbset(this, "CASHIERID"));
			AddFieldType(new G2String(this, "CASHIERName"));
			AddFieldType(new G2Integer(this, "CASHIERType"));
			AddFieldType(new G2Integer(this, "DocumentType"));
			AddFieldType(new G2Integer(this, "DocumentNumber"));
			AddFieldType(new G2Integer(this, "CashRegisterMode"));
			AddFieldType(new G2String(this, "ExtraInfo"));
			AddFieldType(new G2Integer(this, "GoodsPosID"));
			AddFieldType(new G2Symbset(this, "BarCode"));
			AddFieldType(new G2Symbset(this, "GoodsItem"));
			AddFieldType(new G2String(this, "GoodsName"));
			// Prices, quantities, amounts and discounts use G2Float, while counts, codes and
			// lengths such as FreeFieldLen use G2Integer.
			AddFieldType(new G2Float(this, "GoodsPrice"));
			AddFieldType(new G2Float(this, "GoodsQuant"));
			AddFieldType(new G2Float(this, "GoodsAmount"));
			AddFieldType(new G2Float(this, "Amount"));
			AddFieldType(new G2Integer(this, "InputKind"));
			AddFieldType(new G2Integer(this, "CardType"));
			// CardNumber is text, and the transformer's CardType delegate tests it for blank
			// before using the card type.
			AddFieldType(new G2String(this, "CardNumber"));
			AddFieldType(new G2String(this, "CardHolderName"));
			AddFieldType(new G2Float(this, "GoodsPosDiscount"));
			AddFieldType(new G2Float(this, "DiscountAmount"));
			AddFieldType(new G2Integer(this, "PayType"));
			AddFieldType(new G2Float(this, "Payment"));
			AddFieldType(new G2Float(this, "Payback"));
			AddFieldType(new G2Integer(this, "FreeFieldLen"));
			AddFieldType(new G2String(this, "FreeField"));
			AddFieldType(new G2String(this, "Text"));
			AddFieldType(new G2Integer(this, "DocumentTextLen"));
			AddFieldType(new G2String(this, "DocumentText"));
			AddFieldType(new G2Integer(this, "Activity"));
			AddFieldType(new G2Float(this, "SaleAmount"));
			AddFieldType(new G2Float(this, "ReturnAmount"));
			AddFieldType(new G2Float(this, "CashReinforcement"));
			AddFieldType(new G2Float(this, "CashCollect"));
			AddFieldType(new G2Integer(this, "DocsDrawUp"));
			AddFieldType(new G2Integer(this, "IncludingBills"));
			AddFieldType(new G2Integer(this, "SaleCount"));
			AddFieldType(new G2Integer(this, "ReturnCount"));
			AddFieldType(new G2Integer(this, "CashReinforcementCnt"));
			AddFieldType(new G2Integer(this, "CashCollectCnt"));
			AddFieldType(new G2Float(this, "CashBoxAmount"));
			AddFieldType(new G2Float(this, "AllSaleAmount"));
			AddFieldType(new G2Float(this, "AllReturn"));
			// ErrorCode ends every operation list and is the only field with its own G2ErrorCode
			// type.
			AddFieldType(new G2ErrorCode(this, "ErrorCode"));
			AddFieldType(new G2HEX(this, "CheckSum"));
		}
	}
}
