/*
 * Builds a date-ordered queue of transactions and violations for one camera's cashes within a time
 * range, and hands them out as playback advances. The constructor gathers the camera's own cashes
 * plus any database cash that lists the camera code among its extra cameras, then loads all
 * matching events once. Callers pull events with NextEvents in increasing position order. Each
 * call consumes from the shared queue, so an event is returned only once and Position moves on to
 * the next unread date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PS3Intrf;
using PSSDB;
using TORDENO.DataModel;
using System.Data.SqlClient;
using PSVideoIntrf;

namespace PSClientBase
{
    public class PSTitlerSource : IPSTitlerForwardSource
    {
        
        /// <summary>
        /// Orders events by Date ascending so events merged from all cashes come out
        /// chronologically; equal dates compare as 0, and because List.Sort is unstable such events
        /// may end up in any relative order.
        /// </summary>
        private class PSDBEventComparer : Comparer<IPSDBEvent>
        {
            public override int Compare(IPSDBEvent x, IPSDBEvent y)
            {
                if (x.Date < y.Date)
                {
                    return -1;
                }
                else if (x.Date == y.Date)
                {
                    return 0; 
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Cashes whose events feed the queue; set in the constructor and read by LoadData and
        /// Cashes.
        /// </summary>
        private ReadOnlyCollection<IPSDBCash> f_cashes;

        public Queue<IPSDBEvent> Data
        {
            get { return f_data; }
        }
        /// <summary>
        /// Pending events, earliest first; NextEvents removes from the front and nothing refills it
        /// after loading.
        /// </summary>
        private Queue<IPSDBEvent> f_data;
        public PSDBCamera Camera { get; private set; }

        private DateTime f_from;
        private DateTime f_till;

        public PSTitlerSource(PSDBCamera camera, DateTime from, DateTime till)
        {
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }

            this.Camera = camera;
            f_cashes = new ReadOnlyCollection<IPSDBCash>(
                camera.Cashes
               .SelectWithAutoSort()
                .Select(i =>
                {
                    return (IPSDBCash)i;
                })
                .ToList()
                );

            // Also picks up database cashes that name this camera code among their extra cameras,
            // so the camera shows events from cashes attached to other cameras too.
            var cashes = camera.Database
                .Cashes
                .SelectWithAutoSort()
                .Where(cash => cash.GetExtraCameras().Contains(camera.Code))
                .ToArray();
            if (cashes != null && cashes.Count() > 0)
            {
                // Union drops entries equal to ones already in the camera's own list, so a cash
                // found both ways appears once.
                f_cashes = new ReadOnlyCollection<IPSDBCash>(
                    f_cashes.Union(cashes).ToArray()
                    );
            }
            
            f_from = from;
            f_till = till;

            // The range is fixed here, so the event set is loaded once for the object's lifetime.
            LoadData();
        }

        private void LoadData()
        {
            List<IPSDBEvent> events = new List<IPSDBEvent>();

            // Only PSDBCash instances contribute events, and other IPSDBCash types are skipped;
            // both range bounds are inclusive.
            foreach (var cash in f_cashes.OfType<PSDBCash>())
            {
                events.AddRange(
                    cash.Transactions
                        .Select
                        (
                            cash
                            .Transactions
                            .Filter(i => i.Date >= f_from && i.Date <= f_till),
                            new SortFieldIdentInfo(
                                cash.Transactions.GetFieldIdent((PSDBTransaction i) => i.Date),
                                SortOrder.Ascending
                            )
                        )
                    .OfType<IPSDBEvent>()
                    );

                events.AddRange(
                   cash.Violations
                       .Select
                       (
                           cash
                           .Violations
                           .Filter(i => i.Date >= f_from && i.Date <= f_till),
                           new SortFieldIdentInfo(
                               cash.Violations.GetFieldIdent((PSDBViolation i) => i.Date),
                               SortOrder.Ascending
                           )
                       )
                   .OfType<IPSDBEvent>()
                   );
            }

            // The per-cash results arrive grouped by cash and by kind, so the combined list must
            // be resorted by date.
            events.Sort(new PSDBEventComparer());

            f_data = new Queue<IPSDBEvent>(events);
        }

        public IPSDBEvent[] NextEvents(DateTime position)
        {
            List<IPSDBEvent> events = new List<IPSDBEvent>();

            // Takes every event at or before position. For example, with queued dates 10:00, 10:05
            // and 10:10 and a position of 10:05, the first two are returned and 10:10 is left for
            // a later call. An empty queue, or a position before the head event, yields an empty
            // array.
            while(f_data.Count > 0 && f_data.Peek().Date <= position)
            {
                events.Add(f_data.Dequeue());
            }

            return events.ToArray();
        }

        /// <summary>
        /// Date of the next unread event, or the end of the range once the queue is empty.
        /// </summary>
        public DateTime Position
        {
            get 
            {
                if (f_data.Count > 0)
                {
                    return f_data.Peek().Date;
                }
                else
                {
                    return f_till;
                }
            }
        }

        public IReadOnlyList<IPSDBCash> Cashes
        {
            get { return f_cashes; }
        }

        public bool IsActive
        {
            get { return true; }
        }

        /// <summary>
        /// The queue cannot be rewound, so a position later than the next unread event is rejected
        /// and an earlier one is accepted without changing anything.
        /// </summary>
        public void Start(DateTime position)
        {
            if (position > Position)
            {
                throw new ArgumentOutOfRangeException("position");
            }
        }

        public void Stop()
        {
        }
    }
}
