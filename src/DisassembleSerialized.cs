/*
 * Serializable record of a disassembly: its type string, a labels-only flag, per-instruction data
 * and details of the binary files involved.
 */
namespace MIPSDisassembler {
    using System;
    using System.Collections.Generic;
    using MIPSDisassemblerShared;
    
    [Serializable()]
    public class DisassembleSerialized {
        
        public string disassemblyType;

        public bool labelsOnly;
        
        public List<InstructionSerialized> instructions;

        public List<DisassembledFileDetails> binaryData;
        
    }
}
