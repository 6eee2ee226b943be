/*
 * Configures a named packet transformer by pairing incoming event codes with other codes and
 * incoming field names with columns of the database's Transactions definition. Load first obtains
 * the database, then registers the event pairs and then the field mappings, which read that
 * database. A field mapping can carry a converter that receives the packet and the raw value. Most
 * converters reduce a number to a fixed set of codes and send anything unrecognised to 0. A few
 * converters look at other packet fields or at the event code instead.
 */
using System;
using PS3Intrf;
using PSBase;
using PSServer3;
using PSSDB;
using TORDENO.DataModel;

namespace CALMEZO {
	/// <summary>
	/// Sealed transformer whose work is all set up in Load; both stop hooks are left empty.
	/// </summary>
	public sealed class G2X5GKTransformer : PSDicPacketTransformer {
		/// <summary>
		/// Set only in Load and read by AddFieldMappings, so it must be assigned before the field
		/// mappings are built.
		/// </summary>
		SELRABEXDatabase f_db;
		
		public G2X5GKTransformer() : base("G2X5GKTransformer") {
		}
		
		/// <summary>
		/// The order matters: AddFieldMappings dereferences f_db.Transactions, so moving it above
		/// the GetDatabase call would leave f_db null when it runs.
		/// </summary>
		public override void Load() {
			f_db = PSStatic.GetDatabase(false);
			
			AddEventMappings();
			
			AddFieldMappings();
		}
		
		/// <summary>
		/// Each call pairs two event codes. Most low codes go to small sequential numbers and most
		/// of the 6000 range goes into the 10000 range. 6036 keeps its own number, and 1007 and
		/// 9002 sit outside those runs.
		/// </summary>
		void AddEventMappings() {
			AddEventMapping(1001, 1);
			AddEventMapping(1003, 2);
			AddEventMapping(1007, 10001);
			AddEventMapping(2000, 3);
			AddEventMapping(2001, 4);
			AddEventMapping(2002, 5);
			AddEventMapping(2003, 6);
			AddEventMapping(2006, 7);
			AddEventMapping(2009, 8);
			AddEventMapping(2012, 9);
			AddEventMapping(2015, 10);
			AddEventMapping(2018, 11);
			AddEventMapping(2022, 12);
			AddEventMapping(2024, 13);
			AddEventMapping(2025, 14);
			AddEventMapping(2027, 15);
			AddEventMapping(2031, 1050);
			AddEventMapping(3000, 16);
			AddEventMapping(3001, 17);
			AddEventMapping(3002, 18);
			AddEventMapping(4040, 20);
			AddEventMapping(5000, 21);
			AddEventMapping(6001, 10002);
			AddEventMapping(6004, 10003);
			AddEventMapping(6005, 10004);
			AddEventMapping(6006, 10005);
			AddEventMapping(6007, 10006);
			AddEventMapping(6008, 10007);
			AddEventMapping(6009, 10008);
			AddEventMapping(6010, 10034);
			AddEventMapping(6011, 10039);
			AddEventMapping(6012, 10032);
			AddEventMapping(6013, 10035);
			AddEventMapping(6017, 10011);
			AddEventMapping(6018, 10012);
			AddEventMapping(6019, 10040);
			AddEventMapping(6020, 10013);
			AddEventMapping(6021, 10014);
			AddEventMapping(6023, 10015);
			AddEventMapping(6024, 10022);
			AddEventMapping(6025, 10023);
			AddEventMapping(6026, 10024);
			AddEventMapping(6027, 10017);
			AddEventMapping(6028, 10018);
			AddEventMapping(6029, 10019);
			AddEventMapping(6031, 10036);
			AddEventMapping(6033, 10025);
			AddEventMapping(6034, 10026);
			AddEventMapping(6035, 26);
			AddEventMapping(6036, 6036);
			
			AddEventMapping(9002, 10020);
		}
		
		void AddFieldMappings() {
			// Every column below comes from this one Transactions definition, and each GetFieldDef
			// result is cast to FieldDef before it is registered.
			var def = f_db.Transactions;
			
			// Номер кассового аппарата
			AddFieldMapping("CashRegisterID", (FieldDef)def.GetFieldDef(i => i.CashNo));
			// Дата и время
			AddFieldMapping("DateTime", (FieldDef)def.GetFieldDef(i => i.Date));
			// Идентификатор кассира
			AddFieldMapping("СashierID", (FieldDef)def.GetFieldDef(i => i.Cashier));
			// Имя кассира
			AddFieldMapping("СashierName", (FieldDef)def.GetFieldDef(i => i.CashierName));
			// Тип кассира
			AddFieldMapping("СashierType", (FieldDef)def.GetFieldDef(i => i._CashierType)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 1,
					2 => 2,
					99 => 3,
					_ => 0
				});
			// Тип документа
			AddFieldMapping("DocumentType", (FieldDef)def.GetFieldDef(i => i._DocumentType)
				, 0, (p, v) => {
					// Packets with event 4041 are marked Open no matter what the value holds, so
					// this check must stay ahead of the value switch.
					if (p.Event == 4041) {
						return PSDBDocumentType.Open;
					}
					// Values 3 and 5 both become 5, 8 becomes 7 and 9 becomes 6; for example a raw
					// 9 is stored as 6, while a value such as 7 falls through to 0.
					return Convert.ToInt32(v) switch {
						1 => 1,
						2 => 2,
						3 or 5 => 5,
						4 => 4,
						8 => 7,
						9 => 6,
						_ => 0
					};
				});
			// Идентификатор чека
			AddFieldMapping("DocumentID", (FieldDef)def.GetFieldDef(i => i.DocumentNumber));
			// Номер чека ФО
			AddFieldMapping("FODocumentNumber", (FieldDef)def.GetFieldDef(i => i.FODocumentNumber));
			// Фискальный номер документа
			AddFieldMapping("FiscalDocNumber", (FieldDef)def.GetFieldDef(i => i.FiscalDocumentNumber));
			// Номер смены
			AddFieldMapping("ShiftNumber", (FieldDef)def.GetFieldDef(i => i.ShiftNumber));
			// Режим кассы
			SetRefCodes(((FieldDef)def.GetFieldDef(i => i._Mode)).MasterTableDef, 0, 6, 7);
			// The codes given to SetRefCodes just above (0, 6, 7) are exactly the values this
			// converter can return, so the two lists must be changed together.
			AddFieldMapping("CashRegisterMode", (FieldDef)def.GetFieldDef(i => i._Mode)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 6,
					2 => 7,
					_ => 0
				});
			// Комментарий
			AddFieldMapping("ExtraInfo", (FieldDef)def.GetFieldDef(i => i.ExtraInfo));
			// Идентификатор товара в чеке
			AddFieldMapping("GoodsPosID", (FieldDef)def.GetFieldDef(i => i.Position));
			// Штрих код товара
			AddFieldMapping("BarCode", (FieldDef)def.GetFieldDef(i => i.BarCode));
			// Идентификатор товара
			AddFieldMapping("GoodsItem", (FieldDef)def.GetFieldDef(i => i.Good));
			// Наименование товара
			AddFieldMapping("GoodsName", (FieldDef)def.GetFieldDef(i => i.Name));
			// Цена товара
			AddFieldMapping("GoodsPrice", (FieldDef)def.GetFieldDef(i => i.Price));
			// Количество товара
			AddFieldMapping("GoodsQuant", (FieldDef)def.GetFieldDef(i => i.Quantity));
			// Сумма по товару
			AddFieldMapping("GoodsAmount", (FieldDef)def.GetFieldDef(i => i.Total));
			// Сумма документа
			AddFieldMapping("Amount", (FieldDef)def.GetFieldDef(i => i.TotalDoc));
			
			// Тип ввода
			AddFieldMapping("InputKind", (FieldDef)def.GetFieldDef(i => i._InputKind)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 5,
					2 => 6,
					3 => 1,
					4 => 4,
					5 => 7,
					_ => 0
				});
			// Тип карты
			AddFieldMapping("CardType", (FieldDef)def.GetFieldDef(i => i._CardType)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 3,
					2 => 3,
					3 => 1,
					_ => 0
				});
			// Номер карты
			AddFieldMapping("CardNumber", (FieldDef)def.GetFieldDef(i => i.CardNumber));
			// Тип операции
			AddFieldMapping("OperationType", (FieldDef)def.GetFieldDef(i => i._CardOperationType)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 1,
					2 => 2,
					3 => 3,
					_ => 0
				});
			// Сумма скидки
			AddFieldMapping("DiscountAmount", (FieldDef)def.GetFieldDef(i => i.Discount)
				, 0, (p, v) => {
					// A per-position discount in the packet takes precedence over the mapped
					// DiscountAmount value; without it, the raw value is passed through unchanged.
					if (p.ContainsField("GoodsPosDiscount")) {
						return p["GoodsPosDiscount"].Value;
					}
					
					return v;
				});
			// Тип оплаты
			AddFieldMapping("PayType", (FieldDef)def.GetFieldDef(i => i._PayType)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 1,
					2 => 4,
					3 => 5,
					_ => 0
				});
			// Идентификатор модели ККМ
			SetRefCodes(((FieldDef)def.GetFieldDef(i => i._ModelType)).MasterTableDef, 1, 2, 3, 0);
			// SetRefCodes above lists 1, 2, 3 and 0, the same set this converter returns, so any
			// new branch needs a matching reference code.
			AddFieldMapping("ModelID", (FieldDef)def.GetFieldDef(i => i._ModelType)
				, 0, (p, v) => {
					// The text is lowered and then tested against three substrings in a fixed
					// order, and the first match decides the code. A value containing none of them
					// becomes 0.
					String s = v.ToString().ToLower();
					if (s.Contains("штрих")) {
						return 1;
					}
					if (s.Contains("прим")) {
						return 2;
					}
					if (s.Contains("сервис")) {
						return 3;
					}
					return 0;
				});
			// Выплата
			AddFieldMapping("Payment", (FieldDef)def.GetFieldDef(i => i.Payment));
			// Сдача
			AddFieldMapping("Payback", (FieldDef)def.GetFieldDef(i => i.Payback));
			// Код валюты (643 - рубли; 840 - доллары; 978 - евро)
			AddFieldMapping("Currency", (FieldDef)def.GetFieldDef(i => i._Currency)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					643 => 643, // Рубли
					840 => 840, // Доллары
					978 => 978, // Евро
					_ => 0
				});
			// Код сервиса
			AddFieldMapping("ServiceCode", (FieldDef)def.GetFieldDef(i => i._ServiceCode)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 1,
					2 => 2,
					3 => 3,
					4 => 4,
					5 => 5,
					6 => 6,
					7 => 7,
					_ => 0
				});
			// Описание
			AddFieldMapping("Description", (FieldDef)def.GetFieldDef(i => i.ExtraInfo));
			// Description is registered twice. Passing 9002, the same number that is paired in
			// AddEventMappings, binds it to Text, whereas the mapping above passes 0 and binds it
			// to ExtraInfo.
			AddFieldMapping("Description", (FieldDef)def.GetFieldDef(i => i.Text), 9002);
			// Текст комментария
			AddFieldMapping("Text", (FieldDef)def.GetFieldDef(i => i.Text));
			// Идентификатор устройства
			SetRefCodes(((FieldDef)def.GetFieldDef(i => i._Device)).MasterTableDef, 0, 1, 3);
			// Raw 2 becomes 3 here, which is why SetRefCodes above lists 0, 1 and 3 rather than 0,
			// 1 and 2.
			AddFieldMapping("DeviceID", (FieldDef)def.GetFieldDef(i => i._Device)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 1,
					2 => 3,
					_ => 0
				});
			// Данные устройства
			AddFieldMapping("DeviceData", (FieldDef)def.GetFieldDef(i => i.DeviceData));
			// Фактическая сумма в денежном ящике
			AddFieldMapping("CashBoxAmount", (FieldDef)def.GetFieldDef(i => i.CashBoxAmount));
			// Сумма расхождения в денежном ящике
			AddFieldMapping("CashBoxDifference", (FieldDef)def.GetFieldDef(i => i.CashBoxDifference));
			// Код причины скидки
			AddFieldMapping("DiscountCode", (FieldDef)def.GetFieldDef(i => i.DiscountCode));
			// Тип товара
			AddFieldMapping("GoodsType", (FieldDef)def.GetFieldDef(i => i._GoodType)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					1 => 1,
					2 => 2,
					_ => 0
				});
			// Код клавиши
			AddFieldMapping("KeyCode", (FieldDef)def.GetFieldDef(i => i.KeyCode));
			// Состояние клавиши
			AddFieldMapping("KeyState", (FieldDef)def.GetFieldDef(i => i._KeyState)
				, 0, (p, v) => Convert.ToInt32(v) switch {
					0 => 1,
					1 => 2,
					_ => 0
				});
			// Код запрещенной операции
			AddFieldMapping("DeniedOperaton", (FieldDef)def.GetFieldDef(i => i.DeniedOper), 0, (p, v) => {
				// The raw value is treated as an event code and looked up as an operation; when no
				// operation is found the converter returns null instead of a default code.
				if (TryGetOperByEvent(Convert.ToInt32(v), out int res)) {
					return res;
				}
				return null;
			});
			// Номер сертификата оплаты
			AddFieldMapping("PaymentCertificateNumber", (FieldDef)def.GetFieldDef(i => i.CertificateNumber));
		}
		
		/// <summary>
		/// Both stop hooks are overridden with empty bodies, so this transformer does nothing extra
		/// when asked to stop or when stopping.
		/// </summary>
		protected override void FilterAskStop() {
		}
		
		protected override void FilterStop() {
		}
	}
}
