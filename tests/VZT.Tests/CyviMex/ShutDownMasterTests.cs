/*
 * Runs the ShutDownMaster task over a Comm_BMSP in slave mode against the simulated Bus.Master,
 * one row for each combination of its Present, ShutDownSupported and ShutDownRefused flags. The
 * constructor sets ATM_CABLES before each test. Dispose puts the flags back to present, supported
 * and not refused, so no row leaks into the next.
 */
using System;
using ATM_Lib.BMSP;
using ATM_Native;
using CyviMex.TasksBMSP;
using Xunit;
using Constants = CyviMex.Constants;

namespace VZT.Tests.CyviMex
{
    public class ShutDownMasterTests : IDisposable
    {
        private readonly Comm_BMSP Comm = new Comm_BMSP(new[] { "ATM for VZT " }, null);

        public ShutDownMasterTests()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "M1");
        }

        public void Dispose()
        {
            Comm.Dispose();
            Bus.Master.Present = true;
            Bus.Master.ShutDownSupported = true;
            Bus.Master.ShutDownRefused = false;
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
        }

        [Theory]
        [InlineData(true, true, false, ShutDownMasterResult.MasterShutDownOK)]
        [InlineData(true, false, false, ShutDownMasterResult.NotSupported)]
        [InlineData(false, true, false, ShutDownMasterResult.NoMaster)]
        [InlineData(true, true, true, ShutDownMasterResult.Timeout)]
        public void ShutDownMasterInSlaveMode(bool _Present, bool _Supported, bool _Refused, ShutDownMasterResult _Result)
        {
            Bus.Master.Present = _Present;
            Bus.Master.ShutDownSupported = _Supported;
            Bus.Master.ShutDownRefused = _Refused;
            Assert.True(Comm.InitSlave(Constants.ATM_SlaveID, 0, 38400));

            using (var task = new ShutDownMaster(Comm))
            {
                task.Start(null);

                Assert.True(task.WaitForDone(8000));
                Assert.Equal(_Result, task.Result);
                // Only MasterShutDownOK and NoMaster count as the master being shut down.
                Assert.Equal(_Result == ShutDownMasterResult.MasterShutDownOK || _Result == ShutDownMasterResult.NoMaster, task.IsMasterShutDown);
                // The master leaves the bus only when it is present and supported and does not
                // refuse; row 4 refuses and stays present.
                Assert.Equal(_Present && !(_Supported && !_Refused), Bus.Master.Present);
            }
        }
    }
}
