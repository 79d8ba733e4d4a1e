/*
 * Connects a COM connection point to a .NET event. Each handler added through CANRxEvent gets its
 * own sink helper, which is advised on the connection point found in the container given to the
 * constructor, and the returned cookie is kept so that sink can later be unadvised. The connection
 * point is looked up on the first add. It is released when the last sink is removed, or by
 * Finalize or Dispose. Add, remove and teardown all lock on the instance, so they run one at a
 * time.
 */
namespace SCSERVEREXELib {
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    sealed partial class _ISCServerExeInterfaceEvents_EventProvider : _ISCServerExeInterfaceEvents_Event, System.IDisposable {

        /// <summary>
        /// Set only by the constructor; Init asks it for the connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Null until the first handler is added, and null again after the last is removed or
        /// Finalize runs; while it is null, add calls Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// One sink helper per added handler, in the order they were added; Init creates a new
        /// list, and the list is set to null together with the connection point.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private void Init() {
            // Identifies the outgoing event interface whose connection point is requested.
            System.Guid g = new System.Guid("4E32303E-CACB-11D4-878E-0080AD7F1635");
            IConnectionPoint pCP = null;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = ((IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_CANRxEvent(_ISCServerExeInterfaceEvents_CANRxEventEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _ISCServerExeInterfaceEvents_SinkHelper esh = new _ISCServerExeInterfaceEvents_SinkHelper();
                int cookie = 0;
                // Advise gives the sink to the COM source and returns a cookie for this
                // subscription; Unadvise needs that cookie to end it.
                this.m_ConnectionPoint.Advise(esh, out cookie);
                esh.m_dwCookie = cookie;
                esh.m_CANRxEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(esh);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_CANRxEvent(_ISCServerExeInterfaceEvents_CANRxEventEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int cnt = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (
                    ; (index < cnt); 
                    index = (index + 1)) {
                        _ISCServerExeInterfaceEvents_SinkHelper esh = ((_ISCServerExeInterfaceEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        // Only the first sink whose delegate equals the handler is removed, so a
                        // handler added twice must be removed twice.
                        if (((esh.m_CANRxEventDelegate != null) 
                                    && esh.m_CANRxEventDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(esh.m_dwCookie);
                            // cnt was read before RemoveAt, so a value of 1 means the list is now
                            // empty; nulling both fields makes the next add call Init again.
                            if ((cnt == 1)) {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        public _ISCServerExeInterfaceEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(container));
        }
        public void Dispose() {
            // Runs the same teardown as Finalize.
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }

        event _ISCServerExeInterfaceEvents_CANRxEventEventHandler _ISCServerExeInterfaceEvents_Event.CANRxEvent {
            add { this.add_CANRxEvent(value); }
            remove { this.remove_CANRxEvent(value); }
        }

        /// <summary>
        /// Unadvises every sink still listed and releases the connection point.
        /// </summary>
        public void Finalize() {
            System.Threading.Monitor.Enter(this);
            try {
                // A null connection point means nothing is advised, so later calls do nothing.
                if ((this.m_ConnectionPoint != null)) {
                    int cnt = this.m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _ISCServerExeInterfaceEvents_SinkHelper esh = ((_ISCServerExeInterfaceEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        this.m_ConnectionPoint.Unadvise(esh.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
