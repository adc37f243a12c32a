/*
 * 16-bit values on single session words. The input reads the word at IndexValue and the output
 * writes its Value there. Both default their position through GetDefaultValueIndex_Word, so a
 * valid bit at 10 puts the word at 6.
 */
using System;

using ATM_Lib.BMSP;

namespace CyviMex.Values {
    public class BMSP_ValueI_Word : _BMSP_ValueI<UInt16> {
        public BMSP_ValueI_Word(uint _IndexValid, Session_BMSP _Session_BMSP, bool _bIgnorePower = false, ContainerValueBMSP _ContainerValueBMSP = null)
            : this(_IndexValid, GetDefaultValueIndex_Word(_IndexValid), _Session_BMSP, _bIgnorePower, _ContainerValueBMSP) {
        }
        public BMSP_ValueI_Word(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, bool _bIgnorePower = false, ContainerValueBMSP _ContainerValueBMSP = null) :
            base(_IndexValid, _IndexValue, _Session_BMSP, _bIgnorePower, _ContainerValueBMSP) {
        }
        protected override UInt16 ProcessBMSP_Value(bool _PowerOn) {
            return Session_BMSP.getDataWord(IndexValue);
        }
        /// <summary>
        /// Widens the word unchanged, so ValueInt runs from 0 to 65535.
        /// </summary>
        public override int ValueInt => Value;
    }

    public class BMSP_ValueO_Word : _BMSP_ValueO<UInt16> {
        public BMSP_ValueO_Word(uint _IndexValid, Session_BMSP _Session_BMSP,UInt16 _SafeValue = 0, ContainerValueBMSP _ContainerValueBMSP = null) 
            : this(_IndexValid, GetDefaultValueIndex_Word(_IndexValid), _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }
        public BMSP_ValueO_Word(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, UInt16 _SafeValue = 0, ContainerValueBMSP _ContainerValueBMSP= null)
            : base(_IndexValid, _IndexValue, _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }

        /// <summary>
        /// In the default unchecked context the cast keeps the low 16 bits, so 70000 becomes 4464.
        /// </summary>
        public override int ValueInt { get => Value; set => Value = (UInt16)value; }
        protected override void ProcessBMSP_Value(bool _PowerOn) {
            Session_BMSP.setDataWord(IndexValue, Value);
        }
    }
}
