/*
 * Lists the aggregate operations: Count, Sum, Min, Max and Avg.
 */
namespace TORDENO.DataModel
{
    public enum DMAggregateFunction
    {
        Count,
        Sum,
        Min,
        Max,
        Avg
    }
}
