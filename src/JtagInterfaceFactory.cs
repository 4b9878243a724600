/*
 * Static helpers that construct a JTAG device, call its Open and return it as IJtagInterface. A
 * caller therefore gets either an interface that is already open or the exception that Open threw.
 * Devices are released through CloseInterface, which ignores null and otherwise calls the object's
 * Close.
 */
using System;

using Intel.GALDETRO.Services.HostInterface;
using Intel.GALDETRO.Services.ProbeCPU;

namespace Intel.GALDETRO.Services.Jtag
{
    public class JtagInterfaceFactory
    {
        /// <summary>
        /// Uses TTK3Device's parameterless constructor and its Open; an exception from either
        /// propagates and nothing is returned.
        /// </summary>
        public static IJtagInterface OpenInterfaceTtk3()
        {
            TTK3Device tempJtagInterface = null;

            try
            {
                tempJtagInterface = new TTK3Device();
                tempJtagInterface.Open();
            }
            catch (Exception e)
            {
                throw e;
            }
            return tempJtagInterface;
        }

        /// <summary>
        /// Create Jtag Interface with FTDI device directly
        /// </summary>
        /// <returns>Jtag Interface</returns>
        public static IJtagInterface OpenInterfaceFtdi()
        {
            // The parameterless FtdiDevice has devNumber -1, so Open selects the first device
            // whose serial number starts with "mc".
            FtdiDevice tempJtagInterface = null;
            try
            {
                tempJtagInterface = new FtdiDevice();
                tempJtagInterface.Open();
            }
            catch (Exception e)
            {
                throw e;
            }
            return tempJtagInterface;
        }

        /// <summary>
        /// deviceNumber becomes the index Open passes to the native calls, and its parity also sets
        /// the stored channel letter.
        /// </summary>
        public static IJtagInterface OpenInterfaceFtdi(int deviceNumber)
        {
            FtdiDevice tempJtagInterface = null;

            try
            {
                tempJtagInterface = new FtdiDevice(deviceNumber);
                tempJtagInterface.Open();
            }
            catch (Exception e)
            {
                throw e;
            }
            return tempJtagInterface;
        }

        /// <summary>
        /// Create Jtag Interface of the FPGA device
        /// </summary>
        /// <param name="hif">Host Interface</param>
        /// <param name="Chain_Number">FPGA chain</param>
        /// <param name="memType">Memory type used to reach the Jtag registers</param>
        /// <returns>IJtagInterface</returns>
        public static IJtagInterface OpenInterfaceFpga(IHostInterface hif, 
                                                        ulong baseAddress,
                                                        uint Jdrive_TDI_memory, 
                                                        uint Jdrive_TMS_memory, 
                                                        uint Jdrive_TDO_memory, 
                                                        uint Jdrive_control,
                                                        uint Jdrive_status,
                                                        uint Chain_Number,
                                                        MEMORY_TYPE memType
                                                        )
        {
            FpgaDevice tempJtagInterface = null;

            try
            {
                // The constructor checks hif and memType and enables sticky mode. Open then throws
                // for a chain number outside 0 to 3. The offsets are passed through unchanged, and
                // memType decides whether baseAddress is added to them.
                tempJtagInterface = new FpgaDevice(hif,
                                                    baseAddress, 
                                                    Jdrive_TDI_memory,
                                                    Jdrive_TMS_memory,
                                                    Jdrive_TDO_memory,
                                                    Jdrive_control,
                                                    Jdrive_status,
                                                    Chain_Number,
                                                    memType);
                tempJtagInterface.Open();
            }
            catch (Exception e)
            {
                throw e;
            }
            return tempJtagInterface;
        }

        /// <summary>
        /// Close the Jtag Interface 
        /// </summary>
        /// <param name="jInterface">Jtag Interface</param>
        public static void CloseInterface(IJtagInterface jInterface)
        {
            // A null argument is ignored, so a variable left null by a failed open can still be
            // passed here.
            if (jInterface != null)
            {
                jInterface.Close();
            }
        }
    }
}
