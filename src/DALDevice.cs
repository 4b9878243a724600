/*
 * Gives IJtagInterface a placeholder implementation that also inherits ProbeBase's probe CPU
 * field. Open and Close do nothing, and every other member throws NotImplementedException. All
 * members are virtual, so a subclass supplies the real transfers and can use the probe interface
 * passed to the second constructor.
 */
using System;

using Intel.GALDETRO.Services.ProbeCPU;

namespace Intel.GALDETRO.Services.Jtag
{
    public class DalDevice : ProbeBase, IJtagInterface
    {
        public DalDevice() { }

        /// <summary>
        /// ProbeBase stores the probe interface in a protected field. The parameterless constructor
        /// leaves that field null, and no member of this class reads it.
        /// </summary>
        public DalDevice(IProbeCPUInterface probeInterface) : base(probeInterface) { }

        #region IJtagInterface Members

        public virtual void Open()
        {
            // Do Nothing
        }

        public virtual void Close()
        {
            // Do Nothing
        }

        public virtual object GetDeviceDetails()
        {
            // These exceptions surface only at run time, because the class still satisfies every
            // IJtagInterface signature.
            throw new NotImplementedException();
        }

        public virtual JtagInterfaceType GetInterfaceType()
        {
            throw new NotImplementedException();
        }

        public virtual void TdoShift(TDO_SHIFT_MODE mode, uint numberBits)
        {
            throw new NotImplementedException();
        }

        public virtual void GetShiftDetails(out TDO_SHIFT_MODE mode, out uint numberBits)
        {
            throw new NotImplementedException();
        }

        public virtual void JtagWrite(bool bInstructionTestData, byte[] buffer, int nuberOfBitsToWrite, uint tapControllerState)
        {
            throw new NotImplementedException();
        }

        public virtual void JtagWrite(byte[] wrTdiBuffer, byte[] wrTmsBuffer, int tdiStartIndex, int tmsStartIndex, int tdiSizeInBytes, int tmsSizeInBytes)
        {
            throw new NotImplementedException();
        }

        public virtual byte[] JtagWriteRead(bool bInstructionTestData, byte[] wrBuffer, int nuberOfBitsToWrite, ref uint numBytesReturned, uint tapControllerState)
        {
            throw new NotImplementedException();
        }

        public virtual byte[] JtagRead(bool bInstructionTestData, int nuberOfBitsToRead, ref uint numBytesReturned, uint tapControllerState)
        {
            throw new NotImplementedException();
        }

        public virtual byte[] JtagRead(int tdoSizeInBytes)
        {
            throw new NotImplementedException();
        }

        public virtual void JtagRunTest(int numberOfPulses)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
