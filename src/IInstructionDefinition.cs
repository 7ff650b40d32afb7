using System.Collections.Generic;

namespace MIPSDisassemblerShared
{
    /// <summary>
    /// Decodes one kind of instruction word into its text, target, registers and results.
    /// </summary>
    public interface IInstructionDefinition
    {
        int GetCountInstrResults();

        string Parse(uint address, uint instructionRaw, List<string> registers, ref uint target, ref object[] instrDefResults);

        string GetName();

        InstructionType GetInstructionType();
    }
}
