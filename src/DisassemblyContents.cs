using System;
using System.Collections.Generic;
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    /// <summary>
    /// One open disassembly: its images, one instruction per 4-byte word across them in list
    /// order, the instruction set that decodes them and the listing's rows.
    /// </summary>
    public class DisassemblyContents
    {
        public List<string> setOfLines = new List<string>();
        public List<DisassembledFileDetails> binaryData;
        public IInstruction[] instructions;
        public IInstructionSet instructionSet;

        private bool nameSubroutines;
        private int wordsDone;
        private int wordsTotal;

        public void SetDisassemblyVariables(IInstructionSet instructionSet, List<DisassembledFileDetails> binaryData, bool nameSubroutines)
        {
            this.instructionSet = instructionSet;
            this.binaryData = binaryData;
            this.nameSubroutines = nameSubroutines;
        }

        /// <summary>
        /// Decodes every word, then links each target to the instructions that reach it, marks the
        /// subroutine entries with their exits, ends and input registers, and, for a new
        /// disassembly, names them.
        /// </summary>
        public void Disassemble()
        {
            wordsDone = 0;
            wordsTotal = 0;
            for (int i = 0; i < binaryData.Count; i++)
            {
                binaryData[i].offsetInInstructions = wordsTotal;
                wordsTotal += (int)(binaryData[i].binarySize / 4);
            }

            instructions = new IInstruction[wordsTotal];
            for (int i = 0; i < binaryData.Count; i++)
            {
                byte[] binary = binaryData[i].binary;
                for (int j = 0; j < binaryData[i].binarySize / 4; j++)
                {
                    uint raw = (uint)((binary[j * 4] << 24) | (binary[j * 4 + 1] << 16) | (binary[j * 4 + 2] << 8) | binary[j * 4 + 3]);
                    Instruction instruction = new Instruction((uint)(binaryData[i].startAddress + j * 4), raw, null);
                    instruction.InstructionDefinition = instructionSet.GetInstructionDefinition(raw);
                    // Reading the results parses the word, which sets Target.
                    object[] results = instruction.InstrDefResults;
                    instructions[binaryData[i].offsetInInstructions + j] = instruction;
                    wordsDone++;
                }
            }

            foreach (IInstruction instruction in instructions)
            {
                IInstruction target = GetInstruction(instruction.Target);
                if (target == null)
                {
                    continue;
                }
                if (target.Parents == null)
                {
                    target.Parents = new List<IInstruction>();
                }
                target.Parents.Add(instruction);
                if (instruction.InstrType == InstructionType.SUBROUTINE_CALL || instruction.InstrType == InstructionType.SUBROUTINE_JUMP)
                {
                    target.IsFunction = true;
                }
            }

            for (int i = 0; i < binaryData.Count; i++)
            {
                int first = binaryData[i].offsetInInstructions;
                int end = first + (int)(binaryData[i].binarySize / 4);
                for (int entry = first; entry < end; entry++)
                {
                    if (instructions[entry].IsFunction)
                    {
                        AnalyseSubroutine(entry, end);
                    }
                }
            }
        }

        /// <summary>
        /// The exits are the JR $ra before the next entry or the image's end; the word after the
        /// last exit, its delay slot, ends the subroutine. The inputs are the argument registers
        /// read from the entry to the end before the subroutine writes them.
        /// </summary>
        private void AnalyseSubroutine(int entry, int imageEnd)
        {
            IInstruction subroutine = instructions[entry];
            List<IInstruction> exits = new List<IInstruction>();
            int last = entry;
            for (int i = entry; i < imageEnd && (i == entry || !instructions[i].IsFunction); i++)
            {
                last = i;
                if (instructions[i].InstructionText == "JR $ra")
                {
                    exits.Add(instructions[i]);
                }
            }
            subroutine.Exits = exits;
            if (exits.Count > 0)
            {
                last = (int)((exits[exits.Count - 1].Address - subroutine.Address) / 4) + entry;
                if (last + 1 < imageEnd)
                {
                    last++;
                    instructions[last].IsEnd = subroutine;
                }
            }

            List<string> arguments = new List<string>(new string[] { "$a0", "$a1", "$a2", "$a3" });
            List<string> inputs = new List<string>();
            List<string> written = new List<string>();
            for (int i = entry; i <= last; i++)
            {
                object[] results = instructions[i].InstrDefResults;
                if (results == null)
                {
                    continue;
                }
                foreach (string register in instructions[i].Registers)
                {
                    if (register != (string)results[0] && arguments.Contains(register) && !written.Contains(register) && !inputs.Contains(register))
                    {
                        inputs.Add(register);
                    }
                }
                written.Add((string)results[0]);
            }
            inputs.Sort(StringComparer.Ordinal);
            subroutine.InputRegisters = inputs.Count > 0 ? inputs : null;

            if (nameSubroutines && string.IsNullOrEmpty(subroutine.Name))
            {
                subroutine.Name = "sub_" + subroutine.Address.ToString("X8");
            }
        }

        private IInstruction GetInstruction(uint location)
        {
            for (int i = 0; i < binaryData.Count; i++)
            {
                if (location >= binaryData[i].startAddress && location - binaryData[i].startAddress < binaryData[i].binarySize)
                {
                    return instructions[binaryData[i].offsetInInstructions + (int)((location - binaryData[i].startAddress) / 4)];
                }
            }
            return null;
        }

        /// <summary>
        /// The share of words decoded so far, 0 to 100.
        /// </summary>
        public float GetProgress()
        {
            if (wordsTotal == 0)
            {
                return 0;
            }
            return 100f * wordsDone / wordsTotal;
        }
    }
}
