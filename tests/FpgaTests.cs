/*
 * Runs OpenInterfaceFpga against a SimulatedPlatform whose TDI register loops back to TDO, and
 * checks where writes land and what Close leaves behind. Extended memory goes through HT calls at
 * Base plus each offset, and post-code memory goes through HIF calls at the bare offsets. Opening
 * turns sticky mode on. Close clears the control word in both cases but turns sticky mode off only
 * for extended memory. The file also checks the errors for a null host interface, an unknown
 * memory type, chain 4, and a Jdrive whose status never clears.
 */
using System;
using Intel.GALDETRO.Services.HostInterface;
using Intel.GALDETRO.Services.Jtag;
using Xunit;

namespace Jtag.Tests
{
    public class FpgaTests
    {
        private const ulong Base = 0xFED00000;
        private const uint Tdi = 0x1000, Tms = 0x2000, Tdo = 0x3000, Control = 0x10, Status = 0x14;

        [Fact]
        public void OpenInterfaceFpga_loops_TDI_back_through_extended_memory_and_Close_stops_the_Jdrive()
        {
            SimulatedPlatform platform = new SimulatedPlatform(Base + Tdi, Base + Tdo, Base + Control, Base + Status);

            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFpga(platform, Base, Tdi, Tms, Tdo, Control, Status, 0, MEMORY_TYPE.EXTENDED_MEMORY);
            Assert.True(platform.StickyMode);
            // The asserts show that sending starts at index 1 of each buffer: three TDI bytes
            // 12-34-56 and two TMS bytes 01-03.
            device.JtagWrite(new byte[] { 0, 0x12, 0x34, 0x56 }, new byte[] { 0, 0x01, 0x03 }, 1, 1, 3, 2);

            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, device.JtagRead(3));
            Assert.Equal(new byte[] { 0x01, 0x03 }, platform.HTreadBuffer(Base + Tms, 2));
            Assert.Equal(0x00100000u, platform.HTreadUint(Base + Control));

            device.Close();
            Assert.Equal(0u, platform.HTreadUint(Base + Control));
            Assert.False(platform.StickyMode);
        }

        [Fact]
        public void Post_code_memory_goes_through_HIF_at_the_offsets_and_Close_keeps_sticky_mode()
        {
            // The registers sit at the bare offsets, because with post-code memory the HIF
            // addresses carry no Base, as the asserts below read them.
            SimulatedPlatform platform = new SimulatedPlatform(Tdi, Tdo, Control, Status);
            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFpga(platform, Base, Tdi, Tms, Tdo, Control, Status, 2, MEMORY_TYPE.POST_CODE_MEMORY);

            device.JtagWrite(new byte[] { 0xC5 }, new byte[] { 0x01 }, 0, 0, 1, 1);

            Assert.Equal(new byte[] { 0xC5 }, platform.HIFreadBuffer(Tdo, 1));
            Assert.Equal(new byte[] { 0xC5 }, device.JtagRead(1));
            Assert.Equal(0x00400000u, platform.HIFreadUint(Control));
            device.Close();
            Assert.Equal(0u, platform.HIFreadUint(Control));
            Assert.True(platform.StickyMode);
        }

        [Fact]
        public void OpenInterfaceFpga_checks_the_host_interface_memory_type_and_chain()
        {
            SimulatedPlatform platform = new SimulatedPlatform(Tdi, Tdo, Control, Status);

            // A null host interface is reported as a NullReferenceException with its own message.
            Exception e = Assert.Throws<NullReferenceException>(() => JtagInterfaceFactory.OpenInterfaceFpga(null, Base, Tdi, Tms, Tdo, Control, Status, 0, MEMORY_TYPE.EXTENDED_MEMORY));
            Assert.Equal("Host Interface cannot be null!", e.Message);
            e = Assert.Throws<Exception>(() => JtagInterfaceFactory.OpenInterfaceFpga(platform, Base, Tdi, Tms, Tdo, Control, Status, 0, (MEMORY_TYPE)7));
            Assert.Equal("Unsupported memory type!", e.Message);
            // Chains 0 and 2 are accepted in the tests above, while chain 4 is rejected when
            // opening.
            e = Assert.Throws<Exception>(() => JtagInterfaceFactory.OpenInterfaceFpga(platform, Base, Tdi, Tms, Tdo, Control, Status, 4, MEMORY_TYPE.EXTENDED_MEMORY));
            Assert.Equal("ERROR: Wrong JTAG chain was selected!", e.Message);
        }

        [Fact]
        public void JtagWrite_fails_when_the_Jdrive_never_gets_ready()
        {
            // BusyReads of int.MaxValue keeps status bit 0 set, so this test finishes only because
            // the library stops polling and throws.
            SimulatedPlatform platform = new SimulatedPlatform(Base + Tdi, Base + Tdo, Base + Control, Base + Status) { BusyReads = int.MaxValue };
            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFpga(platform, Base, Tdi, Tms, Tdo, Control, Status, 0, MEMORY_TYPE.EXTENDED_MEMORY);

            Exception e = Assert.Throws<Exception>(() => device.JtagWrite(new byte[1], new byte[1], 0, 0, 1, 1));
            Assert.StartsWith("The device didn't complete write transaction!", e.Message);
        }
    }
}
