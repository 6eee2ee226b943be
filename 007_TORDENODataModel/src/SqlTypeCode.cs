using System;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Storage type codes for fields. Auto is -1, and the concrete types are numbered from Integer
    /// (0) to Xml (10).
    /// </summary>
    public enum SqlTypeCode
    {
        Auto        = -1,
        Integer     = 0,
        BigInteger  = 1,
        String      = 2,
        Text        = 3,
        Decimal     = 4,
        DateTime    = 5,
        TimeSpan    = 6,
        Guid        = 7,
        Binary      = 8,
        Boolean     = 9,
        Xml         = 10
    }
}
