using System;
using System.Linq;
using ATM_Lib;
using Xunit;
using static ATM_Lib.ATM;

namespace VZT.Tests.ATM
{
    // GetAvailableATM itself lives in CyviMex and is tested there; these run the _InfoList calls it makes.
    public class CableListTests : IDisposable
    {
        public CableListTests()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "L1, L2");
            Environment.SetEnvironmentVariable("ATM_CABLE_NAME", "ATM for VZT ");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
        }

        private static _InfoList Get(String[] _names)
        {
            _InfoList list = new _InfoList();
            Assert.True(list.Get());
            list.FilterType(E_FT_DEVICE.D_ATM_SPI);
            list.FilterName(_names);
            return list;
        }

        [Fact]
        public void Cables_ListedByTypeNameAndChannel()
        {
            _InfoList list = Get(new[] { "ATM for VZT " });
            Assert.Equal(new[] { "L1A", "L1B", "L2A", "L2B" }, list.Select(_i => _i.SN));
            Assert.Equal(new[] { "ATM for VZT A", "ATM for VZT B" }, list.Take(2).Select(_i => _i.Name));

            list.RemoveAll(new _InfoList._Filter(E_FT_DEVICE.D_ATM_SPI, (SByte)_ATMChannel485, null, null).IsOtherChannel);
            Assert.Equal(new[] { "L1B", "L2B" }, list.Select(_i => _i.SN));

            Assert.Empty(Get(FilterNameATM));
            _InfoList other = new _InfoList();
            other.Get();
            other.FilterType(E_FT_DEVICE.Ft2232C);
            Assert.Empty(other);

            Environment.SetEnvironmentVariable("ATM_CABLES", null);
            Assert.Empty(Get(new[] { "ATM for VZT " }));
        }

        [Fact]
        public void OpenedChannel_IsNotFree()
        {
            using (Rs485Device device = new Rs485Device("L2"))
            {
                Assert.True(device.IsOpened);
                Assert.Equal("L2", device.CableSN);
                Assert.Equal(new[] { "L1A", "L1B", "L2A" }, Get(new[] { "ATM for VZT " }).Where(_i => !_i.IsOpened).Select(_i => _i.SN));
                Assert.False(new Rs485Device("L2").IsOpened);
            }
            Assert.Equal(4, Get(new[] { "ATM for VZT " }).Count(_i => !_i.IsOpened));
        }
    }
}
