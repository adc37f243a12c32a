/*
 * Holds a decimal output with a safe value of 0 and uses the word default position. Its value is
 * passed through the Transform extension with fixed bounds and written to one session word.
 */
using BriviNo.Extensions;
using System;

using ATM_Lib.BMSP;

namespace CyviMex.Values {
    public class BMSP_ValueO____P : _BMSP_ValueO<decimal> {
        public BMSP_ValueO____P(uint _IndexValid, Session_BMSP _Session_BMSP, ContainerValueBMSP _ContainerValueBMSP = null)
            : this(_IndexValid, GetDefaultValueIndex_Word(_IndexValid), _Session_BMSP, _ContainerValueBMSP) {
        }
        public BMSP_ValueO____P(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, ContainerValueBMSP _ContainerValueBMSP = null)
            : base(_IndexValid, _IndexValue, _Session_BMSP, 0, _ContainerValueBMSP) {
        }
        public override int ValueInt {
            get => (int)(Value * 10);
            set => Value = 0.1m * value;
        }
        /// <summary>
        /// Applies the same tenths rule as ValueInt (e.g. 2.5 gives 25) to a value that need not be
        /// the current one.
        /// </summary>
        public int ValueToValueInt(decimal _Value) {
            return (int)(_Value * 10);
        }

        protected override void ProcessBMSP_Value(bool _PowerOn) {
            UInt16 writeValue;
            // Transform gets 6.0 and 0.0 with 2000 and 400, and its result is cast to UInt16
            // before the word is written.
            writeValue = (UInt16)Value.Transform(6.0m, 0.0m, 2000, 00400);
            Session_BMSP.setDataWord(IndexValue, writeValue);
        }
    }
}
