/*
 * Routes each transaction to a per-cash context keyed by CashNo, made by the subclass's
 * CreateContext on that cash's first transaction, which then decides whether it is a violation.
 * Stop empties the map, so later transactions start fresh contexts.
 */
using System.Collections.Generic;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// Base of the scenarios that follow each cash across documents: one context per cash, made on
	/// the cash's first transaction.
	/// </summary>
	public abstract class PSSCNCashDistributor : PSScenario
	{
		private readonly Dictionary<int, PSSCNCashContext> f_contexts = new Dictionary<int, PSSCNCashContext>();

		protected PSSCNCashDistributor(string internal_name, int code, string name, int category_code, string category,
			string description = null)
			: base(internal_name, code, name, category_code, category, description)
		{
		}

		protected abstract PSSCNCashContext CreateContext(PSDBCash cash);

		public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
		{
			PSSCNCashContext context;
			// The lock guards only the lookup and insert.
			lock (f_contexts)
			{
				if (!f_contexts.TryGetValue(transaction.CashNo, out context))
				{
					context = CreateContext(transaction.Cash.TypedRecord);
					f_contexts.Add(transaction.CashNo, context);
				}
			}

			// The context runs outside the lock, so transactions of different cashes are not
			// serialized here.
			return context.ProcessTransaction(vtype, transaction, sender);
		}

		public override void Stop()
		{
			base.Stop();
			lock (f_contexts)
				f_contexts.Clear();
		}
	}
}
