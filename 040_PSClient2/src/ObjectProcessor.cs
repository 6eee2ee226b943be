/*
 * A static registry that hands each non-null object to every registered processor, in registration
 * order. Registering the same processor twice has no effect.
 */
using System.Collections.Generic;
using PSBase;

namespace PSClient2
{
    internal static class ObjectProcessor
    {
        static List<IObjectProcessor> f_processors = new List<IObjectProcessor>();

        public static void Process(object obj)
        {
            if (obj == null) return;
            foreach (IObjectProcessor op in f_processors)
            {
                // A failing processor is logged with its exception type, message and stack trace
                // and then skipped, so the remaining processors still receive the object.
                try
                {
                    op.ProcessObject(obj);
                }
                catch (System.Exception ex)
                {
                    PSBase.PSStatic.Logger.Log("ObjectProcessor", string.Format("{0}:{1}\n{2}", ex.GetType(), ex.Message, ex.StackTrace), PSObject.LOG_LEVEL_ERROR);
                }
            }
        }

        public static void Register(IObjectProcessor p)
        {
            if (p == null) throw new System.ArgumentNullException("p");
            if (!f_processors.Contains(p)) f_processors.Add(p);
        }

        public static void Unregister(IObjectProcessor p)
        {
            if (p == null) throw new System.ArgumentNullException("p");
            f_processors.Remove(p);
        }
    }
}
