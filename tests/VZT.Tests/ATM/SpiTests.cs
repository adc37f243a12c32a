/*
 * Exercises the SPI channel wrapper against device contents that are preloaded through SpiDevices.
 * The constructor sets ATM_CABLES to P1 and calls SpiDevices.Clear before each test, and Dispose
 * clears the variable afterwards.
 */
using System;
using ATM_Native;
using Xunit;
using static ATM_Lib.ATM;

namespace VZT.Tests.ATM
{
    public class SpiTests : IDisposable
    {
        public SpiTests()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "P1");
            SpiDevices.Clear();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
        }

        [Fact]
        public void SpiChannel_ReadsWhatTheDeviceHolds()
        {
            SpiDevices.Write(1, 4, 2, 0x11, 0x22, 0x33);
            using (Com_SPI spi = new Com_SPI("P1"))
            {
                Byte[] buf = new Byte[3];
                Assert.True(spi.IsOpened);
                Assert.True(spi.Init(Com_SPI.EMode.eM_SPILIB));
                Assert.True(spi.SetParams(10, Com_SPI.EMode.eM_SPILIB));
                Assert.True(spi.SetPins(true, 0x01, 0x03));
                Assert.True(spi._SetLED_A(true) && spi._SetLED_B(false) && spi._SetLED_AB(true, true));

                // A packet with the same three leading arguments that were used to preload returns
                // the stored bytes; a four-byte buffer with a last argument of 2 and a different
                // first argument are both refused, and after ReleaseComm every packet fails.
                Assert.True(spi.SPILIB_DoPacket(1, 4, 2, ref buf, 1));
                Assert.Equal(new Byte[] { 0x11, 0x22, 0x33 }, buf);
                Byte[] longer = new Byte[4];
                Assert.False(spi.SPILIB_DoPacket(1, 4, 2, ref longer, 2));
                Assert.False(spi.SPILIB_DoPacket(2, 4, 2, ref buf, 1));

                spi.ReleaseComm();
                Assert.False(spi.IsOpened);
                Assert.False(spi.SPILIB_DoPacket(1, 4, 2, ref buf, 1));
            }
        }
    }
}
