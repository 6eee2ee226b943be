/*
 * Declares an empty ManagedParameter class with an empty static constructor.
 */
namespace ReportLib
{
    public class ManagedParameter
    {
        static ManagedParameter()
        {
        }
    }
}
