/*
 * These tests check the FTDI JTAG path against a simulated list of attached channels. Each test
 * attaches channels to the shared SimulatedFtdi.Channels list, then opens a device through
 * JtagInterfaceFactory or FtdiDevice. It then checks which channel's handle the device holds, what
 * the device reports and what shifts do to the simulated chip. Opening without a number picks a
 * channel by serial; opening with a number picks a channel by its position in attach order.
 */
using System;
using Intel.GALDETRO.Services.Jtag;
using Intel.GALDETRO.Wrappers.FtdiWrapper;
using Xunit;

// The simulated devices are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jtag.Tests
{
    public class FtdiTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this clears the static channel list before
        /// every test and each one starts with nothing attached.
        /// </summary>
        public FtdiTests()
        {
            SimulatedFtdi.Channels.Clear();
        }

        /// <summary>
        /// The location id is 0x100 plus the count before adding, so the first channel gets 0x100
        /// and the second 0x101. The returned channel lets a test read the Handle that opening sets
        /// on it.
        /// </summary>
        private static SimulatedFtdiChannel Attach(string serialNumber, string channel, FTDI_DEVICE_TYPE type = FTDI_DEVICE_TYPE.TYPE_FT2232H)
        {
            SimulatedFtdiChannel attached = new SimulatedFtdiChannel
            {
                SerialNumber = serialNumber,
                DeviceName = "Dual RS232-HS",
                LocationId = (uint)(0x100 + SimulatedFtdi.Channels.Count),
                Channel = channel,
                Type = type
            };
            SimulatedFtdi.Channels.Add(attached);
            return attached;
        }

        /// <summary>
        /// The cast fails if the device reports details of any other type, so it is only used on
        /// FTDI devices.
        /// </summary>
        private static IntPtr HandleOf(IJtagInterface device)
        {
            return ((FtdiDeviceInfo)device.GetDeviceDetails()).FtHandle;
        }

        [Fact]
        public void OpenInterfaceFtdi_opens_the_first_channel_whose_serial_starts_with_mc()
        {
            // "FT0001A" does not start with "mc", so it is skipped; "mc0002A" is the first match
            // and "mc0002B" is never reached.
            Attach("FT0001A", "A");
            SimulatedFtdiChannel card = Attach("mc0002A", "A");
            Attach("mc0002B", "B");

            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFtdi();

            Assert.Equal(JtagInterfaceType.USB_TO_JTAG_FTDI, device.GetInterfaceType());
            // A non-zero handle on the channel shows that it was actually opened.
            Assert.NotEqual(IntPtr.Zero, card.Handle);
            Assert.Equal(card.Handle, HandleOf(device));
        }

        [Fact]
        public void OpenInterfaceFtdi_by_number_opens_that_hi_speed_channel_and_sets_it_up()
        {
            // Numbers follow attach order: 0 is FT4A, 1 is FT4B and 2 is FT2A, which is on a
            // different chip type.
            Attach("FT4A", "A", FTDI_DEVICE_TYPE.TYPE_FT4232H);
            SimulatedFtdiChannel channelB = Attach("FT4B", "B", FTDI_DEVICE_TYPE.TYPE_FT4232H);
            SimulatedFtdiChannel secondA = Attach("FT2A", "A");

            FtdiDeviceInfo info = (FtdiDeviceInfo)JtagInterfaceFactory.OpenInterfaceFtdi(1).GetDeviceDetails();

            Assert.Equal(FTDI_DEVICE_TYPE.TYPE_FT4232H, info.DeviceType);
            Assert.Equal(channelB.Handle, info.FtHandle);
            // Opening also sets up the channel, and this is the latency timer value it leaves.
            Assert.Equal(16, channelB.LatencyTimer);
            IntPtr handle = HandleOf(JtagInterfaceFactory.OpenInterfaceFtdi(2));
            Assert.Equal(secondA.Handle, handle);
        }

        [Fact]
        public void Shifts_go_to_the_chosen_register_and_Close_then_Open_opens_it_again()
        {
            SimulatedFtdiChannel channel = Attach("mc0001A", "A");
            Attach("mc0001B", "B");
            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFtdi(0);
            uint returned = 0;

            // The flag picks the register: true writes 4 bits to the instruction register, false
            // writes 16 bits to the data register. Each register keeps its own contents, so the
            // two do not overwrite each other.
            device.JtagWrite(true, new byte[] { 0x05 }, 4, 0);
            device.JtagWrite(false, new byte[] { 0xA5, 0x3C }, 16, 0);
            Assert.Equal(new byte[] { 0xA5, 0x3C }, device.JtagRead(false, 16, ref returned, 0));
            // 16 bits come back as 2 bytes.
            Assert.Equal(2u, returned);
            Assert.Equal(new byte[] { 0x05 }, device.JtagRead(true, 4, ref returned, 0));
            // WriteRead returns the old contents, 0xA5 0x3C, and leaves the new bytes in the
            // register for the next read.
            Assert.Equal(new byte[] { 0xA5, 0x3C }, device.JtagWriteRead(false, new byte[] { 0x11, 0x22 }, 16, ref returned, 0));
            Assert.Equal(new byte[] { 0x11, 0x22 }, device.JtagRead(false, 16, ref returned, 0));
            device.JtagRunTest(100);
            Assert.Equal(100, channel.Chip.ClockPulses);

            // Closing zeroes the channel's handle. Open then gets a new handle on the same
            // channel, and the register contents survive because the chip holds them.
            JtagInterfaceFactory.CloseInterface(device);
            Assert.Equal(IntPtr.Zero, channel.Handle);
            device.Open();
            Assert.NotEqual(IntPtr.Zero, channel.Handle);
            Assert.Equal(channel.Handle, HandleOf(device));
            Assert.Equal(new byte[] { 0x11, 0x22 }, device.JtagRead(false, 16, ref returned, 0));
        }

        [Fact]
        public void TdoShift_left_or_right_shifts_every_later_read()
        {
            Attach("mc0001A", "A");
            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFtdi(0);
            uint returned = 0;
            // Bytes are least significant first, so this is the 16-bit value 0x800F.
            device.JtagWrite(false, new byte[] { 0x0F, 0x80 }, 16, 0);

            // Shifting left by 4 gives 0x800F0, and keeping 16 bits leaves 0x00F0, which reads
            // back as 0xF0 0x00.
            device.TdoShift(TDO_SHIFT_MODE.LEFT, 4);

            Assert.Equal(new byte[] { 0xF0, 0x00 }, device.JtagRead(false, 16, ref returned, 0));
            // The shift mode stays set and applies to WriteRead as well as Read.
            Assert.Equal(new byte[] { 0xF0, 0x00 }, device.JtagWriteRead(false, new byte[] { 0x00, 0x00 }, 16, ref returned, 0));
            device.GetShiftDetails(out TDO_SHIFT_MODE mode, out uint bits);
            Assert.Equal(TDO_SHIFT_MODE.LEFT, mode);
            Assert.Equal(4u, bits);

            device.JtagWrite(false, new byte[] { 0xF0, 0x01 }, 16, 0);
            // RIGHT replaces LEFT: 0xF0 0x01 is 0x01F0, which shifted right by 4 gives 0x001F,
            // read back as 0x1F 0x00.
            device.TdoShift(TDO_SHIFT_MODE.RIGHT, 4);
            Assert.Equal(new byte[] { 0x1F, 0x00 }, device.JtagRead(false, 16, ref returned, 0));
        }

        [Fact]
        public void Open_by_serial_reports_no_devices_and_no_card_and_ignores_case()
        {
            // With no channels attached, the error names the missing devices. With devices present
            // but no matching serial, the error names the card instead.
            Assert.Equal("Cannot find connected FTDI devices", Assert.Throws<Exception>(() => JtagInterfaceFactory.OpenInterfaceFtdi()).Message);

            Attach("FT0001A", "A");
            Assert.Equal("Canot find connected MCU card!", Assert.Throws<Exception>(() => JtagInterfaceFactory.OpenInterfaceFtdi()).Message);

            // The uppercase "MC" still matches, and a channel B card is accepted.
            SimulatedFtdiChannel card = Attach("MC0002B", "B");
            IntPtr handle = HandleOf(JtagInterfaceFactory.OpenInterfaceFtdi());
            Assert.Equal(card.Handle, handle);
        }

        [Fact]
        public void Open_by_number_reports_a_number_past_the_hi_speed_channels_and_details_before_Open()
        {
            // Details are not available until Open has run.
            Assert.Throws<Exception>(() => new FtdiDevice(0).GetDeviceDetails());

            Attach("FT0001A", "A");
            Attach("FT0001B", "B");
            // With two channels the valid numbers are 0 and 1, and the message quotes the count.
            Exception e = Assert.Throws<Exception>(() => JtagInterfaceFactory.OpenInterfaceFtdi(2));
            Assert.Equal("Incorrect device number it should be < 2 ", e.Message);
        }

        [Fact]
        public void Low_speed_FT2232C_channels_are_opened_by_number()
        {
            // Low-speed FT2232C channels are numbered and opened the same way.
            Attach("FTC1A", "A", FTDI_DEVICE_TYPE.TYPE_FT2232C);
            SimulatedFtdiChannel channelB = Attach("FTC1B", "B", FTDI_DEVICE_TYPE.TYPE_FT2232C);

            FtdiDeviceInfo info = (FtdiDeviceInfo)JtagInterfaceFactory.OpenInterfaceFtdi(1).GetDeviceDetails();

            Assert.Equal(FTDI_DEVICE_TYPE.TYPE_FT2232C, info.DeviceType);
            Assert.Equal(channelB.Handle, info.FtHandle);
        }

        [Fact]
        public void Channel_B_constructor_opens_channel_B()
        {
            Attach("FT0001A", "A");
            SimulatedFtdiChannel channelB = Attach("FT0001B", "B");
            // The channel given to the constructor takes effect when Open runs.
            FtdiDevice device = new FtdiDevice(FTDI_CHANNEL.CHANNEL_B);

            device.Open();

            Assert.Equal(channelB.Handle, HandleOf(device));
            Assert.Equal(FTDI_DEVICE_TYPE.TYPE_FT2232H, ((FtdiDeviceInfo)device.GetDeviceDetails()).DeviceType);
        }

        [Fact]
        public void A_write_of_more_than_64K_bytes_reaches_the_chip_whole()
        {
            Attach("mc0001A", "A");
            IJtagInterface device = JtagInterfaceFactory.OpenInterfaceFtdi(0);
            // 65537 bytes cross the 64K mark. The bit count 65536*8+4 covers 65536 full bytes plus
            // 4 bits of the last byte, so its upper nibble is cleared here and the byte-for-byte
            // comparison can match.
            byte[] data = new byte[65537];
            new Random(7).NextBytes(data);
            data[65536] &= 0x0F;
            uint returned = 0;

            device.JtagWrite(false, data, 65536 * 8 + 4, 0);

            Assert.Equal(data, device.JtagRead(false, 65536 * 8 + 4, ref returned, 0));
        }
    }
}
