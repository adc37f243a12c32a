/*
 * Coalesces refresh requests for a control. Run passes only when CanRun returns true. RunForced
 * calls Update on the control's thread via SafeInvoke, with drawing suspended, and loops while
 * Retry is set. A request arriving during a pass therefore becomes one more pass instead of a
 * nested run. RunSuspend defers requests while its action runs and afterwards issues a single Run
 * if any were deferred or _RunAlways is true.
 */
using BriviNo.Extensions;
using BriviNo.Util;
using System;
using System.Windows.Forms;

namespace VZT_Lib.VZT
{
    class UIUpdater
    {
        readonly Control Parent;

        readonly Func<bool> CanRun;
        readonly Action Update;

        volatile bool Running, Retry;
        bool Suspended, UpdateOnResume;

        public UIUpdater(Control _Parent, Func<bool> _CanRun, Action _Update)
        {
            Parent = _Parent;
            CanRun = _CanRun;
            Update = _Update;
        }

        public void Run() { Run(this, EventArgs.Empty); }

        public void Run(object _Sender, EventArgs _EventArgs)
        {
            if (CanRun?.Invoke() != true) return;
            RunForced();
        }

        public void RunForced()
        {
            if (Suspended) { UpdateOnResume = true; return; }

            // For example, Update triggering Run again lands here, so the while loop below repeats
            // instead of recursing.
            if (Running) { Retry = true; return; }

            try
            {
                Running = true;

                Parent.SafeInvoke(() =>
                {
                    using (new SuspendDrawingUpdate(Parent))
                    {
                        // Setting Retry first guarantees at least one pass; each pass clears it
                        // before calling Update.
                        Retry = true;

                        while (Retry)
                        {
                            Retry = false;

                            Update?.Invoke();
                        }
                    }
                });
            }
            finally
            {
                // Cleared even if Update throws, so later requests are not swallowed by a stale
                // Running flag. A request that came after the last pass, while Running was still
                // set, gets its pass now.
                Running = false;
                if (Retry) { Retry = false; RunForced(); }
            }
        }

        public void RunSuspend(bool _RunAlways, Action _Action)
        {
            try
            {
                Suspended = true;

                _Action?.Invoke();
            }
            finally
            {
                Suspended = false;

                // The resumed update goes through Run, so CanRun can still block it.
                if (UpdateOnResume | _RunAlways) { UpdateOnResume = false; Run(this, EventArgs.Empty); }
            }
        }
    }
}
