// Stand-in for the TTK3 probe's API and the probe itself (a device): one simulated probe is
// attached, with a JtagChip on its chain. Its shifts throw unless it is open.
using System;
using Stubs;

namespace TTK3_CsApi
{
    public interface IJtagInterface
    {
        void Open();
        void Write(bool bInstructionTestData, byte[] buffer, int numberOfBits, uint tapControllerState);
        byte[] Read(bool bInstructionTestData, int numberOfBits, ref uint numBytesReturned, uint tapControllerState);
        byte[] WriteRead(bool bInstructionTestData, byte[] buffer, int numberOfBits, ref uint numBytesReturned, uint tapControllerState);
        void RunTest(int numberOfPulses);
    }

    public class SimulatedTtk3Probe : IJtagInterface
    {
        private bool open;

        public JtagChip Chip { get; } = new JtagChip();

        public void Open()
        {
            open = true;
        }

        internal void Close()
        {
            open = false;
        }

        private JtagChip OpenChip()
        {
            if (!open)
                throw new InvalidOperationException("The TTK3 interface is not open");
            return Chip;
        }

        public void Write(bool bInstructionTestData, byte[] buffer, int numberOfBits, uint tapControllerState)
        {
            OpenChip().Shift(bInstructionTestData, buffer, numberOfBits);
        }

        public byte[] Read(bool bInstructionTestData, int numberOfBits, ref uint numBytesReturned, uint tapControllerState)
        {
            byte[] bits = OpenChip().Read(bInstructionTestData, numberOfBits);
            numBytesReturned = (uint)bits.Length;
            return bits;
        }

        public byte[] WriteRead(bool bInstructionTestData, byte[] buffer, int numberOfBits, ref uint numBytesReturned, uint tapControllerState)
        {
            byte[] bits = Read(bInstructionTestData, numberOfBits, ref numBytesReturned, tapControllerState);
            Chip.Shift(bInstructionTestData, buffer, numberOfBits);
            return bits;
        }

        public void RunTest(int numberOfPulses)
        {
            OpenChip().RunTest(numberOfPulses);
        }
    }

    public static class JtagInterfaceControl
    {
        public static SimulatedTtk3Probe AttachedProbe { get; } = new SimulatedTtk3Probe();

        /// <summary>
        /// Only one probe is simulated: null (the attached probe) and any name give it.
        /// </summary>
        public static IJtagInterface GetJtagInterface(string probeName)
        {
            return AttachedProbe;
        }

        public static void CloseInterface(IJtagInterface jtagInterface)
        {
            ((SimulatedTtk3Probe)jtagInterface).Close();
        }
    }
}
