using System;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSClientIntrf
{
    /// <summary>
    /// A parameter that a client edits: its value of DataType, an optional selection source and the
    /// field the value filters on.
    /// </summary>
    public interface IPSParameter : IPSNamedItem
    {
        IPSParameterHost Host { get; }
        Type DataType { get; }
        bool IsNullable { get; }
        object Value { get; set; }
        bool HasValue { get; }
        /// <summary>
        /// Values to choose from: an IEnumerable or an entity table; null when the value is typed in.
        /// </summary>
        object SelectionSource { get; }
        bool AllowMultipleSelection { get; }
        /// <summary>
        /// The field whose value the parameter holds, or null.
        /// </summary>
        FieldDef Field { get; }
    }
}
