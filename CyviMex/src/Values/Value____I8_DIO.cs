/*
 * Boolean values on single session bits: the input reads its data bit and the output writes it.
 * Both default the data bit to the valid bit plus 8. Active is true only when the value is both
 * valid and true.
 */
using ATM_Lib.BMSP;

namespace CyviMex.Values {
    public class BMSP_ValueI_Bool : _BMSP_ValueI<bool> {
        public BMSP_ValueI_Bool(uint _IndexValid, Session_BMSP _Session_BMSP, bool _bIgnorePower = false, ContainerValueBMSP _ContainerValueBMSP = null)
            : this(_IndexValid, GetDefaultValueIndex_Bool(_IndexValid), _Session_BMSP, _bIgnorePower, _ContainerValueBMSP) {
        }
        public BMSP_ValueI_Bool(uint? _IndexValid,uint _IndexValue, Session_BMSP _Session_BMSP, bool _bIgnorePower = false, ContainerValueBMSP _ContainerValueBMSP = null) :
            base(_IndexValid, _IndexValue, _Session_BMSP, _bIgnorePower, _ContainerValueBMSP) {
        }
        protected override bool ProcessBMSP_Value(bool _PowerOn) {
            return Session_BMSP.getDataBit(IndexValue);
        }
        public bool Active => Valid && Value;
        /// <summary>
        /// 1 for true, 0 for false.
        /// </summary>
        public override int ValueInt => Value ? 1 : 0;
    }
    public class BMSP_ValueO_Bool : _BMSP_ValueO<bool> {
        public BMSP_ValueO_Bool(uint _IndexValid, Session_BMSP _Session_BMSP, bool _SafeValue = false, ContainerValueBMSP _ContainerValueBMSP = null)
            : this(_IndexValid, GetDefaultValueIndex_Bool(_IndexValid), _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }
        public BMSP_ValueO_Bool(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, bool _SafeValue = false, ContainerValueBMSP _ContainerValueBMSP = null)
            : base(_IndexValid, _IndexValue, _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }
        /// <summary>
        /// Inverts only the written bit, not Value. Changing it does not trigger a write, so it
        /// takes effect on the next ProcessBMSP.
        /// </summary>
        public bool InvertData { get; set; }
        public bool Active => Valid && Value;
        /// <summary>
        /// Any nonzero integer sets true.
        /// </summary>
        public override int ValueInt { get => Value ? 1 : 0; set => Value = value != 0; }
        protected override void ProcessBMSP_Value(bool _PowerOn) {
            Session_BMSP.setDataBit(IndexValue, InvertData ? !Value : Value);
        }
    }
}
