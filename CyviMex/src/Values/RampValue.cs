/*
 * Drives an output value from a desired-value control using a 100 ms forms timer. When the ramp
 * checkbox is ticked, each tick moves the actual value toward the desired one at a rate per second
 * set by a second control; otherwise it jumps straight there. Every result is clamped to the
 * desired control's range, passed through a conversion delegate into the output's ValueInt and
 * shown in a label. SetValueNoRamp and the tick share a lock around the actual value.
 */
using BriviNo.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CyviMex.Values {
    public class RampValue : Component {
        public string LabelFormat = "0";
        /// <summary>
        /// Only halts ramping; with the checkbox clear, the tick still jumps to the desired value.
        /// </summary>
        public bool Paused = false;

        private readonly object Lock = new object();
        /// <summary>
        /// Makes the first tick write the output even when the value did not change.
        /// </summary>
        private bool Init = true;
        private readonly Label LabelActual;
        private readonly NumericUpDownExt NumUpDownDesired;
        private readonly NumericUpDownExt NumUpDownRamp;
        private readonly CheckBox ChkRamp;
        private readonly Func<decimal, int> ValueToValueInt;
        private readonly Timer Timer;
        private decimal ValueActual;
        private readonly IValueO ValueO;

        public RampValue(IContainer container, Label _LabelActual, NumericUpDownExt _NumUpDownDesired, NumericUpDownExt _NumUpDownRamp, CheckBox _ChkRamp, IValueO _ValueO, Func<decimal, int> _ValueToValueInt) {
            if(container == null) {
                throw new ArgumentNullException(nameof(container));
            }
            // Registering with the container means disposing the container disposes this component
            // and its timer.
            container.Add(this);
            LabelActual = _LabelActual ?? throw new ArgumentNullException(nameof(_LabelActual));
            NumUpDownDesired = _NumUpDownDesired ?? throw new ArgumentNullException(nameof(_NumUpDownDesired));
            NumUpDownRamp = _NumUpDownRamp ?? throw new ArgumentNullException(nameof(_NumUpDownRamp));
            ChkRamp = _ChkRamp ?? throw new ArgumentNullException(nameof(_ChkRamp));
            ValueToValueInt = _ValueToValueInt ?? throw new ArgumentNullException(nameof(_ValueToValueInt));
            ValueO = _ValueO ?? throw new ArgumentNullException(nameof(_ValueO));
            // A rate of at least 0.1 per second gives a step of at least 0.01 per tick.
            NumUpDownRamp.Minimum = Math.Max(NumUpDownRamp.Minimum, 0.1m);
            Timer = new Timer() {
                Enabled = true,
                Interval = 100,
            };
            Timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Clamps into the desired range, sets both the desired and the actual value, and writes at
        /// once. With a range of 0 to 10, a request of 12 becomes 10.
        /// </summary>
        public void SetValueNoRamp(decimal _Value) {
            lock(Lock) {
                if(_Value < NumUpDownDesired.Minimum) {
                    _Value = NumUpDownDesired.Minimum;
                }
                if(NumUpDownDesired.Maximum < _Value) {
                    _Value = NumUpDownDesired.Maximum;
                }
                if(NumUpDownDesired.Value != _Value || ValueActual != _Value) {
                    NumUpDownDesired.Value = _Value;
                    ValueActual = _Value;
                    SetValueO();
                }
            }
        }
        public void SetDesiredRange(decimal _Minimum, decimal _Maximum) {
            NumUpDownDesired.Minimum = _Minimum;
            NumUpDownDesired.Maximum = _Maximum;
        }

        protected override void Dispose(bool disposing) {
            Timer?.Dispose();
            base.Dispose(disposing);
        }

        private void Timer_Tick(object sender, EventArgs e) {
            // Snapshot taken before any change, so the tick can tell whether it needs to write.
            decimal valueActual = ValueActual;
            lock(Lock) {
                if(ChkRamp.Checked) {
                    if(Paused) {
                        return;
                    }
                    decimal difference = ValueActual - NumUpDownDesired.Value;
                    if(difference != 0) {
                        // The step per tick is the rate times the interval in seconds. A rate of 5
                        // with 100 ms gives 0.5, so a gap of 2.0 closes in four ticks, the last
                        // one landing exactly on the desired value.
                        decimal deltaWanted = NumUpDownRamp.Value * ((decimal)Timer.Interval / 1000);
                        if(Math.Abs(difference) <= deltaWanted) {
                            ValueActual = NumUpDownDesired.Value;
                        } else {
                            // This floor keeps the step from falling below 0.01.
                            deltaWanted = deltaWanted > 0.01m ? deltaWanted : 0.01m;
                            if(difference < 0) {
                                ValueActual += deltaWanted;
                            } else {
                                ValueActual -= deltaWanted;
                            }
                        }
                    }
                } else {
                    ValueActual = NumUpDownDesired.Value;
                }
                // A range changed through SetDesiredRange is enforced here on the next tick.
                if(ValueActual < NumUpDownDesired.Minimum) {
                    ValueActual = NumUpDownDesired.Minimum;
                }
                if(NumUpDownDesired.Maximum < ValueActual) {
                    ValueActual = NumUpDownDesired.Maximum;
                }
                if(valueActual != ValueActual || Init) {
                    SetValueO();
                    Init = false;
                }
            }
        }
        private void SetValueO() {
            // The delegate turns the decimal into the integer form that the output's ValueInt
            // takes.
            ValueO.ValueInt = ValueToValueInt(ValueActual);
            LabelActual.Text = ValueActual.ToString(LabelFormat);
        }
    }
}
