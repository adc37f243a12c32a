/*
 * Sorts one-byte BMSP node IDs into address ranges. The NodeID methods take Int32, cast it to Byte
 * and delegate to the ExtensionsNodeID extension methods. Because of the cast, only the low byte
 * counts: 0x120 (288) is checked as 0x20 and counts as a serial slave.
 */
using System;
using System.Runtime.InteropServices;

namespace ATM_Lib.BMSP
{
    /// <summary>
    /// 节点ID
    /// </summary>
    public class NodeID
    {
        /// <summary>
        /// 非法节点
        /// </summary>
        public static Byte Invalid = 0x00;
        /// <summary>
        /// 广播
        /// </summary>
        public static Byte Broadcast = 0xff;
        /// <summary>
        /// 主设备
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public Boolean IsMaster(Int32 node)
        {
            // (Byte) keeps the low 8 bits, so 257 becomes 1 and counts as a master.
            return ((Byte)node).IsMaster();
        }
        /// <summary>
        /// 从设备
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public Boolean IsSlave(Int32 node)
        {
            Byte n = (Byte)node;
            // A slave is any ID from 0x20 to 0xBF, which joins the serial and parallel ranges.
            return n.IsSSlave() || n.IsDSlave();
        }
        /// <summary>
        /// 串行从设备
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public Boolean IsSSlave(Int32 node)
        {
            return ((Byte)node).IsSSlave();
        }
        /// <summary>
        /// 并发从设备
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public Boolean IsDSlave(Int32 node)
        {
            return ((Byte)node).IsDSlave();
        }
        /// <summary>
        /// 随机标号
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public Boolean IsRandom(Int32 node)
        {
            return ((Byte)node).IsRandom();
        }
        /// <summary>
        /// 组ID
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public Boolean IsGroup(Int32 node)
        {
            return ((Byte)node).IsGroup();
        }
    }// class NodeID

    /// <summary>
    /// Node ID ranges: 0 invalid, 1..31 masters, 32..127 serial slaves, 128..191 parallel slaves,
    /// 192..223 random numbers, 224..254 groups, 255 broadcast.
    /// </summary>
    public static class ExtensionsNodeID
    {
        /// <summary>
        /// Both bounds are inclusive; 0x00 (Invalid) and 0xFF (Broadcast) fall in none of these
        /// ranges.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean IsMaster(this Byte _node) => _node >= 0x01 && _node <= 0x1F;

        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean IsSSlave(this Byte _node) => _node >= 0x20 && _node <= 0x7F;

        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean IsDSlave(this Byte _node) => _node >= 0x80 && _node <= 0xBF;

        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean IsRandom(this Byte _node) => _node >= 0xC0 && _node <= 0xDF;

        /// <summary>
        /// The group range stops at 0xFE, so 0xFF, the broadcast value, is not treated as a group.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean IsGroup(this Byte _node) => _node >= 0xE0 && _node <= 0xFE;
    }// class ExtensionsNodeID
}
