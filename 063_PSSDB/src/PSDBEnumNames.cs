/*
 * Provides display-name tables for the PSDB enums, one PSDBEnumNames subclass per enum. Each
 * constructor passes a number to the base constructor, then fills the indexer with one text per
 * enum value, so a table is complete as soon as it is constructed. In every class except the
 * currency one, the number passed equals the count of names assigned. Most texts are Russian, but
 * the edit and service tables reuse each value's identifier as its text.
 */
namespace PSSDB
{
	/// <summary>
	/// Названия значений PSDBActDiffType для справочника.
	/// </summary>
	public class PSDBActDiffTypes : PSDBEnumNames<PSDBActDiffType>
	{
		/// <summary>
		/// Three values, three names, matching the base argument.
		/// </summary>
		public PSDBActDiffTypes()
			: base(3)
		{
			this[PSDBActDiffType.Unknown] = "Неизвестно";
			this[PSDBActDiffType.DiffQuantity] = "Расхождение по количеству";
			this[PSDBActDiffType.DiffQuality] = "Расхождение по качеству";
		}
	}

	/// <summary>
	/// Названия значений PSDBBoxType для справочника.
	/// </summary>
	public class PSDBBoxTypes : PSDBEnumNames<PSDBBoxType>
	{
		public PSDBBoxTypes()
			: base(5)
		{
			// Unknown gets a text of its own here, like every other member; the four real box
			// sizes follow.
			this[PSDBBoxType.Unknown] = "Неизвестный за ненадобностью";
			this[PSDBBoxType.Pack] = "Пак";
			this[PSDBBoxType.Large] = "Большая";
			this[PSDBBoxType.Medium] = "Средняя";
			this[PSDBBoxType.Small] = "Маленькая";
		}
	}

	/// <summary>
	/// Названия значений PSDBCardOperationType для справочника.
	/// </summary>
	public class PSDBCardOperationTypes : PSDBEnumNames<PSDBCardOperationType>
	{
		/// <summary>
		/// Four names for the four card operation values.
		/// </summary>
		public PSDBCardOperationTypes()
			: base(4)
		{
			this[PSDBCardOperationType.Unknown] = "Неизвестное действие";
			this[PSDBCardOperationType.Payment] = "Списание";
			// The displayed word comes from this string, not from the member name: Return is shown
			// with a penalty text.
			this[PSDBCardOperationType.Return] = "Штраф";
			this[PSDBCardOperationType.Cancel] = "Отмена";
		}
	}

	/// <summary>
	/// Названия значений PSDBCardType для справочника.
	/// </summary>
	public class PSDBCardTypes : PSDBEnumNames<PSDBCardType>
	{
		/// <summary>
		/// Seven names, one for each card type including Unknown.
		/// </summary>
		public PSDBCardTypes()
			: base(7)
		{
			this[PSDBCardType.Unknown] = "Неизвестно";
			this[PSDBCardType.Discount] = "Дисконтная";
			this[PSDBCardType.Internal] = "Внутренняя";
			this[PSDBCardType.Loyalty] = "Бонусная";
			this[PSDBCardType.Alien] = "Чужая";
			this[PSDBCardType.Credit] = "Кредитная";
			this[PSDBCardType.Bonus] = "Карта бонусов";
		}
	}

	/// <summary>
	/// Названия значений PSDBCashierType для справочника.
	/// </summary>
	public class PSDBCashierTypes : PSDBEnumNames<PSDBCashierType>
	{
		public PSDBCashierTypes()
			: base(4)
		{
			this[PSDBCashierType.Unknown] = "Неизвестно";
			this[PSDBCashierType.Cashier] = "Кассир";
			// PowerCashier is displayed as the controller role rather than by its member name.
			this[PSDBCashierType.PowerCashier] = "Контролер";
			this[PSDBCashierType.Administrator] = "Администратор";
		}
	}

	/// <summary>
	/// Названия значений PSDBCurrencyType для справочника.
	/// </summary>
	public class PSDBCurrencyTypes : PSDBEnumNames<PSDBCurrencyType>
	{
		/// <summary>
		/// Only four currencies get names: Unknown, RUR, USD and EUR. Any other value has no entry
		/// in this table.
		/// </summary>
		public PSDBCurrencyTypes()
			: base(979)
		{
			this[PSDBCurrencyType.Unknown] = "Неизвестно";
			this[PSDBCurrencyType.RUR] = "Российской рубль";
			this[PSDBCurrencyType.USD] = "Доллар США";
			this[PSDBCurrencyType.EUR] = "Евро";
		}
	}

	/// <summary>
	/// Названия значений PSDBDeviceType для справочника.
	/// </summary>
	public class PSDBDeviceTypes : PSDBEnumNames<PSDBDeviceType>
	{
		/// <summary>
		/// Four device kinds, each given a descriptive Russian text.
		/// </summary>
		public PSDBDeviceTypes()
			: base(4)
		{
			this[PSDBDeviceType.Unknown] = "Неизвестно";
			this[PSDBDeviceType.Scanner] = "Сканнер штрих-кодов";
			this[PSDBDeviceType.MSR] = "Магнитный считыватель";
			this[PSDBDeviceType.Printer] = "Фискальный принтер";
		}
	}

	/// <summary>
	/// Названия значений PSDBEditType для справочника.
	/// </summary>
	public class PSDBEditTypes : PSDBEnumNames<PSDBEditType>
	{
		public PSDBEditTypes()
			: base(22)
		{
			// Every text in this table is the member's own identifier, so the display shows the
			// code name rather than a translation.
			this[PSDBEditType.Unknown] = "Unknown";
			this[PSDBEditType.EditNDS] = "EditNDS";
			this[PSDBEditType.EditNum] = "EditNum";
			this[PSDBEditType.EditDate] = "EditDate";
			this[PSDBEditType.EditDateDispatch] = "EditDateDispatch";
			this[PSDBEditType.EditDateArrive] = "EditDateArrive";
			this[PSDBEditType.EditCarMark] = "EditCarMark";
			this[PSDBEditType.EditCarID] = "EditCarID";
			this[PSDBEditType.EditVanCondition] = "EditVanCondition";
			this[PSDBEditType.EditValDoc] = "EditValDoc";
			this[PSDBEditType.EditValFact] = "EditValFact";
			this[PSDBEditType.EditCommitteeResume] = "EditCommitteeResume";
			this[PSDBEditType.EditDirector] = "EditDirector";
			this[PSDBEditType.EditSecurity] = "EditSecurity";
			this[PSDBEditType.EditGoodsManager] = "EditGoodsManager";
			this[PSDBEditType.EditDriver] = "EditDriver";
			this[PSDBEditType.EditSorter] = "EditSorter";
			this[PSDBEditType.EditRequestNumber] = "EditRequestNumber";
			this[PSDBEditType.EditSSCC] = "EditSSCC";
			this[PSDBEditType.EditGoodsItem] = "EditGoodsItem";
			this[PSDBEditType.EditGoodsName] = "EditGoodsName";
			this[PSDBEditType.EditPrice] = "EditPrice";
		}
	}

	/// <summary>
	/// Названия значений PSDBGoodType для справочника.
	/// </summary>
	public class PSDBGoodTypes : PSDBEnumNames<PSDBGoodType>
	{
		/// <summary>
		/// Three good types: Unknown, piece goods and weight goods.
		/// </summary>
		public PSDBGoodTypes()
			: base(3)
		{
			this[PSDBGoodType.Unknown] = "Неизвестно";
			this[PSDBGoodType.Piece] = "Штучный";
			this[PSDBGoodType.Gravimetric] = "Весовой";
		}
	}

	/// <summary>
	/// Названия значений PSDBInputKind для справочника.
	/// </summary>
	public class PSDBInputKinds : PSDBEnumNames<PSDBInputKind>
	{
		public PSDBInputKinds()
			: base(8)
		{
			this[PSDBInputKind.Unknown] = "Неизвестно";
			this[PSDBInputKind.Scanner] = "ШК-сканирование";
			this[PSDBInputKind.Manual] = "Ручной ввод (с клавиатуры)";
			this[PSDBInputKind.Selection] = "Выбор из списка";
			this[PSDBInputKind.Automatic] = "Автоматический ввод (без участия оператора)";
			// ManualCode and ManuaBarcode are both manual entry; their texts differ only by the
			// parenthesised suffix on ManualCode.
			this[PSDBInputKind.ManualCode] = "Ручной ввод (ВС)";
			this[PSDBInputKind.ManuaBarcode] = "Ручной ввод";
			// SpeedButton is the only member in this table whose text is its identifier.
			this[PSDBInputKind.SpeedButton] = "SpeedButton";
		}
	}

	/// <summary>
	/// Названия значений PSDBInspectionType для справочника.
	/// </summary>
	public class PSDBInspectionTypes : PSDBEnumNames<PSDBInspectionType>
	{
		/// <summary>
		/// Three names for the inspection type values.
		/// </summary>
		public PSDBInspectionTypes()
			: base(3)
		{
			this[PSDBInspectionType.Unknown] = "Неизвестно";
			this[PSDBInspectionType.Pallet] = "По паллетам";
			this[PSDBInspectionType.NoPallet] = "По документам";
		}
	}

	/// <summary>
	/// Названия значений PSDBKeyState для справочника.
	/// </summary>
	public class PSDBKeyStates : PSDBEnumNames<PSDBKeyState>
	{
		public PSDBKeyStates()
			: base(3)
		{
			this[PSDBKeyState.Unknown] = "Неизвестно";
			// The key-state texts differ from the member names: Cashier shows as QUIK and
			// Administrator as Z-RUN.
			this[PSDBKeyState.Cashier] = "QUIK";
			this[PSDBKeyState.Administrator] = "Z-RUN";
		}
	}

	/// <summary>
	/// Названия значений PSDBModeType для справочника.
	/// </summary>
	public class PSDBModeTypes : PSDBEnumNames<PSDBModeType>
	{
		/// <summary>
		/// Eighteen modes, matching the base argument, with Unknown first.
		/// </summary>
		public PSDBModeTypes()
			: base(18)
		{
			this[PSDBModeType.Unknown] = "Неизвестно";
			this[PSDBModeType.Sale] = "Продажа";
			this[PSDBModeType.Return] = "Возврат";
			this[PSDBModeType.Payment] = "Прием платежей";
			this[PSDBModeType.Calculator] = "Калькулятор";
			this[PSDBModeType.GoodInfo] = "Справка о товаре";
			this[PSDBModeType.Fiscal] = "Фискальный режим";
			this[PSDBModeType.NoFiscal] = "НЕ фискальный режим";
			this[PSDBModeType.Priem] = "Режим приемки";
			this[PSDBModeType.PalletInspection] = "Режим проверки паллет";
			this[PSDBModeType.NormalInspection] = "Режим обычной приемки";
			this[PSDBModeType.EditStrings] = "Режим редактирования строк";
			this[PSDBModeType.EditHeaderBufer] = "Режим редактирования шапки буфера";
			this[PSDBModeType.ControlSupply] = "РМ контроль поставок";
			this[PSDBModeType.EditPallet] = "Режим редактирования паллет";
			this[PSDBModeType.PaymentBonus] = "Списание бонусов";
			this[PSDBModeType.ManageStocks] = "РМ управление остатками";
			this[PSDBModeType.ARQ] = "РМ АРМ товароведа (инвентаризация). Соответствет PSDBDocumentType.ARQ";
		}
	}

	/// <summary>
	/// Названия значений PSDBModelType для справочника.
	/// </summary>
	public class PSDBModelTypes : PSDBEnumNames<PSDBModelType>
	{
		/// <summary>
		/// Each model text carries a note in parentheses about how that model is treated.
		/// </summary>
		public PSDBModelTypes()
			: base(4)
		{
			this[PSDBModelType.Unknown] = "Неизвестно";
			this[PSDBModelType.Shtrih] = "SHTRIH (не проверяется на корректность)";
			this[PSDBModelType.Prim] = "PRIM (для проведения авторизации сотрудника)";
			this[PSDBModelType.ServicePlus] = "SERVICE PLUS (не проверяется на корректность)";
		}
	}

	/// <summary>
	/// Названия значений PSDBPayType для справочника.
	/// </summary>
	public class PSDBPayTypes : PSDBEnumNames<PSDBPayType>
	{
		/// <summary>
		/// Eleven pay types. Several texts name the workplace through which the payment is made.
		/// </summary>
		public PSDBPayTypes()
			: base(11)
		{
			this[PSDBPayType.Unknown] = "Неизвестно";
			this[PSDBPayType.Cash] = "Наличные";
			this[PSDBPayType.Credit] = "В долг (через РМ кассира - РМ 8)";
			this[PSDBPayType.Tara] = "Залог тары (через РМ кассира - РМ 8)";
			this[PSDBPayType.Card] = "Банковская карта (через РМ кассира - РМ 8)";
			this[PSDBPayType.Certificat] = "Сертификат";
			// These two members have Cyrillic identifiers, and their texts are the same words.
			this[PSDBPayType.Талон] = "Талон";
			this[PSDBPayType.Ведомости] = "Ведомости";
			this[PSDBPayType.BonusCard] = "Бонусная карта";
			this[PSDBPayType.PDSCard] = "Дисконтная карта";
			this[PSDBPayType.Account] = "Списание бонусов со счета (через РМ 15 \"Списание бонусов\")";
		}
	}

	/// <summary>
	/// Названия значений PSDBPointType для справочника.
	/// </summary>
	public class PSDBPointTypes : PSDBEnumNames<PSDBPointType>
	{
		/// <summary>
		/// Fourteen point types, all with lower-case Russian texts except Unknown.
		/// </summary>
		public PSDBPointTypes()
			: base(14)
		{
			this[PSDBPointType.Unknown] = "Неизвестно";
			this[PSDBPointType.Packing] = "упаковка";
			this[PSDBPointType.AuditShipment] = "контроль отгрузки";
			this[PSDBPointType.AuditInspection] = "контроль приемки";
			this[PSDBPointType.Inspection] = "приемка";
			this[PSDBPointType.PackEcom] = "упаковка Ecom";
			this[PSDBPointType.PackEcomPiece] = "упаковка Ecom штучные";
			this[PSDBPointType.EcomPostControl] = "контроль поставок Ecom";
			this[PSDBPointType.EcomTag] = "индивидуальное маркирование";
			this[PSDBPointType.ControlSortBox] = "контроль штучных коробок";
			this[PSDBPointType.Personalisation] = "персонализация";
			this[PSDBPointType.InspectionReturn] = "приемка возвратов";
			this[PSDBPointType.InspectionRefusing] = "приёмка отказов";
			this[PSDBPointType.Shipment] = "отгрузка";
		}
	}

	/// <summary>
	/// Названия значений PSDBPromoType для справочника.
	/// </summary>
	public class PSDBPromoTypes : PSDBEnumNames<PSDBPromoType>
	{
		public PSDBPromoTypes()
			: base(4)
		{
			// Unknown is shown as "no discount", while NoDiscount gets the long explanatory text;
			// the two are distinct values with different wording.
			this[PSDBPromoType.Unknown] = "Нет скидки";
			this[PSDBPromoType.NoDiscount] = "Не зависит ни от каких акций (например, промо-цена, товар по акции с позволением дополнительной скидки, из акций не вытекающей)";
			this[PSDBPromoType.Promo] = "Есть скидка по акции";
			this[PSDBPromoType.MarkDown] = "Просто уценка(любая другая)";
		}
	}

	/// <summary>
	/// Названия значений PSDBServiceType для справочника.
	/// </summary>
	public class PSDBServiceTypes : PSDBEnumNames<PSDBServiceType>
	{
		public PSDBServiceTypes()
			: base(8)
		{
			// The texts equal the identifiers, so the service names display as written in the
			// enum.
			this[PSDBServiceType.Unknown] = "Unknown";
			this[PSDBServiceType.Beeline] = "Beeline";
			this[PSDBServiceType.MTS] = "MTS";
			this[PSDBServiceType.Megafon] = "Megafon";
			this[PSDBServiceType.Tele2] = "Tele2";
			this[PSDBServiceType.Skylink] = "Skylink";
			this[PSDBServiceType.AlfaStrah] = "AlfaStrah";
			this[PSDBServiceType.Certificate] = "Certificate";
		}
	}

	/// <summary>
	/// Названия значений PSDBSourceType для справочника.
	/// </summary>
	public class PSDBSourceTypes : PSDBEnumNames<PSDBSourceType>
	{
		/// <summary>
		/// Three source kinds: Unknown, the TSD terminal and the accounting department.
		/// </summary>
		public PSDBSourceTypes()
			: base(3)
		{
			this[PSDBSourceType.Unknown] = "Неизвестно";
			this[PSDBSourceType.TSD] = "ТСД";
			this[PSDBSourceType.NQDepartment] = "Учетно-Нормативный отдел";
		}
	}
}
