using System;
using System.Threading;

namespace JalviRel.CommsLibrary
{
    /// <summary>
    /// Results that an instrument's worker thread delivers. A subscriber sets NoMoreData to stop
    /// the thread.
    /// </summary>
    public class NewDataEventArgs : EventArgs
    {
        private ResultBase[] m_aResults;

        public NewDataEventArgs(ResultBase[] results)
        {
            m_aResults = results;
        }

        public ResultBase[] Results
        {
            get { return m_aResults; }
        }

        public bool NoMoreData { get; set; }
    }

    /// <summary>
    /// An instrument found on the network.
    /// </summary>
    public class InstrumentInfo
    {
        private string m_sAddress;
        private string m_sModel;

        public InstrumentInfo(string address, string model)
        {
            m_sAddress = address;
            m_sModel = model;
        }

        public string Address
        {
            get { return m_sAddress; }
        }

        public string Model
        {
            get { return m_sModel; }
        }
    }

    /// <summary>
    /// An instrument behind a link, with a worker thread that polls it.
    /// </summary>
    public abstract class InstrumentBase
    {
        #region Fields

        private string m_sAddress;
        private CommsEthernetUDP m_Comms;
        private object m_LinkLock = new object();
        private Thread m_WorkerThread;
        private ManualResetEvent m_StopWorker = new ManualResetEvent(false);
        private int m_nIdleTime = 100;

        #endregion

        #region Properties

        /// <summary>
        /// The address the link uses when it connects.
        /// </summary>
        public string Address
        {
            get { return m_sAddress; }
            set { m_sAddress = value; }
        }

        protected CommsEthernetUDP Comms
        {
            get { return m_Comms; }
            set { m_Comms = value; }
        }

        /// <summary>
        /// The pause in milliseconds between two runs of ThreadDoWork.
        /// </summary>
        public int IdleTime
        {
            get { return m_nIdleTime; }
            set { m_nIdleTime = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the link at Address; does nothing while it is open.
        /// </summary>
        public void Connect()
        {
            lock (m_LinkLock)
            {
                if (!m_Comms.IsOpen)
                {
                    m_Comms.Address = m_sAddress;
                    m_Comms.Open();
                }
            }
        }

        public void Disconnect()
        {
            lock (m_LinkLock)
            {
                m_Comms.Close();
            }
        }

        public abstract ResponseBase SendCommand(CommandBase command);

        public abstract ResultBase[] GetResults();

        #endregion

        #region Worker thread

        public void StartWorkerThread()
        {
            if (m_WorkerThread == null)
            {
                m_StopWorker.Reset();
                m_WorkerThread = new Thread(WorkerThread);
                m_WorkerThread.IsBackground = true;
                m_WorkerThread.Start();
            }
        }

        /// <summary>
        /// Asks the worker thread to stop and waits for it, unless called from that thread.
        /// </summary>
        public void StopWorkerThread()
        {
            Thread workerThread = m_WorkerThread;
            m_StopWorker.Set();
            if (workerThread != null && workerThread != Thread.CurrentThread)
            {
                workerThread.Join();
            }
            m_WorkerThread = null;
        }

        protected abstract void ThreadInitialise();

        /// <summary>
        /// Returns false to stop the worker thread.
        /// </summary>
        protected abstract bool ThreadDoWork();

        protected abstract void ThreadFinalise();

        private void WorkerThread()
        {
            ThreadInitialise();
            while (!m_StopWorker.WaitOne(0) && ThreadDoWork() && !m_StopWorker.WaitOne(m_nIdleTime))
            {
            }
            ThreadFinalise();
        }

        #endregion

        #region Events

        public event EventHandler<NewDataEventArgs> NewData;

        protected void OnNewData(NewDataEventArgs e)
        {
            if (NewData != null)
            {
                NewData(this, e);
            }
        }

        #endregion
    }
}
