/*
 * Receives CANRxEvent callbacks from the COM source for one subscribed handler and passes all six
 * arguments to it; the event provider sets the cookie and delegate after Advise.
 */
namespace SCSERVEREXELib {
    using System.Runtime.InteropServices;
    
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ISCServerExeInterfaceEvents_SinkHelper : _ISCServerExeInterfaceEvents {
        
        public _ISCServerExeInterfaceEvents_CANRxEventEventHandler m_CANRxEventDelegate;

        public int m_dwCookie;

        public void CANRxEvent(int value1, int value2, string text, int value3, int value4, int value5) {
            // A call that arrives before the delegate is set is dropped.
            if ((this.m_CANRxEventDelegate != null)) {
                this.m_CANRxEventDelegate(value1, value2, text, value3, value4, value5);
                return;
            }
        }

        internal _ISCServerExeInterfaceEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_CANRxEventDelegate = null;
        }
    }
}
