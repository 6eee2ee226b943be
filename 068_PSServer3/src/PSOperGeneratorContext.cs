/*
 * Forwards database transactions for one channel and rejects any other input by returning false. A
 * transaction of type cSaleDocumentFinishing whose good has a reference is checked first. If its
 * quantity is below what the document context has counted for that good, a copy marked
 * ОтменаСтрокиТовара is logged and sent ahead of the original.
 */
using PSServerBase;
using PSServerIntrf;
using LORSAVIO;
using PSSDB;
namespace PSServer3
{
	public class PSOperGeneratorContext : PSContextTransformFilter
	{
		/// <summary>
		/// Accumulates per-good quantities across calls, and each filter instance has its own
		/// context.
		/// </summary>
		private PSDocumentContext f_doc_context = new PSDocumentContext();
		public PSOperGeneratorContext(PSOperGenerator owner) : base(owner, "DCOperGenerator")
		{
		}
		protected override bool ProcessData(PSData input)
		{
			if (!(input.Data is PSDBTransaction))
			{
				return false;
			}
			PSDBTransaction transaction = (PSDBTransaction)input.Data;
			PSDBTransaction generated = null;
			if (transaction.OperType == OperType.cSaleDocumentFinishing && transaction.Good.HasReference)
			{
				// Read before Process below, so the count excludes this transaction. For example,
				// a counted 5 against a quantity of 3 generates the copy.
				decimal counted = this.f_doc_context.GetQuantity(transaction.Good.TypedKey);
				if (transaction.Quantity < counted)
				{
					generated = (PSDBTransaction)transaction.CreateCopy();
					generated.OperType = OperType.ОтменаСтрокиТовара;
					base.Log("Сгенерирована операция: {0}", new object[]
					{
						generated
					});
				}
			}
			this.f_doc_context.Process(transaction);
			// When a copy is generated, the copy is forwarded first and then the original transaction;
			// both keep the input's SaveData flag.
			if (generated != null)
			{
				base.SendData(new PSData(generated, input.ChannelIdent, input.SaveData));
			}
			base.SendData(new PSData(transaction, input.ChannelIdent, input.SaveData));
			return true;
		}
		protected override void FilterStart()
		{
		}
		protected override void FilterAskStop()
		{
		}
		protected override void FilterStop()
		{
		}
	}
}
