using System.Collections;

namespace PSClient2
{
    /// <summary>
    /// Input control of a search filter: two values (a value, or the bounds of a range) and the
    /// negation flag.
    /// </summary>
    public interface IFilterControl
    {
        /// <summary>
        /// Sets the captions shown normally and when negated, and the items to choose from (null
        /// when the value is typed in).
        /// </summary>
        void Init(string caption, string negate_caption, IEnumerable items_source);

        bool IsNegate { get; set; }

        /// <summary>
        /// Reads the values; an empty input gives null.
        /// </summary>
        void ValuesFromControl(out object v1, out object v2);

        void ValuesToControl(object v1, object v2);
    }
}
