using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// Basket detector whose rule is one test per transaction: HasViolation looks at the basket as
	/// it was before the transaction, then the transaction updates the basket.
	/// </summary>
	public abstract class PSSCNSimpleBasketAnalyzer : PSSCNBasketAnalyzer
	{
		protected PSSCNSimpleBasketAnalyzer(string internal_name, int code, string name, int category_code, string category,
			string description = null)
			: base(internal_name, code, name, category_code, category, description)
		{
		}

		/// <summary>
		/// true: the transaction is a violation, judged against the basket before it.
		/// </summary>
		protected abstract bool HasViolation(PSSCNBasketAnalyzerCtx context, PSDBTransaction transaction);

		protected override PSSCNDocContext CreateContext(PSDBTransaction transaction)
		{
			return new Context(this, transaction);
		}

		private sealed class Context : PSSCNBasketAnalyzerCtx
		{
			private readonly PSSCNSimpleBasketAnalyzer f_owner;

			public Context(PSSCNSimpleBasketAnalyzer owner, PSDBTransaction transaction)
				: base(owner, transaction)
			{
				f_owner = owner;
			}

			public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
			{
				bool violation = f_owner.HasViolation(this, transaction);
				base.ProcessTransaction(vtype, transaction, sender);
				return violation ? CreateViolation(vtype, transaction) : null;
			}

			public override void StartDocument(PSDBTransaction transaction)
			{
			}

			public override void FinishDocument(PSDBTransaction transaction)
			{
			}
		}
	}
}
