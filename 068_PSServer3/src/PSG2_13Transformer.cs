/*
 * Sets up how incoming packets are translated onto database transaction records, by pairing packet
 * field names with field definitions of the transactions table and pairing event codes with
 * numeric codes. Load first obtains the database, then adds the event pairs, then the field pairs.
 * The field pairs need f_db to be set already, because they read their definitions from its
 * Transactions table. Several field pairs also carry a converter delegate. Some converters recode
 * a raw numeric value, and others pick the first non-empty value from a list of alternative packet
 * fields.
 */
using PS3Intrf;
using PSBase;
using System;
namespace PSServer3
{
	public sealed class PSG2_13Transformer : PSDicPacketTransformer
	{
		/// <summary>
		/// Null until Load runs, so AddFieldMappings only works after Load has assigned it.
		/// </summary>
		private PSSDB.SELRABEXDatabase f_db;
		public PSG2_13Transformer() : base("G2Transformer")
		{
		}
		public override void Load()
		{
			this.f_db = PSStatic.GetDatabase(false);
			this.AddEventMappings();
			// Must stay after the f_db assignment above, since AddFieldMappings dereferences f_db.
			this.AddFieldMappings();
		}
		private void AddFieldMappings()
		{
			TORDENO.DataModel.EntityTable<PSSDB.PSDBTransaction> transactions = this.f_db.Transactions;
			base.AddFieldMapping("CashRegisterID", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.CashNo), 0, null);
			base.AddFieldMapping("CashRegisterMode", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.CashRegisterMode), 0, null);
			base.AddFieldMapping("DateTime", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Date), 0, null);
			base.AddFieldMapping("CASHIERID", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Cashier), 0, null);
			base.AddFieldMapping("CASHIERName", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.CashierName), 0, null);
			// Values 1 and 2 pass through unchanged and 99 becomes 3. Any other value becomes 0,
			// and so does null, because Convert.ToInt32(null) returns 0.
			base.AddFieldMapping("CashierType", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i._CashierType), 0, delegate(IPSPacket p, object v)
			{
				switch (Convert.ToInt32(v))
				{
				case 1:
					return 1;
				case 2:
					return 2;
				case 99:
					return 3;
				default:
					return 0;
				}
			});
			// Values 1 to 5 keep their value, 9 becomes 6 and 8 becomes 7. An incoming 6 or 7
			// falls to the default and becomes 0.
			base.AddFieldMapping("DocumentType", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i._DocumentType), 0, delegate(IPSPacket p, object v)
			{
				switch (Convert.ToInt32(v))
				{
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 5:
					return 5;
				case 4:
					return 4;
				case 9:
					return 6;
				case 8:
					return 7;
				default:
					return 0;
				}
			});
			base.AddFieldMapping("DocumentNumber", transactions.GetFieldDef((PSSDB.PSDBTransaction i)=>i.DocumentNumber), 0, null);
			base.AddFieldMapping("ExtraInfo", transactions.GetFieldDef((PSSDB.PSDBTransaction i) =>i.ExtraInfo), 0, null);
			base.AddFieldMapping("GoodsPosID", transactions.GetFieldDef((PSSDB.PSDBTransaction i)=>i.Position), 0, null);
			base.AddFieldMapping("BarCode", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.BarCode), 0, null);
			base.AddFieldMapping("GoodsItem", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Good), 0, null);
			// Both GoodsName and Name target the same Name column and ignore v. Either way the
			// stored value is GoodsName when it is non-blank, otherwise Name, otherwise null.
			base.AddFieldMapping("GoodsName", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Name), 0, (IPSPacket p, object v) => PSG2_13Transformer.ChooseString(p, new string[]
			{
				"GoodsName",
				"Name"
			}));
			base.AddFieldMapping("Name", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Name), 0, (IPSPacket p, object v) => PSG2_13Transformer.ChooseString(p, new string[]
			{
				"GoodsName",
				"Name"
			}));
			base.AddFieldMapping("GoodsPrice", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Price), 0, null);
			base.AddFieldMapping("GoodsQuant", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Quantity), 0, null);
			base.AddFieldMapping("GoodsAmount", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Total), 0, null);
			base.AddFieldMapping("Amount", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.TotalDoc), 0, null);
			// 1 stays 1, 2 becomes 6, 3 becomes 7, and everything else becomes 0.
			base.AddFieldMapping("InputKind", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i._InputKind), 0, delegate(IPSPacket p, object v)
			{
				switch (Convert.ToInt32(v))
				{
				case 1:
					return 1;
				case 2:
					return 6;
				case 3:
					return 7;
				default:
					return 0;
				}
			});
			// Card codes collapse into groups: 1, 30, 31 and 32 give 5; 2 gives 2; 3, 4 and 5 give
			// 1; all others give 0.
			base.AddFieldMapping("CardType", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i._CardType), 0, delegate(IPSPacket p, object v)
			{
				switch (Convert.ToInt32(v))
				{
				case 1:
				case 30:
				case 31:
				case 32:
					return 5;
				case 2:
					return 2;
				case 3:
				case 4:
				case 5:
					return 1;
				default:
					return 0;
				}
			});
			base.AddFieldMapping("CardNumber", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.CardNumber), 0, null);
			base.AddFieldMapping("CardHolderName", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.CardHolderName), 0, null);
			// Same pattern as the name pair, but takes the first non-zero value. For example,
			// GoodsPosDiscount 0 with DiscountAmount 2.50 stores 2.50.
			base.AddFieldMapping("GoodsPosDiscount", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Discount), 0, (IPSPacket p, object v) => PSG2_13Transformer.ChooseDecimal(p, new string[]
			{
				"GoodsPosDiscount",
				"DiscountAmount"
			}));
			base.AddFieldMapping("DiscountAmount", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Discount), 0, (IPSPacket p, object v) => PSG2_13Transformer.ChooseDecimal(p, new string[]
			{
				"GoodsPosDiscount",
				"DiscountAmount"
			}));
			// 1 to 4 pass through unchanged and any other value becomes 0.
			base.AddFieldMapping("PayType", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i._PayType), 0, delegate(IPSPacket p, object v)
			{
				switch (Convert.ToInt32(v))
				{
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				default:
					return 0;
				}
			});
			base.AddFieldMapping("Payment", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Payment), 0, null);
			base.AddFieldMapping("Payback", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Payback), 0, null);
			base.AddFieldMapping("Text", transactions.GetFieldDef((PSSDB.PSDBTransaction i) => i.Text), 0, null);
		}
		/// <summary>
		/// Checks the names in order and skips any the packet lacks. An empty field counts as 0,
		/// and the first non-zero value is returned, so negatives qualify as well. Returns 0 when
		/// every name is absent or zero.
		/// </summary>
		private static decimal ChooseDecimal(IPSPacket p, params string[] args)
		{
			foreach (string name in args)
			{
				if (p.ContainsField(name))
				{
					IPSField field = p[name];
					decimal value = field.IsEmpty ? 0.0m : Convert.ToDecimal(field.Value);
					if (value != 0.0m)
					{
						return value;
					}
				}
			}
			return 0.0m;
		}
		/// <summary>
		/// Returns the first present field whose text is not null, empty or whitespace, and null
		/// when none qualifies.
		/// </summary>
		private static string ChooseString(IPSPacket p, params string[] args)
		{
			foreach (string name in args)
			{
				if (p.ContainsField(name))
				{
					IPSField field = p[name];
					string value = field.IsEmpty ? null : Convert.ToString(field.Value);
					if (!string.IsNullOrWhiteSpace(value))
					{
						return value;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Codes 1001 through 9001 are paired with 1 to 26 in ascending order, and 12000 and 12001
		/// are paired with 1046 and 1047.
		/// </summary>
		private void AddEventMappings()
		{
			base.AddEventMapping(1001, 1);
			base.AddEventMapping(1003, 2);
			base.AddEventMapping(2000, 3);
			base.AddEventMapping(2001, 4);
			base.AddEventMapping(2002, 5);
			base.AddEventMapping(2003, 6);
			base.AddEventMapping(2006, 7);
			base.AddEventMapping(2009, 8);
			base.AddEventMapping(2012, 9);
			base.AddEventMapping(2015, 10);
			base.AddEventMapping(2018, 11);
			base.AddEventMapping(2022, 12);
			base.AddEventMapping(2024, 13);
			base.AddEventMapping(2025, 14);
			base.AddEventMapping(2027, 15);
			base.AddEventMapping(3000, 16);
			base.AddEventMapping(3001, 17);
			base.AddEventMapping(3002, 18);
			base.AddEventMapping(4002, 19);
			base.AddEventMapping(4040, 20);
			base.AddEventMapping(5000, 21);
			base.AddEventMapping(5001, 22);
			base.AddEventMapping(6000, 23);
			base.AddEventMapping(7000, 24);
			base.AddEventMapping(9000, 25);
			base.AddEventMapping(9001, 26);
			base.AddEventMapping(12000, 1046);
			base.AddEventMapping(12001, 1047);
		}
		/// <summary>
		/// Only start defers to the base; the ask-stop and stop overrides do nothing.
		/// </summary>
		protected override void FilterStart()
		{
			base.FilterStart();
		}
		protected override void FilterAskStop()
		{
		}
		protected override void FilterStop()
		{
		}
	}
}
