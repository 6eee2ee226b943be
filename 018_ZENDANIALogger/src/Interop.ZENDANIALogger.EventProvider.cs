/*
 * Connects managed delegates to a COM event source through its connection point. The constructor
 * keeps the container, and the first handler added looks up the connection point. Each add then
 * advises a new sink helper and stores its cookie and delegate. Each remove unadvises the first
 * helper whose delegate matches; after the last one it releases the connection point so a later
 * add looks it up again. Both paths lock on the instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Threading;


#pragma warning disable 108, 114

namespace ZENDANIALogger
{
    /// <summary>
    /// INLBLogFileEvents_EventProvider connects INLBLogFileEvents_Event handlers to the source's connection point.
    /// </summary>
    internal sealed partial class INLBLogFileEvents_EventProvider : INLBLogFileEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink helper per added handler, in add order; null before the first add and after the
        /// last removal.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // The events interface ID comes from a fixed 16-byte array, and the container is asked
            // for the connection point of that interface.
            Guid eventsInterfaceId = new Guid(new byte[]
            {
                203, 180, 202, 202, 122, 111, 214, 72,
                143, 70, 75, 104, 76, 44, 53, 135
            });
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceId, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_OnNewRecords(INLBLogFileEvents_OnNewRecordsEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                // Lazy setup: the first add, or the first add after the last removal, runs Init.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                INLBLogFileEvents_SinkHelper sinkHelper = new INLBLogFileEvents_SinkHelper();
                int cookie = 0;
                // Advise returns the cookie that Unadvise needs later, so it is kept on the
                // helper.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnNewRecordsDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        public void remove_OnNewRecords(INLBLogFileEvents_OnNewRecordsEventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                // After the last removal the list is null, so removing then does nothing.
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++)
                    {
                        INLBLogFileEvents_SinkHelper sinkHelper = (INLBLogFileEvents_SinkHelper)m_aEventSinkHelpers[index];
                        // Delegate equality compares target and method; only the first match is
                        // removed even if the same handler was added twice.
                        if (sinkHelper.m_OnNewRecordsDelegate != null && sinkHelper.m_OnNewRecordsDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // count was read before RemoveAt, so 1 means the list is now empty and
                            // the connection point is released; 3 means two helpers remain.
                            if (count > 1)
                            {
                                break;
                            }
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        public INLBLogFileEvents_EventProvider(object connectionPointContainer)
        {
            // The cast throws InvalidCastException if the object lacks IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)connectionPointContainer;
        }

        public void Dispose()
        {
            ReleaseEventSinks();
            GC.SuppressFinalize(this);
        }
    }
}
