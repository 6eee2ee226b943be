/*
 * Connects managed event handlers to a COM object's connection point. The constructor keeps the
 * object as a connection-point container, and the first add_ call runs Init, which looks up one
 * connection point and creates the list of sinks. Every add_ method advises that connection point
 * with a new sink helper carrying the cookie and one delegate, then appends the helper to a single
 * list shared by all event kinds. Every remove_ method finds the first helper whose matching
 * delegate equals the handler and unadvises it. When that helper was the last of any kind, it also
 * releases the connection point, so a later add_ starts over with Init. All add_ and remove_ calls
 * serialize on a monitor lock taken on the instance itself.
 */
namespace SelvaRo
{
    using System;
    
    
    internal sealed partial class _IUMS_CtrlEvents_EventProvider : _IUMS_CtrlEvents_Event, IDisposable
    {
        
        /// <summary>
        /// Set only by the constructor and never cleared, so Init can query it again each time the
        /// connection point has been released and a new subscription arrives.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds every live sink helper for all event kinds, in subscription order. It is null
        /// before the first add_ and again after the last helper is removed, and its Count decides
        /// in the remove_ methods whether the connection point is released.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// The single connection point on which every sink helper is advised. Null means either
        /// that Init has not run or that the last subscription was removed and the object released;
        /// each add_ method tests for null to decide whether to call Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Runs only from the add_ methods, under their lock, whenever m_ConnectionPoint is null.
        /// It asks the container for the connection point of the outgoing event interface and
        /// starts a fresh empty list.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Interface id passed to FindConnectionPoint, built from a fixed 16-byte array. It has
            // to match the event interface the COM object exposes, or the lookup fails.
            System.Guid iid_ref = new System.Guid(new byte[] { 199, 33, 77, 190, 43, 15, 50, 77, 164, 148, 94, 153, 89, 47, 38, 85 });
            // With the ComTypes interop declaration, a failing HRESULT surfaces as an exception
            // here, before either field is assigned. In that case m_ConnectionPoint stays null and
            // the next add_ of any kind retries Init.
            m_ConnectionPointContainer.FindConnectionPoint(ref iid_ref, out pCP);
            m_ConnectionPoint = pCP;
            // A new list is made on each successful Init. Init only runs when the connection point
            // is null, and the remove_ methods null the list at the same moment they null the
            // connection point, so this replacement never drops a live helper.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Subscribes a handler for DvrConnect by creating one dedicated sink helper and advising
        /// it on the shared connection point. Each call, even with a handler already added, makes a
        /// separate advise and a separate list entry, so adding the same handler twice yields two
        /// cookies and needs two removals.
        /// </summary>
        public void add_DvrConnect(_IUMS_CtrlEvents_DvrConnectEventHandler handler)
        {
            try
            {
                // Locks on the instance itself, so all add_ and remove_ methods exclude one
                // another; the lock is reentrant for the same thread. Outside code that locks this
                // provider object also contends with these methods.
                System.Threading.Monitor.Enter(this);
                // Lazy setup: the first subscription of any kind, or the first after everything
                // was removed, triggers Init.
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // A new helper is made per subscription, and this method sets only its DvrConnect
                // delegate field, which is the field remove_DvrConnect later tests.
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                // Advise registers the helper with the COM source and returns the cookie needed
                // later for Unadvise. If Advise throws, the helper never reaches the list and the
                // finally still releases the lock.
                m_ConnectionPoint.Advise(helperObj, out cookie);
                // The cookie is kept on the helper because the remove_ methods have only the
                // listed helper to unadvise with.
                helperObj.m_dwCookie = cookie;
                helperObj.m_DvrConnectDelegate = handler;
                // Appended last, so list order is subscription order and a later remove_ matches
                // the earliest equal handler first.
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                // Exit runs on every path, including exceptions thrown by Init or Advise.
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one DvrConnect handler: scans the shared list for the first helper whose
        /// DvrConnect delegate equals the handler, drops it and unadvises its cookie. A handler
        /// that was never added, or a call made while nothing is subscribed, changes nothing.
        /// </summary>
        public void remove_DvrConnect(_IUMS_CtrlEvents_DvrConnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                // Null when nothing was ever added or the last helper was removed. In that case
                // there is no connection point to unadvise from, and the call returns.
                if ((m_aEventSinkHelpers != null))
                {
                    // cnt is the size of the whole list, counting helpers of every event kind, not
                    // just DvrConnect ones. Example: with one DvrConnect helper and two
                    // Ctrl_Notify helpers listed, cnt is 3.
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    // Guards the do-while, which would otherwise read index 0 of an empty list.
                    // The list can be empty but not null after an Init whose first Advise threw.
                    if ((0 < cnt))
                    {
                        do
                        {
                            // The cast holds because only the add_ methods put items in this list,
                            // and they add nothing but sink helpers.
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            // The null test passes over helpers that carry no DvrConnect delegate
                            // before Equals is called. Delegate.Equals matches on the same target
                            // and method, so a separately created delegate for the same instance
                            // method matches, while a delegate for a different method or target
                            // does not.
                            if (((helperObj.m_DvrConnectDelegate != null) && helperObj.m_DvrConnectDelegate.Equals(handler)))
                            {
                                // Removed from the list before Unadvise is called, so an exception
                                // from Unadvise propagates after the list has already shrunk by
                                // one.
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                // cnt is the count taken before removal, so cnt > 1 means at least
                                // one helper of some kind is still listed and the connection point
                                // must stay. Example: cnt 3 leaves 2 helpers, and the method stops
                                // here.
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                // Reached only when cnt was 1, so the list is now empty. The
                                // runtime callable wrapper's reference count on the connection
                                // point is decremented, then both fields are nulled so the next
                                // add_ runs Init again.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                // Breaks right after RemoveAt, so the shifted indices are never
                                // read and at most one helper is removed per call.
                                break;
                            }
                            // No match at this index, so the scan moves on. With no match
                            // anywhere, the loop ends when index reaches cnt and leaves everything
                            // untouched.
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                // Released even when Unadvise or ReleaseComObject throws.
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same subscription path as DvrConnect, storing the handler in the helper's DvrDisconnect
        /// field. Example: after adding one DvrConnect and one DvrDisconnect handler, the list
        /// holds two helpers with two separate cookies, both advised on the one connection point
        /// that Init found.
        /// </summary>
        public void add_DvrDisconnect(_IUMS_CtrlEvents_DvrDisconnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_DvrDisconnectDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example of the release rule: with the list [DvrDisconnect h], cnt is 1 and the match at
        /// index 0 is removed and unadvised. Because cnt is not above 1, the connection point is
        /// then released and both fields become null.
        /// </summary>
        public void remove_DvrDisconnect(_IUMS_CtrlEvents_DvrDisconnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_DvrDisconnectDelegate != null) 
                                        && helperObj.m_DvrDisconnectDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A Ctrl_Notify subscription made while the connection point already exists skips Init and
        /// reuses it. Only the first add_ after construction, or after full removal, pays for the
        /// FindConnectionPoint lookup.
        /// </summary>
        public void add_Ctrl_Notify(_IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_NotifyDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes only the earliest Ctrl_Notify helper whose delegate equals the handler. If the
        /// same handler was added twice, the first call unadvises the older cookie and the second
        /// call the newer one; a third call finds nothing.
        /// </summary>
        public void remove_Ctrl_Notify(_IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_NotifyDelegate != null) 
                                        && helperObj.m_Ctrl_NotifyDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Holds the instance lock across Init and Advise. Two threads subscribing at once
        /// therefore cannot both see a null connection point and both run Init, and their helpers
        /// are appended one after the other.
        /// </summary>
        public void add_Ctrl_Live_Callback(_IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Live_CallbackDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The release decision counts helpers of all events. Removing the only Ctrl_Live_Callback
        /// helper while, say, a Ctrl_Notify helper remains gives cnt 2, so the method breaks after
        /// Unadvise and the connection point stays live for the others.
        /// </summary>
        public void remove_Ctrl_Live_Callback(_IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Live_CallbackDelegate != null) 
                                        && helperObj.m_Ctrl_Live_CallbackDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// If Init throws because the lookup fails, nothing is advised and both fields keep their
        /// null values. The exception reaches the caller after the lock is released, and a later
        /// add_ of any kind retries the lookup.
        /// </summary>
        public void add_Ctrl_ClickIn(_IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_ClickInDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Called with nothing subscribed at all, m_aEventSinkHelpers is null and the method
        /// returns without touching m_ConnectionPoint, which is also null in that state.
        /// </summary>
        public void remove_Ctrl_ClickIn(_IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_ClickInDelegate != null) 
                                        && helperObj.m_Ctrl_ClickInDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cookie is written to the helper only after Advise returns. Until the helper is
        /// appended, the COM source knows it but this list does not, and the shared lock keeps any
        /// remove_ from scanning in between.
        /// </summary>
        public void add_Ctrl_DbClickIn(_IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_DbClickInDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Scans from index 0 upward and stops on the first match. Example: list [Notify a,
        /// DbClickIn b, DbClickIn b]. Index 0 holds a Ctrl_Notify helper and does not match; index
        /// 1 matches and is removed and unadvised; cnt 3 leaves the connection point in place.
        /// </summary>
        public void remove_Ctrl_DbClickIn(_IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_DbClickInDelegate != null) 
                                        && helperObj.m_Ctrl_DbClickInDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Every add_ advises a separate sink, so the COM source keeps one connection per
        /// subscribed handler rather than one per event kind. Ten audio-callback handlers mean ten
        /// advised helpers and ten list entries.
        /// </summary>
        public void add_Ctrl_Audio_Callback(_IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Audio_CallbackDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Uses Delegate.Equals rather than reference identity. Removing with a freshly built
        /// delegate for the same instance and method as the one added still finds the helper.
        /// </summary>
        public void remove_Ctrl_Audio_Callback(_IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Audio_CallbackDelegate != null) 
                                        && helperObj.m_Ctrl_Audio_CallbackDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores the handler after the cookie. The list entry is the only reference this class
        /// keeps to the helper, and it is what later lets remove_NdHdd_Initialized find it.
        /// </summary>
        public void add_NdHdd_Initialized(_IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_NdHdd_InitializedDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// After the last removal both fields are null, so a remove_ arriving afterwards exits at
        /// the null-list test instead of touching a released connection point.
        /// </summary>
        public void remove_NdHdd_Initialized(_IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_NdHdd_InitializedDelegate != null) 
                                        && helperObj.m_NdHdd_InitializedDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The COM advise and the list entry are made together under one lock hold, so a concurrent
        /// remove_ sees either neither of them or both.
        /// </summary>
        public void add_Ctrl_Storage_Data(_IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Storage_DataDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The loop bound cnt is read once before scanning, and the list only shrinks inside the
        /// matching branch, which breaks immediately. The index therefore never runs past the end
        /// of the list.
        /// </summary>
        public void remove_Ctrl_Storage_Data(_IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Storage_DataDelegate != null) 
                                        && helperObj.m_Ctrl_Storage_DataDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example of the lazy path after a full teardown: removing the last helper nulls both
        /// fields. This call then runs Init, which looks the connection point up again from the
        /// container kept since construction and starts a new list holding only this helper.
        /// </summary>
        public void add_Ctrl_Rtsp_Connect_Success(_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_Connect_SuccessDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unadvise uses the cookie saved when this helper was advised, so only that one connection
        /// is cut. Other helpers, including ones holding equal handlers, stay advised.
        /// </summary>
        public void remove_Ctrl_Rtsp_Connect_Success(_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_Connect_SuccessDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_Connect_SuccessDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Creating the helper per call keeps each subscription's cookie and handler paired on one
        /// object. That pairing is what lets a remove_ undo exactly one subscription.
        /// </summary>
        public void add_Ctrl_Rtsp_Disconnected(_IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_DisconnectedDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Worked case of a miss: list [Rtsp_Disconnected h1], called with h2. Index 0 does not
        /// match and index becomes 1; the loop ends because 1 is not below cnt 1, and nothing is
        /// unadvised or released.
        /// </summary>
        public void remove_Ctrl_Rtsp_Disconnected(_IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_DisconnectedDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_DisconnectedDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Whichever event kind is subscribed first decides when Init runs. The connection point
        /// and list are shared, so a Stream_Ready subscription may reuse a connection point set up
        /// by another event's add_ method.
        /// </summary>
        public void add_Ctrl_Rtsp_Stream_Ready(_IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_Stream_ReadyDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only one helper is touched per call, even when several equal Stream_Ready handlers are
        /// listed, because the matching branch always ends with break.
        /// </summary>
        public void remove_Ctrl_Rtsp_Stream_Ready(_IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_Stream_ReadyDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_Stream_ReadyDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Dispose does not take this lock; only the add_ and remove_ methods serialize with one
        /// another through it.
        /// </summary>
        public void add_Ctrl_Rtsp_Connect_Failed(_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_Connect_FailedDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Teardown order on the last helper is: list entry removed, connection unadvised, wrapper
        /// released, then both fields nulled. Each step assumes the earlier ones ran, and an
        /// exception at any step stops the rest.
        /// </summary>
        public void remove_Ctrl_Rtsp_Connect_Failed(_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_Connect_FailedDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_Connect_FailedDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The new helper goes to the end of the list. For example, with two helpers already
        /// listed, this one lands at index 2 and the list count becomes 3.
        /// </summary>
        public void add_Ctrl_Rtsp_Connect_Drop(_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_Connect_DropDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Release is decided by cnt &gt; 1, not by a re-read Count. With cnt 2, one helper remains
        /// after RemoveAt and the method breaks; with cnt 1, none remains and the connection point
        /// is released.
        /// </summary>
        public void remove_Ctrl_Rtsp_Connect_Drop(_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_Connect_DropDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_Connect_DropDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribing lists a helper whose StorLogDate delegate is this handler. That is the field
        /// remove_Ctrl_Rtsp_StorLogDate tests, so each remove_ matches only on its own event's
        /// delegate field.
        /// </summary>
        public void add_Ctrl_Rtsp_StorLogDate(_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_StorLogDateDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The do-while inside a cnt &gt; 0 test behaves as a loop over indices 0 to cnt-1 that
        /// exits at the first match.
        /// </summary>
        public void remove_Ctrl_Rtsp_StorLogDate(_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_StorLogDateDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_StorLogDateDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Init replaces m_aEventSinkHelpers only when the connection point is null, and the two
        /// fields are nulled together on release. This Add therefore always targets the list that
        /// belongs to the current connection point.
        /// </summary>
        public void add_Ctrl_Rtsp_StorLogInfo(_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_StorLogInfoDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Calls Unadvise on m_ConnectionPoint without a null test. It relies on the list being
        /// non-null only while a connection point is held, which Init and the release branch keep
        /// together.
        /// </summary>
        public void remove_Ctrl_Rtsp_StorLogInfo(_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_StorLogInfoDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_StorLogInfoDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Monitor locks are reentrant, so if Advise leads to a call back into another add_ or
        /// remove_ on the same thread, that call enters the lock rather than blocking.
        /// </summary>
        public void add_Ctrl_Rtsp_AutoReconnect(_IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_AutoReconnectDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example with mixed kinds: list [AutoReconnect a, KeepAlive k]. Removing a gives cnt 2,
        /// so index 0 is removed and unadvised and the method breaks, leaving [KeepAlive k] on the
        /// still-open connection point.
        /// </summary>
        public void remove_Ctrl_Rtsp_AutoReconnect(_IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_AutoReconnectDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_AutoReconnectDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Continuing that example, adding another KeepAlive handler to [KeepAlive k] skips Init
        /// and lists a second helper, so both KeepAlive handlers are advised separately.
        /// </summary>
        public void add_Ctrl_Rtsp_KeepAlive(_IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_KeepAliveDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removing k from [KeepAlive k, KeepAlive k2] matches index 0 first and, with cnt 2,
        /// breaks. A later removal of k2 sees cnt 1 and releases the connection point.
        /// </summary>
        public void remove_Ctrl_Rtsp_KeepAlive(_IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_KeepAliveDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_KeepAliveDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The local cookie starts at 0 only to satisfy definite assignment; as an out argument,
        /// Advise assigns it on every normal return before it is stored.
        /// </summary>
        public void add_Ctrl_Rtsp_LiveTransfer(_IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_LiveTransferDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A handler equal to one listed for another event kind is passed over here, because only
        /// the LiveTransfer delegate field is compared.
        /// </summary>
        public void remove_Ctrl_Rtsp_LiveTransfer(_IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_LiveTransferDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_LiveTransferDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// No deduplication is done: the list is not searched before adding, so repeated
        /// subscriptions of the same StreamTransfer handler each get their own helper and cookie.
        /// </summary>
        public void add_Ctrl_Rtsp_StreamTransfer(_IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_StreamTransferDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// ReleaseComObject is called only in the single-helper branch. While any subscription of
        /// any kind remains, the wrapper obtained by Init is kept.
        /// </summary>
        public void remove_Ctrl_Rtsp_StreamTransfer(_IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_StreamTransferDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_StreamTransferDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Reusing the held m_ConnectionPoint avoids another FindConnectionPoint lookup;
        /// m_ConnectionPointContainer is consulted only inside Init.
        /// </summary>
        public void add_Ctrl_Rtsp_PtzControl(_IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_PtzControlDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The scan uses the cnt captured under the lock. Every change to the list happens under
        /// that same lock, so Count cannot change during the loop except through this method's own
        /// RemoveAt.
        /// </summary>
        public void remove_Ctrl_Rtsp_PtzControl(_IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_PtzControlDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_PtzControlDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A subscription costs one Advise call on the connection point, plus one
        /// FindConnectionPoint call when Init has to run; no other call reaches the COM object
        /// here.
        /// </summary>
        public void add_Ctrl_Rtsp_PlaybackTime(_IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_PlaybackTimeDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: list [PlaybackTime p], and remove_ is called with p twice. The first call
        /// removes, unadvises and releases; the second finds a null list and returns.
        /// </summary>
        public void remove_Ctrl_Rtsp_PlaybackTime(_IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_PlaybackTimeDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_PlaybackTimeDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Within this class only this method assigns m_Ctrl_Rtsp_RemoteBackupTimeDelegate, so a
        /// helper with that field set was listed by this method.
        /// </summary>
        public void add_Ctrl_Rtsp_RemoteBackupTime(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_RemoteBackupTimeDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The null test before Equals avoids calling Equals on an absent delegate when the listed
        /// helper was created for another event.
        /// </summary>
        public void remove_Ctrl_Rtsp_RemoteBackupTime(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_RemoteBackupTimeDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_RemoteBackupTimeDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// RemoteBackup and RemoteBackupTime use separate delegate fields on the helper, so a
        /// subscription to one is never matched or removed by the other's remove_ method.
        /// </summary>
        public void add_Ctrl_Rtsp_RemoteBackup(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_RemoteBackupDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Indices after the removed entry shift down by one, but this call never reads them; any
        /// later scan starts again at index 0 in a new call.
        /// </summary>
        public void remove_Ctrl_Rtsp_RemoteBackup(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_RemoteBackupDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_RemoteBackupDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Within the lock the steps must stay in this order: Init before Advise, because Advise
        /// needs the connection point, and Advise before Add, so every listed helper holds a valid
        /// cookie.
        /// </summary>
        public void add_Ctrl_Rtsp_AudioTransfer(_IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_AudioTransferDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The released wrapper is nulled right after ReleaseComObject, so no later call in this
        /// class uses it; the next add_ obtains a new one through Init.
        /// </summary>
        public void remove_Ctrl_Rtsp_AudioTransfer(_IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_AudioTransferDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_AudioTransferDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each subscription grows the list by one entry and the source's set of advised sinks by
        /// one. With n live subscriptions of all kinds, the list Count is n.
        /// </summary>
        public void add_Ctrl_Rtsp_Permission(_IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_PermissionDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// When the list holds n helpers, at most n iterations run, each doing one null test and at
        /// most one Equals.
        /// </summary>
        public void remove_Ctrl_Rtsp_Permission(_IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_PermissionDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_PermissionDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A subscription made right after construction finds m_ConnectionPoint null, because the
        /// constructor stores only the container, so Init runs here.
        /// </summary>
        public void add_Ctrl_Rtsp_ChannelName(_IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_ChannelNameDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Returns silently in every no-op case: no list, an empty list, or no helper whose
        /// ChannelName delegate equals the handler. It reports nothing to the caller.
        /// </summary>
        public void remove_Ctrl_Rtsp_ChannelName(_IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_ChannelNameDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_ChannelNameDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The try begins before Monitor.Enter, and the finally exits on every path, so exceptions
        /// from Init, Advise or Add reach the caller with the lock released.
        /// </summary>
        public void add_Ctrl_Rtsp_RobberyBackup(_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_RobberyBackupDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: list [RobberyBackup r, RobberyBackupPercent q] and
        /// remove_Ctrl_Rtsp_RobberyBackup(r). Index 0 matches, cnt 2 makes the method break after
        /// Unadvise, and q stays advised.
        /// </summary>
        public void remove_Ctrl_Rtsp_RobberyBackup(_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_RobberyBackupDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_RobberyBackupDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adding q when the list already holds r keeps the same connection point and appends q
        /// after r.
        /// </summary>
        public void add_Ctrl_Rtsp_RobberyBackupPercent(_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_RobberyBackupPercentDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Continuing that example: after r was removed the list is [RobberyBackupPercent q], so
        /// cnt is 1. Index 0 matches, and the release branch frees the connection point and nulls
        /// both fields.
        /// </summary>
        public void remove_Ctrl_Rtsp_RobberyBackupPercent(_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_RobberyBackupPercentDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_RobberyBackupPercentDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Audio_Upload and AudioTransfer have separate delegate fields and separate add_ paths, so
        /// a helper made here is matched only by remove_Ctrl_Rtsp_Audio_Upload.
        /// </summary>
        public void add_Ctrl_Rtsp_Audio_Upload(_IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_Audio_UploadDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Delegate.Equals compares whole invocation lists. A combined multicast handler therefore
        /// does not equal a single listed delegate, and the call matches nothing.
        /// </summary>
        public void remove_Ctrl_Rtsp_Audio_Upload(_IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_Audio_UploadDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_Audio_UploadDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A multicast delegate passed here is stored as one value in one helper. It is advised
        /// once and must be removed with an equal multicast delegate.
        /// </summary>
        public void add_Ctrl_Rtsp_LiveStreamType(_IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_LiveStreamTypeDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The removed helper is not otherwise cleared; once it is unadvised and out of the list,
        /// nothing in this class refers to it.
        /// </summary>
        public void remove_Ctrl_Rtsp_LiveStreamType(_IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_LiveStreamTypeDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_LiveStreamTypeDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Holds the lock across the COM Advise call, so a slow Advise delays every other add_ and
        /// remove_ on this provider until it returns.
        /// </summary>
        public void add_Ctrl_Rtsp_LiveIFrameOnly(_IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_LiveIFrameOnlyDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Likewise, Unadvise and, for the last helper, ReleaseComObject run with the lock held.
        /// Another subscribing thread therefore never sees the list and connection point half torn
        /// down.
        /// </summary>
        public void remove_Ctrl_Rtsp_LiveIFrameOnly(_IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_LiveIFrameOnlyDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_LiveIFrameOnlyDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Its helper field also carries the Fire_ prefix, and
        /// remove_Fire_Ctrl_Rtsp_PlaybackKeyFrame compares that same field, so the pair matches
        /// only through m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate.
        /// </summary>
        public void add_Fire_Ctrl_Rtsp_PlaybackKeyFrame(_IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: with three PlaybackKeyFrame helpers listed for handlers a, b, a, removing a
        /// takes index 0. That leaves [b, a] and keeps the connection point, since cnt was 3.
        /// </summary>
        public void remove_Fire_Ctrl_Rtsp_PlaybackKeyFrame(_IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate != null) 
                                        && helperObj.m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Any thread may subscribe. The lock orders concurrent adds, so Add calls on the list are
        /// never interleaved.
        /// </summary>
        public void add_Ctrl_Rtsp_EventSystemLogDate(_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_EventSystemLogDateDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only the first equal EventSystemLogDate handler counts. Entries before it for other
        /// events are passed over one index at a time, so its position in the list sets how many
        /// iterations run.
        /// </summary>
        public void remove_Ctrl_Rtsp_EventSystemLogDate(_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_EventSystemLogDateDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_EventSystemLogDateDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// When Init has to run here, the list it creates is empty and this helper becomes its
        /// first entry, at index 0.
        /// </summary>
        public void add_Ctrl_Rtsp_EventSystemLog(_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_EventSystemLogDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removing the entry at index 0 when it is the only entry frees the connection point; when
        /// other entries follow, they just shift down by one.
        /// </summary>
        public void remove_Ctrl_Rtsp_EventSystemLog(_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_EventSystemLogDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_EventSystemLogDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The constructor's container cast is what Init depends on here. A provider built over an
        /// object that lacks IConnectionPointContainer never reaches this point, because
        /// construction throws.
        /// </summary>
        public void add_Ctrl_Rtsp_DeviceID(_IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_DeviceIDDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removal is by position right after the match, so RemoveAt(index) drops exactly the
        /// helper just compared, even if another listed helper holds an equal DeviceID delegate.
        /// </summary>
        public void remove_Ctrl_Rtsp_DeviceID(_IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_DeviceIDDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_DeviceIDDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advise receives the helper object itself, and the connection point calls its sinks. That
        /// is why the helper, not the bare delegate, is what gets listed and later unadvised.
        /// </summary>
        public void add_Ctrl_Rtsp_RemoteExport(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_RemoteExportDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// After a removal that leaves helpers of other kinds, a later call for an unlisted
        /// RemoteExport handler scans all of them and finds nothing.
        /// </summary>
        public void remove_Ctrl_Rtsp_RemoteExport(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_RemoteExportDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_RemoteExportDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Alternating add_ and remove_ with a single subscription alternates Init and release each
        /// time: every add_ looks the connection point up again, and every matching remove_
        /// releases it.
        /// </summary>
        public void add_Ctrl_Rtsp_AbsoluteDisconnect(_IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_AbsoluteDisconnectDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Break leaves the do-while at once on either path through a match, so no index after the
        /// removed helper is examined in this call.
        /// </summary>
        public void remove_Ctrl_Rtsp_AbsoluteDisconnect(_IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_AbsoluteDisconnectDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_AbsoluteDisconnectDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The local helperObj goes out of scope at the end. Afterwards the list entry and the
        /// reference the source takes through Advise are what keep the helper reachable.
        /// </summary>
        public void add_Ctrl_Rtsp_RemoteExeBackupState(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_RemoteExeBackupStateDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removing the entry drops this class's reference to the helper, and Unadvise asks the
        /// source to drop its own. After that, nothing here can reach the helper.
        /// </summary>
        public void remove_Ctrl_Rtsp_RemoteExeBackupState(_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_RemoteExeBackupStateDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_RemoteExeBackupStateDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// If another thread holds the lock, this subscription blocks at Monitor.Enter until that
        /// thread's add_ or remove_ finishes.
        /// </summary>
        public void add_Ctrl_Rtsp_SpotControl(_IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_SpotControlDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The captured cnt covers the whole list, SpotControl helpers and helpers of every other
        /// event alike; only the delegate field test tells them apart.
        /// </summary>
        public void remove_Ctrl_Rtsp_SpotControl(_IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_SpotControlDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_SpotControlDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// SmartSearch and SmartSearchTime each keep their own field and add_ path, so subscribing
        /// to one does not subscribe to the other.
        /// </summary>
        public void add_Ctrl_Rtsp_SmartSearch(_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_SmartSearchDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: list [SmartSearchTime t, SmartSearch s]; removing s passes index 0, whose
        /// SmartSearch delegate does not equal s. It matches index 1, and with cnt 2 keeps the
        /// connection point for t.
        /// </summary>
        public void remove_Ctrl_Rtsp_SmartSearch(_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_SmartSearchDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_SmartSearchDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Last of the add_ methods; like each of the others, it performs the lazy Init check, one
        /// Advise and one append under the instance lock.
        /// </summary>
        public void add_Ctrl_Rtsp_SmartSearchTime(_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IUMS_CtrlEvents_SinkHelper helperObj = new _IUMS_CtrlEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helperObj, out cookie);
                helperObj.m_dwCookie = cookie;
                helperObj.m_Ctrl_Rtsp_SmartSearchTimeDelegate = handler;
                m_aEventSinkHelpers.Add(helperObj);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Continuing that example, removing t from [SmartSearchTime t] sees cnt 1 and takes the
        /// release branch. That returns the provider to the state it had right after construction.
        /// </summary>
        public void remove_Ctrl_Rtsp_SmartSearchTime(_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler)
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            _IUMS_CtrlEvents_SinkHelper helperObj = ((_IUMS_CtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            if (((helperObj.m_Ctrl_Rtsp_SmartSearchTimeDelegate != null) 
                                        && helperObj.m_Ctrl_Rtsp_SmartSearchTimeDelegate.Equals(handler)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(helperObj.m_dwCookie);
                                if ((cnt > 1))
                                {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Casts the given object to IConnectionPointContainer, so an object that does not
        /// implement it throws InvalidCastException here. Nothing else is set up: the connection
        /// point and list stay null until the first add_ call.
        /// </summary>
        public _IUMS_CtrlEvents_EventProvider(object container)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }

        public void Dispose()
        {
            // Invokes object.Finalize by reflection on this instance. A reflected call to a
            // virtual method dispatches to the most derived override, so whatever finalization
            // this type defines runs now, without the add_ and remove_ lock.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Called after the explicit finalize call, so the garbage collector does not run
            // finalization for this object again.
            System.GC.SuppressFinalize(this);
        }
    }
}
