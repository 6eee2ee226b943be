/*
 * Each CreateChild call returns a new context tied to this filter and ignores the channel ident.
 */
using PSServerBase;
using PSServerIntrf;
namespace PSServer3
{
	public class PSOperGenerator : PSCDTransformFilter
	{
		public PSOperGenerator() : base("OperGenerator")
		{
		}
		protected override IPSDestinationFilter CreateChild(PSChannelIdent ident)
		{
			return new PSOperGeneratorContext(this);
		}
	}
}
