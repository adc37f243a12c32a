/*
 * Connects a BMSP master to the VZT unit on the VZTTEST cable and runs CommVZT.ProcessBMSP for
 * every packet. It records what tests poll: the last result, each status change, the counts of
 * type and active changes, and any exception. Fields written from the packet handler are volatile
 * and the status list is locked, so a test can read them while it pumps messages with WaitFor or
 * Pump. Once a test sets Values, each packet also processes them on Form. Dispose clears Values,
 * pumps, closes the master and restores the environment and the unit's power.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using ATM_Lib.BMSP;
using ATM_Native;
using CyviMex.Scripting;
using VZT_Lib.VZT;
using Xunit;

namespace VZT.Tests.VZT
{
    /// <summary>
    /// The VZT link joined as Form_VZTUI joins it: a master on the simulated cable, CommVZT on each
    /// packet, then the values processed on the window's thread.
    /// </summary>
    internal sealed class Link : IDisposable, IScriptParent
    {
        public readonly Comm_BMSP Comm;
        public readonly CommVZT CommVZT;
        public readonly Form Form = new Form();
        /// <summary>
        /// Holds statuses in order of change, not one per packet: a run of 0, 0, 5, 5, 0 is stored
        /// as 0, 5, 0.
        /// </summary>
        private readonly List<ushort> Statuses = new List<ushort>();
        public volatile CommVZT.ValuesBMSP Values;
        public volatile int TypeChanged, ActiveChanged;
        public volatile bool LastOK;
        public volatile Exception Error;

        public bool IsScriptRunning => false;
        public Collection.RVariableList RVariableList { get; } = new Collection.RVariableList();
        public Collection.LVariableList LVariableList { get; } = new Collection.LVariableList();

        public Link(ushort _Type)
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "VZTTEST");
            Bus.VZT.PowerOn();
            Bus.VZT.Type = _Type;
            Form.Show();
            Comm = new Comm_BMSP(new[] { "ATM for VZT " }, null);
            CommVZT = new CommVZT(Comm);
            CommVZT.TypeVZTChanged += (s, e) => TypeChanged++;
            CommVZT.ActiveChanged += (s, e) => ActiveChanged++;
            // Subscribed before InitMaster, so packets from the link's start reach OnPacket.
            Comm.ProcessPacket += OnPacket;
            Comm.InitMaster(30, 1, 2, 0, 38400);
        }

        private void OnPacket()
        {
            try
            {
                LastOK = CommVZT.ProcessBMSP(true);
                lock (Statuses)
                {
                    if (Statuses.Count == 0 || Statuses[Statuses.Count - 1] != CommVZT.Status)
                        Statuses.Add(CommVZT.Status);
                }
            }
            catch (Exception e)
            {
                Error = e;
            }
            // This sits outside the try, so an exception from ProcessValues is not stored in
            // Error; Values stays null until a test attaches them.
            Values?.ProcessValues(Form, true);
        }

        public ushort[] StatusesSeen()
        {
            lock (Statuses)
                return Statuses.ToArray();
        }

        /// <summary>
        /// Keeps the window's thread running until _Condition holds, at most 5 s.
        /// </summary>
        public static void WaitFor(Func<bool> _Condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!_Condition() && sw.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            // The condition is evaluated again, so a timeout fails the test instead of returning
            // quietly.
            Assert.True(_Condition());
        }

        public static void Pump(int _ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < _ms)
                Application.DoEvents();
        }

        public void Dispose()
        {
            // Lets a pending update of the values finish before the bus stops.
            Values = null;
            Pump(300);
            Comm.Close();
            Comm.Dispose();
            Form.Dispose();
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
            Bus.VZT.PowerOn();
        }
    }
}
