using PS3Intrf;
using PSBase;
using PSSDB;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the scale drivers: the weighing that CreateScalePacket reads from the input becomes a
	/// transaction "Взвешивание" (29) of the cash CashNo at the time of the weighing, with its net,
	/// tare and gross mass. Input that is no weighing (CreateScalePacket gives null) passes on
	/// unchanged.
	/// </summary>
	public abstract class PSScaleTransformer : PSTransformFilter
	{
		#region Fields

		private SELRABEXDatabase f_db;
		private PSDBCashCache f_cash_cache;

		#endregion
		#region Constructor

		protected PSScaleTransformer(string name)
			: base(name)
		{
		}

		#endregion
		#region Config

		/// <summary>
		/// Касса, у которой стоят весы.
		/// </summary>
		[PSObjectConfigField(true)]
		public int CashNo { get; set; }

		#endregion
		#region PSTransformFilter

		/// <summary>
		/// The weighing in the input, or null if the input holds none.
		/// </summary>
		protected abstract PSScalePacket CreateScalePacket(PSData input);

		protected override bool ProcessData(PSData input)
		{
			var packet = CreateScalePacket(input);
			if (packet == null)
				return false;

			var transaction = f_db.Transactions.CreateEntityRecord();
			transaction.Oper.TypedKey = (int)OperType.Взвешивание;
			transaction.InitRiskAndColors();
			transaction.Date = packet.Date;
			transaction.CashNo = CashNo;
			packet.FillTransaction(transaction);
			transaction.Cash.SetRecord(f_cash_cache.GetByCode(CashNo));

			SendData(new PSData(transaction, new PSSourceIDIdent(CashNo, this, input.ChannelIdent), true));
			return true;
		}

		protected override void FilterStart()
		{
			f_db = PSStatic.GetDatabase(true);
			f_cash_cache = new PSDBCashCache(f_db.Cashes);
		}

		protected override void FilterAskStop()
		{
		}

		protected override void FilterStop()
		{
			f_cash_cache = null;
			f_db = null;
		}

		#endregion
	}
}
