using System;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// The state of a document scenario for one document of a cash: made on the document's first
	/// transaction, fed every transaction of the document, finished when the document ends.
	/// </summary>
	public abstract class PSSCNDocContext
	{
		/// <param name="owner">The scenario of the context.</param>
		/// <param name="transaction">The first transaction of the document.</param>
		protected PSSCNDocContext(PSSCNDocDistributor owner, PSDBTransaction transaction)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");

			Owner = owner;
		}

		public PSSCNDocDistributor Owner { get; private set; }

		public abstract PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender);

		/// <summary>
		/// Called with the first transaction of the document, before it is processed.
		/// </summary>
		public abstract void StartDocument(PSDBTransaction transaction);

		/// <summary>
		/// Called with the first transaction after the document (another document or none).
		/// </summary>
		public abstract void FinishDocument(PSDBTransaction transaction);

		public PSDBViolation CreateViolation(PSDBViolationType vtype, PSDBTransaction transaction)
		{
			return Owner.CreateViolation(vtype, transaction);
		}
	}
}
