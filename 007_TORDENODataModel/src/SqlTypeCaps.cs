using System;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Bit flags (ushort) for SQL type capabilities; values can be combined.
    /// </summary>
    [Flags]
    public enum SqlTypeCaps : ushort
    {
        AutoInc     = 0x0001,
        PrimaryKey  = 0x0002,
        Index       = 0x0004,
        FixedLength = 0x0008,
        Reference   = 0x0010
    }
}
