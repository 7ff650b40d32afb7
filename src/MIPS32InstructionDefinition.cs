/*
 * Turns one 32-bit word into assembly text by walking the format string. Each letter pulls a field
 * out of the word, formats it and appends it as an operand, and register operands are also
 * recorded in the caller's list. Parse reports any branch or jump target through a ref parameter
 * and the written register through slot 0 of a results array that the caller supplies. The name,
 * format, written code and type are fixed at construction.
 */
using System.Collections.Generic;
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    /// <summary>
    /// One MIPS32 instruction. Its format lists the operands in order, one letter each:
    /// d, s, t: the rd, rs, rt registers; i: signed immediate; u: unsigned immediate; a: shift
    /// amount; m: offset(base); b: branch target; j: jump target; c: CP0 register; l: CP0 select;
    /// k: cache or prefetch operation; e: trap code. The written register is 'd', 't', 'r' ($ra)
    /// or ' ' for none.
    /// </summary>
    public class MIPS32InstructionDefinition : IInstructionDefinition
    {
        /// <summary>
        /// Indexed by a 5-bit register field, so every value from 0 to 31 has a name.
        /// </summary>
        private static readonly string[] registerNames = new string[] {
            "$zero", "$at", "$v0", "$v1", "$a0", "$a1", "$a2", "$a3",
            "$t0", "$t1", "$t2", "$t3", "$t4", "$t5", "$t6", "$t7",
            "$s0", "$s1", "$s2", "$s3", "$s4", "$s5", "$s6", "$s7",
            "$t8", "$t9", "$k0", "$k1", "$gp", "$sp", "$fp", "$ra" };

        private string name;
        private string format;
        /// <summary>
        /// One of 'd', 't', 'r' or ' '. Any other character is treated as ' ' and stores null.
        /// </summary>
        private char written;
        private InstructionType instructionType;

        public MIPS32InstructionDefinition(string name, string format, char written, InstructionType instructionType)
        {
            this.name = name;
            this.format = format;
            this.written = written;
            this.instructionType = instructionType;
        }

        /// <summary>
        /// Only slot 0, the written register, is filled, so the caller's instrDefResults needs at
        /// least one element.
        /// </summary>
        public int GetCountInstrResults()
        {
            return 1;
        }

        /// <summary>
        /// Returns "NAME op1, op2, ...". Sets target to the branch or jump target, uint.MaxValue
        /// for any other instruction, adds the register operands to registers when it is given,
        /// and puts the register the instruction writes in instrDefResults[0].
        /// </summary>
        public string Parse(uint address, uint instructionRaw, List<string> registers, ref uint target, ref object[] instrDefResults)
        {
            uint rs = (instructionRaw >> 21) & 0x1F;
            uint rt = (instructionRaw >> 16) & 0x1F;
            uint rd = (instructionRaw >> 11) & 0x1F;
            // The cast to short sign-extends the low 16 bits, so 0xFFFC becomes -4.
            int immediate = (short)(instructionRaw & 0xFFFF);
            List<string> operands = new List<string>();

            // Reset first so that a format without 'b' or 'j' always reports uint.MaxValue and
            // never a stale value.
            target = uint.MaxValue;
            foreach (char operand in this.format)
            {
                switch (operand)
                {
                    case 'd':
                        operands.Add(Register(rd, registers));
                        break;
                    case 's':
                        operands.Add(Register(rs, registers));
                        break;
                    case 't':
                        operands.Add(Register(rt, registers));
                        break;
                    case 'i':
                        operands.Add(Hex(immediate));
                        break;
                    case 'u':
                        operands.Add(Hex((int)(instructionRaw & 0xFFFF)));
                        break;
                    case 'a':
                        operands.Add(Hex((int)((instructionRaw >> 6) & 0x1F)));
                        break;
                    case 'm':
                        operands.Add(Hex(immediate) + "(" + Register(rs, registers) + ")");
                        break;
                    case 'b':
                        // The offset counts words from the delay slot. At address 0x80001000 with
                        // immediate -4, the target is 0x80001004 - 16 = 0x80000FF4, wrapped to 32
                        // bits.
                        target = (uint)(address + 4 + (immediate << 2));
                        operands.Add("0x" + target.ToString("X8"));
                        break;
                    case 'j':
                        // The top 4 bits come from the delay-slot address and the rest from the
                        // 26-bit index times 4. At 0x80001000 with index 0x400, the result is
                        // 0x80000000 | 0x1000 = 0x80001000.
                        target = ((address + 4) & 0xF0000000) | ((instructionRaw & 0x03FFFFFF) << 2);
                        operands.Add("0x" + target.ToString("X8"));
                        break;
                    case 'c':
                        // Shown as a bare number such as "$12" and not passed through Register, so
                        // CP0 registers never enter the registers list.
                        operands.Add("$" + rd);
                        break;
                    case 'l':
                        // The select field is shown only when it is nonzero, so select 0 adds no
                        // operand.
                        if ((instructionRaw & 7) != 0)
                        {
                            operands.Add(Hex((int)(instructionRaw & 7)));
                        }
                        break;
                    case 'k':
                        operands.Add(Hex((int)rt));
                        break;
                    case 'e':
                        // The 20-bit code field is left out when it is zero, which leaves a bare
                        // "SYSCALL".
                        if (((instructionRaw >> 6) & 0xFFFFF) != 0)
                        {
                            operands.Add(Hex((int)((instructionRaw >> 6) & 0xFFFFF)));
                        }
                        break;
                }
            }

            // This writes into instrDefResults[0], so the array must already exist with at least
            // one slot. 'r' names $ra whatever the register fields hold.
            switch (this.written)
            {
                case 'd':
                    instrDefResults[0] = registerNames[rd];
                    break;
                case 't':
                    instrDefResults[0] = registerNames[rt];
                    break;
                case 'r':
                    instrDefResults[0] = "$ra";
                    break;
                default:
                    instrDefResults[0] = null;
                    break;
            }

            // Formats with no operands, such as NOP or ERET, give the name alone with no trailing
            // space.
            if (operands.Count == 0)
            {
                return this.name;
            }
            return this.name + " " + string.Join(", ", operands.ToArray());
        }

        public string GetName()
        {
            return this.name;
        }

        public InstructionType GetInstructionType()
        {
            return this.instructionType;
        }

        /// <summary>
        /// Adds the name to the caller's list each time it is called, so a register used twice in
        /// one instruction appears twice. A null list skips recording.
        /// </summary>
        private static string Register(uint number, List<string> registers)
        {
            if (registers != null)
            {
                registers.Add(registerNames[number]);
            }
            return registerNames[number];
        }

        /// <summary>
        /// Negative values keep their sign outside the prefix: -4 gives "-0x4" and 10 gives "0xA".
        /// </summary>
        private static string Hex(int value)
        {
            if (value < 0)
            {
                return "-0x" + (-value).ToString("X");
            }
            return "0x" + value.ToString("X");
        }
    }
}
