// Stand-in for the FTDI JTAG driver wrapper and the FT2232/FT4232 chips behind it (a device). The
// attached channels are those in SimulatedFtdi.Channels, which the caller fills (none by default);
// each has a JtagChip on its chain. Calls return 0 on success and a non-zero status on failure.
using System;
using System.Collections.Generic;
using System.Text;
using FTD2XX_NET;
using Stubs;

namespace Intel.GALDETRO.Wrappers.FtdiWrapper
{
    public enum FTDI_DEVICE_TYPE
    {
        TYPE_FT2232C,
        TYPE_FT2232H,
        TYPE_FT4232H
    }

    public enum FTDI_CHANNEL
    {
        CHANNEL_A,
        CHANNEL_B
    }

    public class FtdiDeviceInfo
    {
        public IntPtr FtHandle { get; set; }
        public FTDI_DEVICE_TYPE DeviceType { get; set; }
    }

    public struct FTC_INPUT_OUTPUT_PINS { }

    public struct FTH_INPUT_OUTPUT_PINS
    {
        public bool bPin3InputOutputState;
        public bool bPin3LowHighState;
    }

    public struct FTC_LOW_HIGH_PINS { }

    public struct FTH_LOW_HIGH_PINS { }

    /// <summary>
    /// One attached FTDI channel. FT2232C channels are the low-speed devices, the others hi-speed.
    /// </summary>
    public class SimulatedFtdiChannel
    {
        public string SerialNumber { get; set; }
        public string DeviceName { get; set; }
        public uint LocationId { get; set; }
        public string Channel { get; set; }
        public FTDI_DEVICE_TYPE Type { get; set; }
        public JtagChip Chip { get; } = new JtagChip();
        /// <summary>IntPtr.Zero while the channel is not open.</summary>
        public IntPtr Handle { get; internal set; }
        public byte LatencyTimer { get; internal set; }
        public bool DivideByFive { get; internal set; }
    }

    public static class SimulatedFtdi
    {
        public static List<SimulatedFtdiChannel> Channels { get; } = new List<SimulatedFtdiChannel>();
    }

    public static class JtagWrapper
    {
        private const uint FTC_SUCCESS = 0;
        private const uint FTC_INVALID_HANDLE = 1;
        private const uint FTC_DEVICE_NOT_FOUND = 2;
        private const uint FTC_INVALID_PARAMETER = 3;

        // Handles are never reused, so a closed one stays invalid.
        private static long lastHandle = 0;

        private static List<SimulatedFtdiChannel> LowSpeed()
        {
            return SimulatedFtdi.Channels.FindAll(c => c.Type == FTDI_DEVICE_TYPE.TYPE_FT2232C);
        }

        private static List<SimulatedFtdiChannel> HiSpeed()
        {
            return SimulatedFtdi.Channels.FindAll(c => c.Type != FTDI_DEVICE_TYPE.TYPE_FT2232C);
        }

        private static SimulatedFtdiChannel Opened(IntPtr ftHandle)
        {
            return ftHandle == IntPtr.Zero ? null : SimulatedFtdi.Channels.Find(c => c.Handle == ftHandle);
        }

        // Puts the text as NUL-terminated ASCII in the caller's buffer.
        private static bool PutString(string text, byte[] buffer, uint bufferSize)
        {
            if (text.Length >= bufferSize)
                return false;
            Encoding.ASCII.GetBytes(text, 0, text.Length, buffer, 0);
            buffer[text.Length] = 0;
            return true;
        }

        private static uint Open(SimulatedFtdiChannel channel, ref IntPtr ftHandle)
        {
            if (channel == null)
                return FTC_DEVICE_NOT_FOUND;
            channel.Handle = new IntPtr(++lastHandle);
            ftHandle = channel.Handle;
            return FTC_SUCCESS;
        }

        public static uint JTAG_GetNumDevices(ref uint numDevices)
        {
            numDevices = (uint)LowSpeed().Count;
            return FTC_SUCCESS;
        }

        public static uint JTAG_GetDeviceNameLocID(uint deviceIndex, byte[] deviceName, uint bufferSize, ref uint locationID)
        {
            List<SimulatedFtdiChannel> devices = LowSpeed();
            if (deviceIndex >= devices.Count)
                return FTC_DEVICE_NOT_FOUND;
            if (!PutString(devices[(int)deviceIndex].DeviceName, deviceName, bufferSize))
                return FTC_INVALID_PARAMETER;
            locationID = devices[(int)deviceIndex].LocationId;
            return FTC_SUCCESS;
        }

        public static uint JTAG_OpenEx(string deviceName, uint locationID, ref IntPtr ftHandle)
        {
            return Open(LowSpeed().Find(c => c.DeviceName == deviceName && c.LocationId == locationID), ref ftHandle);
        }

        public static uint JTAG_GetNumHiSpeedDevices(ref uint numHiSpeedDevices)
        {
            numHiSpeedDevices = (uint)HiSpeed().Count;
            return FTC_SUCCESS;
        }

        public static uint JTAG_GetHiSpeedDeviceNameLocIDChannel(uint deviceIndex, byte[] deviceName, uint nameBufferSize, ref uint locationID,
                                                                  byte[] channel, uint channelBufferSize, ref uint hiSpeedDeviceType)
        {
            List<SimulatedFtdiChannel> devices = HiSpeed();
            if (deviceIndex >= devices.Count)
                return FTC_DEVICE_NOT_FOUND;
            SimulatedFtdiChannel device = devices[(int)deviceIndex];
            if (!PutString(device.DeviceName, deviceName, nameBufferSize) || !PutString(device.Channel, channel, channelBufferSize))
                return FTC_INVALID_PARAMETER;
            locationID = device.LocationId;
            hiSpeedDeviceType = (uint)(device.Type == FTDI_DEVICE_TYPE.TYPE_FT4232H ? FT_DEVICE.FT_DEVICE_4232H : FT_DEVICE.FT_DEVICE_2232H);
            return FTC_SUCCESS;
        }

        public static uint JTAG_OpenHiSpeedDevice(string deviceName, uint locationID, string channel, ref IntPtr ftHandle)
        {
            return Open(HiSpeed().Find(c => c.DeviceName == deviceName && c.LocationId == locationID && c.Channel == channel), ref ftHandle);
        }

        public static uint JTAG_InitDevice(IntPtr ftHandle, uint clockDivisor)
        {
            // This stub only checks the handle and ignores clockDivisor, whereas the FTDI driver's
            // JTAG_InitDevice sets up the device for JTAG with that TCK divisor.
            return Opened(ftHandle) == null ? FTC_INVALID_HANDLE : FTC_SUCCESS;
        }

        public static uint JTAG_Close(IntPtr ftHandle)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            channel.Handle = IntPtr.Zero;
            return FTC_SUCCESS;
        }

        public static uint JTAG_GetDeviceLatencyTimer(IntPtr ftHandle, ref byte timerValue)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            timerValue = channel.LatencyTimer;
            return FTC_SUCCESS;
        }

        public static uint JTAG_SetDeviceLatencyTimer(IntPtr ftHandle, byte timerValue)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            channel.LatencyTimer = timerValue;
            return FTC_SUCCESS;
        }

        public static uint JTAG_TurnOnDivideByFiveClockingHiSpeedDevice(IntPtr ftHandle)
        {
            return SetDivideByFive(ftHandle, true);
        }

        public static uint JTAG_TurnOffDivideByFiveClockingHiSpeedDevice(IntPtr ftHandle)
        {
            return SetDivideByFive(ftHandle, false);
        }

        private static uint SetDivideByFive(IntPtr ftHandle, bool on)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            channel.DivideByFive = on;
            return FTC_SUCCESS;
        }

        // TCK = 60 MHz (12 MHz with divide-by-five on) / ((1 + divisor) x 2)
        private static uint ClockFrequency(bool divideByFive, uint clockDivisor)
        {
            return (divideByFive ? 12000000u : 60000000u) / ((1 + clockDivisor) * 2);
        }

        public static uint JTAG_GetHiSpeedDeviceClock(uint clockDivisor, ref uint clockFrequencyHz)
        {
            clockFrequencyHz = ClockFrequency(false, clockDivisor);
            return FTC_SUCCESS;
        }

        public static uint JTAG_SetClock(IntPtr ftHandle, uint clockDivisor, ref uint clockFrequencyHz)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            // This stub only computes the frequency and stores no divisor, so later shifts are
            // unaffected, unlike the FTDI driver, which reprograms the TCK clock.
            clockFrequencyHz = ClockFrequency(channel.DivideByFive, clockDivisor);
            return FTC_SUCCESS;
        }

        public static uint JTAG_Write(IntPtr ftHandle, bool bInstructionTestData, uint numBitsToWrite, byte[] writeDataBuffer,
                                      uint numBytesToWrite, uint tapControllerState)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            // tapControllerState is ignored because the chip has no TAP state, whereas the FTDI
            // driver leaves the TAP controller in that state after the shift.
            channel.Chip.Shift(bInstructionTestData, writeDataBuffer, (int)numBitsToWrite);
            return FTC_SUCCESS;
        }

        public static uint JTAG_Read(IntPtr ftHandle, bool bInstructionTestData, uint numBitsToRead, byte[] readDataBuffer,
                                     ref uint numBytesReturned, uint tapControllerState)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            byte[] bits = channel.Chip.Read(bInstructionTestData, (int)numBitsToRead);
            bits.CopyTo(readDataBuffer, 0);
            numBytesReturned = (uint)bits.Length;
            return FTC_SUCCESS;
        }

        public static uint JTAG_WriteRead(IntPtr ftHandle, bool bInstructionTestData, uint numBitsToWriteRead, byte[] writeDataBuffer,
                                          uint numBytesToWrite, byte[] readDataBuffer, ref uint numBytesReturned, uint tapControllerState)
        {
            uint status = JTAG_Read(ftHandle, bInstructionTestData, numBitsToWriteRead, readDataBuffer, ref numBytesReturned, tapControllerState);
            if (status != FTC_SUCCESS)
                return status;
            return JTAG_Write(ftHandle, bInstructionTestData, numBitsToWriteRead, writeDataBuffer, numBytesToWrite, tapControllerState);
        }

        public static uint JTAG_GenerateClockPulses(IntPtr ftHandle, uint numClockPulses)
        {
            SimulatedFtdiChannel channel = Opened(ftHandle);
            if (channel == null)
                return FTC_INVALID_HANDLE;
            channel.Chip.RunTest(numClockPulses);
            return FTC_SUCCESS;
        }

        // Called only by a private method of FtdiDevice that nothing calls.
        public static uint JTAG_GetHiSpeedDeviceGPIOs(IntPtr ftHandle, bool bControlLowInputOutputPins, out FTC_LOW_HIGH_PINS lowPinsInputData,
                                                      bool bControlHighInputOutputPins, out FTH_LOW_HIGH_PINS highPinsInputData)
        {
            // These pins are neither read nor driven: the input data comes back as empty structs
            // and the settings in the setter below are dropped, unlike the FTDI driver, which
            // accesses the device's GPIO pins.
            lowPinsInputData = new FTC_LOW_HIGH_PINS();
            highPinsInputData = new FTH_LOW_HIGH_PINS();
            return FTC_SUCCESS;
        }

        // Called only by a private method of FtdiDevice that nothing calls.
        public static uint JTAG_SetHiSpeedDeviceGPIOs(IntPtr ftHandle, bool bControlLowInputOutputPins, ref FTC_INPUT_OUTPUT_PINS lowInputOutputPinsData,
                                                      bool bControlHighInputOutputPins, ref FTH_INPUT_OUTPUT_PINS highInputOutputPinsData)
        {
            return FTC_SUCCESS;
        }
    }
}
