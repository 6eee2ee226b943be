using System;

using PSSDB;
using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Transform filter for transactions: a PSDBTransaction goes to ProcessTransaction, other data
	/// passes on unchanged. SendTransaction keeps the SaveData flag of the data being processed.
	/// </summary>
	public abstract class PSTransactionTransformer : PSTransformFilter
	{
		/// <summary>
		/// SaveData of the input in work on this thread (restored after it, so nested transformers keep
		/// their own).
		/// </summary>
		[ThreadStatic]
		private static bool? t_save_data;

		protected PSTransactionTransformer(string name)
			: base(name)
		{
		}

		/// <summary>
		/// true: the filter takes the transaction; false: it passes on unchanged.
		/// </summary>
		protected abstract bool ProcessTransaction(PSDBTransaction transaction, PSChannelIdent ident);

		protected override bool ProcessData(PSData input)
		{
			var transaction = input.Data as PSDBTransaction;
			if (transaction == null)
				return false;

			var save_data = t_save_data;
			t_save_data = input.SaveData;
			try
			{
				return ProcessTransaction(transaction, input.ChannelIdent);
			}
			finally
			{
				t_save_data = save_data;
			}
		}

		protected void SendTransaction(PSDBTransaction transaction, PSChannelIdent ident)
		{
			SendData(new PSData(transaction, ident, t_save_data));
		}
	}
}
