using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ATM_Lib.BMSP;
using ATM_Native;
using Xunit;

namespace VZT.Tests.ATM
{
    public class CommBMSPTests : IDisposable
    {
        private class EchoUnit : BusUnit
        {
            public readonly List<Byte[]> Received = new List<Byte[]>();

            public EchoUnit() : base(0x41)
            {
            }

            protected override Byte[] Answer(Byte[] _received)
            {
                Received.Add(_received);
                return _received;
            }
        }

        private class Pair : DataStruct
        {
            public UInt16 A;
            public Byte B;

            public override Boolean ArrayToStruct(Byte[] _buf)
            {
                A = (UInt16)(_buf[0] | (_buf[1] << 8));
                B = _buf[2];
                return true;
            }

            public override Boolean ArrayFromStruct(out Byte[] _buf)
            {
                _buf = new Byte[] { (Byte)A, (Byte)(A >> 8), B };
                return true;
            }
        }

        private readonly Comm_BMSP Comm = new Comm_BMSP(new[] { "ATM for VZT " }, null);
        private readonly List<String> Connects = new List<String>();
        private readonly List<EState> States = new List<EState>();
        private Int32 Packets;

        public CommBMSPTests()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "B1,B2");
            Environment.SetEnvironmentVariable("ATM_CABLE_NAME", "ATM for VZT ");
            Bus.VZT.PowerOn();
            Comm.DeviceFilterSN = "B2";
            Comm.MasterRunTime = 1;
            Comm.ProcessConnect += (_port, _sn) => Connects.Add(_port + ":" + _sn);
            Comm.ProcessState += _state => States.Add(_state);
        }

        public void Dispose()
        {
            Comm.Dispose();
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
        }

        private void WaitPackets(Int32 _count)
        {
            SpinWait.SpinUntil(() => Packets >= _count, 5000);
            Assert.True(Packets >= _count);
        }

        [Fact]
        public void Master_ExchangesWithUnit_ErrorFollowsCounters()
        {
            Session_BMSP vzt = Comm.AddSession(EPacketType.REQ, 30, VZTUnit.NodeVZT, 4, true);
            vzt.SetErrorHandling(1, 1, 4, 3);
            vzt.setDataByte(0, 2);
            List<String> seen = new List<String>();
            // One session, so each ProcessPacket is one exchange: the unit is silent for packets 6 to 10.
            Comm.ProcessPacket += () =>
            {
                Packets++;
                if (Packets == 8)
                {
                    Comm.ResetAllServed();
                }
                seen.Add((vzt.Error ? "E" : "-") + (vzt.Served ? "S" : "-"));
                Bus.VZT.Answering = Packets < 5 || Packets >= 10;
            };

            Assert.True(Comm.InitMaster(30, 1, 2, 0, 38400));
            WaitPackets(13);
            Assert.True(Comm.Close());
            Int32 closedAt = Packets;
            Thread.Sleep(50);

            Assert.Equal(closedAt, Packets);
            Assert.Equal(new[] { "0:B2B" }, Connects);
            Assert.Equal(new[] { "-S", "-S", "-S", "-S", "-S", "-S", "-S", "E-", "E-", "E-", "ES", "-S", "-S" }, seen.Take(13));
            Assert.Equal(new[] { EState.Identified, EState.Dead, EState.Identified, EState.Reset }, States.ToArray());
            Assert.Equal(VZTUnit.StatusStartedUp, vzt.getDataWord(0));
            Assert.Equal(4, vzt.getDataWord(2));
            Assert.False(Comm.IsOpened);
        }

        [Fact]
        public void SessionData_LandsAtCallerPositions()
        {
            EchoUnit echo = new EchoUnit();
            Bus.Units.Add(echo);
            try
            {
                Session_BMSP global = Comm.AddSessionUDP(EPacketType.Short, 30, NodeID.Broadcast, 50, false, 0xC9);
                global.setData(new Byte[] { 7 });
                Session_BMSP parts = Comm.AddSession(EPacketType.REQ, 30, echo.Node, 8, true);
                parts.setDataByte(0, 0x5A);
                parts.setDataBit(9, true);
                parts.setDataBit(12, true);
                parts.setDataBit(12, false);
                parts.setDataWord(2, 0x1234);
                parts.setDataShort(0xABCD, 4);
                Session_BMSP whole = Comm.AddSession(EPacketType.REQ, 30, echo.Node, 8, true);
                whole.setDataWord(4, 1);
                whole.setData(new Byte[] { 7, 8 });
                Pair received = new Pair(), sent = new Pair { A = 0x0102, B = 3 };
                Comm.AddSession(new SessionDef { PacketType = EPacketType.REQ, AddrSrc = 30, AddrDst = echo.Node, DataLengthMax = 3 }, true, received, sent);
                Comm.ProcessPacket += () => Packets++;

                Comm.InitMaster(30, 1, 2, 0, 38400);
                WaitPackets(4);
                Comm.Close();

                Assert.Equal(new Byte[] { 0x5A, 0x02, 0x34, 0x12, 0xCD, 0xAB }, echo.Received[0]);
                Assert.Equal(new Byte[] { 7, 8 }, echo.Received[1]);
                Assert.Equal(new Byte[] { 2, 1, 3 }, echo.Received[2]);
                Assert.True(parts.getDataBit(9) && !parts.getDataBit(8) && !parts.getDataBit(12));
                Assert.Equal(0x5A, parts.getDataByte(0));
                Assert.Equal(0x1234, parts.getDataWord(2));
                Assert.Equal(0xABCD, parts.getDataWord(4));
                Assert.Equal((0x0102, (Byte)3), (received.A, received.B));
                Assert.True(global.Served && !global.Error);
            }
            finally
            {
                Bus.Units.Remove(echo);
            }
        }

        [Fact]
        public void ShortSession_NeedsPort()
        {
            Assert.Throws<ArgumentException>(() => Comm.AddSession(EPacketType.Short, 0, 30, NodeID.Broadcast, 1, false, null, null));
            Assert.Equal(0u, Comm.Count);
        }

        [Fact]
        public void Bus_OpensTheCableDeviceFilterSNNames()
        {
            Comm.DeviceFilterSN = "X9";
            Assert.False(Comm.InitMaster(30, 1, 2, 0, 38400));
            Assert.Equal(EState.NoComm, Comm.State);

            Comm.DeviceFilterSN = "B1";
            Assert.True(SpinWait.SpinUntil(() => Comm.State == EState.Identified, 5000));
            Assert.Equal(new[] { "0:B1B" }, Connects);
        }
    }
}
