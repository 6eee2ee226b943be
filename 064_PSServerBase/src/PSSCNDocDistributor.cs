using System;
using System.Collections.Generic;
using TORDENO.DataModel;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// Base of the scenarios that look at one document at a time: per cash, a context for the open
	/// document. The document of a transaction is its Document reference (set by the server's
	/// document processor); transactions outside documents end the open one and go to no context.
	/// </summary>
	public abstract class PSSCNDocDistributor : PSScenario
	{
		#region Open document of a cash

		private sealed class OpenDocument
		{
			public Guid Key;
			public PSSCNDocContext Context;
		}

		#endregion

		private readonly Dictionary<int, OpenDocument> f_open = new Dictionary<int, OpenDocument>();

		protected PSSCNDocDistributor(string internal_name, int code, string name, int category_code, string category,
			string description = null)
			: base(internal_name, code, name, category_code, category, description)
		{
		}

		/// <summary>
		/// The context of a new document, made with its first transaction.
		/// </summary>
		protected abstract PSSCNDocContext CreateContext(PSDBTransaction transaction);

		public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
		{
			OpenDocument open;
			lock (f_open)
			{
				f_open.TryGetValue(transaction.CashNo, out open);

				bool in_document = ((MasterReference)transaction.Document).HasReference;
				if (open != null && (!in_document || open.Key != transaction.Document.TypedKey))
				{
					f_open.Remove(transaction.CashNo);
					open.Context.FinishDocument(transaction);
					open = null;
				}

				if (!in_document)
					return null;

				if (open == null)
				{
					open = new OpenDocument();
					open.Key = transaction.Document.TypedKey;
					open.Context = CreateContext(transaction);
					open.Context.StartDocument(transaction);
					f_open.Add(transaction.CashNo, open);
				}
			}

			return open.Context.ProcessTransaction(vtype, transaction, sender);
		}

		/// <summary>
		/// Forgets the open documents.
		/// </summary>
		public override void Stop()
		{
			base.Stop();
			lock (f_open)
				f_open.Clear();
		}
	}
}
