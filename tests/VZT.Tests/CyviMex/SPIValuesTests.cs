/*
 * Reads SPI input values from simulated devices on cable "S1": numeric, pressure and KM values,
 * their change events and communication errors, then configuration blocks whose checksum and table
 * lookups decide validity. Each test gets a fresh Com_SPI on a cleared device set, and Dispose
 * clears it again and unsets ATM_CABLES.
 */
using System;
using System.Linq;
using ATM_Native;
using BriviNo.MAP;
using CyviMex.Values;
using Xunit;
using static ATM_Lib.ATM;

namespace VZT.Tests.CyviMex
{
    public class SPIValuesTests : IDisposable
    {
        private readonly Com_SPI Spi;

        public SPIValuesTests()
        {
            // ATM_CABLES names the simulated cable that is opened as "S1" below.
            Environment.SetEnvironmentVariable("ATM_CABLES", "S1");
            SpiDevices.Clear();
            Spi = new Com_SPI("S1");
            Assert.True(Spi.Init(Com_SPI.EMode.eM_SPILIB));
        }

        public void Dispose()
        {
            Spi.Dispose();
            SpiDevices.Clear();
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
        }

        [Fact]
        public void NumPressAndKMReadFromTheDevice()
        {
            var num = new SPI_ValueI_Num(1, 1, 0x10, 4);
            var press = new SPI_ValueI_Press(1, 2, 0x20);
            var km = new SPI_ValueI_KM(1, 3, 0x30);
            int changes = 0;
            num.ValueChanged += (_s, _e) => changes++;
            // The test expects num to read these bytes as 12345, press to give 123 as 12.3, and km
            // to give 12345.
            SpiDevices.Write(1, 1, 0x10, 0x39, 0x30, 0, 0);
            SpiDevices.Write(1, 2, 0x20, 123);
            SpiDevices.Write(1, 3, 0x30, 0, 0, 0x0C, 0x01, 0x59);

            Assert.True(num.ProcessSPI(Spi) && press.ProcessSPI(Spi) && km.ProcessSPI(Spi));
            Assert.Equal(12345u, num.Value);
            Assert.Equal(12.3m, press.Value);
            Assert.Equal(12345, km.ValueInt);
            // Unchanged data raises no change; invalidated data raises one, and so does the next read.
            num.ProcessSPI(Spi);
            Assert.Equal(1, changes);
            num.InvalidateData();
            Assert.False(num.Valid);
            Assert.True(num.ProcessSPI(Spi));
            // Count trace: the first read gives 1, the unchanged read leaves 1, InvalidateData
            // makes 2, and the next read makes 3.
            Assert.Equal(3, changes);
            // An address no device holds fails as a communication error.
            Assert.False(new SPI_ValueI_Num(1, 1, 0x40, 4).ProcessSPI(Spi));
            SpiDevices.Clear();
            // After Clear no device answers, so the read fails, sets CommError, clears Valid and
            // raises the fourth change.
            Assert.False(num.ProcessSPI(Spi));
            Assert.True(num.CommError && !num.Valid);
            Assert.Equal(4, changes);
        }

        /// <summary>
        /// A config block: the checksum (0xFFFF less every byte after it) in bytes 0-1.
        /// </summary>
        private static void WriteCfg(byte[] _block, int _ChecksumError = 0)
        {
            // Worked: if the bytes from index 2 on sum to 100, sum = 65535 − 100 = 65435, stored
            // low byte first in bytes 0 and 1; a _ChecksumError of 1 spoils it.
            ushort sum = (ushort)(ushort.MaxValue - _block.Skip(2).Sum(_b => _b) + _ChecksumError);
            _block[0] = (byte)sum;
            _block[1] = (byte)(sum >> 8);
            SpiDevices.Write(1, 4, 2, _block);
        }

        [Theory]
        // 24 bytes: cfgID at 7, diameter at 5-6.
        [InlineData(24, 2, 0, true, 200u, 920u)]
        [InlineData(24, 9, 0, false, 0u, 0u)]
        [InlineData(24, 2, 1, false, 0u, 0u)]
        // 16 bytes: kolV at 2-3 and kolS at 4-6 must give the same diameter with the ticks of cfgID at 7.
        [InlineData(16, 2, 0, true, 200u, 920u)]
        public void CfgReadsBlockWithTablesIni(int _Size, byte _CfgID, int _ChecksumError, bool _Valid, uint _IRC, uint _Diam)
        {
            // The cfgID 9 case and the spoiled-checksum case are both expected to fail, leaving
            // CfgID, IRC and Diam at 0.
            var cfg = new SPI_ValueI_Cfg(1, TablesIni.EDeviceType.PPRD);
            byte[] block = new byte[_Size];
            block[7] = _CfgID;
            if (_Size == 24)
            {
                block[5] = 920 & 0xFF;
                block[6] = 920 >> 8;
            }
            else
            {
                // 920 mm with 200 ticks: kolV = 920 * 3.70597, kolS = 920 * 131.768 (PPRD).
                BitConverter.GetBytes((ushort)3409).CopyTo(block, 2);
                BitConverter.GetBytes(121227).Take(3).ToArray().CopyTo(block, 4);
            }
            WriteCfg(block, _ChecksumError);

            // A bad block is not a communication error: ProcessSPI returns false, yet CommError
            // stays false.
            Assert.Equal(_Valid, cfg.ProcessSPI(Spi));
            Assert.False(cfg.CommError);
            Assert.Equal((_Valid ? _CfgID : 0u, _IRC, _Diam), (cfg.Value.CfgID, cfg.Value.IRC, cfg.Value.Diam));
        }
    }
}
