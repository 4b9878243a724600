/*
 * Opens each kind of JTAG interface that the factory offers against simulated devices and prints
 * what comes back. It covers FTDI channels opened by default and by index (with shifts, run-test
 * and TDO shift), the TTK3 probe, an FPGA Jdrive behind a SimulatedPlatform, and DalDevice.
 * SimulatedFtdi.Channels must be filled before any FTDI open, and the opened channel is found
 * again by matching its Handle to the FtHandle from GetDeviceDetails. Each interface is closed
 * through JtagInterfaceFactory before the next one opens, and a bad index ends the run with the
 * library's error message.
 */
using System;

using Intel.GALDETRO.Services.HostInterface;
using Intel.GALDETRO.Wrappers.FtdiWrapper;

namespace Intel.GALDETRO.Services.Jtag.Example
{
    /// <summary>
    /// Runs each job of the library once on the simulated devices of stubs/ and prints what came
    /// back.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            // The host's part: the attached FTDI channels, an FT2232H card listed after another device
            SimulatedFtdi.Channels.Add(new SimulatedFtdiChannel { SerialNumber = "FT4Q01A", DeviceName = "Quad RS232-HS", LocationId = 0x11, Channel = "A", Type = FTDI_DEVICE_TYPE.TYPE_FT4232H });
            // All three channels are hi-speed types, so the stub counts none as low-speed and
            // three as hi-speed; the FT2232H's two channels share DeviceName and LocationId and
            // differ only by Channel.
            SimulatedFtdi.Channels.Add(new SimulatedFtdiChannel { SerialNumber = "MC0815A", DeviceName = "Dual RS232-HS", LocationId = 0x21, Channel = "A", Type = FTDI_DEVICE_TYPE.TYPE_FT2232H });
            SimulatedFtdi.Channels.Add(new SimulatedFtdiChannel { SerialNumber = "MC0815B", DeviceName = "Dual RS232-HS", LocationId = 0x21, Channel = "B", Type = FTDI_DEVICE_TYPE.TYPE_FT2232H });
            uint returned = 0;

            Console.WriteLine("1. OpenInterfaceFtdi()");
            IJtagInterface ftdi = JtagInterfaceFactory.OpenInterfaceFtdi();
            // The stub sets Handle when it opens a channel and clears it on close, so this match
            // finds the channel that is open now.
            SimulatedFtdiChannel found = SimulatedFtdi.Channels.Find(c => c.Handle == ((FtdiDeviceInfo)ftdi.GetDeviceDetails()).FtHandle);
            Console.WriteLine("   found {0} channel {1}, interface type {2}", found.SerialNumber, found.Channel, ftdi.GetInterfaceType());
            JtagInterfaceFactory.CloseInterface(ftdi);

            Console.WriteLine("2. OpenInterfaceFtdi(1)");
            ftdi = JtagInterfaceFactory.OpenInterfaceFtdi(1);
            FtdiDeviceInfo info = (FtdiDeviceInfo)ftdi.GetDeviceDetails();
            found = SimulatedFtdi.Channels.Find(c => c.Handle == info.FtHandle);
            Console.WriteLine("   GetDeviceDetails(): handle {0}, {1}", info.FtHandle, info.DeviceType);

            Console.WriteLine("3. Shifting through the FTDI adapter");
            ftdi.JtagWrite(true, new byte[] { 0x09 }, 6, 0);
            // The simulated chip returns the last bits shifted into the chosen register, so 09
            // reads back as 09, and DE-AD-BE-EF below reads back as DE-AD-BE-EF.
            Console.WriteLine("   instruction 09 (6 bits) written, read back: {0}", BitConverter.ToString(ftdi.JtagRead(true, 6, ref returned, 0)));
            ftdi.JtagWrite(false, new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, 32, 0);
            Console.WriteLine("   data DE-AD-BE-EF written, read back: {0}", BitConverter.ToString(ftdi.JtagRead(false, 32, ref returned, 0)));
            // The stub reads before it shifts, so this returns the earlier DE-AD-BE-EF and leaves
            // 12-34-56-78 as the newest data.
            Console.WriteLine("   write-read of 12-34-56-78 returned: {0}", BitConverter.ToString(ftdi.JtagWriteRead(false, new byte[] { 0x12, 0x34, 0x56, 0x78 }, 32, ref returned, 0)));
            ftdi.JtagRunTest(1000);
            Console.WriteLine("   JtagRunTest(1000): the chip counted {0} clock pulses", found.Chip.ClockPulses);

            Console.WriteLine("4. TdoShift(LEFT, 4)");
            ftdi.TdoShift(TDO_SHIFT_MODE.LEFT, 4);
            Console.WriteLine("   data read: {0}", BitConverter.ToString(ftdi.JtagRead(false, 32, ref returned, 0)));
            ftdi.GetShiftDetails(out TDO_SHIFT_MODE mode, out uint bits);
            Console.WriteLine("   GetShiftDetails: {0}, {1} bits", mode, bits);
            JtagInterfaceFactory.CloseInterface(ftdi);

            Console.WriteLine("5. OpenInterfaceTtk3()");
            IJtagInterface ttk3 = JtagInterfaceFactory.OpenInterfaceTtk3();
            ttk3.JtagWrite(false, new byte[] { 0xA5, 0x0F }, 16, 0);
            Console.WriteLine("   A5-0F written, read back: {0}", BitConverter.ToString(ttk3.JtagRead(false, 16, ref returned, 0)));
            // The TTK3 stub also reads before shifting, so this returns A5-0F.
            Console.WriteLine("   write-read of C3-3C returned: {0}", BitConverter.ToString(ttk3.JtagWriteRead(false, new byte[] { 0xC3, 0x3C }, 16, ref returned, 0)));
            ttk3.JtagRunTest(50);
            // GetJtagInterface returns this one probe for any name, so its chip is the one just
            // shifted and clocked.
            Console.WriteLine("   JtagRunTest(50): the probe's chip counted {0} clock pulses", TTK3_CsApi.JtagInterfaceControl.AttachedProbe.Chip.ClockPulses);
            JtagInterfaceFactory.CloseInterface(ttk3);

            Console.WriteLine("6. OpenInterfaceFpga(...) on chain 0, extended memory");
            ulong baseAddress = 0xFED00000;
            // The register addresses here are the base plus each offset, which is where extended
            // memory puts them, as FpgaTests shows.
            SimulatedPlatform platform = new SimulatedPlatform(baseAddress + 0x1000, baseAddress + 0x3000, baseAddress + 0x10, baseAddress + 0x14);
            IJtagInterface fpga = JtagInterfaceFactory.OpenInterfaceFpga(platform, baseAddress, 0x1000, 0x2000, 0x3000, 0x10, 0x14, 0, MEMORY_TYPE.EXTENDED_MEMORY);
            fpga.JtagWrite(new byte[] { 0x3B, 0x7F, 0x01 }, new byte[] { 0x01, 0x00, 0x80 }, 0, 0, 3, 3);
            // When the transfer completes, the platform copies the transferred TDI bits to TDO, so
            // the read-back follows the TDI bytes written.
            Console.WriteLine("   TDI 3B-7F-01 and TMS 01-00-80 written, TDO read back: {0}", BitConverter.ToString(fpga.JtagRead(3)));
            JtagInterfaceFactory.CloseInterface(fpga);
            // On extended memory, Close leaves the control word at 0 and sticky mode off.
            Console.WriteLine("   closed: control {0:X8}, sticky mode {1}", platform.HTreadUint(baseAddress + 0x10), platform.StickyMode);

            Console.WriteLine("7. DalDevice");
            DalDevice dal = new DalDevice();
            dal.Open();
            JtagInterfaceFactory.CloseInterface(dal);
            Console.WriteLine("   opened and closed");

            Console.WriteLine("A mistake the library checks: OpenInterfaceFtdi(7)");
            try
            {
                // Only three channels exist, so index 7 names none, and the exception's message is
                // printed.
                JtagInterfaceFactory.OpenInterfaceFtdi(7);
            }
            catch (Exception e)
            {
                Console.WriteLine("   {0}", e.Message);
            }
        }
    }
}
