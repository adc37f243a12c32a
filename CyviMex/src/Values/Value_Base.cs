/*
 * Base classes for values exchanged with a BMSP session. _Value keeps the current value and
 * validity, and raises ValueChanged only after a change made under lock(this). Inputs work in two
 * phases: ProcessBMSP reads the valid bit and the value into pending fields, and CommitValue
 * publishes them through Set. Outputs write at once: their Valid and Value setters call
 * ProcessBMSP, which writes the valid bit before the value.
 */
using ATM_Lib.BMSP;
using BriviNo;
using System;

namespace CyviMex.Values {
    public abstract class _Value<T> : IValueChanged where T : struct, IEquatable<T> {
        public event EventHandler ValueChanged;
        protected volatile bool bValid;
        protected T tValue;
        protected void InvokeValueChanged() {
            ValueChanged?.Invoke(this, null);
        }
        /// <summary>
        /// The change runs under lock(this), and the event is raised only after the lock is
        /// released and only when the function reports a change.
        /// </summary>
        protected void InvokeValueChanged(Func<bool> _fnc) {
            bool b;
            lock(this) {
                b = _fnc();
            }
            if(b) {
                InvokeValueChanged();
            }
        }
        /// <summary>
        /// Raises ValueChanged once when either the validity or the value differs.
        /// </summary>
        protected void Set(bool _valid, T _value) {
            InvokeValueChanged(() => {
                if(bValid != _valid || !tValue.Equals(_value)) {
                    bValid = _valid;
                    tValue = _value;
                    return true;
                }
                return false;
            });
        }
    }

    public abstract class _BMSP_Value<T> : _Value<T>, IValue_BMSP where T : struct, IEquatable<T> {
        protected readonly Session_BMSP Session_BMSP;
        protected uint? IndexValid { get; private set; }
        protected uint IndexValue { get; private set; }

        protected _BMSP_Value(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, ContainerValueBMSP _ContainerValueBMSP) {
            Session_BMSP = _Session_BMSP;
            SetPosition(_IndexValid, _IndexValue);
            // A null container leaves the value unregistered.
            _ContainerValueBMSP?.Add(this);
        }

        public bool Enabled { get; set; } = true;
        public const uint MaxByteIndex = 256;
        /// <summary>
        /// 256 bytes times 8 gives 2048 bits.
        /// </summary>
        public const uint MaxBitIndex = MaxByteIndex * 8;
        public void SetPosition(uint? _IndexValid, uint _IndexValue, bool _Enabled = true) {
            IndexValid = _IndexValid;
            IndexValue = _IndexValue;
            Enabled = _Enabled;
        }

        /// <summary>
        /// Boolean default: the data bit is the valid bit plus 8, e.g. 3 gives 11.
        /// </summary>
        protected static uint GetDefaultValueIndex_Bool(uint _Index)
            => _Index + 8;
        /// <summary>
        /// Byte default, with integer division: 10 gives 10/8 + 10%8 + 1 = 1 + 2 + 1 = 4.
        /// </summary>
        protected static uint GetDefaultValueIndex_Byte(uint _Index)
            => _Index / 8 + (_Index % 8) + 1;
        /// <summary>
        /// Word default: 10 gives 1 + 2*2 + 1 = 6.
        /// </summary>
        protected static uint GetDefaultValueIndex_Word(uint _Index)
            => _Index / 8 + ((_Index % 8) * 2) + 1;

        public abstract void CommitValue();
        public abstract void ProcessBMSP(bool _PowerOn);
        public abstract void SetSafeState();
    }
    public abstract class _BMSP_ValueI<T> : _BMSP_Value<T>, IValueI<T> where T : struct, IEquatable<T> {
        /// <summary>
        /// When set, validity no longer requires power to be on.
        /// </summary>
        public bool IgnorePower;
        /// <summary>
        /// Pending state, filled by ProcessBMSP and published by CommitValue.
        /// </summary>
        protected bool bValidNew;
        protected T tValueNew;

        protected _BMSP_ValueI(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, bool _IgnorePower, ContainerValueBMSP _ContainerValueBMSP) : base(_IndexValid, _IndexValue, _Session_BMSP, _ContainerValueBMSP) {
            IgnorePower = _IgnorePower;
        }

        public abstract int ValueInt { get; }
        public bool Valid { get { lock(this) { return bValid; } } }
        public T Value { get { lock(this) { return tValue; } } }

        protected abstract T ProcessBMSP_Value(bool _PowerOn);

        public override void CommitValue() {
            Set(bValidNew, tValueNew);
        }
        public sealed override void SetSafeState() {
        }
        public sealed override void ProcessBMSP(bool _PowerOn) {
            // A disabled input keeps its previous pending state, so the next commit publishes it
            // again.
            if(!Enabled) {
                return;
            }
            // Valid requires power (or IgnorePower), no session error and, when a valid bit is
            // configured, that bit set. The value is read either way.
            bValidNew = (_PowerOn || IgnorePower) && !Session_BMSP.Error;
            if(IndexValid != null) {
                bValidNew = bValidNew && Session_BMSP.getDataBit(IndexValid.Value);
            }
            tValueNew = ProcessBMSP_Value(_PowerOn);
        }
        public override string ToString() {
            return string.Format("Value: {0}, Valid:{1}", Value, Valid);
        }
    }
    public abstract class _BMSP_ValueO<T> : _BMSP_Value<T>, IValueO<T> where T : struct, IEquatable<T> {
        protected _BMSP_ValueO(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, T _SafeValue, ContainerValueBMSP _ContainerValueBMSP) : base(_IndexValid, _IndexValue, _Session_BMSP, _ContainerValueBMSP) {
            // bValid starts false, so this assignment runs the setter and writes to the session
            // from inside the constructor. That write happens before derived constructors run and
            // before SafeValue is assigned, so the first written value is default(T).
            Valid = true;
            SafeValue = _SafeValue;
        }

        public abstract int ValueInt { get; set; }
        public T SafeValue { get; set; }

        public bool Valid {
            get => bValid;
            set {
                InvokeValueChanged(() => {
                    if(bValid != value) {
                        bValid = value;
                        ProcessBMSP(true);
                        return true;
                    }
                    return false;
                });
            }
        }
        public virtual T Value {
            get => tValue;
            set {
                InvokeValueChanged(() => {
                    if(!tValue.Equals(value)) {
                        tValue = value;
                        // Each change is written to the session immediately.
                        ProcessBMSP(true);
                        return true;
                    }
                    return false;
                });
            }
        }

        protected abstract void ProcessBMSP_Value(bool _PowerOn);

        public sealed override void ProcessBMSP(bool _PowerOn) {
            if(!Enabled) {
                return;
            }
            if(IndexValid != null) {
                // The valid bit is written before the value.
                Session_BMSP.setDataBit(IndexValid.Value, Valid);
            }
            ProcessBMSP_Value(_PowerOn);
        }
        public sealed override void SetSafeState() {
            // Goes through the Value setter, so nothing is written if the value already equals
            // SafeValue.
            Value = SafeValue;
        }
        public override string ToString() {
            return string.Format("Value: {0}, Valid:{1}", Value, Valid);
        }
        /// <summary>
        /// Outputs have nothing pending, because they were written when set.
        /// </summary>
        public override void CommitValue() {
        }
    }
}
