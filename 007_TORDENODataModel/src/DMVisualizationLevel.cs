/*
 * Ordered visualization levels, numbered explicitly from System (0) to VisitCard (4).
 */
namespace TORDENO.DataModel
{
    public enum DMVisualizationLevel
    {
        System          = 0,
        Administration  = 1,
        Standart        = 2,
        Compact         = 3,
        VisitCard       = 4
    }
}
