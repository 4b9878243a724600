/*
 * These tests check the TTK3 path. The factory opens the probe, and shifts reach the shared
 * simulated chip on JtagInterfaceControl.AttachedProbe, which counts clock pulses. After Close, or
 * before any Open, shifts throw with a message asking for Open, and TdoShift throws
 * NotSupportedException.
 */
using System;
using Intel.GALDETRO.Services.Jtag;
using TTK3_CsApi;
using Xunit;

namespace Jtag.Tests
{
    public class Ttk3Tests
    {
        [Fact]
        public void OpenInterfaceTtk3_shifts_through_the_probe_until_closed()
        {
            Intel.GALDETRO.Services.Jtag.IJtagInterface device = JtagInterfaceFactory.OpenInterfaceTtk3();
            uint returned = 0;
            // The probe is static and shared, so the pulse count is read first and the check is
            // relative to it.
            long pulses = JtagInterfaceControl.AttachedProbe.Chip.ClockPulses;

            Assert.Equal(JtagInterfaceType.TTK3, device.GetInterfaceType());
            device.JtagWrite(false, new byte[] { 0x5A }, 8, 0);
            Assert.Equal(new byte[] { 0x5A }, device.JtagRead(false, 8, ref returned, 0));
            Assert.Equal(1u, returned);
            // WriteRead returns the earlier 0x5A and stores 0x3C.
            Assert.Equal(new byte[] { 0x5A }, device.JtagWriteRead(false, new byte[] { 0x3C }, 8, ref returned, 0));
            Assert.Equal(new byte[] { 0x3C }, device.JtagRead(false, 8, ref returned, 0));
            device.JtagRunTest(10);
            Assert.Equal(pulses + 10, JtagInterfaceControl.AttachedProbe.Chip.ClockPulses);

            // A closed device gives the same error as one that was never opened.
            device.Close();
            Assert.Equal("Call 'Open' function prior to 'JtagRead' in IJtagInterface", Assert.Throws<Exception>(() => device.JtagRead(false, 8, ref returned, 0)).Message);
        }

        [Fact]
        public void An_unopened_device_asks_for_Open_and_missing_operations_are_not_supported()
        {
            // The device is built directly and never opened.
            TTK3Device device = new TTK3Device();
            uint returned = 0;

            Exception e = Assert.Throws<Exception>(() => device.JtagRead(false, 8, ref returned, 0));
            Assert.Equal("Call 'Open' function prior to 'JtagRead' in IJtagInterface", e.Message);
            Assert.Throws<NotSupportedException>(() => device.TdoShift(TDO_SHIFT_MODE.LEFT, 1));
        }
    }
}
