// Interim: the logger half of src/PSStatic.cs, while PSStatic.cs waits for the data model (007/063).
// Same members and behaviour as there; drop this file from the build when PSStatic.cs joins.
using PS3Intrf;

namespace PSBase
{
    public class PSStatic
    {
        private static MultiLogger f_logger;

        public static ILogger Logger { get { return f_logger; } }
        public static void AddLogger(ILogger logger) { f_logger.Add(logger); }

        static PSStatic()
        {
            f_logger = new MultiLogger();
            f_logger.Add(new TraceLogger());
        }

        public static void Finish()
        {
            f_logger.Dispose();
        }
    }
}
