/*
 * Holds a decimal output in the 0.0 to 20.0 range and writes it to one session byte. The byte
 * holds the value in tenths or, in VZT3 mode, the position of the nearest entry in a fixed table.
 * Setters go through UpdateValue, which snaps the value to the table in that mode. This Value
 * setter does not call ProcessBMSP itself, so the byte is only written when ProcessBMSP runs, for
 * example from the container's ProcessValues or the Valid setter.
 */
using ATM_Lib.BMSP;
using BriviNo;
using System;
using System.Linq;

namespace CyviMex.Values {
    public class BMSP_ValueO____I : _BMSP_ValueO<decimal> {
        /// <summary>
        /// In VZT3 mode the written byte is the position in this table, e.g. 2.5 is written as 18.
        /// Positions 0 and 1 are never picked by UpdateValue.
        /// </summary>
        public static readonly decimal[] currentValues = new decimal[] { 0.0m, 0.1m, 0.5m, 1.0m, 1.1m, 1.2m, 1.3m, 1.4m, 1.5m, 1.6m, 1.7m, 1.8m, 1.9m, 2.0m, 2.1m, 2.2m, 2.3m, 2.4m, 2.5m, 2.6m, 2.7m, 2.8m, 2.9m, 3.0m, 3.1m, 3.2m, 3.3m, 3.4m, 3.5m, 3.6m, 3.7m, 3.8m, 3.9m, 4.0m, 4.5m, 5.0m, 5.5m, 6.0m, 7.0m, 8.0m, 9.0m, 10.0m, 11.0m, 12.0m, 13.0m, 14.0m, 15.0m, 16.0m, 17.0m, 18.0m, 19.0m, 20.0m };

        public static decimal Minimum => currentValues.First();
        public static decimal Maximum => currentValues.Last();
        public static decimal Increment => 0.1m;

        /// <summary>
        /// Table position of tValue in VZT3 mode, -1 otherwise.
        /// </summary>
        private int ValueIdx;

        public BMSP_ValueO____I(uint _IndexValid, Session_BMSP _Session_BMSP, decimal _SafeValue, ContainerValueBMSP _ContainerValueBMSP = null) :
            this(_IndexValid, GetDefaultValueIndex_Byte(_IndexValid), _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }
        public BMSP_ValueO____I(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, decimal _SafeValue, ContainerValueBMSP _ContainerValueBMSP = null)
            : base(_IndexValid, _IndexValue, _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }
        public override decimal Value {
            get => tValue;
            set {
                InvokeValueChanged(() => {
                    // Only a differing value reaches UpdateValue, and its result decides whether
                    // ValueChanged fires. The lock taken by InvokeValueChanged covers the update.
                    if(!tValue.Equals(value)) {
                        return UpdateValue(value);
                    }
                    return false;
                });
            }
        }
        public override int ValueInt {
            // Tenths: 1.5 gives 15, and setting 15 gives 1.5.
            get => (int)(Value * 10);
            set => Value = 0.1m * value;
        }
        public void DecrementValue() {
            if(ModeVZT3) {
                // Stops at position 2 (0.5), the lowest entry UpdateValue can pick.
                if(2 < ValueIdx) {
                    Value = currentValues[ValueIdx - 1];
                }
            } else {
                // Outside the mode the value steps by 0.1, clamped at 0.0.
                Value = Math.Max(Minimum, Value - Increment);
            }
        }
        public void IncrementValue() {
            if(ModeVZT3) {
                if(ValueIdx < currentValues.Length - 1) {
                    Value = currentValues[ValueIdx + 1];
                }
            } else {
                Value = Math.Min(Maximum, Value + Increment);
            }
        }
        private bool __PROPERTY_ModeVZT3;
        public bool ModeVZT3 {
            get => __PROPERTY_ModeVZT3;
            set {
                __PROPERTY_ModeVZT3 = value;
                // Switching into the mode snaps the current value to the table, and switching out
                // sets ValueIdx to -1. This call bypasses InvokeValueChanged, so no ValueChanged
                // is raised.
                UpdateValue(Value);
            }
        }
        protected override void ProcessBMSP_Value(bool _PowerOn) {
            // Outside the mode 20.0 becomes 200, which still fits a byte.
            Session_BMSP.setDataByte(IndexValue, (byte)(ModeVZT3 ? ValueIdx : ValueInt));
        }
        private bool UpdateValue(decimal value) {
            if(ModeVZT3) {
                decimal newValueActual = value;
                decimal minDist = currentValues.Last();
                int newValueIndex = ValueIdx;
                // Finds the nearest entry from position 2 up, and stops early on an exact match.
                // The strict less-than keeps the lower entry on a tie, so 4.25 gives 4.0. A value
                // at least 20.0 away from every entry, such as 40.0, keeps the old ValueIdx and is
                // stored as given.
                for(int idx = 2; idx < currentValues.Length; idx++) {
                    if(Math.Abs(currentValues[idx] - value) < minDist) {
                        minDist = Math.Abs(currentValues[idx] - value);
                        newValueIndex = idx;
                        newValueActual = currentValues[newValueIndex];
                        if(minDist == 0) {
                            break;
                        }
                    }
                }
                if(ValueIdx != newValueIndex || this.tValue != newValueActual) {
                    ValueIdx = newValueIndex;
                    this.tValue = newValueActual;
                    return true;
                }
            } else {
                // Outside the mode any value is stored unclamped and always reported as changed.
                this.tValue = value;
                ValueIdx = -1;
                return true;
            }
            return false;
        }
    }
}
