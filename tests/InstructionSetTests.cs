/*
 * Decodes single MIPS32 words through MIPS32InstructionSet and checks what each definition
 * reports: the text, branch target, register list, written register and instruction type. It also
 * checks the colour intervals that Colorize returns for a listing line. Decode is the only path
 * into the parser. It looks up a definition, sizes the results array from it, calls Parse and
 * copies the first result out. So every word passed to it must have a definition, and the words
 * with no definition are tested against GetInstructionDefinition directly.
 */
using System.Collections.Generic;
using System.Drawing;
using MIPSDisassembler;
using MIPSDisassemblerShared;
using Xunit;

public class InstructionSetTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own instruction set.
    /// </summary>
    private MIPS32InstructionSet instructionSet = new MIPS32InstructionSet();

    /// <summary>
    /// Holds what one Parse call hands back through its return value, its register list and its ref
    /// arguments.
    /// </summary>
    private class Decoded
    {
        public string Text;
        public uint Target;
        public List<string> Registers = new List<string>();
        public object Writes;
        public InstructionType Type;
    }

    /// <summary>
    /// With the default address 0x80001000, targets print as 0x8000xxxx.
    /// </summary>
    private Decoded Decode(uint raw, uint address = 0x80001000)
    {
        IInstructionDefinition definition = instructionSet.GetInstructionDefinition(raw);
        Decoded decoded = new Decoded();
        object[] results = new object[definition.GetCountInstrResults()];
        // Target starts at 0, so the uint.MaxValue seen for JR and LW is written by Parse itself.
        decoded.Target = 0;
        decoded.Text = definition.Parse(address, raw, decoded.Registers, ref decoded.Target, ref results);
        // Reading results[0] needs at least one result slot; a definition that reports zero makes
        // this line throw.
        decoded.Writes = results[0];
        decoded.Type = definition.GetInstructionType();
        return decoded;
    }

    [Fact]
    public void JumpsTargetTheirRegionAndJalWritesRa()
    {
        // Index 0x400 << 2 = 0x1000, joined with the top four bits of the address, gives
        // 0x80001000.
        Decoded j = Decode(0x08000400);
        Assert.Equal("J 0x80001000", j.Text);
        Assert.Equal(0x80001000u, j.Target);
        Assert.Equal(InstructionType.JUMP, j.Type);
        Assert.Null(j.Writes);

        // The delay slot of a jump at 0x8FFFFFFC is 0x90000000, and its 0x9 region, not the 0x8 of
        // the jump, joins index 0x10 << 2 = 0x40 to give 0x90000040.
        Decoded jal = Decode(0x0C000010, 0x8FFFFFFC);
        Assert.Equal("JAL 0x90000040", jal.Text);
        Assert.Equal(0x90000040u, jal.Target);
        Assert.Equal(InstructionType.SUBROUTINE_CALL, jal.Type);
        Assert.Equal("$ra", jal.Writes);
        Assert.Empty(jal.Registers);
    }

    [Fact]
    public void BranchesTargetRelativeToTheDelaySlot()
    {
        // Offset 0xFFFF is -1 word, or -4 bytes, added to the delay slot 0x80001004, which lands
        // back on the branch itself.
        Decoded beq = Decode(0x1040FFFF);
        Assert.Equal("BEQ $v0, $zero, 0x80001000", beq.Text);
        Assert.Equal(0x80001000u, beq.Target);
        Assert.Equal(InstructionType.BRANCH, beq.Type);
        Assert.Equal(new[] { "$v0", "$zero" }, beq.Registers);

        // Offset 3 gives 0x80001004 + 0xC = 0x80001010; the BLTZ below has offset 1 and gives
        // 0x80001008.
        Assert.Equal("BGTZ $a0, 0x80001010", Decode(0x1C800003).Text);
        Assert.Equal("BLTZ $a1, 0x80001008", Decode(0x04A00001).Text);
        Assert.Equal(InstructionType.BRANCH, Decode(0x54A60002).Type);
        Assert.Equal("BNEL $a1, $a2, 0x8000100C", Decode(0x54A60002).Text);
        Assert.Equal(InstructionType.BRANCH, Decode(0x04A30001).Type);
    }

    [Fact]
    public void BranchAndLinkIsASubroutineJump()
    {
        // rt 0x11 with rs $zero prints as BAL with no register operand.
        Decoded bal = Decode(0x04110003);
        Assert.Equal("BAL 0x80001010", bal.Text);
        Assert.Equal(InstructionType.SUBROUTINE_JUMP, bal.Type);
        Assert.Equal("$ra", bal.Writes);

        Decoded bgezal = Decode(0x04910003);
        Assert.Equal("BGEZAL $a0, 0x80001010", bgezal.Text);
        Assert.Equal(InstructionType.SUBROUTINE_JUMP, bgezal.Type);
        // rt 16 is also a subroutine jump, while rt 19 is reported as NORMAL.
        Assert.Equal(InstructionType.SUBROUTINE_JUMP, Decode(0x04900003).Type);
        Assert.Equal(InstructionType.NORMAL, Decode(0x04930003).Type);
    }

    [Fact]
    public void RegisterJumpsHaveNoTarget()
    {
        Decoded jr = Decode(0x03E00008);
        Assert.Equal("JR $ra", jr.Text);
        Assert.Equal(uint.MaxValue, jr.Target);
        Assert.Equal(InstructionType.NORMAL, jr.Type);

        Decoded jalr = Decode(0x0320F809);
        // rd 31 prints before rs 25 and is the register written.
        Assert.Equal("JALR $ra, $t9", jalr.Text);
        Assert.Equal(uint.MaxValue, jalr.Target);
        Assert.Equal("$ra", jalr.Writes);
    }

    [Fact]
    public void LoadsAndStoresUseOffsetBase()
    {
        // The registers list rt before base, in the same order as the text.
        Decoded lw = Decode(0x8FBF001C);
        Assert.Equal("LW $ra, 0x1C($sp)", lw.Text);
        Assert.Equal(new[] { "$ra", "$sp" }, lw.Registers);
        Assert.Equal("$ra", lw.Writes);
        Assert.Equal(uint.MaxValue, lw.Target);

        Decoded sb = Decode(0xA088FFE0);
        // Offset 0xFFE0 prints signed as -0x20, and a store writes no register; 0x7FFF below is
        // the largest positive offset.
        Assert.Equal("SB $t0, -0x20($a0)", sb.Text);
        Assert.Null(sb.Writes);
        Assert.Equal("LBU $t1, 0x7FFF($gp)", Decode(0x93897FFF).Text);
    }

    [Fact]
    public void ImmediatesAreSignedOnlyWhereTheInstructionIs()
    {
        // LUI and ORI show their 16 bits unsigned, while ADDIU shows 0xFFE0 as -0x20; the SLL
        // shift (0x4080 >> 6) & 0x1F = 2 prints in hex.
        Assert.Equal("LUI $a0, 0x8000", Decode(0x3C048000).Text);
        Assert.Equal("ORI $a0, $a0, 0xFFFF", Decode(0x3484FFFF).Text);
        Assert.Equal("ADDIU $sp, $sp, -0x20", Decode(0x27BDFFE0).Text);
        Assert.Equal("SLL $t0, $t1, 0x2", Decode(0x00094080).Text);
        Assert.Equal("ADDU $v0, $a0, $a1", Decode(0x00851021).Text);
        Assert.Equal("$v0", Decode(0x00851021).Writes);
    }

    [Fact]
    public void ZeroIsNopAndSpecialFormsDecode()
    {
        // The all-zero word prints as NOP rather than as a shift of $zero, and lists no registers.
        Decoded nop = Decode(0x00000000);
        Assert.Equal("NOP", nop.Text);
        Assert.Null(nop.Writes);
        Assert.Empty(nop.Registers);

        Assert.Equal("SYSCALL", Decode(0x0000000C).Text);
        // Coprocessor 0 registers print by number, and MTC0 adds its select field, here 1.
        Assert.Equal("MFC0 $t0, $12", Decode(0x40086000).Text);
        Assert.Equal("MTC0 $t0, $16, 0x1", Decode(0x40888001).Text);
        Assert.Equal("ERET", Decode(0x42000018).Text);
        Assert.Equal("MUL $v0, $a0, $a1", Decode(0x70851002).Text);
    }

    [Fact]
    public void WordsOutsideTheIntegerSetAreNotDecoded()
    {
        // COP1 and LWC1 words, and function fields 1 and 0x19 beside SLL's 0 and ERET's 0x18, have
        // no definition.
        Assert.Null(instructionSet.GetInstructionDefinition(0x46020000));
        Assert.Null(instructionSet.GetInstructionDefinition(0xC7A00010));
        Assert.Null(instructionSet.GetInstructionDefinition(0x00000001));
        Assert.Null(instructionSet.GetInstructionDefinition(0x42000019));
    }

    [Fact]
    public void ColorizeMarksRegistersAndCommentsToTheLineEnd()
    {
        // The $a0 inside the comment gets no register interval of its own, and the comment
        // interval stops at the newline, leaving .end out, so three intervals result.
        string text = "80000000:\t27BDFFE0\tADDIU $sp, $sp, -0x20\t# $a0 kept\n.end";
        List<IColorIndexes> intervals = instructionSet.Colorize(text);

        Assert.Equal(3, intervals.Count);
        Assert.Equal("$sp", text.Substring(intervals[0].Offset, intervals[0].Length));
        Assert.Equal("$sp", text.Substring(intervals[1].Offset, intervals[1].Length));
        Assert.Equal("# $a0 kept", text.Substring(intervals[2].Offset, intervals[2].Length));
        Assert.Equal(Color.Blue, (Color)intervals[0].ColorValue);
        Assert.NotEqual(intervals[0].ColorValue, intervals[2].ColorValue);
    }
}
