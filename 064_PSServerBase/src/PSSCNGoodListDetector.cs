using System.Collections.Generic;
using System.Linq;
using LORSAVIO;
using PSBase;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// Flags every sale of a good from a good list (by default 1005, the list DBCreator makes:
	/// goods to be looked at after the stocktaking).
	/// </summary>
	public abstract class PSSCNGoodListDetector : PSScenario
	{
		private HashSet<string> f_goods;

		protected PSSCNGoodListDetector(string internal_name, int code, string name, int category_code, string category,
			string description = null)
			: base(internal_name, code, name, category_code, category, description)
		{
			ListCode = 1005;
		}

		[PSBinaryConfigField]
		[PSControlGenerate(PSControlType.ReferenceCombo, "Контрольный список товаров", "good_list")]
		public int ListCode { get; set; }

		/// <summary>
		/// The list is read from the transactions' database once per start.
		/// </summary>
		public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
		{
			if (transaction.OperType != OperType.ДобавлениеТовараВДокумент || !transaction.Good.HasReference)
				return null;

			HashSet<string> goods = f_goods;
			if (goods == null)
			{
				PSDBGoodList list = transaction.Database.GoodLists.GetByKey(ListCode);
				goods = new HashSet<string>();
				if (list != null)
					goods.UnionWith(list.GoodRefs.Select().Select(i => i.Good.TypedKey));
				else
					LogWarning("Не найден список товаров {0}.", ListCode);
				f_goods = goods;
			}

			return goods.Contains(transaction.Good.TypedKey) ? CreateViolation(vtype, transaction) : null;
		}

		public override void Start()
		{
			f_goods = null;
			base.Start();
		}
	}
}
