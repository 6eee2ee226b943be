using System;
using PSBase;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// Root of the violation scenarios (069): the defaults that DBCreator writes into the violation
	/// type (code, name, category, description), the started flag and the creation of a violation
	/// from a transaction. The scenario settings are its [PSBinaryConfigField] properties, loaded
	/// from PSDBViolationType.Data by PSScenarioProcessor.
	/// </summary>
	public abstract class PSScenario : PSObject, IPSScenario, IPSScenarioPresentation
	{
		#region Constructor

		/// <param name="internal_name">Name in the log.</param>
		/// <param name="code">Default violation code (DBCreator stores it shifted by the manual types).</param>
		/// <param name="name">Default violation name.</param>
		/// <param name="category_code">Default category code.</param>
		/// <param name="category">Default category name.</param>
		/// <param name="description">Default description of the violation.</param>
		protected PSScenario(string internal_name, int code, string name, int category_code, string category,
			string description = null)
			: base(internal_name)
		{
			DefaultCode = code;
			DefaultName = name;
			DefaultCategoryCode = category_code;
			DefaultCategory = category;
			DefaultDescription = description;
		}

		#endregion
		#region IPSScenarioPresentation

		public int DefaultCode { get; private set; }
		public int DefaultCategoryCode { get; private set; }
		public string DefaultCategory { get; private set; }
		public string DefaultName { get; private set; }
		public string DefaultDescription { get; private set; }

		#endregion
		#region IPSScenario

		/// <summary>
		/// Between Start and Stop; the stream contexts end their loops when it drops.
		/// </summary>
		public bool IsStarted { get; private set; }

		public abstract PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender);

		/// <summary>
		/// The scenarios of 069 work on transactions; a document gives no violation unless a scenario
		/// says otherwise.
		/// </summary>
		public virtual PSDBViolation ProcessDocument(PSDBViolationType vtype, PSDBDocument document, IPSViolationSender sender)
		{
			return null;
		}

		public virtual void Start()
		{
			IsStarted = true;
		}

		public virtual void Stop()
		{
			IsStarted = false;
		}

		#endregion
		#region Violations

		/// <summary>
		/// A new violation of the type, at the transaction: its date, document, cash and cashier;
		/// marked updated, so that 087's GlobalSender sends it.
		/// It is not inserted here; the processor passes it on to the writer.
		/// </summary>
		public PSDBViolation CreateViolation(PSDBViolationType vtype, PSDBTransaction transaction)
		{
			if (vtype == null)
				throw new ArgumentNullException("vtype");
			if (transaction == null)
				throw new ArgumentNullException("transaction");

			PSDBViolation violation = transaction.Database.Violations.CreateEntityRecord();
			violation.ViolationType.SetRecord(vtype);
			violation.Date = transaction.Date;
			violation.Document.Key = transaction.Document.Key;
			violation.Transaction.SetRecord(transaction);
			violation.Cash.Key = transaction.Cash.Key;
			violation.CashNo = transaction.CashNo;
			violation.Cashier.Key = transaction.Cashier.Key;
			violation.CashierName = transaction.CashierName;
			violation.IsUpdated = true;
			return violation;
		}

		#endregion
		#region Log of the contexts

		internal void ContextLog(string message, int level)
		{
			LevelLog(message, level);
		}

		#endregion
	}
}
