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
            device.JtagWrite(new byte[] { 0, 0x12, 0x34, 0x56 }, new byte[] { 0, 0x01, 0x03 }, 1, 1, 3, 2);

            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, device.JtagRead(3));
            Assert.Equal(new byte[] { 0x01, 0x03 }, platform.HTreadBuffer(Base + Tms, 2));
            Assert.Equal(0x00100000u, platform.HTreadUint(Base + Control));

            device.Close();
            Assert.Equal(0u, platform.HTreadUint(Base + Control));
            Assert.False(platform.StickyMode);
        }
    }
}
