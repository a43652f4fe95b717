/*
 * Bridges a COM connection point to a .NET event. The constructor stores the given object as a
 * connection point container, and the first handler added looks up the connection point. Each
 * added handler gets its own sink helper, subscribed with Advise. Removing a handler unsubscribes
 * its sink by cookie, and removing the last one releases the connection point so that a later add
 * starts over through Init. Both accessors lock on this instance, so only one thread at a time
 * changes the sink list and the connection point.
 */
namespace RGProject {
    using System;
    
    
    /// <summary>
    /// The EventProvider class.  
    /// </summary>
    internal sealed partial class __clsApplication_EventProvider : __clsApplication_Event, System.IDisposable {
        
        /// <summary>
        /// Set only by the constructor; Init calls FindConnectionPoint on it, so the constructor
        /// argument must implement IConnectionPointContainer or the cast fails.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per added handler, in the order they were added; null before the
        /// first add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Called from the add accessor whenever the connection point is null, and always resets
        /// the sink list to empty.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pLocalConnectionPoint = null;
            // {1CF44D03-49AD-43F3-9FDD-8EE875C2C0F1}
            System.Guid corGuid = new System.Guid(new byte[] {
                        3,
                        77,
                        244,
                        28,
                        173,
                        73,
                        243,
                        67,
                        159,
                        221,
                        142,
                        232,
                        117,
                        194,
                        192,
                        241});
            // Asks the container for the connection point that matches this GUID.
            m_ConnectionPointContainer.FindConnectionPoint(ref corGuid, out pLocalConnectionPoint);
            m_ConnectionPoint = pLocalConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public event __clsApplication_ExperimentChangedEventHandler ExperimentChanged {
            add {
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    // A new sink per handler means adding the same delegate twice gives two
                    // subscriptions, each with its own cookie.
                    __clsApplication_SinkHelper pSink = new __clsApplication_SinkHelper();
                    int nCookie = 0;
                    this.m_ConnectionPoint.Advise(pSink, out nCookie);
                    // The cookie is kept so that remove can pass it to Unadvise.
                    pSink.m_dwCookie = nCookie;
                    pSink.m_ExperimentChangedDelegate = ((__clsApplication_ExperimentChangedEventHandler)(System.Delegate.Combine(pSink.m_ExperimentChangedDelegate, value)));
                    this.m_aEventSinkHelpers.Add(pSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove {
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        int nCount = this.m_aEventSinkHelpers.Count;
                        int i;
                        i = 0;
                        for (; (i < nCount); i = (i + 1)) {
                            __clsApplication_SinkHelper pSink = ((__clsApplication_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Only the first sink whose delegate equals the handler is removed; a
                            // handler that was never added is ignored.
                            if (((pSink.m_ExperimentChangedDelegate != null) 
                                        && pSink.m_ExperimentChangedDelegate.Equals(value))) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                                // nCount is the count before RemoveAt, so a value of 1 means the
                                // list has just become empty; for example, one handler added and
                                // then removed releases the connection point.
                                if ((nCount > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        public __clsApplication_EventProvider(object pUnk) : 
                base() {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(pUnk));
        }
        
        /// <summary>
        /// Only suppresses finalization; sinks stay advised until their handlers are removed.
        /// </summary>
        public void Dispose() {
            System.GC.SuppressFinalize(this);
        }
    }
}
