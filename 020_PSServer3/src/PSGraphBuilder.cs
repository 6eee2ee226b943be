using System.Collections.Generic;
using PSServerBase;
using PSServerIntrf;

namespace PSServer3
{
    public class PSGraphBuilder : PSAbstractGraphBuilder
    {
        /// <summary>
        /// Static and shared by every graph built in the process, so ReloadScenarios reaches the
        /// processors of all of them. Entries are only ever added, never removed.
        /// </summary>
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

        /// <summary>
        /// Joins the graph of the config: the common Transformers make one chain in their order
        /// (with RunScenarios a scenario processor goes in before the DB writer, or at the end);
        /// the server's broadcasters follow it the same way;
        /// the open end of each source's chain is joined to its head. A Destination the config
        /// already gives stays. The sources are the heads the graph starts and stops.
        /// </summary>
        public override void LoadGraph()
        {
            var chain = new List<IPSTransformFilter>(Transformers);
            // With no DB writer in the config, the tee and the processor go at the end of the
            // chain.
            int writer = chain.FindIndex(i => i is PSDBWriter);
            if (writer < 0)
                writer = chain.Count;
            // The clients' push and the notices get what the DB writer gets.
            chain.Insert(writer, new PSBroadcastTee(new PSPacketBroadcaster(), new PSNotificationBroadcaster()));
            if (RunScenarios)
            {
                // Before the tee, so that the violations it makes are pushed and noticed too.
                var processor = new PSScenarioProcessor();
                // Inserting at the same index the tee took pushes the tee one place on, so the
                // processor lands just before it.
                chain.Insert(writer, processor);
                lock (f_run_scn_processors)
                    f_run_scn_processors.Add(processor);
            }

            // Only open ends are linked, so a Destination the config set keeps its own route.
            for (int i = 0; i + 1 < chain.Count; i++)
            {
                if (chain[i].Destination == null)
                    chain[i].Destination = chain[i + 1];
            }

            foreach (var source in Sources)
            {
                IPSSourceFilter end = source;
                // Walks down the source's own chain of sources and stops at the first filter that
                // is not a source or is already in the common chain, so the common chain is never
                // joined into itself.
                while (end.Destination is IPSSourceFilter && !chain.Contains(end.Destination as IPSTransformFilter))
                    end = (IPSSourceFilter)end.Destination;
                // With an empty common chain the source's end stays open.
                if (end.Destination == null && chain.Count > 0)
                    end.Destination = chain[0];

                AddFilter(source);
            }
        }
    }
}
