/*
 * Record storage places; the Flags attribute lets values be combined with bitwise or.
 */
using System;

namespace iVMS5200.Enum
{
    [Flags()]
    public enum enumRecordStorageType
    {
        Device = 1,
        StorageServer = 2,
        CVR =3
    }
}
