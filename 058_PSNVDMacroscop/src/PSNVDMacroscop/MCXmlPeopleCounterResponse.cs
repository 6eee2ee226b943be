/*
 * Reads the people-counter reply's "in" and "out" counts after the common reply fields pass.
 */
namespace PSNVDMacroscop
{
    public sealed class MCXmlPeopleCounterResponse : MCXmlResponse
    {
        public int In { get; private set; }
        public int Out { get; private set; }

        public override void LoadFields()
        {
            // The base call runs first, so a failed reply throws before the counts are parsed. Any
            // non-integer count makes int.Parse throw.
            base.LoadFields();
            In = int.Parse(this["in"]);
            Out = int.Parse(this["out"]);
        }
    }
}
