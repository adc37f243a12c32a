using System;
using System.ComponentModel;
using ATM_Lib.BMSP;
using CyviMex.Extensions;
using CyviMex.Scripting;
using CyviMex.Values;

namespace VZT_Lib.VZT
{
    /// <summary>
    /// The link to the VZT unit: one session from the master to the unit's node. The session data
    /// layout (the simulated unit in stubs/ATM_Native follows it): bit n is byte n/8, bit n%8;
    /// bytes and words are byte offsets, words little-endian. Each value's data sits where
    /// CyviMex's _BMSP_Value default rules put it for its valid bit; a value counts only while its
    /// valid bit is set.
    /// Sent to the unit:
    ///   word 0     command: 2 start-up, 4 run, 11 clear errors (ProcessStartUp); the form writes
    ///              1 (VZT4) or 0 (VZT3) on close; other commands leave the status as it is
    ///   byte 4     valid bits 32..39; data bits 40..47 (byte 5): 40 BO_Speed, 41 BO_flgIRCLoad,
    ///              42 BO_flgDirection, 43 BO_Loop1, 44 BO_Loop2, 45 BO_LS, 46 BO_EVM,
    ///              47 BO_DampingSHP
    ///   byte 6     valid bits 48..51; data bytes 7 U08O_Speed [km/h], 8 U08O_IRC [pulses per
    ///              round], 9 U08O_Loop1, 10 U08O_Loop2 [raw loop value]
    ///   byte 11    valid bit 88; data word 12 U16O_Diameter [mm]
    /// Received from the unit:
    ///   word 0     status: 101 power-on, 2 -> 1 started up, 4 -> 5 running, 11 in an error state
    ///              -> 101
    ///   word 2     type: 3 VZT3, 4 VZT4
    ///   byte 4     valid bits 32, 33, set while running; data bits 40 BI_indIRC_VoltAB,
    ///              41 BI_indIRC_VoltCD (byte 5): both on while BO_flgIRCLoad and BO_Speed are on
    ///              and U08O_Speed is above 0
    /// </summary>
    public class CommVZT
    {
        public enum ETypeVZT
        {
            [Description("VZT ?")]
            Unknown = 0,
            [Description("VZT3")]
            VZT3 = 3,
            [Description("VZT4")]
            VZT4 = 4,
        }

        /// <summary>
        /// The values of the VZT unit, each at its fixed position in SessionVZT.
        /// </summary>
        public class ValuesBMSP : ContainerValueBMSP
        {
            public readonly BMSP_ValueO_Bool BO_Speed, BO_flgIRCLoad, BO_flgDirection, BO_Loop1, BO_Loop2, BO_LS, BO_EVM, BO_DampingSHP;
            public readonly BMSP_ValueI_Bool BI_indIRC_VoltAB, BI_indIRC_VoltCD;
            public readonly BMSP_ValueO_Byte U08O_Speed, U08O_IRC, U08O_Loop1, U08O_Loop2;
            public readonly BMSP_ValueO_Word U16O_Diameter;

            public ValuesBMSP(Session_BMSP _Session)
            {
                BO_Speed = new BMSP_ValueO_Bool(32, _Session, false, this);
                BO_flgIRCLoad = new BMSP_ValueO_Bool(33, _Session, false, this);
                BO_flgDirection = new BMSP_ValueO_Bool(34, _Session, false, this);
                BO_Loop1 = new BMSP_ValueO_Bool(35, _Session, false, this);
                BO_Loop2 = new BMSP_ValueO_Bool(36, _Session, false, this);
                BO_LS = new BMSP_ValueO_Bool(37, _Session, false, this);
                BO_EVM = new BMSP_ValueO_Bool(38, _Session, false, this);
                BO_DampingSHP = new BMSP_ValueO_Bool(39, _Session, false, this);
                U08O_Speed = new BMSP_ValueO_Byte(48, _Session, 0, this);
                // Safe IRC and diameter are the speed panel's defaults, inside its boxes' ranges.
                U08O_IRC = new BMSP_ValueO_Byte(49, _Session, 100, this);
                U08O_Loop1 = new BMSP_ValueO_Byte(50, _Session, 0, this);
                U08O_Loop2 = new BMSP_ValueO_Byte(51, _Session, 0, this);
                U16O_Diameter = new BMSP_ValueO_Word(88, _Session, 1000, this);
                BI_indIRC_VoltAB = new BMSP_ValueI_Bool(32, _Session, false, this);
                BI_indIRC_VoltCD = new BMSP_ValueI_Bool(33, _Session, false, this);
            }
        }

        /// <summary>
        /// Node IDs of the master (the form's InitMaster) and of the VZT unit.
        /// </summary>
        public const byte NodeID_Master = 30;
        public const byte NodeID_VZT = 0x40;
        private const uint IndexStatus = 0, IndexType = 2;
        private const int DataLength = 14;
        private const ushort StatusRun = 5;

        public event EventHandler ActiveChanged;
        public event EventHandler TypeVZTChanged;

        public Session_BMSP SessionVZT { get; }
        public ETypeVZT TypeVZT { get; private set; }
        public ushort Status { get; private set; }
        public bool Active { get; private set; }
        public bool IsIdentified => TypeVZT != ETypeVZT.Unknown;
        public bool IsVZT3 => TypeVZT == ETypeVZT.VZT3;
        public bool IsVZT4 => TypeVZT == ETypeVZT.VZT4;

        public CommVZT(Comm_BMSP _Comm_BMSP)
        {
            SessionVZT = _Comm_BMSP.AddSession(EPacketType.REQ, NodeID_Master, NodeID_VZT, DataLength, true);
        }

        public ValuesBMSP CreateValuesBMSP()
        {
            return new ValuesBMSP(SessionVZT);
        }

        /// <summary>
        /// Registers the link's own state; the panels register the values.
        /// </summary>
        public void CreateScriptValues(IScriptParent _ScriptParent)
        {
            _ScriptParent.RVariableList.Add(new RVariableFncInt("AI_StavVZT", () => Status));
            _ScriptParent.RVariableList.Add(new RVariableFncBool("BI_AktivnyVZT", () => Active));
        }

        /// <summary>
        /// Called after each bus cycle: reads the unit's status and type, drives the start-up
        /// handshake until the unit runs. Returns true while the unit answers and runs.
        /// </summary>
        public bool ProcessBMSP(bool _ClearErrorsBMSP)
        {
            // A status of 0 means the unit has not answered yet.
            bool answered = !SessionVZT.Error && SessionVZT.getDataWord(IndexStatus) != 0;
            if (answered)
            {
                Status = SessionVZT.getDataWord(IndexStatus);
                if (!IsIdentified)
                {
                    ushort type = SessionVZT.getDataWord(IndexType);
                    if (type != (ushort)ETypeVZT.VZT3 && type != (ushort)ETypeVZT.VZT4)
                        throw new NotSupportedException(string.Format(Properties.Resources.VZT_InvalidRequestedType, type));
                    TypeVZT = (ETypeVZT)type;
                    TypeVZTChanged?.Invoke(this, EventArgs.Empty);
                }
                // ProcessStartUp counts the run status as an error, so it is left once running.
                if (Status != StatusRun)
                    SessionVZT.ProcessStartUp(_ClearErrorsBMSP, null, null, null);
            }
            if (Active != answered)
            {
                Active = answered;
                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
            return Active && Status == StatusRun;
        }
    }
}
