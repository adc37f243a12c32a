/*
 * Byte values on single session bytes. The input reads the byte at IndexValue into its pending
 * value, and the output writes its Value there each time it is processed. The default data
 * position comes from GetDefaultValueIndex_Byte.
 */
using ATM_Lib.BMSP;

namespace CyviMex.Values {
    public class BMSP_ValueI_Byte : _BMSP_ValueI<byte> {
        public BMSP_ValueI_Byte(uint _IndexValid, Session_BMSP _Session_BMSP, bool _bIgnorePower = false, ContainerValueBMSP _ContainerValueBMSP = null)
            : this(_IndexValid, GetDefaultValueIndex_Byte(_IndexValid), _Session_BMSP, _bIgnorePower, _ContainerValueBMSP) {
        }
        public BMSP_ValueI_Byte(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, bool _bIgnorePower = false, ContainerValueBMSP _ContainerValueBMSP = null) :
            base(_IndexValid, _IndexValue, _Session_BMSP, _bIgnorePower, _ContainerValueBMSP) {
        }

        protected override byte ProcessBMSP_Value(bool _PowerOn) {
            return Session_BMSP.getDataByte(IndexValue);
        }
        /// <summary>
        /// Widens the byte unchanged, so ValueInt runs from 0 to 255.
        /// </summary>
        public override int ValueInt => Value;
    }

    public class BMSP_ValueO_Byte : _BMSP_ValueO<byte> {
        /// <summary>
        /// This shorter output constructor requires a container argument, which may be null.
        /// </summary>
        public BMSP_ValueO_Byte(uint _IndexValid, Session_BMSP _Session_BMSP, byte _SafeValue, ContainerValueBMSP _ContainerValueBMSP)
            : this(_IndexValid, GetDefaultValueIndex_Byte(_IndexValid), _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }
        public BMSP_ValueO_Byte(uint? _IndexValid, uint _IndexValue, Session_BMSP _Session_BMSP, byte _SafeValue, ContainerValueBMSP _ContainerValueBMSP = null)
            : base(_IndexValid, _IndexValue, _Session_BMSP, _SafeValue, _ContainerValueBMSP) {
        }

        /// <summary>
        /// In the default unchecked context the byte cast keeps the low 8 bits, so 300 becomes 44.
        /// </summary>
        public override int ValueInt { get => Value; set => Value = (byte)value; }
        protected override void ProcessBMSP_Value(bool _PowerOn) {
            Session_BMSP.setDataByte(IndexValue, Value);
        }
    }
}
