using System;
using System.Collections.Generic;
using System.Linq;

using PS3Intrf;
using PSBase;
using PSSDB;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Base of the driver transformers that make a transaction of a packet by the state of its cash:
	/// each cash (the packet's SouceID) has a context, made on its first packet and kept until the
	/// filter starts again, that holds what its earlier packets left (the cashier, the open
	/// document, ...). The new transaction gets the cash and the packet's DateTime; the derived
	/// class sets its operation and fills it. It goes on with the channel of its cash and SaveData
	/// set, unless its operation is marked "not to save". Data other than a driver's packet passes
	/// on unchanged; a packet that fails is logged and dropped.
	/// </summary>
	public abstract class PSTransactionCreator : PSTransformFilter
	{
		#region Fields

		/// <summary>
		/// Contexts by cash number; packets are handled one at a time under this lock.
		/// </summary>
		private readonly Dictionary<int, object> f_contexts;
		private SELRABEXDatabase f_db;
		private PSDBCashCache f_cash_cache;
		private HashSet<int> f_not_saved_opers;

		#endregion
		#region Constructor

		protected PSTransactionCreator(string name)
			: base(name)
		{
			f_contexts = new Dictionary<int, object>();
		}

		#endregion
		#region Inner interface

		protected SELRABEXDatabase Database
		{
			get { return f_db; }
		}

		/// <summary>
		/// Prepares what the transactions need from the database; called on every start, after the
		/// database is opened.
		/// </summary>
		protected abstract void Load();

		/// <summary>
		/// The state kept between the packets of the cash.
		/// </summary>
		protected abstract object CreateContext(int cash_no);

		/// <summary>
		/// Sets the operation of the transaction and fills it from the packet in the context of its
		/// cash; false: the packet makes no transaction.
		/// </summary>
		protected abstract bool FillTransaction(object context, IPSPacket packet, PSDBTransaction transaction);

		#endregion
		#region PSTransformFilter

		protected override bool ProcessData(PSData input)
		{
			var packet = input.Data as IPSPacket;
			if (packet == null || packet is PSDBTransaction)
				return false;

			lock (f_contexts)
			{
				try
				{
					int cash_no = packet.SouceID;
					object context;
					if (!f_contexts.TryGetValue(cash_no, out context))
					{
						context = CreateContext(cash_no);
						f_contexts.Add(cash_no, context);
					}

					var transaction = f_db.Transactions.CreateEntityRecord();
					transaction.CashNo = cash_no;
					transaction.Date = packet.DateTime;
					if (!FillTransaction(context, packet, transaction))
						return true;
					transaction.InitRiskAndColors();
					transaction.Cash.SetRecord(f_cash_cache.GetByCode(transaction.CashNo));

					SendData(new PSData(transaction,
						new PSSourceIDIdent(transaction.CashNo, this, input.ChannelIdent),
						!f_not_saved_opers.Contains(transaction.Oper.TypedKey)));
				}
				catch (Exception xcp)
				{
					LogError("Ошибка создания операции.");
					LogError(xcp);
				}
			}
			return true;
		}

		/// <summary>
		/// Opens the database and drops the contexts of the last run.
		/// </summary>
		protected override void FilterStart()
		{
			lock (f_contexts)
				f_contexts.Clear();

			f_db = PSStatic.GetDatabase(true);
			f_cash_cache = new PSDBCashCache(f_db.Cashes);
			f_not_saved_opers = new HashSet<int>(f_db.Opers.Select().Where(i => i.NotSave).Select(i => i.Code));

			Load();
		}

		#endregion
	}
}
