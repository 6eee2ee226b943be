/*
 * Maps G2_13 packets onto the database's Transactions field definitions. Load fetches the database
 * and then registers event-code pairs and field mappings. Several mappings pair a SetRefCodes call
 * on the referenced master table with a delegate that turns the raw packet value into one of those
 * codes.
 */
using System;
using System.Linq.Expressions;

using PSBase;
using PSSDB;
using TORDENO;
using TORDENO.DataModel;
using PS3Intrf;
using PSServer3;

namespace G2_13
{
	/// <summary>
	/// Преобразователь пакетов G2_13
	/// </summary>
	public sealed class G2_13Transformer : PSServer3.PSDicPacketTransformer
	{
		SELRABEXDatabase f_db;
		
		public G2_13Transformer() : base("G2_13Transformer")
		{
		}

		public override void Load()
		{
			// f_db has to be set before AddFieldMappings runs, because that method reads
			// f_db.Transactions; with the order reversed, Load would throw NullReferenceException.
			f_db = PSStatic.GetDatabase(false);
			AddEventMappings();
			AddFieldMappings();
		}

		void AddEventMappings()
		{
			// Each call pairs a G2_13 event code from G2_13Source with another code; 4002, 6000
			// and 7000 are defined there but are not paired here.
			AddEventMapping(1001, 1);	// Открыть смену
			AddEventMapping(1003, 2);	// Закрыть смену
			AddEventMapping(2000, 3);   // Открыть документ
			AddEventMapping(2001, 4);	// Аннулировать документ
			AddEventMapping(2002, 5);	// Продажа
			AddEventMapping(2003, 6);	// Возврат продажи
			AddEventMapping(2006, 7);	// Сторно продажи
			AddEventMapping(2009, 8);	// Сторно возврата
			AddEventMapping(2012, 9);	// Сторна позиции
			AddEventMapping(2015, 10);	// Скидка на документ
			AddEventMapping(2018, 11);	// Скидка на сумму продажи
			AddEventMapping(2022, 12);	// Отмена документа
			AddEventMapping(2024, 13);	// Расчет по документу
			AddEventMapping(2025, 14);	// Печать текста
			AddEventMapping(2027, 15);	// Секция
			AddEventMapping(3000, 16);	// Начало закрытия смены
			AddEventMapping(3001, 17);	// Внесение
			AddEventMapping(3002, 18);	// Выплата
			AddEventMapping(4040, 20);  // X-отчет по открытой смене
			AddEventMapping(5000, 21);	// Ввод карты
			AddEventMapping(5001, 22);	// Проверка карты диллера
			AddEventMapping(9000, 10020); // Свободное поле
			AddEventMapping(9001, 26);  // Свободное поле
		}

		void AddFieldMappings()
		{
			var t = f_db.Transactions;
			AddFieldMapping("CashRegisterID", t.GetFieldDef(i => i.CashNo));
			AddFieldMapping("DateTime", t.GetFieldDef(i => i.Date));
			AddFieldMapping("CASHIERID", t.GetFieldDef(i => i.Cashier));
			AddFieldMapping("CASHIERName", t.GetFieldDef(i => i.CashierName));
			// The registered codes 1, 2, 3 and 0 are exactly what the delegate can return: 99
			// becomes 3, and any other unknown value, including null (which Convert.ToInt32 turns
			// into 0), becomes 0.
			SetRefCodes(t.GetFieldDef(i => i._CashierType).MasterTableDef, 1, 2, 3, 0);
			AddFieldMapping("CASHIERType", t.GetFieldDef(i => i._CashierType), 0, delegate(IPSPacket p, object v)
			{
				var bt = Convert.ToInt32(v);
				switch (bt)
				{
					case 1: return 1;
					case 2: return 2;
					case 99: return 3;
					default: return 0;
				}
			});
			// Values 1 to 5 pass through unchanged, 8 becomes 7 and 9 becomes 6, so an unlisted
			// value such as 6 falls to 0.
			SetRefCodes(t.GetFieldDef(i => i._DocumentType).MasterTableDef, 0, 1, 2, 3, 5, 4, 6, 7);
			AddFieldMapping("DocumentType", t.GetFieldDef(i => i._DocumentType), 0, delegate(IPSPacket p, object v)
			{
				var bt = Convert.ToInt32(v);
				switch (bt)
				{
					case 1: return 1;
					case 2: return 2;
					case 3: return 3;
					case 4: return 4;
					case 5: return 5;
					case 8: return 7;
					case 9: return 6;
					default: return 0;
				}
			});
			AddFieldMapping("DocumentNumber", t.GetFieldDef(i => i.DocumentNumber));
			AddFieldMapping("CashRegisterMode", t.GetFieldDef(i => i.CashRegisterMode));
			AddFieldMapping("ExtraInfo", t.GetFieldDef(i => i.ExtraInfo));
			AddFieldMapping("GoodsPosID", t.GetFieldDef(i => i.Position));
			AddFieldMapping("BarCode", t.GetFieldDef(i => i.BarCode));
			AddFieldMapping("GoodsItem", t.GetFieldDef(i => i.Good));
			AddFieldMapping("GoodsName", t.GetFieldDef(i => i.Name));
			AddFieldMapping("GoodsPrice", t.GetFieldDef(i => i.Price));
			AddFieldMapping("GoodsQuant", t.GetFieldDef(i => i.Quantity));
			AddFieldMapping("GoodsAmount", t.GetFieldDef(i => i.Total));
			AddFieldMapping("Amount", t.GetFieldDef(i => i.TotalDoc));
			// Packet 3 becomes 5, 2 becomes 6, 1 stays 1, and anything else becomes 0.
			SetRefCodes(t.GetFieldDef(i => i._InputKind).MasterTableDef, 5, 1, 6, 0);
			AddFieldMapping("InputKind", t.GetFieldDef(i => i._InputKind), 0, delegate(IPSPacket p, object v)
			{
				var bt = Convert.ToInt32(v);
				switch (bt)
				{
					case 3: return 5;
					case 2: return 6;
					case 1: return 1;
					default: return 0;
				}
			});
			// A blank CardNumber gives 0 whatever the value, so CardType 2 without a number yields
			// 0. Otherwise 1 and 30 to 32 give 5, 2 gives 2, and 3 to 5 give 1.
			SetRefCodes(t.GetFieldDef(i => i._CardType).MasterTableDef, 5, 2, 1, 0);
			AddFieldMapping("CardType", t.GetFieldDef(i => i._CardType), 0, delegate(IPSPacket p, object v)
			{
				if (string.IsNullOrWhiteSpace(p["CardNumber"].AsString)) return 0;
				var bt = Convert.ToInt32(v);
				switch (bt)
				{
					case 1:
					case 30:
					case 31:
					case 32:
						return 5;
					case 2: return 2;
					case 3:
					case 4:
					case 5:
						return 1;
					default: return 0;
				}
			});
			AddFieldMapping("CardNumber", t.GetFieldDef(i => i.CardNumber));
			AddFieldMapping("CardHolderName", t.GetFieldDef(i => i.CardHolderName));
			// When the packet has a GoodsPosDiscount field, its value is stored here: a 2002 sale
			// stores the position discount, while 2015, which has no such field, keeps v.
			AddFieldMapping("DiscountAmount", t.GetFieldDef(i => i.Discount), 0, delegate(IPSPacket p, object v)
			{
				return (p.ContainsField("GoodsPosDiscount")) ? p["GoodsPosDiscount"].Value : v;
			});
			// Codes 1 to 4 and 0 are registered here, matching what the lambda below can
			// return.
			SetRefCodes(t.GetFieldDef(i => i._PayType).MasterTableDef, 1, 2, 3, 4, 0);
			AddFieldMapping("PayType", t.GetFieldDef(i => i._PayType), 0, delegate(IPSPacket p, object v)
			{
				var bt = Convert.ToInt32(v);
				switch (bt)
				{
					case 1: return 1;
					case 2: return 2;
					case 3: return 3;
					case 4: return 4;
					default: return 0;
				}
			});
			AddFieldMapping("Payment", t.GetFieldDef(i => i.Payment));
			AddFieldMapping("Payback", t.GetFieldDef(i => i.Payback));
			// The packet field FreeField fills the Transactions Text field, and 9001's field named
			// Text has no mapping.
			AddFieldMapping("FreeField", t.GetFieldDef(i => i.Text));
			AddFieldMapping("CashBoxAmount", t.GetFieldDef(i => i.CashBoxAmount));
		}

		/// <summary>
		/// Both stop hooks have empty bodies and do not call the base implementation.
		/// </summary>
		protected override void FilterAskStop()
		{
		}

		protected override void FilterStop()
		{
		}
	}
}
