// IHostInterface and MEMORY_TYPE: the host interface that the library's caller hands in.
// SimulatedPlatform stands in for the host platform and its FPGA (a device): two byte-addressed
// memories (HT calls and HIF calls), and in each a Jdrive at the register addresses it is made
// with, whose chain loops TDI back to TDO.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace Intel.GALDETRO.Services.HostInterface
{
    public enum MEMORY_TYPE
    {
        EXTENDED_MEMORY,
        POST_CODE_MEMORY,
        IMAGE_OFFSET_MEMORY
    }

    public interface IHostInterface
    {
        void SetCommand(string command, object[] parameters);
        void HTwriteUint(ulong address, uint value);
        uint HTreadUint(ulong address);
        void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int sizeInBytes);
        byte[] HTreadBuffer(ulong address, int sizeInBytes);
        void HIFwriteUint(ulong address, uint value);
        uint HIFreadUint(ulong address);
        void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int sizeInBytes);
        byte[] HIFreadBuffer(ulong address, int sizeInBytes);
    }

    public class SimulatedPlatform : IHostInterface
    {
        private readonly ulong tdi, tdo, control, status;
        private readonly Memory ht, hif;

        public SimulatedPlatform(ulong tdi, ulong tdo, ulong control, ulong status)
        {
            this.tdi = tdi;
            this.tdo = tdo;
            this.control = control;
            this.status = status;
            ht = new Memory(this);
            hif = new Memory(this);
        }

        public bool StickyMode { get; private set; }

        /// <summary>
        /// How many status reads see bit 0 set after a transfer starts; int.MaxValue never ends it.
        /// </summary>
        public int BusyReads { get; set; } = 2;

        public void SetCommand(string command, object[] parameters)
        {
            switch (command)
            {
                case "enablestickymode":
                    StickyMode = true;
                    break;
                case "disablestickymode":
                    StickyMode = false;
                    break;
                default:
                    throw new NotSupportedException("Unknown command: " + command);
            }
        }

        public void HTwriteUint(ulong address, uint value) { ht.WriteUint(address, value); }
        public uint HTreadUint(ulong address) { return ht.ReadUint(address); }
        public void HTwriteBuffer(ulong address, byte[] buffer, int startIndex, int sizeInBytes) { ht.Write(address, buffer, startIndex, sizeInBytes); }
        public byte[] HTreadBuffer(ulong address, int sizeInBytes) { return ht.Read(address, sizeInBytes); }
        public void HIFwriteUint(ulong address, uint value) { hif.WriteUint(address, value); }
        public uint HIFreadUint(ulong address) { return hif.ReadUint(address); }
        public void HIFwriteBuffer(ulong address, byte[] buffer, int startIndex, int sizeInBytes) { hif.Write(address, buffer, startIndex, sizeInBytes); }
        public byte[] HIFreadBuffer(ulong address, int sizeInBytes) { return hif.Read(address, sizeInBytes); }

        private class Memory
        {
            private readonly SimulatedPlatform platform;
            private readonly Dictionary<ulong, byte> bytes = new Dictionary<ulong, byte>();
            private bool running;
            private int busyReads;
            private int transferBits;

            public Memory(SimulatedPlatform platform)
            {
                this.platform = platform;
            }

            public void Write(ulong address, byte[] buffer, int startIndex, int sizeInBytes)
            {
                for (int i = 0; i < sizeInBytes; i++)
                    bytes[address + (ulong)i] = buffer[startIndex + i];
            }

            public byte[] Read(ulong address, int sizeInBytes)
            {
                byte[] buffer = new byte[sizeInBytes];
                for (int i = 0; i < sizeInBytes; i++)
                    bytes.TryGetValue(address + (ulong)i, out buffer[i]);
                return buffer;
            }

            public void WriteUint(ulong address, uint value)
            {
                byte[] buffer = new byte[4];
                BinaryPrimitives.WriteUInt32LittleEndian(buffer, value);
                Write(address, buffer, 0, 4);
                // Bit 31 of the control word starts a transfer of (control & 0x3FFF) + 1 bits.
                if (address == platform.control && (value & 0x80000000) != 0)
                {
                    transferBits = (int)(value & 0x3FFF) + 1;
                    busyReads = platform.BusyReads;
                    running = true;
                    WriteUint(platform.status, 1);
                }
            }

            public uint ReadUint(ulong address)
            {
                if (address == platform.status && running)
                {
                    if (busyReads == 0)
                        Complete();
                    else
                        busyReads--;
                }
                return BinaryPrimitives.ReadUInt32LittleEndian(Read(address, 4));
            }

            private void Complete()
            {
                byte[] tdiBits = Read(platform.tdi, (transferBits + 7) / 8);
                if (transferBits % 8 != 0)
                    tdiBits[tdiBits.Length - 1] &= (byte)((1 << (transferBits % 8)) - 1);
                Write(platform.tdo, tdiBits, 0, tdiBits.Length);
                running = false;
                WriteUint(platform.status, 0);
            }
        }
    }
}
