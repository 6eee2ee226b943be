/*
 * Converts a text field value into a DateTime using one fixed timestamp layout.
 */
namespace Bars
{
    public sealed class BarsDATE : BarsFieldType
    {
        public BarsDATE(BarsSource owner, string name) : base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            // Null provider means the current culture; any text not matching the layout throws
            // FormatException.
            return System.DateTime.ParseExact(source, "yyyy-MM-dd HH:mm:ss.FFF", null);
        }
    }
}
