/*
 * Adapts a TTK3 library JTAG handle to this program's IJtagInterface. Open obtains the handle from
 * JtagInterfaceControl and opens it. The bit-count read, write, write-read and run-test calls
 * forward their arguments unchanged to that handle, and each throws if Open has not run or Close
 * has cleared it. The remaining members throw NotSupportedException, so callers must use the
 * bit-count overloads.
 */
using System;
using TTK3_CsApi;

namespace Intel.GALDETRO.Services.Jtag
{
    public class TTK3Device : IJtagInterface
    {
        /// <summary>
        /// The type is qualified with TTK3_CsApi because this class implements the same-named
        /// interface of its own namespace. The field is null before Open and after Close.
        /// </summary>
        private TTK3_CsApi.IJtagInterface JtagInterface;

        public void Close()
        {
            // Close before Open is a no-op. The field is cleared afterwards, so later calls
            // get the "call Open" error.
            if (JtagInterface != null)
            {
                JtagInterfaceControl.CloseInterface(JtagInterface);
                JtagInterface = null;
            }
        }

        public JtagInterfaceType GetInterfaceType()
        {
            return JtagInterfaceType.TTK3;
        }

        public void GetShiftDetails(out TDO_SHIFT_MODE mode, out uint numberBits)
        {
            // Because the method always throws, the out parameters never need to be assigned.
            throw new NotSupportedException("'GetShiftDetails' is not supported by the TTK3 interface");
        }

        /// <summary>
        /// Never returns null on the success path; numBytesReturned is set by the library to the number
        /// of valid bytes in the result.
        /// </summary>
        public byte[] JtagRead(bool bInstructionTestData, int nuberOfBitsToRead, ref uint numBytesReturned, uint tapControllerState)
        {
            byte[] readbytes = null;

            if (JtagInterface != null)
            {
                readbytes = JtagInterface.Read(bInstructionTestData, nuberOfBitsToRead, ref numBytesReturned, tapControllerState);
            }
            else
            {
                // Also reached after Close, because Close resets the field to null.
                throw new Exception("Call 'Open' function prior to 'JtagRead' in IJtagInterface");
            }
            return readbytes;
        }

        public void JtagRunTest(int numberOfPulses)
        {
            if (JtagInterface != null)
            {
                // The pulse count is passed through without any range check here.
                JtagInterface.RunTest(numberOfPulses);
            }
            else
            {
                throw new Exception("Call 'Open' function prior to 'JtagRunTest' in IJtagInterface");
            }
        }

        public void JtagWrite(bool bInstructionTestData, byte[] buffer, int nuberOfBitsToWrite, uint tapControllerState)
        {
            if (JtagInterface != null)
            {
                // Nothing here checks that the buffer covers the bit count; for example, 12 bits
                // span 2 bytes.
                JtagInterface.Write(bInstructionTestData, buffer, nuberOfBitsToWrite, tapControllerState);
            }
            else
            {
                throw new Exception("Call 'Open' function prior to 'JtagWrite' in IJtagInterface");
            }
        }

        public byte[] JtagWriteRead(bool bInstructionTestData, byte[] wrBuffer, int nuberOfBitsToWrite, ref uint numBytesReturned, uint tapControllerState)
        {
            byte[] readbytes = null;

            if (JtagInterface != null)
            {
                // As in JtagRead, both the returned array and numBytesReturned come straight from
                // the library call.
                readbytes = JtagInterface.WriteRead(bInstructionTestData, wrBuffer,
                    nuberOfBitsToWrite, ref numBytesReturned, tapControllerState);
            }
            else
            {
                throw new Exception("Call 'Open' function prior to 'JtagWrite' in IJtagInterface");
            }
            return readbytes;
        }

        public void Open()
        {
            // The handle is stored before Open is called on it. If that call throws, the field is
            // still non-null, so later calls reach the library instead of raising the "call Open"
            // error.
            JtagInterface = JtagInterfaceControl.GetJtagInterface(null);
            JtagInterface.Open();
        }

        #region interface stubs

        /// <summary>
        /// Calling any of these on a TTK3 device throws.
        /// </summary>
        public void JtagWrite(byte[] wrTdiBuffer, byte[] wrTmsBuffer, int tdiStartIndex, int tmsStartIndex, int tdiSizeInBytes, int tmsSizeInBytes)
        {
            throw new NotSupportedException("This 'JtagWrite' overload is not supported by the TTK3 interface");
        }

        public void TdoShift(TDO_SHIFT_MODE mode, uint numberBits)
        {
            throw new NotSupportedException("'TdoShift' is not supported by the TTK3 interface");
        }

        public byte[] JtagRead(int tdoSizeInBytes)
        {
            throw new NotSupportedException("This 'JtagRead' overload is not supported by the TTK3 interface");
        }

        public object GetDeviceDetails()
        {
            throw new NotSupportedException("'GetDeviceDetails' is not supported by the TTK3 interface");
        }
        #endregion
    }
}
