/*
 * Declares, for the source registered under the name "G2X5NQTSDSource", a table of numeric
 * operation codes, each paired with a semicolon-separated list of field names, and a table that
 * gives each field name a value type. CreateOperDefs adds one G2OperDef per code through
 * AddOperDef, and CreateFieldTypes adds one typed field object per name through AddFieldType; both
 * override members of G2X5Source. Within this file the two tables share nothing but the name
 * strings: each name used in a code's list is registered in CreateFieldTypes under the same
 * spelling, so renaming a field means editing both methods. Every list opens with ProtocolID,
 * ProtocolVer, EventID and RetailerName and closes with ErrorCode.
 */
using System;

using PSBase;

namespace CALMEZO
{
	/// <summary>
	/// Sealed and declares no fields of its own; everything it sets up goes through the two Add
	/// calls made in the overridden methods below.
	/// </summary>
	public sealed class G2X5NQTSDSource : G2X5Source
	{   
		/// <summary>
		/// Hands its own class name to the base constructor as a literal string; renaming the class
		/// leaves this string unchanged, so the two must be kept in step by hand if they are meant
		/// to match.
		/// </summary>
		public G2X5NQTSDSource () : base( "G2X5NQTSDSource" )
		{
		}
			

		/// <summary>
		/// Registers 57 definitions, one per distinct code, all passing null for the argument
		/// marked base. Lists for the 7xxx, 9xxx and 10xxx codes include TSDRegisterID right after
		/// RetailerName, while the 8xxx, 20xxx and 30xxx lists omit it and go straight to DateTime.
		/// </summary>
		protected override void CreateOperDefs ()
		{
			// 7001 and 7002 share the same nine-name list; they are separate entries, so editing
			// one list leaves the other as it is.
			AddOperDef( new G2OperDef ( this,
				7001,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				7002,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;ErrorCode",
				/* base */ null
			));

			// Same as 7001 with TSDMode inserted between DateTime and UserID, giving ten names.
			AddOperDef( new G2OperDef ( this,
				7003,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;TSDMode;UserID;UserName;ErrorCode",
				/* base */ null
			));

			// Adds document fields before ErrorCode; DocIDSap is registered as G2Symbset and
			// DocIdNQ as G2Integer, so the two differ in type despite the similar names.
			AddOperDef( new G2OperDef ( this,
				7004,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;DocIDSap;DocIdNQ;ShipperID;InputType;ErrorCode",
				/* base */ null
			));

			// Extends 7004's list with BufferID, BufferOper and IncludeNDS placed right after
			// UserName, 16 names in all.
			AddOperDef( new G2OperDef ( this,
				7005,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BufferOper;IncludeNDS;DocIDSap;DocIdNQ;ShipperID;InputType;ErrorCode",
				/* base */ null
			));

			// 70051 repeats 7005's list exactly; the five-digit codes 70051 to 70053 are added
			// here between 7005 and 7006 although they are numerically larger than 7006.
			AddOperDef( new G2OperDef ( this,
				70051,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BufferOper;IncludeNDS;DocIDSap;DocIdNQ;ShipperID;InputType;ErrorCode",
				/* base */ null
			));

			// 70052 and 70053 carry identical lists: 7005's without IncludeNDS, DocIDSap, DocIdNQ
			// and ShipperID, leaving 12 names.
			AddOperDef( new G2OperDef ( this,
				70052,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BufferOper;InputType;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				70053,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BufferOper;InputType;ErrorCode",
				/* base */ null
			));

			// 7006 and 7009 describe an item by BarCode, GoodsItem and GoodsName after BufferID;
			// 7006 then adds InputGoodsType and StatusAddGoods, while 7009 has QtyZakaz instead.
			AddOperDef( new G2OperDef ( this,
				7006,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BarCode;GoodsItem;GoodsName;InputGoodsType;StatusAddGoods;ErrorCode",
				/* base */ null
			));

			// The quantities QtyZakaz, QTYAdd and QTYOld and the Price are registered as G2Float,
			// while PriceType is G2Integer; the list has 17 names.
			AddOperDef( new G2OperDef ( this,
				7007,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BarCode;GoodsItem;QtyZakaz;QTYAdd;QTYOld;Price;PriceType;ErrorCode",
				/* base */ null
			));

			// 7008 and 7010 share one list, the common header with TSDRegisterID plus BufferID and
			// ErrorCode.
			AddOperDef( new G2OperDef ( this,
				7008,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				7009,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;BarCode;GoodsItem;GoodsName;QtyZakaz;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				7010,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;BufferID;ErrorCode",
				/* base */ null
			));

			// 8001 opens the 8xxx group, whose lists have no TSDRegisterID; here DocIdNQ comes
			// before BufferID, the reverse of the order in 7005.
			AddOperDef( new G2OperDef ( this,
				8001,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;DocIdNQ;BufferID;BufferOper;IncludeNDS;ErrorCode",
				/* base */ null
			));

			// Uses QTY rather than the QtyZakaz or QTYAdd names of the 7xxx group, and lists
			// GoodsItem before BarCode, the reverse of 7006 to 7009.
			AddOperDef( new G2OperDef ( this,
				8002,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;GoodsItem;BarCode;QTY;Price;GoodsOperation;ErrorCode",
				/* base */ null
			));

			// OldVal and NewVal are registered as G2Symbset; 8006 and 8007 reuse them, while 8008
			// switches to OldValDate and NewValDate, registered as G2DATE.
			AddOperDef( new G2OperDef ( this,
				8003,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;GoodsItem;GoodsChange;OldVal;NewVal;ErrorCode",
				/* base */ null
			));

			// 8004, 8005, 8009 and 8011 all carry the same nine-name list ending in BufferID and
			// ErrorCode.
			AddOperDef( new G2OperDef ( this,
				8004,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				8005,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				8006,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;OldVal;NewVal;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				8007,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;OldVal;NewVal;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				8008,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;OldValDate;NewValDate;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				8009,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;ErrorCode",
				/* base */ null
			));

			// Only 8010 uses DocIDNew, registered as G2Symbset.
			AddOperDef( new G2OperDef ( this,
				8010,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;DocIDNew;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				8011,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;BufferID;ErrorCode",
				/* base */ null
			));

			// 9004 matches 10001 name for name; the 9xxx pallet lists that follow extend it after
			// InputType.
			AddOperDef( new G2OperDef ( this,
				9004,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;ErrorCode",
				/* base */ null
			));

			// A literal split across lines with + still forms one list; each piece ends in a
			// semicolon, so InputType and PalletOper stay separate names rather than joining into
			// InputTypePalletOper. 9005 places PalletSSCCNew before ShipperID, while 9006 to 9009
			// place it after DocID.
			AddOperDef( new G2OperDef ( this,
				9005,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;" +
				"PalletOper;InputPalletType;PalletSSCCNew;ShipperID;NumberPD;DocID;ErrorCode",
				/* base */ null
			));

			// 9006 and 9007 differ only in their last name before ErrorCode: PalletOpenedNew in
			// 9006, PalletWreckNew in 9007.
			AddOperDef( new G2OperDef ( this,
				9006,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;" +
				"PalletOper;ShipperID;NumberPD;DocID;PalletSSCCNew;PalletExistNew;PalletOpenedNew;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				9007,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;" +
				"PalletOper;ShipperID;NumberPD;DocID;PalletSSCCNew;PalletExistNew;PalletWreckNew;ErrorCode",
				/* base */ null
			));

			// Adds PalletWeightRC and PalletWeightFact, both G2Float, and PalletWeightDiffNew,
			// which is registered as G2Integer.
			AddOperDef( new G2OperDef ( this,
				9008,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;" +
				"PalletOper;ShipperID;NumberPD;DocID;PalletSSCCNew;PalletExistNew;PalletWeightRC;PalletWeightFact;PalletWeightDiffNew;ErrorCode",
				/* base */ null
			));

			// Combines the fields of 9006 to 9008 and adds PalletID, with PalletExistNew moved
			// after the weight fields; the three joined pieces yield 23 names.
			AddOperDef( new G2OperDef ( this,
				9009,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;" +
				"PalletOper;ShipperID;NumberPD;DocID;PalletSSCCNew;PalletID;PalletWeightRC;PalletWeightFact;PalletWeightDiffNew;PalletExistNew;" +
				"PalletWreckNew;PalletOpenedNew;ErrorCode",
				/* base */ null
			));

			// 10000 is the TSD header with TSDMode and ErrorCode only; 10001 adds InputType.
			AddOperDef( new G2OperDef ( this,
				10000,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				10001,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;ErrorCode",
				/* base */ null
			));

			// 10002, 10003 and 10007 share a layout and differ in one name after InputType:
			// InputPalletType, PalletOper and PalletDocOper respectively.
			AddOperDef( new G2OperDef ( this,
				10002,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;InputPalletType;" +
				"PalletSSCCNew;PalletExistNew;PalletWeightRC;PalletWeightFact;ShipperID;NumberPD;DocID;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				10003,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;PalletOper;PalletSSCCNew;PalletExistNew;" +
				"PalletWeightRC;PalletWeightFact;ShipperID;NumberPD;DocID;ErrorCode",
				/* base */ null
			));

			// 10004 and 10008 also share a layout, with PalletOper here replaced by ChangeType in
			// 10008; both carry the row counts PalletRowQty and PalletRowCounted and the item
			// fields GoodsItemNew, GoodsNameNew, QtyDocNew and QtyFactNew.
			AddOperDef( new G2OperDef ( this,
				10004,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;PalletOper;PalletSSCCNew;PalletRowQty;" +
				"PalletRowCounted;PalletWeightRC;PalletWeightFact;GoodsItemNew;GoodsNameNew;QtyDocNew;QtyFactNew;ShipperID;NumberPD;DocID;ErrorCode",
				/* base */ null
			));

			// 10005 and 10006 carry the pallet operation header up to DocID; 10006 adds
			// UncounedSSCC, spelled exactly as registered in CreateFieldTypes.
			AddOperDef( new G2OperDef ( this,
				10005,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;PalletOper;ShipperID;NumberPD;DocID;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				10006,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;PalletOper;ShipperID;NumberPD;DocID;" +
				"UncounedSSCC;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				10007,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;PalletDocOper;PalletSSCCNew;PalletExistNew;" +
				"PalletWeightRC;PalletWeightFact;ShipperID;NumberPD;DocID;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				10008,
				"ProtocolID;ProtocolVer;EventID;RetailerName;TSDRegisterID;DateTime;UserID;UserName;TSDMode;InputType;ChangeType;PalletSSCCNew;PalletRowQty;PalletRowCounted;" +
				"PalletWeightRC;PalletWeightFact;GoodsItemNew;GoodsNameNew;QtyDocNew;QtyFactNew;ShipperID;NumberPD;DocID;ErrorCode",
				/* base */ null
			));

			// 20001 and 20003 carry the same list; the 20xxx lists have neither TSDRegisterID nor
			// TSDMode and begin their body with PalletDocOper.
			AddOperDef( new G2OperDef ( this,
				20001,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;PalletDocOper;DocID;ActType;ShipperID;NumberPD;ErrorCode",
				/* base */ null
			));

			// 20002 records each pallet flag as an Old and New pair (weight difference, exist,
			// wreck, opened), while 20004 keeps only the New half and orders DocID after NumberPD
			// instead of before ActType.
			AddOperDef( new G2OperDef ( this,
				20002,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;PalletDocOper;DocID;ActType;ShipperID;NumberPD;PalletSSCCNew;PalletID;PalletWeightRC;PalletWeightFact;" +
				"PalletWeightDiffOld;PalletWeightDiffNew;PalletExistOld;PalletExistNew;PalletWreckOld;PalletWreckNew;PalletOpenedOld;PalletOpenedNew;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				20003,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;PalletDocOper;DocID;ActType;ShipperID;NumberPD;ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				20004,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;PalletDocOper;ActType;ShipperID;NumberPD;DocID;PalletSSCCNew;PalletID;PalletWeightRC;PalletWeightFact;" +
				"PalletWeightDiffNew;PalletExistNew;PalletWreckNew;PalletOpenedNew;ErrorCode",
				/* base */ null
			));

			// Every 30xxx list includes ARQBufferID; 30001 carries the same pallet fields after
			// NumberPD that 20004 carries after DocID.
			AddOperDef( new G2OperDef ( this,
				30001,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;" +
				"PalletDocOper;ARQBufferID;ShipperID;NumberPD;" + 
				"PalletSSCCNew;PalletID;PalletWeightRC;PalletWeightFact;PalletWeightDiffNew;PalletExistNew;" +
				"PalletWreckNew;PalletOpenedNew;" + 
				"ErrorCode",
				/* base */ null
			));

			// 30002 places ActDiffType before ActType, followed by ShipperID and NumberPD; 30005,
			// 30006 and 30008 share one list that moves ShipperID and NumberPD ahead of ActType
			// instead.
			AddOperDef( new G2OperDef ( this,
				30002,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;" +
				"PalletDocOper;ARQBufferID;ActDiffType;ActType;ShipperID;NumberPD;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30003,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ActType;" +
				"PalletDocOper;ErrorCode",
				/* base */ null
			));

			// Records 14 attributes each as an Old and New pair, from DispatchTimeOld to
			// RequestNumberNew, for 40 names in all; the two time pairs are G2DATE, the two pallet
			// quantity pairs G2Integer and the rest G2String.
			AddOperDef( new G2OperDef ( this,
				30004,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ActType;" +
				"PalletDocOper;" +
				"DispatchTimeOld;DispatchTimeNew;ArriveTimeOld;ArriveTimeNew;CarMarkOld;CarMarkNew;" +
				"CarIDOld;CarIDNew;VanConditionOld;VanConditionNew;PalletQtyDocOld;PalletQtyDocNew;PalletQtyFactOld;PalletQtyFactNew;" +
				"CommitteeResumeOld;CommitteeResumeNew;" +
				"DirectorOld;DirectorNew;SecurityOld;SecurityNew;GoodsManagerOld;GoodsManagerNew;" +
				"DriverOld;DriverNew;SorterOld;SorterNew;RequestNumberOld;RequestNumberNew;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30005,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;ActType;" +
				"PalletDocOper;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30006,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;ActType;" +
				"PalletDocOper;" +
				"ErrorCode",
				/* base */ null
			));

			// 30007 describes one changed item as Old and New pairs of SSCC, item, name, actual
			// and document quantity and price; GoodsItemOld and GoodsItemNew are registered as
			// G2String while plain GoodsItem is G2Symbset.
			AddOperDef( new G2OperDef ( this,
				30007,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;ActType;" + 
				"PalletDocOper;ChangeType;PalletSSCCOld;PalletSSCCNew;GoodsItemOld;GoodsItemNew;GoodsNameOld;GoodsNameNew;QtyFactOld;QtyFactNew;" +
				"QtyDocOld;QtyDocNew;PriceOld;PriceNew;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30008,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;ActType;" +
				"PalletDocOper;" +
				"ErrorCode",
				/* base */ null
			));

			// 30009 and 30010 share a list that ends with EventType where other 30xxx lists have
			// ActType and PalletDocOper.
			AddOperDef( new G2OperDef ( this,
				30009,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;EventType;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30010,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;EventType;" +
				"ErrorCode",
				/* base */ null
			));

			// 30011 and 30012 both carry the New half of the committee fields from 30004; 30011
			// adds PalletMissedSSCC, while 30012 replaces ShipperID and NumberPD with
			// ARQClosedActID, DocID and OrderID.
			AddOperDef( new G2OperDef ( this,
				30011,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ActDiffType;ShipperID;NumberPD;ActType;" +
				"PalletDocOper;CommitteeResumeNew;DirectorNew;SecurityNew;GoodsManagerNew;DriverNew;SorterNew;PalletMissedSSCC;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30012,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;ARQBufferID;ARQClosedActID;ActDiffType;DocID;ActType;" +
				"OrderID;PalletDocOper;CommitteeResumeNew;DirectorNew;SecurityNew;GoodsManagerNew;DriverNew;SorterNew;" +
				"ErrorCode",
				/* base */ null
			));

			// 30013 and 30014 differ only by PalletRowCounted, present in 30013 and absent from
			// 30014.
			AddOperDef( new G2OperDef ( this,
				30013,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;PalletDocOper;" +
				"PalletID;PalletRowQty;PalletRowCounted;ARQBufferID;DocID;ActType;ShipperID;NumberPD;" +
				"ErrorCode",
				/* base */ null
			));

			AddOperDef( new G2OperDef ( this,
				30014,
				"ProtocolID;ProtocolVer;EventID;RetailerName;DateTime;UserID;UserName;PalletDocOper;" + 
				"PalletID;PalletRowQty;ARQBufferID;DocID;ActType;ShipperID;NumberPD;" +
				"ErrorCode",
				/* base */ null
			));
		}


		/// <summary>
		/// Registers one typed field object per name using five classes: G2Symbset, G2Integer,
		/// G2String, G2DATE and G2Float. The class chosen is what sets a field's type here, and
		/// names that look alike do not always share one: GoodsItem is G2Symbset while GoodsItemNew
		/// is G2String.
		/// </summary>
		protected override void CreateFieldTypes ()
		{
			// ProtocolID is G2Symbset, but ProtocolVer and EventID, which follow it in every
			// operation list, are G2Integer.
			AddFieldType( new G2Symbset( this, "ProtocolID"));
			AddFieldType( new G2Integer( this, "ProtocolVer"));
			AddFieldType( new G2Integer( this, "EventID"));
			AddFieldType( new G2String( this, "RetailerName"));
			AddFieldType( new G2Symbset( this, "TSDRegisterID"));
			// The field named DateTime is registered with G2DATE, the same class used for the Old
			// and New date and time names further down.
			AddFieldType( new G2DATE( this, "DateTime"));
			AddFieldType( new G2Integer( this, "TSDMode"));
			AddFieldType( new G2Symbset( this, "UserID"));
			AddFieldType( new G2String( this, "UserName"));
			AddFieldType( new G2Symbset( this, "BufferID"));
			AddFieldType( new G2Integer( this, "BufferOper"));
			AddFieldType( new G2Symbset( this, "BarCode"));
			AddFieldType( new G2Symbset( this, "GoodsItem"));
			AddFieldType( new G2String( this, "GoodsName"));
			AddFieldType( new G2Integer( this, "InputGoodsType"));
			AddFieldType( new G2Integer( this, "StatusAddGoods"));
			AddFieldType( new G2Integer( this, "IncludeNDS"));
			AddFieldType( new G2Symbset( this, "DocIDSap"));
			AddFieldType( new G2Integer( this, "DocIdNQ"));
			AddFieldType( new G2Integer( this, "ShipperID"));
			AddFieldType( new G2Integer( this, "InputType"));
			AddFieldType( new G2Integer( this, "DocumentType"));
			AddFieldType( new G2Float( this, "Price"));
			AddFieldType( new G2Integer( this, "PriceType"));
			AddFieldType( new G2Float( this, "QtyZakaz"));
			AddFieldType( new G2Float( this, "QTY"));
			AddFieldType( new G2Float( this, "QTYAdd"));
			AddFieldType( new G2Float( this, "QTYOld"));
			AddFieldType( new G2Integer( this, "GoodsOperation"));
			AddFieldType( new G2Float( this, "GoodsAmount"));
			AddFieldType( new G2Integer( this, "GoodsChange"));
			AddFieldType( new G2Symbset( this, "OldVal"));
			AddFieldType( new G2Symbset( this, "NewVal"));
			AddFieldType( new G2DATE( this, "OldValDate"));
			AddFieldType( new G2DATE( this, "NewValDate"));
			AddFieldType( new G2Symbset( this, "DocIDNew"));
			AddFieldType( new G2String( this, "GoodsItemOld"));
			AddFieldType( new G2String( this, "GoodsItemNew"));
			AddFieldType( new G2String( this, "GoodsNameOld"));
			AddFieldType( new G2String( this, "GoodsNameNew"));
			AddFieldType( new G2Float( this, "PriceOld"));
			AddFieldType( new G2Float( this, "PriceNew"));
			AddFieldType( new G2Integer( this, "PalletOper"));
			AddFieldType( new G2Integer( this, "InputPalletType"));
			// Both SSCC names here are G2String, unlike UncounedSSCC further down, which is
			// G2Symbset.
			AddFieldType( new G2String( this, "PalletSSCCNew"));
			AddFieldType( new G2String( this, "PalletSSCCOld"));
			// Weights are G2Float, but the difference values PalletWeightDiffOld and
			// PalletWeightDiffNew below are G2Integer.
			AddFieldType( new G2Float( this, "PalletWeightRC"));
			AddFieldType( new G2Float( this, "PalletWeightFact"));
			AddFieldType( new G2Symbset( this, "PalletID"));
			AddFieldType( new G2Integer( this, "PalletRowQty"));
			AddFieldType( new G2Integer( this, "PalletRowCounted"));
			AddFieldType( new G2Float( this, "QtyDocOld"));
			AddFieldType( new G2Float( this, "QtyDocNew"));
			AddFieldType( new G2Float( this, "QtyFactOld"));
			AddFieldType( new G2Float( this, "QtyFactNew"));
			AddFieldType( new G2Symbset( this, "UncounedSSCC"));
			AddFieldType( new G2Integer( this, "PalletDocOper"));
			AddFieldType( new G2Symbset( this, "DocID"));
			AddFieldType( new G2Symbset( this, "ARQBufferID"));
			AddFieldType( new G2Symbset( this, "ARQClosedActID"));
			AddFieldType( new G2Symbset( this, "OrderID"));
			// NumberPD is G2String, though ShipperID, which comes just before it in the lists
			// above that have NumberPD, is G2Integer.
			AddFieldType( new G2String( this, "NumberPD"));
			AddFieldType( new G2Integer( this, "ActType"));
			AddFieldType( new G2Integer( this, "PalletWeightDiffOld"));
			AddFieldType( new G2Integer( this, "PalletWeightDiffNew"));
			AddFieldType( new G2Integer( this, "PalletExistOld"));
			AddFieldType( new G2Integer( this, "PalletExistNew"));
			AddFieldType( new G2Integer( this, "PalletWreckOld"));
			AddFieldType( new G2Integer( this, "PalletWreckNew"));
			AddFieldType( new G2Integer( this, "PalletOpenedOld"));
			AddFieldType( new G2Integer( this, "PalletOpenedNew"));
			AddFieldType( new G2Integer( this, "ActDiffType"));
			AddFieldType( new G2DATE( this, "DispatchTimeOld"));
			AddFieldType( new G2DATE( this, "DispatchTimeNew"));
			AddFieldType( new G2DATE( this, "ArriveTimeOld"));
			AddFieldType( new G2DATE( this, "ArriveTimeNew"));
			AddFieldType( new G2String( this, "CarMarkOld"));
			AddFieldType( new G2String( this, "CarMarkNew"));
			AddFieldType( new G2String( this, "CarIDOld"));
			AddFieldType( new G2String( this, "CarIDNew"));
			AddFieldType( new G2String( this, "VanConditionOld"));
			AddFieldType( new G2String( this, "VanConditionNew"));
			AddFieldType( new G2Integer( this, "PalletQtyDocOld"));
			AddFieldType( new G2Integer( this, "PalletQtyDocNew"));
			AddFieldType( new G2Integer( this, "PalletQtyFactOld"));
			AddFieldType( new G2Integer( this, "PalletQtyFactNew"));
			AddFieldType( new G2String( this, "CommitteeResumeOld"));
			AddFieldType( new G2String( this, "CommitteeResumeNew"));
			AddFieldType( new G2String( this, "DirectorOld"));
			AddFieldType( new G2String( this, "DirectorNew"));
			AddFieldType( new G2String( this, "SecurityOld"));
			AddFieldType( new G2String( this, "SecurityNew"));
			AddFieldType( new G2String( this, "GoodsManagerOld"));
			AddFieldType( new G2String( this, "GoodsManagerNew"));
			AddFieldType( new G2String( this, "DriverOld"));
			AddFieldType( new G2String( this, "DriverNew"));
			AddFieldType( new G2String( this, "SorterOld"));
			AddFieldType( new G2String( this, "SorterNew"));
			AddFieldType( new G2String( this, "RequestNumberOld"));
			AddFieldType( new G2String( this, "RequestNumberNew"));
			AddFieldType( new G2Integer( this, "ChangeType"));
			AddFieldType( new G2Integer( this, "EventType"));
			AddFieldType( new G2String( this, "PalletMissedSSCC"));
			AddFieldType( new G2String( this, "PalletOverageSSCC"));
			AddFieldType( new G2String( this, "StorageManager"));
			AddFieldType( new G2Integer( this, "EditType"));
			// ErrorCode, the last name in every operation list, is registered as G2Integer.
			AddFieldType( new G2Integer( this, "ErrorCode"));
		}
	} /* G2X5NQTSDSource */
} /* CALMEZO */
