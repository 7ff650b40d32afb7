using System.Collections.Generic;

namespace MIPSDisassemblerShared
{
    /// <summary>
    /// A processor's instruction set, as named in the configuration.
    /// </summary>
    public interface IInstructionSet
    {
        string InstructionSetName { get; }

        List<IColorIndexes> Colorize(string text);

        /// <summary>
        /// Null for a word the instruction set cannot decode.
        /// </summary>
        IInstructionDefinition GetInstructionDefinition(uint instructionRaw);
    }
}
