/*
 * Drives JTAG through an FTDI USB chip by calling the native JtagWrapper functions, and uses the
 * FTD2XX_NET library only to pick a device when none was chosen. Open resolves devNumber, tries
 * the low-speed device list first and otherwise the high-speed list, and stores the native handle
 * in ftHandle for every transfer method; Close releases it. While ftHandle is zero, the
 * implemented write, read and run-test methods send nothing and return without error. Read results
 * pass through ShiftTdo, which moves bits by the amount last set with TdoShift.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

using Intel.GALDETRO.Wrappers.FtdiWrapper;
using FTD2XX_NET;

namespace Intel.GALDETRO.Services.Jtag
{
    #region USB To Jtag Interface

    public class FtdiDevice : IJtagInterface
    {
        #region Private Members
        /// <summary>
        /// A value of -1 makes Open search the FTDI list for a serial number starting with "mc".
        /// The index it finds is kept, so a later Open on the same object skips the search.
        /// </summary>
        int devNumber = -1;
        string ftdiChannel = string.Empty;
        FtdiDeviceInfo ftdiInfo = null;

        /// <summary>
        /// Used for shift right\left
        /// </summary>
        private TDO_SHIFT_MODE shiftMode;
        /// <summary>
        /// Set only through TdoShift. Zero or a negative value means ShiftTdo leaves the buffer
        /// unchanged.
        /// </summary>
        private int numBitsToshift;
        #endregion

        // Size of the buffers that receive device names from the driver.
        private const uint MAX_NUM_ERROR_MESSAGE_CHARS = 100;

        /// <summary>
        /// Holds the status of the most recent native call made in Open or
        /// RemoteProgrammingControl.
        /// </summary>
        uint ftStatus = 0;

        // Handle of the opened device.
        IntPtr ftHandle = IntPtr.Zero;

        uint numHiSpeedDevices = 0;
        uint dwNumLoSpeedDevices = 0;

        uint locationID = 0;
        /// <summary>
        /// Starts at uint.MaxValue so the first increment in Open's search loop wraps it to 0 under
        /// unchecked arithmetic; Open resets it the same way before each search.
        /// </summary>
        uint hiSpeedDeviceIndex = uint.MaxValue;
        uint hiSpeedDeviceType = 0;
        string hiSpeedDeviceName = null;
        string loSpeedDeviceName = null;

        string hiSpeedChannel = null;

        byte timerValue = 0;
        uint dwClockFrequencyHz = 0;

        /// <summary>
        /// The native calls fill these buffers with NUL-terminated ASCII, and Open cuts each string
        /// at its first NUL.
        /// </summary>
        byte[] byteHiSpeedDeviceName = new byte[MAX_NUM_ERROR_MESSAGE_CHARS];
        byte[] byteLoSpeedDeviceName = new byte[MAX_NUM_ERROR_MESSAGE_CHARS];
        byte[] byteHiSpeedDeviceChannel = new byte[5];
        byte[] byteErrorMessage = new byte[MAX_NUM_ERROR_MESSAGE_CHARS];

        byte[] writeControlBuffer = new byte[256];

        /// <summary>
        /// These GPIO structures are used only by RemoteProgrammingControl, and the pin 3 settings
        /// written into the high-pin output structure stay on the object between calls.
        /// </summary>
        FTC_INPUT_OUTPUT_PINS LowInputOutputPinsData = new FTC_INPUT_OUTPUT_PINS();
        FTH_INPUT_OUTPUT_PINS HighInputOutputPinsData = new FTH_INPUT_OUTPUT_PINS();
        FTC_LOW_HIGH_PINS LowPinsInputData = new FTC_LOW_HIGH_PINS();
        FTH_LOW_HIGH_PINS HighPinsInputData = new FTH_LOW_HIGH_PINS();

        /// <summary>
        /// With devNumber still -1, Open picks the first device whose serial number starts with
        /// "mc".
        /// </summary>
        public FtdiDevice() { ftHandle = IntPtr.Zero; }

        /// <summary>
        /// Create FTDI device object with embedded information
        /// </summary>
        /// <param name="channel">FTDI available channels {A or B}</param>
        public FtdiDevice(FTDI_CHANNEL channel) : this()
        {
            // Channel A maps to device 0 and B to device 1. Any other value leaves devNumber at
            // -1, so Open searches by serial number instead.
            switch (channel)
            {
                case FTDI_CHANNEL.CHANNEL_A:
                    devNumber = 0;
                    ftdiChannel = "A";
                    break;
                case FTDI_CHANNEL.CHANNEL_B:
                    devNumber = 1;
                    ftdiChannel = "B";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Create FTDI device object with embedded information
        /// </summary>
        /// <param name="deviceNumber">FTDI device number connected to the HOST</param>
        public FtdiDevice(int deviceNumber) : this()
        {
            devNumber = deviceNumber;
            // The number itself is the index Open uses, and its parity sets the letter: 2 gives A
            // and 3 gives B.
            if ((deviceNumber % 2) == 0)
            {
                ftdiChannel = "A";
            }
            else
            {
                ftdiChannel = "B";
            }
        }

        /// <summary>
        /// Hi-Speed Device must be 30Mhz or 60Mhz
        /// </summary>
        /// <param name="ftHandle"></param>
        /// <returns></returns>
        private uint TestHiSpeedDeviceClock(IntPtr ftHandle)
        {
            // Reads the clock with a first argument of 0, turns divide-by-five on, reads it again
            // and sets the clock with second argument 0. It then turns divide-by-five off and sets
            // the clock with second argument 1. Each stage runs only if the tested call before it
            // returned 0. The result is the status of the last call made, so an untested call that
            // fails in between is not reported.
            uint ftStatus = 0;
            uint clockFrequencyHz = 0;
            ftStatus = JtagWrapper.JTAG_GetHiSpeedDeviceClock(0, ref clockFrequencyHz);

            if (ftStatus == 0)
            {
                ftStatus = JtagWrapper.JTAG_TurnOnDivideByFiveClockingHiSpeedDevice(ftHandle);
                if (ftStatus == 0)
                {
                    ftStatus = JtagWrapper.JTAG_GetHiSpeedDeviceClock(0, ref clockFrequencyHz);
                    ftStatus = JtagWrapper.JTAG_SetClock(ftHandle, 0, ref clockFrequencyHz);
                    if (ftStatus == 0)
                    {
                        ftStatus = JtagWrapper.JTAG_TurnOffDivideByFiveClockingHiSpeedDevice(ftHandle);
                        ftStatus = JtagWrapper.JTAG_SetClock(ftHandle, 1, ref clockFrequencyHz);
                    }
                }
            }
            return ftStatus;
        }

        /// <summary>
        /// ftdiInfo is created at the start of Open, before any device is opened. After a failed
        /// Open this can therefore return an object whose handle and type were never filled in.
        /// </summary>
        public object GetDeviceDetails()
        {
            if (ftdiInfo != null)
            {
                return ftdiInfo;
            }
            else
            {
                throw new Exception("FtdiDeviceInfo object = NULL! run 'Open' function before 'GetDeviceDetails'");
            }
        }

        public void Open()
        {
            FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = null;
            uint ftdiNumDevs = 0;
            try
            {
                // exit if already opened
                if (ftHandle != IntPtr.Zero)
                    return;
                ftdiInfo = new FtdiDeviceInfo();

                // Open by channel or device number
                if (devNumber == -1)
                {
                    // The FTD2XX_NET list is used only to choose an index. The first entry whose
                    // lowercased serial number starts with "mc" wins, and its position becomes
                    // devNumber for the JtagWrapper calls below.
                    FTDI myFtdiDevice = new FTDI();
                    FTDI.FT_STATUS ftdiStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiNumDevs);
                    if (ftdiStatus != FTDI.FT_STATUS.FT_OK)
                        throw new Exception("Cannot get number of FTDI devices");
                    if (ftdiNumDevs == 0)
                        throw new Exception("Cannot find connected FTDI devices");

                    // Allocate storage for list based on numDevs
                    ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiNumDevs];
                    // Get the device information list
                    ftdiStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);
                    if (ftdiStatus == FTDI.FT_STATUS.FT_OK)
                    {
                        for (int i = 0; i < ftdiDeviceList.Length; i++)
                        {
                            if (ftdiDeviceList[i].SerialNumber.ToLower().StartsWith("mc"))
                            {
                                devNumber = i;
                                break;
                            }
                        }
                        if (devNumber == -1)
                            throw new Exception("Canot find connected MCU card!");
                    }
                    else
                    {
                        throw new Exception("Failed to read GetDeviceList() (error " + ftdiStatus.ToString() + ")");
                    }
                }

                // Get number of low-speed devices fisrt
                ftStatus = JtagWrapper.JTAG_GetNumDevices(ref dwNumLoSpeedDevices);
                // The low-speed path runs whenever the native count call succeeds with at least
                // one device; only otherwise is the high-speed list tried.
                if (ftStatus == 0 && dwNumLoSpeedDevices > 0)
                {
                    // Get low-speed device name, description and location ID
                    ftStatus = JtagWrapper.JTAG_GetDeviceNameLocID((uint)devNumber, byteLoSpeedDeviceName, MAX_NUM_ERROR_MESSAGE_CHARS, ref locationID);
                    if (ftStatus != 0)
                        throw new Exception(string.Format("Failed to call 'JTAG_GetDeviceNameLocID' function: status: {0}", ftStatus));

                    // Convert Byte[] to string
                    loSpeedDeviceName = Encoding.ASCII.GetString(byteLoSpeedDeviceName);
                    // If the buffer holds no NUL, IndexOf returns -1 and Substring throws
                    // ArgumentOutOfRangeException.
                    loSpeedDeviceName = loSpeedDeviceName.Substring(0, loSpeedDeviceName.IndexOf('\0'));

                    // Open low-speed device and fill in Handle for future usage
                    ftStatus = JtagWrapper.JTAG_OpenEx(loSpeedDeviceName, locationID, ref ftHandle);
                    if (ftStatus != 0)
                        throw new Exception(string.Format("Can not open low speed device function: 'JTAG_OpenEx': status: {0}", ftStatus));

                    // Init device and set interface to JTAG
                    if (JtagWrapper.JTAG_InitDevice(ftHandle, 2) != 0)
                    {
                        // Close releases the handle just opened and zeroes ftHandle before the
                        // error is thrown, so a new Open starts over instead of returning early.
                        Close();
                        throw new Exception("Can not Init FTDI device!");
                    }
                    // Only a device that initialised successfully gets its handle copied into
                    // ftdiInfo, and this path always reports the FT2232C type.
                    ftdiInfo.FtHandle = ftHandle;
                    ftdiInfo.DeviceType = FTDI_DEVICE_TYPE.TYPE_FT2232C;

                }
                else // Special Case of openning Hi Speed device
                {
                    // Get number of connected high-speed devices
                    ftStatus = JtagWrapper.JTAG_GetNumHiSpeedDevices(ref numHiSpeedDevices);

                    // devNumber must be below the high-speed count checked next; for example, with
                    // two devices only 0 and 1 pass.
                    if (numHiSpeedDevices == 0)
                    {
                        throw new Exception("Can not find connected FTDI device/s!");
                    }

                    // Check that the requested device is within boundries
                    if (devNumber >= numHiSpeedDevices)
                    {
                        throw new Exception(string.Format("Incorrect device number it should be < {0} ", numHiSpeedDevices));
                    }

                    // If the count call failed while still reporting devices, this block is
                    // skipped and the exception after it is thrown.
                    if (ftStatus == 0 && numHiSpeedDevices > 0)
                    {
                        // Loop to find the HiSpeed device and channel 
                        hiSpeedDeviceIndex = uint.MaxValue;
                        // Example with devNumber 1 and two devices: index 0 is read and differs
                        // from 1, so the loop repeats; index 1 is read, matches, and the loop ends
                        // with device 1's name, location and channel in the buffers.
                        do
                        {
                            // Find the proper index like openning device by channel
                            hiSpeedDeviceIndex++;
                            ftStatus = JtagWrapper.JTAG_GetHiSpeedDeviceNameLocIDChannel(
                                                                hiSpeedDeviceIndex,
                                                                byteHiSpeedDeviceName,
                                                                MAX_NUM_ERROR_MESSAGE_CHARS,
                                                                ref locationID,
                                                                byteHiSpeedDeviceChannel,
                                                                5,
                                                                ref hiSpeedDeviceType);
                            if (ftStatus == 0)
                            {
                                // Capture string
                                hiSpeedChannel = Encoding.ASCII.GetString(byteHiSpeedDeviceChannel);
                                // The 5-byte channel buffer must contain a NUL, or Substring
                                // throws.
                                hiSpeedChannel = hiSpeedChannel.Substring(0, hiSpeedChannel.IndexOf('\0'));
                            }
                        }
                        // The loop stops on a failed call, when the index reaches the count, or
                        // when the index equals devNumber. Whatever name and channel were read
                        // last are then opened.
                        while ((ftStatus == 0) &&
                            ((hiSpeedDeviceIndex < numHiSpeedDevices) &&
                             ((hiSpeedChannel != null) &&
                              (hiSpeedDeviceIndex != devNumber))));

                        // Convert Byte[] to String
                        hiSpeedDeviceName = Encoding.ASCII.GetString(byteHiSpeedDeviceName);
                        hiSpeedDeviceName = hiSpeedDeviceName.Substring(0, hiSpeedDeviceName.IndexOf('\0'));

                        // Open High Speed device and catch the handle
                        if (JtagWrapper.JTAG_OpenHiSpeedDevice(hiSpeedDeviceName,
                                                                locationID,
                                                                hiSpeedChannel,
                                                                ref ftHandle) != 0)
                        {
                            throw new Exception("Can not open FTDI device!");
                        }

                        // Set the Latency Timer of the Hi-Speed device
                        if (ftStatus == 0)
                        {
                            // Reads the latency timer, sets it to 50, reads it, sets it to 16 and
                            // reads it again, so on success the device ends at 16. Only the first
                            // two statuses decide whether the later calls run.
                            ftStatus = JtagWrapper.JTAG_GetDeviceLatencyTimer(ftHandle, ref timerValue);
                            if (ftStatus == 0)
                            {
                                ftStatus = JtagWrapper.JTAG_SetDeviceLatencyTimer(ftHandle, 50);
                                if (ftStatus == 0)
                                {
                                    ftStatus = JtagWrapper.JTAG_GetDeviceLatencyTimer(ftHandle, ref timerValue);
                                    ftStatus = JtagWrapper.JTAG_SetDeviceLatencyTimer(ftHandle, 16);
                                    ftStatus = JtagWrapper.JTAG_GetDeviceLatencyTimer(ftHandle, ref timerValue);
                                }
                            }
                        }

                        // Turn off dividing the input frequency by 5
                        ftStatus = JtagWrapper.JTAG_TurnOffDivideByFiveClockingHiSpeedDevice(ftHandle);
                        // Divide-by-five is turned off and the clock is set with second argument 1
                        // before JTAG_InitDevice. Neither status stops Open.
                        JtagWrapper.JTAG_SetClock(ftHandle, 1, ref dwClockFrequencyHz);

                        // Intilize FTDI device
                        if (JtagWrapper.JTAG_InitDevice(ftHandle, 2) != 0)
                        {
                            Close();
                            throw new Exception("Can not Init FTDI device!");
                        }
                        ftdiInfo.FtHandle = ftHandle;
                        // Only the 2232H and 4232H types are mapped; any other reported type
                        // leaves ftdiInfo.DeviceType at its default.
                        switch (hiSpeedDeviceType)
                        {
                            case (uint)FT_DEVICE.FT_DEVICE_2232H:
                                ftdiInfo.DeviceType = FTDI_DEVICE_TYPE.TYPE_FT2232H;
                                break;
                            case (uint)FT_DEVICE.FT_DEVICE_4232H:
                                ftdiInfo.DeviceType = FTDI_DEVICE_TYPE.TYPE_FT4232H;
                                break;
                        }
                        return;
                    }
                    throw new Exception("Can not find connected FTDI device!");
                }

            }
            catch (Exception e)
            {
                // Something unexpected went wrong throw it to client
                throw e;
            }
        }

        /// <summary>
        /// The handle is reset to zero here, so a later Open on the same object opens the device again.
        /// </summary>
        public void Close()
        {
            // Close connection to FTDI device
            if (ftHandle != IntPtr.Zero) JtagWrapper.JTAG_Close(ftHandle);
            ftHandle = IntPtr.Zero;
        }

        /// <summary>
        /// The stored TdoShift setting is applied in place: ShiftLeft and ShiftRight change the
        /// given array and return that same array.
        /// </summary>
        private byte[] ShiftTdo(byte[] buffer)
        {
            if (numBitsToshift > 0)
            {
                switch (shiftMode)
                {
                    case TDO_SHIFT_MODE.LEFT:
                        return ShiftLeft(buffer, numBitsToshift);
                    case TDO_SHIFT_MODE.RIGHT:
                        return ShiftRight(buffer, numBitsToshift);
                    default:
                        break;
                }
            }
            return buffer;
        }


        /// <summary>
        /// The read buffer has the same length as wrBuffer, whatever nuberOfBitsToWrite says. A
        /// null wrBuffer throws NullReferenceException on Length before any native call.
        /// </summary>
        public byte[] JtagWriteRead(bool bInstructionTestData, byte[] wrBuffer, int nuberOfBitsToWrite, ref uint numBytesReturned, uint tapControllerState)
        {
            byte[] rdBuffer = new byte[wrBuffer.Length];

            try
            {
                if (ftHandle != IntPtr.Zero)
                {
                    // Write and Read
                    if (JtagWrapper.JTAG_WriteRead(ftHandle,
                                                    bInstructionTestData,
                                                    (uint)nuberOfBitsToWrite,
                                                    wrBuffer,
                                                    (uint)wrBuffer.Length,
                                                    rdBuffer,
                                                    ref numBytesReturned,
                                                    tapControllerState) != 0)
                    {
                        throw new Exception("JtagWriteRead write Error!");
                    }
                }
                return ShiftTdo(rdBuffer);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Xilinx xapp139 v2.0 , 01/24/2000 For High-Speed Device on FT2232H change to 64K
        /// </summary>
        public void JtagWrite(bool bInstructionTestData, byte[] wrBuffer, int nuberOfBitsToWrite, uint tapControllerState)
        {
            // Writes in pieces of at most 65535 bytes (524280 bits), each copied from wrBuffer at
            // counter * 65535. Example: 600000 bits from a 75000-byte buffer sends 524280 bits
            // from bytes 0 to 65534, then the remaining 75720 bits, exactly 9465 bytes, from byte
            // 65535. A last piece that ends mid-byte is rounded up, so 13 bits copy 2 bytes.
            // Buffer.BlockCopy throws ArgumentException if wrBuffer is shorter than needed.
            // bInstructionTestData and tapControllerState go unchanged to every piece.
            int maxNumberOfBitsToWrite = 65535 * 8;
            byte[] writeBuffer = null;
            int counter = 0;
            // This is a bug patch from FTDI, 65535 * 8 (64K)
            int maxWriteBufferSizeInBytes = 65535;

            try
            {
                if (ftHandle != IntPtr.Zero)
                {
                    while (nuberOfBitsToWrite > maxNumberOfBitsToWrite)
                    {
                        writeBuffer = new byte[maxWriteBufferSizeInBytes];
                        Buffer.BlockCopy(wrBuffer, counter * maxWriteBufferSizeInBytes, writeBuffer, 0, writeBuffer.Length);
                        if (JtagWrapper.JTAG_Write(ftHandle,
                                                    bInstructionTestData,
                                                    (uint)maxNumberOfBitsToWrite,
                                                    writeBuffer,
                                                    (uint)writeBuffer.Length,
                                                    tapControllerState) != 0)
                        {
                            throw new Exception("JtagWrite write Error!");
                        }

                        nuberOfBitsToWrite -= maxNumberOfBitsToWrite;
                        counter++;
                    }
                    // A bit count of zero or less leaves nothing to send after the loop.
                    if (nuberOfBitsToWrite > 0)
                    {
                        if (nuberOfBitsToWrite % 8 == 0)
                        {
                            writeBuffer = new byte[nuberOfBitsToWrite / 8];
                        }
                        else
                        {
                            writeBuffer = new byte[(nuberOfBitsToWrite / 8) + 1];
                        }
                        Buffer.BlockCopy(wrBuffer, counter * maxWriteBufferSizeInBytes, writeBuffer, 0, writeBuffer.Length);
                        if (JtagWrapper.JTAG_Write(ftHandle, bInstructionTestData, (uint)nuberOfBitsToWrite, writeBuffer, (uint)writeBuffer.Length, tapControllerState) != 0)
                        {
                            throw new Exception("JtagWrite write Error!");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The buffer holds the bit count rounded up to whole bytes: 13 bits give 2 bytes, and 16
        /// bits also give 2.
        /// </summary>
        public byte[] JtagRead(bool bInstructionTestData, int nuberOfBitsToRead, ref uint numBytesReturned, uint tapControllerState)
        {
            byte[] rdBuffer = null;
            if (nuberOfBitsToRead % 8 == 0)
            {
                rdBuffer = new byte[nuberOfBitsToRead / 8];
            }
            else
            {
                rdBuffer = new byte[(nuberOfBitsToRead / 8) + 1];
            }

            try
            {
                if (ftHandle != IntPtr.Zero)
                {
                    if (JtagWrapper.JTAG_Read(ftHandle, bInstructionTestData, (uint)nuberOfBitsToRead, rdBuffer, ref numBytesReturned, tapControllerState) != 0)
                    {
                        throw new Exception("JtagRead write Error!");
                    }
                }
                return ShiftTdo(rdBuffer);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The pulse count goes to JTAG_GenerateClockPulses as uint, and a nonzero status becomes
        /// an exception.
        /// </summary>
        public void JtagRunTest(int numberOfPulses)
        {
            if (ftHandle != IntPtr.Zero)
                if (JtagWrapper.JTAG_GenerateClockPulses(ftHandle, (uint)numberOfPulses) != 0)
                {
                    throw new Exception("JtagRunTest write Error!");
                }
        }

        /// <summary>
        /// Gain Control for FTDI High Speed device ONLY
        /// </summary>
        /// <param name="enable">1 = HighZ, 0 = LowZ </param>
        private void RemoteProgrammingControl(bool enable)
        {
            // Reads the GPIO pins, makes high pin 3 an output driven to the enable value, and
            // writes the pins back. The 2232H passes true for the high-pin flag in both calls;
            // other types pass false. hiSpeedDeviceType is set only by Open's high-speed path, so
            // after a low-speed Open it keeps its earlier value.
            try
            {
                if (ftHandle != IntPtr.Zero)
                {

                    if (hiSpeedDeviceType == (uint)FT_DEVICE.FT_DEVICE_2232H)
                        ftStatus = JtagWrapper.JTAG_GetHiSpeedDeviceGPIOs(ftHandle, true, out LowPinsInputData, true, out HighPinsInputData);
                    else
                        ftStatus = JtagWrapper.JTAG_GetHiSpeedDeviceGPIOs(ftHandle, true, out LowPinsInputData, false, out HighPinsInputData);

                    HighInputOutputPinsData.bPin3InputOutputState = true;   // Output
                    HighInputOutputPinsData.bPin3LowHighState = enable;     // 1 is HighZ and 0 is LowZ,
                    if (hiSpeedDeviceType == (uint)FT_DEVICE.FT_DEVICE_2232H)
                        ftStatus = JtagWrapper.JTAG_SetHiSpeedDeviceGPIOs(ftHandle, true, ref LowInputOutputPinsData, true, ref HighInputOutputPinsData);
                    else
                        ftStatus = JtagWrapper.JTAG_SetHiSpeedDeviceGPIOs(ftHandle, true, ref LowInputOutputPinsData, false, ref HighInputOutputPinsData);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public JtagInterfaceType GetInterfaceType()
        {
            return JtagInterfaceType.USB_TO_JTAG_FTDI;
        }

        public void JtagWrite(byte[] wrTdiBuffer, byte[] wrTmsBuffer, int tdiStartIndex, int tmsStartIndex, int tdiSizeInBytes, int tmsSizeInBytes)
        {
            throw new NotImplementedException();
        }

        public byte[] JtagRead(int tdoSizeInBytes)
        {
            throw new NotImplementedException();
        }

        public void TdoShift(TDO_SHIFT_MODE mode, uint numberBits)
        {
            // The setting stays on the object and applies to every later JtagRead and
            // JtagWriteRead. A numberBits above int.MaxValue becomes negative after the cast,
            // which ShiftTdo treats as no shift.
            shiftMode = mode;
            numBitsToshift = (int)numberBits;
        }

        public void GetShiftDetails(out TDO_SHIFT_MODE mode, out uint numberBits)
        {
            mode = shiftMode;
            numberBits = (uint)numBitsToshift;
        }

        /// <summary>
        /// Shift the Data 'n' bits Left in the byte[]; 
        /// </summary>
        /// <param name="buffer">byte[] data</param>
        /// <param name="bitcount">number of bits to shift</param>
        /// <returns></returns>
        private byte[] ShiftLeft(byte[] buffer, int bitcount)
        {
            // BitArray numbers bits from bit 0 of byte 0 upward. Each pass moves every bit one
            // position higher, carrying bit 7 of one byte into bit 0 of the next; the top bit is
            // lost and bit 0 is cleared. Example: {0x81, 0x00} shifted by 1 becomes {0x02, 0x01}.
            // The work grows as bitcount times the bit length, and a bitcount of at least the bit
            // length clears everything.
            if (buffer == null || buffer.Length == 0)
                return buffer;

            BitArray buf = new BitArray(buffer);
            for (int i = 0; i < bitcount; i++)
            {
                for (int j = buf.Length - 1; j > 0; j--)
                    buf[j] = buf[j - 1];
                buf[0] = false;
            }
            buf.CopyTo(buffer, 0);
            return buffer;
        }

        /// <summary>
        /// Shift the Data 'n' bits Right in the byte[]; 
        /// </summary>
        /// <param name="buffer">byte[] data</param>
        /// <param name="bitcount">number of bits to shift</param>
        /// <returns></returns>
        private byte[] ShiftRight(byte[] buffer, int bitcount)
        {
            if (buffer == null || buffer.Length == 0)
                return buffer;

            // Each bit takes the value found bitcount positions higher, in one ascending pass.
            // This works in place because the source index is always ahead of every position
            // already written. The top bitcount bits become 0: {0x02, 0x01} shifted by 1 becomes
            // {0x81, 0x00}, and a bitcount of at least the bit length clears the buffer.
            BitArray buf = new BitArray(buffer);
            for (int i = 0; i < buf.Length; i++)
                buf[i] = i < (buf.Length - bitcount) ? buf[i + bitcount] : false;
            buf.CopyTo(buffer, 0);
            return buffer;
        }
    } // FtdiDevice
    #endregion
}
