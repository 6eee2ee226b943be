using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Channel of one data source (a cash register) by its number; idents with the same number are
	/// the same channel whatever filter made them.
	/// </summary>
	public sealed class PSSourceIDIdent : PSChannelIdent
	{
		public int SourceID { get; private set; }

		public PSSourceIDIdent(int source_id, IPSFilter source, PSChannelIdent parent = null)
			: base(source, parent)
		{
			SourceID = source_id;
		}

		public override bool Equals(PSChannelIdent other)
		{
			var ident = other as PSSourceIDIdent;
			return ident != null && ident.SourceID == SourceID;
		}

		public override int GetHashCode()
		{
			return SourceID;
		}

		public override string ToString()
		{
			return SourceID.ToString();
		}
	}
}
