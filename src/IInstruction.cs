using System;
using System.Collections.Generic;

namespace MIPSDisassemblerShared
{
    /// <summary>
    /// One decoded word of a disassembled image, with the user's name and comments and the
    /// links that the disassembly finds between instructions.
    /// </summary>
    public interface IInstruction
    {
        string Name { get; set; }
        List<string> Comment { get; set; }
        UInt32 InstructionRaw { get; set; }
        string InstructionText { get; }
        List<IInstruction> Parents { get; set; }
        List<string> Registers { get; }
        List<string> InputRegisters { get; set; }
        UInt32 Target { get; set; }
        UInt32 Address { get; set; }
        object[] InstrDefResults { get; }
        bool IsFunction { get; set; }
        List<IInstruction> Exits { get; set; }
        string InstructionName { get; }
        IInstruction IsEnd { get; set; }
        IInstructionDefinition InstructionDefinition { get; set; }
        InstructionType InstrType { get; }
    }
}
