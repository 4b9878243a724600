/*
 * Declares the contract a JTAG adapter implements: open and close the device, report its type and
 * details, configure TDO shifting, and move bits with write, write-read, read and run-test calls.
 * The read and write overloads come in two styles: a bit count with an instruction/data flag and
 * TAP controller state, or raw TDI/TMS byte buffers with start indices and byte sizes.
 */
namespace Intel.GALDETRO.Services.Jtag
{
    public interface IJtagInterface
    {
       //io devices
        void Open();
        void Close();

        object GetDeviceDetails();

        JtagInterfaceType GetInterfaceType();

       //JTAG interface for shifting on TDO
        void TdoShift(TDO_SHIFT_MODE mode, uint numberBits);
        void GetShiftDetails(out TDO_SHIFT_MODE mode, out uint numberBits);

        void JtagWrite(bool bInstructionTestData, byte[] buffer, int nuberOfBitsToWrite, uint tapControllerState);
        void JtagWrite(byte[] wrTdiBuffer, byte[] wrTmsBuffer, int tdiStartIndex, int tmsStartIndex, int tdiSizeInBytes, int tmsSizeInBytes);
        byte[] JtagWriteRead(bool bInstructionTestData,
            byte[] wrBuffer,
            int nuberOfBitsToWrite,
            ref uint numBytesReturned, uint tapControllerState);

        byte[] JtagRead(bool bInstructionTestData,
            int nuberOfBitsToRead,
            ref uint numBytesReturned,
            uint tapControllerState);
        byte[] JtagRead(int tdoSizeInBytes);
        void JtagRunTest(int numberOfPulses);
    }
}
