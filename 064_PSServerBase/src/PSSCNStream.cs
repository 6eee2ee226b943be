using System.Collections.Generic;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// Base of the scenarios written as a sequential routine over the transactions of a cash
	/// (PSSCNStreamContext.Run): one context per cash, made on the first transaction of the cash.
	/// </summary>
	public abstract class PSSCNStream : PSScenario
	{
		private readonly Dictionary<int, PSSCNStreamContext> f_contexts = new Dictionary<int, PSSCNStreamContext>();

		protected PSSCNStream(string internal_name, int code, string name, int category_code, string category,
			string description = null)
			: base(internal_name, code, name, category_code, category, description)
		{
		}

		protected abstract PSSCNStreamContext CreateStreamContext(PSDBCash cash);

		/// <summary>
		/// Runs the context of the transaction's cash up to its next Wait. The first violation it
		/// makes is returned, any further one goes to the sender.
		/// </summary>
		public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
		{
			PSSCNStreamContext context;
			lock (f_contexts)
			{
				if (!f_contexts.TryGetValue(transaction.CashNo, out context))
				{
					context = CreateStreamContext(transaction.Cash.TypedRecord);
					f_contexts.Add(transaction.CashNo, context);
				}
			}

			List<PSDBViolation> found = context.Push(vtype, transaction, sender);
			if (found.Count == 0)
				return null;

			for (int i = 1; i < found.Count; i++)
			{
				if (sender != null)
					sender.SendViolation(found[i]);
			}
			return found[0];
		}

		/// <summary>
		/// Ends the runs of all cashes; the next transactions start new contexts.
		/// </summary>
		public override void Stop()
		{
			base.Stop();

			PSSCNStreamContext[] contexts;
			lock (f_contexts)
			{
				contexts = new PSSCNStreamContext[f_contexts.Count];
				f_contexts.Values.CopyTo(contexts, 0);
				f_contexts.Clear();
			}

			foreach (PSSCNStreamContext context in contexts)
				context.Finish();
		}
	}
}
