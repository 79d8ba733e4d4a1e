/*
 * Drives an XCD controller over UDP. The constructor wires a UDP comms object on port 5957 with
 * the XCD command set and packager. SendCommand writes a batch of commands into one writer, sends
 * it with retries, parses the replies and checks each against its command by position. A worker
 * thread calls ThreadDoWork repeatedly; MonitorStatus sends one Report32 request per X, Y and Z
 * axis for status, program status and the configured Parameters, and publishes the decoded
 * XcdStatus through OnNewData. A shared lock serialises batch sends, so concurrent SendCommand
 * calls cannot interleave a request with another's replies.
 */
using JalviRel.CommsLibrary;
using JalviRel.DeviceInterface.ZenviraXCD.Command;
using JalviRel.DeviceInterface.ZenviraXCD.Response;
using JalviRel.DeviceInterface.ZenviraXCD.Results;
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class InstrumentXCD : InstrumentBase
    {
        #region Constants

        /// <summary>
        /// Base reply wait in ms; SendCommand adds each command's TimeOut to it, and
        /// ThreadInitialise also assigns it to IdleTime.
        /// </summary>
        const int READ_TIMEOUT = 50;
        const int GET_DATA_SIZE = 100000;

        #endregion

        #region Constructor

        public InstrumentXCD()
        {
            m_CommandPackager = new CommandPackagerXCD();
            var comms = new CommsEthernetUDP();
            comms.Address = Address;
            comms.Port = 5957;
            comms.Port2 = -1;
            comms.CommandSet = new CommandSetXCD();
            // The same packager instance is held in m_CommandPackager and shared with the comms
            // object.
            comms.CommandPackager = m_CommandPackager;
            Comms = comms;

            // Default values requested per axis by MonitorStatus, read back after the two status
            // words.
            Parameters = new[] { EParamID.FeedbackPosition, EParamID.FeedbackVelocty, EParamID.PositionError };
        }

        #endregion

        #region Public methods

        public ResponseXCDBase SendCommand(CommandXCDBase command)
        {
            // The batch path throws unless exactly one response comes back for one command, so
            // this returns that response.
            ResponseXCDBase[] responses = SendCommand(new CommandXCDBase[] { command });
            return responses.FirstOrDefault();
        }

        public override ResponseBase SendCommand(CommandBase command)
        {
            // Rejects non-XCD commands before the cast below, turning a wrong type into an
            // ArgumentException instead of an InvalidCastException.
            if (!typeof(CommandXCDBase).IsAssignableFrom(command.GetType()))
            {
                throw new ArgumentException("Wrong type of command for XCD", "command");
            }

            ResponseXCDBase[] response = SendCommand(new CommandXCDBase[] { (CommandXCDBase)command });
            return response.FirstOrDefault();
        }

        public ResponseXCDBase[] SendCommand(CommandXCDBase[] commands)
        {
            List<ResponseXCDBase> responses = new List<ResponseXCDBase>();
            // One batch at a time: the send, the reads and the parsing all happen under this lock.
            lock (m_oSendLock)
            {
                try
                {
                    Connect();

                    CommandSetBase commandSet = Comms.CommandSet;
                    var cmdWriter = commandSet.GetCommandWriter();

                    // The reply wait grows with the batch; three commands with TimeOut 10 each
                    // give 50 + 30 = 80 ms.
                    int nReadTimeout = READ_TIMEOUT;
                    int nRetries = 2;
                    foreach (var command in commands)
                    {
                        // Every command goes into one writer, so the whole batch leaves in a
                        // single send.
                        command.Write(cmdWriter);

                        nReadTimeout += command.TimeOut;
                    }

                    // Up to three attempts: nRetries starts at 2 and the post-decrement test
                    // allows two repeats after the first send.
                    do
                    {
                        Stopwatch commandTimer = Stopwatch.StartNew();
                        Comms.SendCommand(cmdWriter);


                        try
                        {
                            IResponseReader responseReader = null;
                            responseReader = Comms.ReadResponse(nReadTimeout);
                            bool nTerminateLoop = false;
                            // Parses replies until the buffer is used up or the parser returns
                            // null; a null reader adds nothing and leads to a retry.
                            while (responseReader != null && !nTerminateLoop && responseReader.Position < responseReader.Length)
                            {
                                var response = (ResponseXCDBase)((CommandSetXCD)commandSet).ParseResponse(responseReader);

                                if (response == null)
                                {
                                    nTerminateLoop = true;
                                }
                                else
                                {
                                    responses.Add(response);
                                }
                            }

                        }
                        catch (CommsResetException)
                        {
                            // A comms reset is swallowed; with no responses collected, the loop
                            // resends.
                            Console.WriteLine("Comms reset: resend command if not timeout");
                        }
                        
                        commandTimer.Stop();
                        if (responses.Count == 0)
                        {
                            Console.WriteLine("No response to command. {0} Retries remaining",nRetries);
                        }
                        else if (commandTimer.ElapsedMilliseconds > 20)
                        {
                            Console.WriteLine("Command response after {0} ms", commandTimer.ElapsedMilliseconds);
                        }

                        // Any response, even a partial set, ends the retries; the count is
                        // compared with the commands only after the loop.
                        if (responses.Count > 0)
                        {
                            break;
                        }

                    } while (nRetries-- > 0);

                    if (responses.Count == 0)
                    {
                        Console.WriteLine("No Response to Command");
                        throw new InstrumentCommandException("No response to command", commands.FirstOrDefault(), null);
                    }

                    // Replies are paired with commands by position, so the device must answer in
                    // send order; mismatched pairs are reported before a count mismatch.
                    for (int i = 0; i < responses.Count && i < commands.Length; i++)
                    {
                        CheckResponse(commands[i], responses[i]);
                    }

                    if (responses.Count != commands.Length)
                    {
                        Console.WriteLine("Number of commands and responses are not the same");
                        throw new InstrumentCommandException("Number of commands and responses are not the same", null, null);
                    }
                }
                catch (SocketException ex)
                {
                    // Socket failures anywhere in the batch surface as an InstrumentException with
                    // the socket error as inner exception.
                    throw new InstrumentException("Communications error sending command", ex);
                }
            }

            return responses.ToArray();
        }

        protected void CheckResponse(CommandXCDBase command, ResponseXCDBase response)
        {
            if(response == null)
            {
                throw new NullReferenceException("No Response");
            }

            // Channel, command ID and response code must all match; the first failing check throws
            // with both command and response attached.
            if (command.Channel != response.Channel) { Console.WriteLine("Response is from wrong channel {0}", command.Command); throw new InstrumentCommandException("Response is from wrong channel", command, response); }
            if (command.Command != response.CommandID) { Console.WriteLine("Response is from wrong command {0}", command.Command); throw new InstrumentCommandException("Response is from wrong command", command, response); }
            if (response.ResponseCode != EResponseCode.Ok) { Console.WriteLine("Command rejected {0}", command.Command); throw new InstrumentCommandException("Command rejected", command, response); }
        }

        #endregion


        #region Dummy instrument functions

        public override ResultBase[] GetResults()
        {
            // Results are not returned here; MonitorStatus publishes them through OnNewData
            // instead.
            return null;
        }

        #endregion

        #region Worker thread

        [Flags]
        enum EWorkerTasks
        {
            None = 0,
            MonitorStatus = 1,
        }

        /// <summary>
        /// Only status monitoring exists and nothing in this class clears it, so every worker
        /// iteration polls.
        /// </summary>
        EWorkerTasks m_WorkerTasks = EWorkerTasks.MonitorStatus;

        protected override void ThreadInitialise()
        {
            IdleTime = READ_TIMEOUT;
        }

        protected override bool ThreadDoWork()
        {
            bool bContinue = true;

            try
            {
                if ((m_WorkerTasks & EWorkerTasks.MonitorStatus) != 0)
                {
                    // False here means a consumer set NoMoreData and the worker should stop.
                    bContinue = MonitorStatus();
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                // Thread aborts are passed on rather than swallowed by the general handler below.
                throw ex;
            }
            catch (InstrumentException ex)
            {
                Console.WriteLine("Get Data failed - Stopping thread: {0}", ex.Message);
                // Any exception reaching here stops the worker by returning false.
                bContinue = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unhandled exception - Stopping thread: {0}", ex.Message);
                bContinue = false;
            }

            return bContinue;
        }

        protected override void ThreadFinalise()
        {
        }

        #endregion

        #region Worker Task Functions


        /// <summary>
        /// Poll the status and parameters of each axis and publish them
        /// </summary>
        /// <returns>true if line service should continue, false to stop</returns>

        protected bool MonitorStatus()
        {
            bool bContinue = true;
            try
            {
                var outputParameters = new List<EParamID>();

                // Each index is taken before its Add, so reply values are read at their request
                // position: status at 0, program status at 1, parameters from 2, e.g. the three
                // defaults at 2, 3 and 4.
                int statusIndex = outputParameters.Count;
                outputParameters.Add(EParamID.Status_R);

                int programStatusIndex = outputParameters.Count;
                outputParameters.Add(EParamID.ProgramStatus_R);

                int paramIndex = outputParameters.Count;
                var parameters = Parameters;
                // With null or empty Parameters only the two status words are requested.
                if(parameters != null && parameters.Length > 0)
                {
                    outputParameters.AddRange(parameters);
                }

                var axes = new[] { EChannel.X, EChannel.Y, EChannel.Z };
                var commands = new List<CommandXCDBase>();
                foreach (var axis in axes)
                {
                    // Each axis gets an identical request list, so the same indices apply to every
                    // reply.
                    commands.Add(new Command.Report32(axis, outputParameters.ToArray()));
                }

                // A reply of another type makes Cast throw, which the catch below logs.
                Response.Report32[] responses = SendCommand(commands.ToArray()).Cast<Response.Report32>().ToArray();

                XcdStatus report = new XcdStatus();
                // Iterate through the responses for each axis, converting it to an status class
                {
                    int i = 0;
                    foreach (var axis in axes)
                    {
                        var axisStatus = new XcdAxisStatus();
                        report.Axes.Add(axis, axisStatus);

                        // responses[i] belongs to axes[i] because SendCommand has already checked
                        // channel, order and count.
                        var response = responses[i];
                        axisStatus.Status = new CommandSetXCD.Status(response.GetUInt32(statusIndex));
                        axisStatus.ProgramStatus = new CommandSetXCD.ProgramStatus(response.GetUInt32(programStatusIndex));
                        for(int j = paramIndex; j < outputParameters.Count; j++)
                        {
                            axisStatus.Parameters.Add(outputParameters[j], response.GetFloat(j));
                        }
                        ++i;
                    }
                }

                NewDataEventArgs evt = new NewDataEventArgs(new ResultBase[] { report });
                OnNewData(evt);
                // Consumers stop polling by setting NoMoreData on the event args.
                bContinue = !evt.NoMoreData;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving bContinue true so the worker polls
                // again on its next cycle.
                Console.WriteLine("MonitorStatus Exception : {0}",ex.Message);
            }
            return bContinue;
        }
        /// <summary>
        /// MonitorStatus reads this once per cycle, so a new array takes effect on the next poll.
        /// </summary>
        public EParamID[] Parameters
        {
            get { return m_aParameters; }
            set { m_aParameters = value; }
        }


        #endregion

        #region Private members

        CommandPackagerXCD m_CommandPackager;
        protected int m_nLastGetResultsDataSize;
        /// <summary>
        /// Guards SendCommand so the worker thread and other callers never overlap on the socket.
        /// </summary>
        object m_oSendLock = new object();
        private EParamID[] m_aParameters;

        #endregion

    }
}
