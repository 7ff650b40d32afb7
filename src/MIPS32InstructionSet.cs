/*
 * Decodes big-endian MIPS32 words by masking each word down to its distinguishing fields and
 * looking that key up in a static table. The table is built once from the Add calls in
 * CreateDefinitions. GetInstructionDefinition handles two special words before the table: the
 * all-zero word and the 0x0411 prefix. Colorize is separate from decoding: it scans listing text
 * and returns green runs for '#' comments and blue runs for '$' register names.
 */
using System.Collections.Generic;
using System.Drawing;
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    /// <summary>
    /// The big-endian MIPS32 integer and CP0 instruction set that the configuration names.
    /// Each definition is keyed by the fields that tell it apart: the opcode, then the function
    /// field (SPECIAL, SPECIAL2, CP0 CO), the rt field (REGIMM) or the rs field (CP0).
    /// </summary>
    public class MIPS32InstructionSet : IInstructionSet
    {
        /// <summary>
        /// Each value is a primary opcode placed in bits 31-26, so it can be ORed with the
        /// function, rt or rs bits to form a table key.
        /// </summary>
        private const uint SPECIAL = 0x00000000;
        private const uint REGIMM = 0x04000000;
        private const uint COP0 = 0x40000000;
        /// <summary>
        /// This is COP0 with bit 25 set, the CO bit. It marks the CP0 operations that are chosen by
        /// their function field.
        /// </summary>
        private const uint CO = 0x42000000;
        private const uint SPECIAL2 = 0x70000000;

        /// <summary>
        /// The zero word would otherwise mask to key 0 and decode as SLL $zero, $zero, 0, so it is
        /// caught first and shown as NOP.
        /// </summary>
        private static readonly MIPS32InstructionDefinition nop =
            new MIPS32InstructionDefinition("NOP", "", ' ', InstructionType.NORMAL);
        /// <summary>
        /// The top half 0x0411 is REGIMM with rs = 0 and rt = 0x11, that is BGEZAL on $zero. It is
        /// caught before the table and shown as BAL.
        /// </summary>
        private static readonly MIPS32InstructionDefinition bal =
            new MIPS32InstructionDefinition("BAL", "b", 'r', InstructionType.SUBROUTINE_JUMP);
        /// <summary>
        /// Built during static initialisation. A duplicate key makes Dictionary.Add throw, which
        /// fails the whole type.
        /// </summary>
        private static readonly Dictionary<uint, MIPS32InstructionDefinition> definitions = CreateDefinitions();

        public string InstructionSetName
        {
            get
            {
                return "MIPS32";
            }
        }

        public IInstructionDefinition GetInstructionDefinition(uint instructionRaw)
        {
            uint key;
            MIPS32InstructionDefinition definition;

            if (instructionRaw == 0)
            {
                return nop;
            }
            // Only the top 16 bits are compared, so any 16-bit offset matches.
            if ((instructionRaw >> 16) == 0x0411)
            {
                return bal;
            }
            switch (instructionRaw >> 26)
            {
                case SPECIAL >> 26:
                case SPECIAL2 >> 26:
                    // Keeps the opcode and the 6-bit function field and ignores registers and
                    // shift amount. ADDU $v0, $a0, $a1 (0x00851021) masks to 0x21, which is
                    // SPECIAL | 0x21.
                    key = instructionRaw & 0xFC00003F;
                    break;
                case REGIMM >> 26:
                    // Keeps the opcode and the rt field (bits 20-16), where REGIMM puts the
                    // operation.
                    key = instructionRaw & 0xFC1F0000;
                    break;
                case COP0 >> 26:
                    // With bit 25 set, the opcode, CO bit and function are kept: ERET 0x42000018
                    // stays 0x42000018. Otherwise the opcode and rs are kept: MFC0 0x40086000
                    // masks to 0x40000000.
                    key = ((instructionRaw & CO) == CO) ? instructionRaw & 0xFE00003F : instructionRaw & 0xFFE00000;
                    break;
                default:
                    // Every other opcode is identified by bits 31-26 alone.
                    key = instructionRaw & 0xFC000000;
                    break;
            }
            if (definitions.TryGetValue(key, out definition))
            {
                return definition;
            }
            // Unknown keys return null, so callers must handle words the table lacks.
            return null;
        }

        /// <summary>
        /// Comments, from '#' to the end of their line, are green; register names are blue.
        /// </summary>
        public List<IColorIndexes> Colorize(string text)
        {
            // Positions not covered by a returned run stay in the default colour, since only
            // comments and registers produce runs.
            List<IColorIndexes> intervals = new List<IColorIndexes>();
            int i = 0;
            while (i < text.Length)
            {
                int end = i + 1;
                if (text[i] == '#')
                {
                    // The search starts at the '#' itself. That character is neither CR nor LF, so
                    // the run is always at least one character long.
                    end = text.IndexOfAny(new char[] { '\r', '\n' }, i);
                    if (end == -1)
                    {
                        end = text.Length;
                    }
                    intervals.Add(new ColorIndexes(i, end - i, Color.Green));
                }
                else if (text[i] == '$')
                {
                    // Takes the '$' plus any letters or digits after it. "ADDU $v0, $a0" gives a
                    // run at offset 5 with length 3. A '$' with no name after it gives a
                    // one-character run.
                    while (end < text.Length && char.IsLetterOrDigit(text[end]))
                    {
                        end++;
                    }
                    intervals.Add(new ColorIndexes(i, end - i, Color.Blue));
                }
                // end is always past i, so each pass moves forward and the loop ends.
                i = end;
            }
            return intervals;
        }

        /// <summary>
        /// Each Add call puts one key in the table. Keys must match the masks in
        /// GetInstructionDefinition, or their words would never be found.
        /// </summary>
        private static Dictionary<uint, MIPS32InstructionDefinition> CreateDefinitions()
        {
            Dictionary<uint, MIPS32InstructionDefinition> table = new Dictionary<uint, MIPS32InstructionDefinition>();
            InstructionType normal = InstructionType.NORMAL;
            InstructionType branch = InstructionType.BRANCH;

            // SPECIAL keys are the function field alone, because the SPECIAL opcode is 0.
            Add(table, SPECIAL | 0x00, "SLL", "dta", 'd', normal);
            Add(table, SPECIAL | 0x02, "SRL", "dta", 'd', normal);
            Add(table, SPECIAL | 0x03, "SRA", "dta", 'd', normal);
            Add(table, SPECIAL | 0x04, "SLLV", "dts", 'd', normal);
            Add(table, SPECIAL | 0x06, "SRLV", "dts", 'd', normal);
            Add(table, SPECIAL | 0x07, "SRAV", "dts", 'd', normal);
            Add(table, SPECIAL | 0x08, "JR", "s", ' ', normal);
            Add(table, SPECIAL | 0x09, "JALR", "ds", 'd', normal);
            Add(table, SPECIAL | 0x0A, "MOVZ", "dst", 'd', normal);
            Add(table, SPECIAL | 0x0B, "MOVN", "dst", 'd', normal);
            Add(table, SPECIAL | 0x0C, "SYSCALL", "e", ' ', normal);
            Add(table, SPECIAL | 0x0D, "BREAK", "e", ' ', normal);
            Add(table, SPECIAL | 0x0F, "SYNC", "", ' ', normal);
            Add(table, SPECIAL | 0x10, "MFHI", "d", 'd', normal);
            Add(table, SPECIAL | 0x11, "MTHI", "s", ' ', normal);
            Add(table, SPECIAL | 0x12, "MFLO", "d", 'd', normal);
            Add(table, SPECIAL | 0x13, "MTLO", "s", ' ', normal);
            Add(table, SPECIAL | 0x18, "MULT", "st", ' ', normal);
            Add(table, SPECIAL | 0x19, "MULTU", "st", ' ', normal);
            Add(table, SPECIAL | 0x1A, "DIV", "st", ' ', normal);
            Add(table, SPECIAL | 0x1B, "DIVU", "st", ' ', normal);
            Add(table, SPECIAL | 0x20, "ADD", "dst", 'd', normal);
            Add(table, SPECIAL | 0x21, "ADDU", "dst", 'd', normal);
            Add(table, SPECIAL | 0x22, "SUB", "dst", 'd', normal);
            Add(table, SPECIAL | 0x23, "SUBU", "dst", 'd', normal);
            Add(table, SPECIAL | 0x24, "AND", "dst", 'd', normal);
            Add(table, SPECIAL | 0x25, "OR", "dst", 'd', normal);
            Add(table, SPECIAL | 0x26, "XOR", "dst", 'd', normal);
            Add(table, SPECIAL | 0x27, "NOR", "dst", 'd', normal);
            Add(table, SPECIAL | 0x2A, "SLT", "dst", 'd', normal);
            Add(table, SPECIAL | 0x2B, "SLTU", "dst", 'd', normal);
            Add(table, SPECIAL | 0x30, "TGE", "st", ' ', normal);
            Add(table, SPECIAL | 0x31, "TGEU", "st", ' ', normal);
            Add(table, SPECIAL | 0x32, "TLT", "st", ' ', normal);
            Add(table, SPECIAL | 0x33, "TLTU", "st", ' ', normal);
            Add(table, SPECIAL | 0x34, "TEQ", "st", ' ', normal);
            Add(table, SPECIAL | 0x36, "TNE", "st", ' ', normal);

            // REGIMM keys carry the operation in the rt field, shifted into bits 20-16.
            Add(table, REGIMM | (0x00 << 16), "BLTZ", "sb", ' ', branch);
            Add(table, REGIMM | (0x01 << 16), "BGEZ", "sb", ' ', branch);
            Add(table, REGIMM | (0x02 << 16), "BLTZL", "sb", ' ', branch);
            Add(table, REGIMM | (0x03 << 16), "BGEZL", "sb", ' ', branch);
            Add(table, REGIMM | (0x08 << 16), "TGEI", "si", ' ', normal);
            Add(table, REGIMM | (0x09 << 16), "TGEIU", "si", ' ', normal);
            Add(table, REGIMM | (0x0A << 16), "TLTI", "si", ' ', normal);
            Add(table, REGIMM | (0x0B << 16), "TLTIU", "si", ' ', normal);
            Add(table, REGIMM | (0x0C << 16), "TEQI", "si", ' ', normal);
            Add(table, REGIMM | (0x0E << 16), "TNEI", "si", ' ', normal);
            // Key 0x04110000 is BGEZAL. Words whose rs is $zero never reach it, because they
            // return the BAL definition first.
            Add(table, REGIMM | (0x10 << 16), "BLTZAL", "sb", 'r', InstructionType.SUBROUTINE_JUMP);
            Add(table, REGIMM | (0x11 << 16), "BGEZAL", "sb", 'r', InstructionType.SUBROUTINE_JUMP);
            Add(table, REGIMM | (0x12 << 16), "BLTZALL", "sb", 'r', normal);
            Add(table, REGIMM | (0x13 << 16), "BGEZALL", "sb", 'r', normal);

            // Plain opcodes are shifted into bits 31-26 to match the default mask.
            Add(table, 0x02u << 26, "J", "j", ' ', InstructionType.JUMP);
            Add(table, 0x03u << 26, "JAL", "j", 'r', InstructionType.SUBROUTINE_CALL);
            Add(table, 0x04u << 26, "BEQ", "stb", ' ', branch);
            Add(table, 0x05u << 26, "BNE", "stb", ' ', branch);
            Add(table, 0x06u << 26, "BLEZ", "sb", ' ', branch);
            Add(table, 0x07u << 26, "BGTZ", "sb", ' ', branch);
            Add(table, 0x08u << 26, "ADDI", "tsi", 't', normal);
            Add(table, 0x09u << 26, "ADDIU", "tsi", 't', normal);
            Add(table, 0x0Au << 26, "SLTI", "tsi", 't', normal);
            Add(table, 0x0Bu << 26, "SLTIU", "tsi", 't', normal);
            Add(table, 0x0Cu << 26, "ANDI", "tsu", 't', normal);
            Add(table, 0x0Du << 26, "ORI", "tsu", 't', normal);
            Add(table, 0x0Eu << 26, "XORI", "tsu", 't', normal);
            Add(table, 0x0Fu << 26, "LUI", "tu", 't', normal);
            Add(table, 0x14u << 26, "BEQL", "stb", ' ', branch);
            Add(table, 0x15u << 26, "BNEL", "stb", ' ', branch);
            Add(table, 0x16u << 26, "BLEZL", "sb", ' ', branch);
            Add(table, 0x17u << 26, "BGTZL", "sb", ' ', branch);
            Add(table, 0x20u << 26, "LB", "tm", 't', normal);
            Add(table, 0x21u << 26, "LH", "tm", 't', normal);
            Add(table, 0x22u << 26, "LWL", "tm", 't', normal);
            Add(table, 0x23u << 26, "LW", "tm", 't', normal);
            Add(table, 0x24u << 26, "LBU", "tm", 't', normal);
            Add(table, 0x25u << 26, "LHU", "tm", 't', normal);
            Add(table, 0x26u << 26, "LWR", "tm", 't', normal);
            Add(table, 0x28u << 26, "SB", "tm", ' ', normal);
            Add(table, 0x29u << 26, "SH", "tm", ' ', normal);
            Add(table, 0x2Au << 26, "SWL", "tm", ' ', normal);
            Add(table, 0x2Bu << 26, "SW", "tm", ' ', normal);
            Add(table, 0x2Eu << 26, "SWR", "tm", ' ', normal);
            // "km" shows the operation from the rt field, then offset(base).
            Add(table, 0x2Fu << 26, "CACHE", "km", ' ', normal);
            Add(table, 0x30u << 26, "LL", "tm", 't', normal);
            Add(table, 0x33u << 26, "PREF", "km", ' ', normal);
            Add(table, 0x38u << 26, "SC", "tm", 't', normal);

            // SPECIAL2 keys use the same opcode-plus-function mask as SPECIAL.
            Add(table, SPECIAL2 | 0x00, "MADD", "st", ' ', normal);
            Add(table, SPECIAL2 | 0x01, "MADDU", "st", ' ', normal);
            Add(table, SPECIAL2 | 0x02, "MUL", "dst", 'd', normal);
            Add(table, SPECIAL2 | 0x04, "MSUB", "st", ' ', normal);
            Add(table, SPECIAL2 | 0x05, "MSUBU", "st", ' ', normal);
            Add(table, SPECIAL2 | 0x20, "CLZ", "ds", 'd', normal);
            Add(table, SPECIAL2 | 0x21, "CLO", "ds", 'd', normal);
            Add(table, SPECIAL2 | 0x3F, "SDBBP", "e", ' ', normal);

            // MFC0 and MTC0 are keyed by rs in bits 25-21. Their operands are rt, the CP0 register
            // number and an optional select.
            Add(table, COP0 | (0x00 << 21), "MFC0", "tcl", 't', normal);
            Add(table, COP0 | (0x04 << 21), "MTC0", "tcl", ' ', normal);
            // CO keys combine opcode, CO bit and function, matching the 0xFE00003F mask.
            Add(table, CO | 0x01, "TLBR", "", ' ', normal);
            Add(table, CO | 0x02, "TLBWI", "", ' ', normal);
            Add(table, CO | 0x06, "TLBWR", "", ' ', normal);
            Add(table, CO | 0x08, "TLBP", "", ' ', normal);
            Add(table, CO | 0x18, "ERET", "", ' ', normal);
            Add(table, CO | 0x1F, "DERET", "", ' ', normal);
            Add(table, CO | 0x20, "WAIT", "", ' ', normal);
            return table;
        }

        private static void Add(Dictionary<uint, MIPS32InstructionDefinition> table, uint key, string name, string format, char written, InstructionType instructionType)
        {
            // Throws on a key already present, so each key can appear only once in the table.
            table.Add(key, new MIPS32InstructionDefinition(name, format, written, instructionType));
        }
    }
}
