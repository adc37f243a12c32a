/*
 * Runs CommVZT through a Link to the simulated unit, one link for each unit type. Types 4 and 3
 * are identified and their start-up statuses are followed through an error and a loss of the unit.
 * Type 5 is refused with an exception.
 */
using System;
using ATM_Native;
using VZT_Lib.VZT;
using Xunit;

namespace VZT.Tests.VZT
{
    public class CommVZTTests
    {
        [Theory]
        [InlineData(4, CommVZT.ETypeVZT.VZT4)]
        [InlineData(3, CommVZT.ETypeVZT.VZT3)]
        public void Link_IdentifiesTheUnit_FollowsItsStatus_AndLosesIt(ushort _Type, CommVZT.ETypeVZT _Expected)
        {
            using (Link link = new Link(_Type))
            {
                Link.WaitFor(() => link.LastOK);
                Assert.Equal(_Expected, link.CommVZT.TypeVZT);
                Assert.Equal(_Type == 4, link.CommVZT.IsVZT4);
                Assert.Equal(_Type == 3, link.CommVZT.IsVZT3);
                Assert.True(link.CommVZT.IsIdentified);
                Assert.True(link.CommVZT.Active);
                // The unit passes through 101 and 1 before it reports 5.
                Assert.Equal(new ushort[] { 101, 1, 5 }, link.StatusesSeen());

                // An error status is cleared, and the start-up runs again.
                lock (Bus.VZT)
                {
                    Bus.VZT.Status = 7;
                }
                Link.WaitFor(() => link.StatusesSeen().Length == 7);
                // After 7 the same three statuses follow again, seven statuses in all.
                Assert.Equal(new ushort[] { 101, 1, 5, 7, 101, 1, 5 }, link.StatusesSeen());

                Bus.VZT.Answering = false;
                // Active turns false inside ProcessBMSP, before its result reaches LastOK.
                Link.WaitFor(() => !link.CommVZT.Active && !link.LastOK);
                // The type is set once; Active changes twice, on when the unit answers and off
                // when it stops.
                Assert.Equal(1, link.TypeChanged);
                Assert.Equal(2, link.ActiveChanged);
            }
        }

        [Fact]
        public void Link_RefusesATypeItCannotHandle()
        {
            using (Link link = new Link(5))
            {
                Link.WaitFor(() => link.Error != null);
                // An unknown type ends in a NotSupportedException that names it, and the link
                // stays unidentified and inactive.
                Assert.IsType<NotSupportedException>(link.Error);
                Assert.Contains("5", link.Error.Message);
                Assert.False(link.CommVZT.IsIdentified);
                Assert.False(link.CommVZT.Active);
                Assert.Equal(0, link.TypeChanged);
            }
        }
    }
}
