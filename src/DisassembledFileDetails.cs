using System;

namespace MIPSDisassemblerShared
{
    /// <summary>
    /// One image of a disassembly: its file, load address, size in bytes, the index of its first
    /// word in the instruction array, and its bytes.
    /// </summary>
    [Serializable]
    public class DisassembledFileDetails
    {
        public string filename;
        public uint startAddress;
        public uint binarySize;
        public int offsetInInstructions;
        public byte[] binary;

        public DisassembledFileDetails()
        {
        }

        public DisassembledFileDetails(string filename, uint startAddress, uint binarySize, byte[] binary)
        {
            this.filename = filename;
            this.startAddress = startAddress;
            this.binarySize = binarySize;
            this.binary = binary;
        }
    }
}
