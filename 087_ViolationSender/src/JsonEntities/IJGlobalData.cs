/*
 * Gives each JSON payload a numeric DataType tag; JGlobalDataType names the values.
 */
using PSSDB;
using System.Security.Cryptography;

namespace ViolationSender.JsonEntities
{
    interface IJGlobalData
    {
        int DataType { get; }
    }

    public enum JGlobalDataType
    {
        ViolationGlobal = 0,
        CashHourStatistic = 1
    }
}
