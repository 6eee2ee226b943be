/*
 * Passes a text field value through unchanged unless it marks a missing value.
 */
namespace Bars
{
    public sealed class BarsSymbset : BarsFieldType
    {        
        public BarsSymbset(BarsSource owner, string name):base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            if (source == null)
            {
                return null;
            }

            // Exact, case-sensitive match, so "нет" or "NULL" are returned as ordinary text.
            if (source == "Нет" || source == "null")
            {
                return null;
            }

            return source;
        }
    }
}
