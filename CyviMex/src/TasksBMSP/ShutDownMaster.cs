/*
 * Drives a short handshake over a BMSP link that asks the bus master to shut down, as a state
 * machine run from the link's packet and state callbacks. Start prepares an X99 session, either
 * supplied or newly added, clears its outgoing data and subscribes to both callbacks. Each
 * callback then advances Starting → QuerySent → RequestSent until the run ends. Every end path
 * goes through OnDone, which unsubscribes, clears the request flags, raises Done and releases any
 * thread blocked in WaitForDone. Callers read Result or IsMasterShutDown once the wait returns.
 */
using ATM_Lib.BMSP;
using BriviNo.Util;
using System;
using System.Diagnostics;
using System.Threading;

namespace CyviMex.TasksBMSP
{
    public class ShutDownMaster : IDisposable
    {
        public readonly Comm_BMSP CommBMSP;

        public Session_BMSP SessionX99 { get; private set; }

        public ShutDownMasterResult Result { get; private set; }

        /// <summary>
        /// True only after a finished run that either shut the master down or found no master to
        /// shut down; Cancelled, NotSupported and Timeout all give false.
        /// </summary>
        public bool IsMasterShutDown
        {
            get
            {
                return
                        State == ShutDownMasterState.Done
                    && (
                           Result == ShutDownMasterResult.MasterShutDownOK
                        || Result == ShutDownMasterResult.NoMaster
                       );
            }
        }

        /// <summary>
        /// Milliseconds measured from Start: Timeout bounds the whole run, while StartingTimeout
        /// only limits how long the link may stay out of Processing before the first step, after
        /// which no master is assumed.
        /// </summary>
        private const long Timeout = 5000;
        private const long StartingTimeout = 2000;

        private X99 X99In, X99Out;

        /// <summary>
        /// Read without the lock through the volatile field, but written under LockObject, the same
        /// lock the packet handler holds while it runs a step.
        /// </summary>
        private volatile ShutDownMasterState __PROPERTY_State;

        private readonly Stopwatch Stopwatch = new Stopwatch();
        private readonly IncrementalStopwatch IncrementalStopwatch = new IncrementalStopwatch();

        /// <summary>
        /// Set by OnDone and reset by Start, so WaitForDone blocks for the current run only.
        /// </summary>
        private readonly System.Threading.ManualResetEventSlim EventDone = new System.Threading.ManualResetEventSlim();
        private object LockObject = new object();

        public event EventHandler Done;

        public ShutDownMaster(Comm_BMSP _Comm_BMSP)
        {
            CommBMSP = _Comm_BMSP;
        }

        public void Start(Session_BMSP _Session_BMSP)
        {
            // A run still in progress is first ended as Cancelled, which raises Done for it and
            // unsubscribes its handlers before the new run subscribes again.
            if (State != ShutDownMasterState.NotStarted && State != ShutDownMasterState.Done)
            {
                Cancel();
            }

            State = ShutDownMasterState.Starting;
            Result = ShutDownMasterResult.Processing;

            IncrementalStopwatch.Restart();

            SessionX99 = _Session_BMSP;

            // Without a caller-supplied session, a request session is added to the link with fresh
            // X99 objects for both directions.
            if (SessionX99 == null)
            {
                SessionX99 = CommBMSP.AddSession(EPacketType.REQ, 0, NodeID.Invalid, CommBMSP.MyID, X99.Size, true, new X99(), new X99());
            }

            X99In = (X99)SessionX99.ObjectDataIn;
            X99Out = (X99)SessionX99.ObjectDataOut;

            // Kept disabled until the first Processing callback enables it and points it at the
            // master.
            SessionX99.Enabled = false;
            SessionX99.SetErrorHandling(1, 32, 32, 32);

            X99Out.Value = 0;
            X99Out.pEnF = false;

            // Timed and reset before subscribing, so a callback that comes at once neither sees
            // the previous attempt's time nor has its Done cleared.
            Stopwatch.Restart();

            EventDone.Reset();

            CommBMSP.ProcessPacketTimeout = 100;
            CommBMSP.ProcessPacket += CommBMSP_ProcessPacket;
            CommBMSP.ProcessState += CommBMSP_ProcessState;
        }

        public void Cancel()
        {
            OnDone(ShutDownMasterResult.Cancelled);
        }

        /// <summary>
        /// Blocks until OnDone has run; the overload below returns false if that does not happen
        /// within the given milliseconds.
        /// </summary>
        public void WaitForDone()
        {
            EventDone.Wait();
        }

        public bool WaitForDone(int _TimoutMS)
        {
            return EventDone.Wait(_TimoutMS);
        }

        /// <summary>
        /// Done subscribers are dropped before detaching, so disposing a running instance raises no
        /// further Done.
        /// </summary>
        public void Dispose()
        {
            Done = null;
            Detach();
            EventDone.Dispose();
        }

        /// <summary>
        /// Can run on the link's callback thread while LockObject is held, so Done handlers then
        /// run inside that lock; handlers are detached before State becomes Done and before Done is
        /// raised.
        /// </summary>
        protected virtual void OnDone(ShutDownMasterResult _Result)
        {
            Trace.WriteLine(
                $"{IncrementalStopwatch.Increment()} ShutDownMaster.OnDone: State: {State}, Result:{_Result}");

            Result = _Result;

            Detach();

            // Clearing both flags withdraws the shutdown request from the outgoing X99 data.
            X99Out.EnPrSlave = false;
            X99Out.pEnF = false;

            State = ShutDownMasterState.Done;

            Done?.Invoke(this, EventArgs.Empty);
            EventDone.Set();
        }

        private ShutDownMasterState State
        {
            get => __PROPERTY_State;
            set
            {
                lock (LockObject)
                {
                    __PROPERTY_State = value;
                }
            }
        }

        private void Detach()
        {
            CommBMSP.ProcessPacket -= CommBMSP_ProcessPacket;
            CommBMSP.ProcessState -= CommBMSP_ProcessState;
        }

        internal enum ShutDownMasterState
        {
            NotStarted = 0,
            Starting   = 1,
            QuerySent  = 2,
            RequestSent= 3,
            Done       = 4,
        }

        /// <summary>
        /// Link state changes run the same step as packets, so the link leaving Processing is
        /// noticed even when no packet arrives.
        /// </summary>
        private void CommBMSP_ProcessState(EState _State)
        {
            CommBMSP_ProcessPacket();
        }

        private void CommBMSP_ProcessPacket()
        {
            lock (LockObject)
            {
                // While the link is Processing, the master is queried and, if it reports support,
                // asked to shut down; once the link leaves Processing, the run is judged by the
                // state it stopped in.
                if (CommBMSP.State == EState.Processing)
                {
                    switch (State)
                    {
                        case ShutDownMasterState.Starting:
                            {
                                SessionX99.Enabled = true;
                                SessionX99.Served = false;
                                SessionX99.srcNodeAll = CommBMSP.MasterID;

                                X99Out.pEnF = false;
                                X99Out.Value = 0;

                                State = ShutDownMasterState.QuerySent;
                            }
                            break;

                        case ShutDownMasterState.QuerySent:
                            {
                                // Waits for a served, error-free reply, and the master must report
                                // both pEnF and EnPrSlave or the run ends NotSupported. With both
                                // set, the same two flags are sent back as the request.
                                if (SessionX99.Served && !SessionX99.Error)
                                {
                                    if (!X99In.pEnF || !X99In.EnPrSlave)
                                    {
                                        OnDone(ShutDownMasterResult.NotSupported);
                                        return;
                                    }

                                    X99Out.pEnF = true;
                                    X99Out.EnPrSlave = true;

                                    State = ShutDownMasterState.RequestSent;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    switch (State)
                    {
                        // The link is not Processing before the query was sent: after 2000 ms this
                        // is taken to mean no master is present.
                        case ShutDownMasterState.Starting:
                            {
                                if (Stopwatch.ElapsedMilliseconds > StartingTimeout)
                                {
                                    OnDone(ShutDownMasterResult.NoMaster);
                                    return;
                                }
                            }
                            break;

                        // The link left Processing after the request went out, which is counted as
                        // a successful shutdown.
                        case ShutDownMasterState.RequestSent:
                            {
                                OnDone(ShutDownMasterResult.MasterShutDownOK);
                                return;
                            }
                    }
                }

                // Reached only when the step did not end the run, so QuerySent in either link
                // state, or RequestSent while still Processing, ends as Timeout once more than
                // 5000 ms have passed since Start.
                if (Stopwatch.ElapsedMilliseconds > Timeout)
                {
                    OnDone(ShutDownMasterResult.Timeout);
                }
            }
        }
    }
}
