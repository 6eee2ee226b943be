using System.Collections.Generic;
using PSServerBase;

namespace PSServer3
{
    public class PSGraphBuilder : PSAbstractGraphBuilder
    {
        private static List<PSScenarioProcessor> f_run_scn_processors = new List<PSScenarioProcessor>();

        public static void ReloadScenarios()
        {
            foreach (PSScenarioProcessor psp in f_run_scn_processors)
                psp.NeedUpdate = true;
        }

        public PSGraphBuilder()
            : base("PSGraphBuilder")
        {
        }
    }
}
