// Stand-in for the chip on the JTAG chain behind a simulated FTDI channel or the simulated TTK3
// probe (a device): an instruction register and a data register that keep every bit shifted in,
// and a count of the clock pulses of run-test.
using System.Collections.Generic;

namespace Stubs
{
    public class JtagChip
    {
        private readonly List<bool> instructionBits = new List<bool>();
        private readonly List<bool> dataBits = new List<bool>();

        public long ClockPulses { get; private set; }

        /// <summary>
        /// Bit i of the buffer is bit i % 8 of byte i / 8; bInstructionTestData chooses the
        /// instruction register.
        /// </summary>
        public void Shift(bool bInstructionTestData, byte[] buffer, int numberOfBits)
        {
            List<bool> register = bInstructionTestData ? instructionBits : dataBits;
            for (int i = 0; i < numberOfBits; i++)
                register.Add(((buffer[i / 8] >> (i % 8)) & 1) != 0);
        }

        /// <summary>
        /// The last numberOfBits bits shifted in, in the order they went in (zeros before the
        /// first bit).
        /// </summary>
        public byte[] Read(bool bInstructionTestData, int numberOfBits)
        {
            List<bool> register = bInstructionTestData ? instructionBits : dataBits;
            byte[] result = new byte[(numberOfBits + 7) / 8];
            int first = register.Count - numberOfBits;
            for (int i = 0; i < numberOfBits; i++)
                if (first + i >= 0 && register[first + i])
                    result[i / 8] |= (byte)(1 << (i % 8));
            return result;
        }

        public void RunTest(long numberOfPulses)
        {
            ClockPulses += numberOfPulses;
        }
    }
}
