/*
 * Drives a JTAG chain through memory-mapped registers of an FPGA reached over a host interface.
 * The constructor stores the register offsets, turns on the host's sticky mode and accepts only
 * three memory types. Open then builds the control word for the chosen chain, and JtagWrite reuses
 * that word for every transfer. A transfer writes the TDI and TMS buffers, writes the control word
 * to start it, polls the status register until bit 0 clears, and then writes back only the cable
 * bit. JtagRead afterwards fetches the TDO buffer without starting anything itself.
 */
using System;

using Intel.GALDETRO.Services.HostInterface;
using Intel.GALDETRO.Services.ProbeCPU;

namespace Intel.GALDETRO.Services.Jtag
{
    public class FpgaDevice : IJtagInterface
    {
        // Private Member
        private IHostInterface hif;

        #region Jtag Interface Parameters
        /// <summary>
        /// Extension Memory Base Address
        /// </summary>
        private ulong baseAddress;
        /// <summary>
        /// Jtag Controll and Status Memory Addresses
        /// </summary>
        private uint Jdrive_TDI_memory;
        /// <summary>
        /// These are register offsets. For extended and image-offset memory each is added to
        /// baseAddress and used with the HT calls; for post-code memory each is used as the address
        /// itself with the HIF calls.
        /// </summary>
        private uint Jdrive_TMS_memory;
        private uint Jdrive_TDO_memory;
        private uint Jdrive_control;
        private uint Jdrive_status;
        /// <summary>
        /// Any value is stored here, but Open accepts only 0 to 3.
        /// </summary>
        private uint Chain_Number;
        /// <summary>
        /// Control word assembled by Open and written by JtagWrite to start each transfer. It stays
        /// zero until Open runs.
        /// </summary>
        private uint dataControll;
        private MEMORY_TYPE memType;
        /// <summary>
        /// The size of the write operation in bytes
        /// </summary>
        private int WRITE_BUFFER_SIZE = 2048;
        /// <summary>
        /// Constant 8
        /// </summary>
        private int BYTE_SIZE = 8;
        /// <summary>
        /// Jdrive start strobe bit
        /// </summary>
        private int JDRIVE_START = 31;
        /// <summary>
        /// Status Polling Time-Out
        /// </summary>
        private int MAX_RETRY = 8000;
        /// <summary>
        /// Cable Enable mask.
        /// IMPORTANT: Before asserting the Jdrive start bit on the Control Register 
        /// be sure to select one of the cables to be enable in Hex:
        /// Cable 0 = 0x00100000  (Chain0 = 0x00000000)
        /// Cable 1 = 0x00200000  (Chain1 = 0x01000000)
        /// Cable 2 = 0x00400000  (Chain2 = 0x02000000)
        /// Cable 3 = 0x00800000  (Chain3 = 0x03000000)
        /// </summary>
        private uint cable_enable = 0x00100000;
        #endregion

        /// <summary>
        /// A null hif throws before anything is stored. Sticky mode is enabled before the memory
        /// type is checked, and Close sends the matching disable command only for extended and
        /// image-offset memory.
        /// </summary>
        public FpgaDevice(IHostInterface hif, ulong baseAddress, uint Jdrive_TDI_memory, uint Jdrive_TMS_memory, uint Jdrive_TDO_memory, uint Jdrive_control, uint Jdrive_status, uint Chain_Number, MEMORY_TYPE memType)
        {
            if (hif == null)
            {
                throw new NullReferenceException("Host Interface cannot be null!");
            }
            this.hif = hif;

            hif.SetCommand("enablestickymode", new object[0]);

            this.baseAddress = baseAddress;
            this.Jdrive_TDI_memory = Jdrive_TDI_memory;
            this.Jdrive_TMS_memory = Jdrive_TMS_memory;
            this.Jdrive_TDO_memory = Jdrive_TDO_memory;
            this.Jdrive_control = Jdrive_control;
            this.Jdrive_status = Jdrive_status;
            this.Chain_Number = Chain_Number;
            this.memType = memType;

            // Only these three types are accepted, so the default branches in the later switches
            // are not reached for an object built here.
            switch (memType)
            {
                case MEMORY_TYPE.EXTENDED_MEMORY:
                case MEMORY_TYPE.POST_CODE_MEMORY:
                case MEMORY_TYPE.IMAGE_OFFSET_MEMORY:
                    break;
                default:
                    throw new Exception("Unsupported memory type!");
            }

        }
        #region IJtagInterface Members

        public void Open()
        {

            // 0x3F shifted left by 0x0E (14) gives 0xFC000, which fills bits 14 to 19 of the
            // control word.
            uint Chunk_Offset_Addr = 0x3F;
            uint Chain_Select = 0;

            try
            {
                // Each chain number selects one cable bit in bits 20 to 23 and a chain code in
                // bits 24 and 25. Any other number throws before dataControll is touched.
                switch (Chain_Number)
                {
                    case 0: // (Chain0) Cable 0 = 0x00100000  (Chain0 = 0x00000000)
                        cable_enable = 0x00100000;
                        Chain_Select = 0;
                        break;
                    case 1: // (Chain1) Cable 1 = 0x00200000  (Chain1 = 0x01000000)
                        cable_enable = 0x00200000;
                        Chain_Select = 0x01000000;
                        break;
                    case 2: // (Chain2) Cable 2 = 0x00400000  (Chain2 = 0x02000000)
                        cable_enable = 0x00400000;
                        Chain_Select = 0x02000000;
                        break;
                    case 3: // (Chain3) Cable 3 = 0x00800000  (Chain3 = 0x03000000)
                        cable_enable = 0x00800000;
                        Chain_Select = 0x03000000;
                        break;

                    default:
                        throw new Exception("ERROR: Wrong JTAG chain was selected!");
                }

                // Worked value for chain 1: 0x80000000 | 0x3FFF (2048 * 8 - 1 = 16383) | 0xFC000 |
                // 0x200000 | 0x1000000 = 0x812FFFFF. Chain 0 gives 0x801FFFFF.
                Chunk_Offset_Addr = Chunk_Offset_Addr << 0x0E;

                // Bit 31 JDrive Start Strobe
                dataControll |= (uint)(1 << this.JDRIVE_START); // Bit 31

                // Bits [0:13] Chunk Size (Final_NumBytes)
                dataControll |= (uint)((this.WRITE_BUFFER_SIZE * this.BYTE_SIZE) - 1);

                // Offset to be calculated for SMBus access
                dataControll |= Chunk_Offset_Addr;

                // Bits 20:23 Cable enable
                dataControll |= cable_enable;

                // Bits 24-25 Chain selection
                dataControll |= Chain_Select;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writing zero clears the start, cable and chain bits together. Only the HT memory types
        /// then send disablestickymode; post-code memory just gets the zero write.
        /// </summary>
        public void Close()
        {
            try
            {
                switch (this.memType)
                {
                    case MEMORY_TYPE.EXTENDED_MEMORY:
                    case MEMORY_TYPE.IMAGE_OFFSET_MEMORY:
                        // Close down Jdrive
                        hif.HTwriteUint(baseAddress + Jdrive_control, 0);

                        if (hif != null)
                        {
                            hif.SetCommand("disablestickymode", new object[0]);
                        }
                        break;
                    case MEMORY_TYPE.POST_CODE_MEMORY:
                        hif.HIFwriteUint(Jdrive_control, 0);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void JtagWrite(bool bInstructionTestData, byte[] buffer, int nuberOfBitsToWrite, uint tapControllerState)
        {
            throw new NotImplementedException();
        }

        public byte[] JtagWriteRead(bool bInstructionTestData, byte[] wrBuffer, int nuberOfBitsToWrite, ref uint numBytesReturned, uint tapControllerState)
        {
            throw new NotImplementedException();
        }

        public byte[] JtagRead(bool bInstructionTestData, int nuberOfBitsToRead, ref uint numBytesReturned, uint tapControllerState)
        {
            throw new NotImplementedException();
        }

        public void JtagRunTest(int numberOfPulses)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// If Open has not run, dataControll is zero and the control write carries no start bit.
        /// The index and size arguments pick a slice of each buffer. TDI and TMS are filled before
        /// the control write because that write starts the shift. After WaitForReady returns,
        /// writing cable_enable alone drops the strobe and chunk fields but keeps the cable
        /// selected, so TDO can then be read with JtagRead.
        /// </summary>
        public void JtagWrite(byte[] wrTdiBuffer, byte[] wrTmsBuffer, int tdiStartIndex, int tmsStartIndex, int tdiSizeInBytes, int tmsSizeInBytes)
        {
            try
            {
                switch (this.memType)
                {
                    case MEMORY_TYPE.EXTENDED_MEMORY:
                    case MEMORY_TYPE.IMAGE_OFFSET_MEMORY:
                        hif.HTwriteBuffer(baseAddress + Jdrive_TDI_memory, wrTdiBuffer, tdiStartIndex, tdiSizeInBytes);
                        hif.HTwriteBuffer(baseAddress + Jdrive_TMS_memory, wrTmsBuffer, tmsStartIndex, tmsSizeInBytes);

                        // Write Control Register, this will set off the transaction
                        hif.HTwriteUint(baseAddress + Jdrive_control, dataControll);

                        // Wait for Completion (Polling)
                        WaitForReady();
                        // Close down Jdrive
                        hif.HTwriteUint(baseAddress + Jdrive_control, cable_enable);
                        break;
                    case MEMORY_TYPE.POST_CODE_MEMORY:
                        hif.HIFwriteBuffer(Jdrive_TDI_memory, wrTdiBuffer, tdiStartIndex, tdiSizeInBytes);
                        hif.HIFwriteBuffer(Jdrive_TMS_memory, wrTmsBuffer, tmsStartIndex, tmsSizeInBytes);

                        // Write Control Register, this will set off the transaction
                        hif.HIFwriteUint(Jdrive_control, dataControll);

                        // Wait for Completion (Polling)
                        WaitForReady();
                        // Close down Jdrive
                        hif.HIFwriteUint(Jdrive_control, cable_enable);
                        break;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Polls until status bit 0 reads 0. Because retry runs from 0 through MAX_RETRY, at most
        /// 8001 reads are made before the exception. There is no delay between reads, so the real
        /// time limit depends on how long each host read takes.
        /// </summary>
        private void WaitForReady()
        {
            int retry = 0;
            uint statusReg = 0;
            try
            {
                // Simple Status Polling till JDrive is Busy bit is right 0
                while (retry++ <= this.MAX_RETRY)
                {
                    switch (this.memType)
                    {
                        case MEMORY_TYPE.EXTENDED_MEMORY:
                        case MEMORY_TYPE.IMAGE_OFFSET_MEMORY:
                            statusReg = hif.HTreadUint(this.baseAddress + Jdrive_status);
                            break;
                        case MEMORY_TYPE.POST_CODE_MEMORY:
                            statusReg = hif.HIFreadUint(Jdrive_status);
                            break;
                        default:
                            break;
                    }
                    // Waiting for the strobe to be de-asserted (bit=0)
                    if ((statusReg & 0x1) == 0)
                    {
                        return; // on success
                    }
                }

                throw new Exception("The device didn't complete write transaction! Status bit #0 = '1'");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns tdoSizeInBytes bytes from the TDO region. It neither starts nor waits for a
        /// transfer, and no TDO bit shift is applied here.
        /// </summary>
        public byte[] JtagRead(int tdoSizeInBytes)
        {
            byte[] rdBuffer = null;
            try
            {
                switch (this.memType)
                {
                    case MEMORY_TYPE.EXTENDED_MEMORY:
                    case MEMORY_TYPE.IMAGE_OFFSET_MEMORY:
                        rdBuffer = hif.HTreadBuffer(baseAddress + Jdrive_TDO_memory, tdoSizeInBytes);
                        break;
                    case MEMORY_TYPE.POST_CODE_MEMORY:
                        rdBuffer = hif.HIFreadBuffer(Jdrive_TDO_memory, tdoSizeInBytes);
                        break;
                    default:
                        break;
                }
                return rdBuffer;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public JtagInterfaceType GetInterfaceType()
        {
            return JtagInterfaceType.VCD_FPGA;
        }

        public object GetDeviceDetails()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// TdoShift and GetShiftDetails throw in this class, so no post-read bit shift is available
        /// as it is for the FTDI device.
        /// </summary>
        public void TdoShift(TDO_SHIFT_MODE mode, uint numberBits)
        {
            throw new NotImplementedException();
        }

        public void GetShiftDetails(out TDO_SHIFT_MODE mode, out uint numberBits)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
