/*
 * Minimal filters for the chain tests: Source sends on demand, Upper upper-cases strings,
 * Collector stores what arrives and wakes waiters, and Counter numbers data per channel through
 * one context each. Each filter logs its Filter* hooks as "verb Name" into a public Events list. A
 * test may replace these lists with one shared list to see the order across filters.
 */
using System.Collections.Generic;
using System.Threading;
using PSServerBase;
using PSServerIntrf;

namespace PSServerBase.Tests
{
    // Test filters: each notes its Filter* calls in a shared log.

    public sealed class Source : PSSourceFilter
    {
        public List<string> Events = new List<string>();
        public Source(string name) : base(name) { }
        /// <summary>
        /// Exposes the protected SendData so a test can feed the chain directly.
        /// </summary>
        public void Push(PSData data) { SendData(data); }
        protected override void FilterStart() { Events.Add("start " + Name); }
        protected override void FilterAskStop() { Events.Add("ask " + Name); }
        protected override void FilterStop() { Events.Add("stop " + Name); }
    }

    /// <summary>Upper-cases strings and declines everything else.</summary>
    public sealed class Upper : PSTransformFilter
    {
        public List<string> Events = new List<string>();
        public Upper() : base("T") { }
        protected override bool ProcessData(PSData input)
        {
            // Returning false declines the data; the filter tests expect declined data to reach
            // the next filter unchanged.
            if (!(input.Data is string))
                return false;
            // The channel ident is carried over, so the collector still sees where the data came
            // from.
            SendData(new PSData(((string)input.Data).ToUpperInvariant(), input.ChannelIdent));
            return true;
        }
        protected override void FilterStart() { Events.Add("start " + Name); }
        protected override void FilterAskStop() { Events.Add("ask " + Name); }
        protected override void FilterStop() { Events.Add("stop " + Name); }
    }

    public sealed class Collector : PSDestinationFilter
    {
        public List<string> Events = new List<string>();
        public List<PSData> Data = new List<PSData>();
        public List<PSChannelIdent> Dead = new List<PSChannelIdent>();
        public Collector() : base("D") { }
        /// <summary>
        /// Adding and pulsing under the same lock that WaitFor holds keeps its count check and its
        /// wait from missing an item.
        /// </summary>
        protected override void InternalPushData(PSData data) { lock (Data) { Data.Add(data); Monitor.PulseAll(Data); } }
        public override void NotifyContextDead(PSChannelIdent ident) { Dead.Add(ident); }
        protected override void StartChildren() { }
        protected override void FilterStart() { Events.Add("start " + Name); }
        protected override void FilterAskStop() { Events.Add("ask " + Name); }
        protected override void FilterStop() { Events.Add("stop " + Name); }

        public bool WaitFor(int count)
        {
            lock (Data)
            {
                // The loop rechecks the count after every wake-up; the timeout is 10 seconds per
                // wait, not in total.
                while (Data.Count < count)
                    if (!Monitor.Wait(Data, 10000))
                        return false;
                return true;
            }
        }
    }

    /// <summary>One counter per channel: sends "ident:n" for the n-th data of its channel.</summary>
    public sealed class Counter : PSCDTransformFilter
    {
        public List<string> Events = new List<string>();
        public Counter() : base("C") { }
        /// <summary>
        /// Called for a channel without a live context; a context made after the old one died
        /// starts its count at zero again.
        /// </summary>
        protected override IPSDestinationFilter CreateChild(PSChannelIdent ident) { return new CounterContext(this, ident); }

        private sealed class CounterContext : PSContextTransformFilter
        {
            private readonly Counter f_counter;
            private int f_count;
            public CounterContext(Counter owner, PSChannelIdent ident) : base(owner, "CC" + ident) { f_counter = owner; }
            protected override bool ProcessData(PSData input)
            {
                SendData(new PSData(input.ChannelIdent + ":" + ++f_count, input.ChannelIdent));
                return true;
            }
            /// <summary>
            /// Contexts log into their owner's list; ask-stop logs nothing, so only start and stop
            /// appear.
            /// </summary>
            protected override void FilterStart() { f_counter.Events.Add("start " + Name); }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { f_counter.Events.Add("stop " + Name); }
        }
    }
}
