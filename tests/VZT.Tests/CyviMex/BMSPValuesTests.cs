/*
 * Sends BMSP output values through the echoing bus and reads them back into input values at the
 * same positions. It covers change events, VZT3 current mode, the power-off flag, safe state and a
 * script variable bound to an output. Each Cycle processes the outputs, waits for two bus
 * exchanges, then processes the inputs.
 */
using System;
using ATM_Lib.BMSP;
using CyviMex.Scripting;
using CyviMex.Values;
using Xunit;

namespace VZT.Tests.CyviMex
{
    public class BMSPValuesTests : IDisposable
    {
        /// <summary>
        /// A new bus is created for each test and disposed through IDisposable.
        /// </summary>
        private readonly EchoBus Bus = new EchoBus();

        public void Dispose() => Bus.Dispose();

        [Fact]
        public void ValuesGoOutAndComeBackOverTheBus()
        {
            Session_BMSP s = Bus.Session;
            var outs = new ContainerValueBMSP();
            var ins = new ContainerValueBMSP();
            // Valid bits 8..12; the data sits at the default positions of those indexes.
            var bo = new BMSP_ValueO_Bool(8, s, false, outs);
            var u8o = new BMSP_ValueO_Byte(9, s, 7, outs);
            var u16o = new BMSP_ValueO_Word(10, s, 500, outs);
            var current = new BMSP_ValueO____I(11, s, 0.5m, outs);
            var pressure = new BMSP_ValueO____P(12, s, outs);
            var bi = new BMSP_ValueI_Bool(8, s, false, ins);
            var u8i = new BMSP_ValueI_Byte(9, s, false, ins);
            var u16i = new BMSP_ValueI_Word(10, s, false, ins);
            // These raw inputs read the sent data at explicit positions, so the scaling of current
            // and pressure can be checked directly.
            var boRaw = new BMSP_ValueI_Bool(null, 16, s, true, ins);
            var currentRaw = new BMSP_ValueI_Byte(null, 5, s, true, ins);
            var pressureRaw = new BMSP_ValueI_Word(null, 10, s, true, ins);
            int inChanges = 0, outChanges = 0;
            u8i.ValueChanged += (_s, _e) => inChanges++;
            u8o.ValueChanged += (_s, _e) => outChanges++;
            void Cycle(bool _PowerOn = true)
            {
                outs.ProcessValues(Bus.Form, _PowerOn);
                Bus.Exchange();
                ins.ProcessValues(Bus.Form, _PowerOn);
            }

            bo.Value = true;
            u8o.Value = 200;
            // Setting the same value again raises no second ValueChanged, so outChanges ends at 1.
            u8o.Value = 200;
            u16o.Value = 0x1234;
            current.Value = 12.3m;
            pressure.Value = 3.0m;
            Bus.Start();
            Cycle();
            Cycle();

            Assert.True(bi.Active && boRaw.Value && u8i.Valid && u16i.Valid);
            Assert.Equal(200, u8i.Value);
            Assert.Equal(0x1234, u16i.Value);
            // Tenths, and the pressure 0..6 bar scaled to 400..2000.
            Assert.Equal(123, currentRaw.Value);
            // Worked: 3.0 is half of 0..6, so 400 + 0.5 × 1600 = 1200; 12.3 in tenths is 123.
            Assert.Equal(1200, pressureRaw.Value);
            Assert.Equal(1, inChanges);
            Assert.Equal(1, outChanges);

            // In VZT3 mode the current snaps to its table and the table index is sent.
            current.ModeVZT3 = true;
            bo.Valid = false;
            Cycle();
            Assert.Equal(12.0m, current.Value);
            Assert.Equal(43, currentRaw.Value);
            Assert.False(bi.Valid || bi.Active);
            Assert.True(u8i.Valid);
            // With power off, u8i stops being valid while the raw current input stays valid.
            Cycle(false);
            Assert.False(u8i.Valid);
            Assert.True(currentRaw.Valid);

            outs.SetSafeState();
            Cycle();
            // The values given at construction come back, 7 and 500, and a pressure of 0 is sent
            // as 400, the bottom of its scale.
            Assert.Equal(new[] { 7, 500, 2, 400 }, new[] { u8i.ValueInt, u16i.ValueInt, currentRaw.ValueInt, pressureRaw.ValueInt });
            Assert.False(boRaw.Value);

            // A script variable writes and reads the value as an int.
            var variable = new LVariable<ushort>("AO_Priemer", u16o, 1000, null);
            variable.SetDefaultValue();
            Assert.Equal(1000, u16o.Value);
            Assert.Equal(1000, variable.GetValue());
        }
    }
}
