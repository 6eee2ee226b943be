using System;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// The state of a cash scenario for one cash, for as long as the scenario runs.
	/// </summary>
	public abstract class PSSCNCashContext
	{
		protected PSSCNCashContext(PSSCNCashDistributor owner, PSDBCash cash)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");

			Owner = owner;
			Cash = cash;
		}

		public PSSCNCashDistributor Owner { get; private set; }

		public PSDBCash Cash { get; private set; }

		public abstract PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender);

		public PSDBViolation CreateViolation(PSDBViolationType vtype, PSDBTransaction transaction)
		{
			return Owner.CreateViolation(vtype, transaction);
		}
	}
}
