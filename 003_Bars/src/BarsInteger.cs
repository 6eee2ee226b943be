/*
 * Converts a text field value into an int, or null when absent.
 */
namespace Bars
{
    public sealed class BarsInteger : BarsFieldType
    {
        public BarsInteger(BarsSource owner, string name) : base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            // The literal "null" is matched exactly and case-sensitively.
            if (string.IsNullOrWhiteSpace(source) || source.Equals("null"))
            {
                return null;
            }

            // Non-numeric or out-of-range text throws.
            return int.Parse(source);
        }
    }
}
