/*
 * Disassembles word images written by FormDriver.Image with the MIPS32 instruction set and checks
 * what the analysis finds: subroutine entries with callers, exits, end mark, name and input
 * registers, the parents of branch and jump targets, and where each file starts in the instruction
 * array. The bool given to Disassemble is passed on to SetDisassemblyVariables; with true, entries
 * get sub_ names, with false they stay unnamed.
 */
using System.Collections.Generic;
using MIPSDisassembler;
using MIPSDisassemblerShared;
using Xunit;

public class DisassemblyContentsTests
{
    private static DisassemblyContents Disassemble(bool newDisassembly, params DisassembledFileDetails[] files)
    {
        DisassemblyContents contents = new DisassemblyContents();
        contents.SetDisassemblyVariables(new MIPS32InstructionSet(), new List<DisassembledFileDetails>(files), newDisassembly);
        contents.Disassemble();
        return contents;
    }

    private static DisassembledFileDetails File(uint startAddress, params uint[] words)
    {
        // Reads the file back so the length passed is its byte count, four per word.
        byte[] binary = System.IO.File.ReadAllBytes(FormDriver.Image(words));
        return new DisassembledFileDetails("image", startAddress, (uint)binary.Length, binary);
    }

    [Fact]
    public void CallsMakeEntriesWithExitsEndAndName()
    {
        DisassemblyContents contents = Disassemble(true, File(0x80000000, FormDriver.Program));
        // Index 8 is 0x80000020, the JAL target: Program starts at 0x80000000 and each index steps
        // four bytes.
        IInstruction entry = contents.instructions[8];

        Assert.True(entry.IsFunction);
        Assert.Equal("sub_80000020", entry.Name);
        Assert.Same(contents.instructions[3], Assert.Single(entry.Parents));
        Assert.Same(contents.instructions[10], Assert.Single(entry.Exits));
        // The only exit is the JR at index 10, so the end mark falls on its delay slot at 11, and
        // index 12 belongs to no subroutine.
        Assert.Same(entry, contents.instructions[11].IsEnd);
        Assert.Null(contents.instructions[12].IsEnd);
        Assert.Equal(new[] { "$a0", "$a1" }, entry.InputRegisters);
        Assert.Equal(100f, contents.GetProgress());
    }

    [Fact]
    public void BranchAndJumpTargetsGetParentsButAreNoEntries()
    {
        DisassemblyContents contents = Disassemble(true, File(0x80000000, FormDriver.Program));

        // The BEQ at 5 targets 7 and the J at 7 targets 0; each target gets its source as parent
        // yet is no function.
        Assert.Same(contents.instructions[5], Assert.Single(contents.instructions[7].Parents));
        Assert.False(contents.instructions[7].IsFunction);
        Assert.Same(contents.instructions[7], Assert.Single(contents.instructions[0].Parents));
        Assert.False(contents.instructions[0].IsFunction);
        Assert.Null(contents.instructions[0].Name);
    }

    [Fact]
    public void OpenDisassemblyNamesNothing()
    {
        DisassemblyContents contents = Disassemble(false, File(0x80000000, FormDriver.Program));

        Assert.True(contents.instructions[8].IsFunction);
        Assert.Null(contents.instructions[8].Name);
    }

    [Fact]
    public void ExitsStopAtTheNextEntryAndTheEndIsTheLastExitsDelaySlot()
    {
        // Entries at 2 and 7: the first subroutine's exits stop at the JR at 6, as 7 starts the
        // next entry, and 7, the delay slot of that last exit, is also the first one's end.
        DisassemblyContents contents = Disassemble(true, File(0x80000000,
            0x0C000002, // 80000000 JAL 0x80000008
            0x0C000007, // 80000004 JAL 0x8000001C
            0x10800002, // 80000008 BEQ $a0, $zero, 0x80000014
            0x00000000, // 8000000C NOP
            0x03E00008, // 80000010 JR $ra
            0x00000000, // 80000014 NOP
            0x03E00008, // 80000018 JR $ra
            0x03E00008, // 8000001C JR $ra
            0x00000000)); // 80000020 NOP

        IInstruction first = contents.instructions[2];
        Assert.Equal(new[] { contents.instructions[4], contents.instructions[6] }, first.Exits);
        Assert.Same(first, contents.instructions[7].IsEnd);
        Assert.Same(contents.instructions[7], Assert.Single(contents.instructions[7].Exits));
        Assert.Same(contents.instructions[7], contents.instructions[8].IsEnd);
    }

    [Fact]
    public void InputsAreArgumentsReadBeforeTheSubroutineWritesThem()
    {
        DisassemblyContents contents = Disassemble(true, File(0x80000000,
            0x0C000002, // 80000000 JAL 0x80000008
            0x00000000, // 80000004 NOP
            0x24050001, // 80000008 ADDIU $a1, $zero, 0x1
            0x00A71021, // 8000000C ADDU $v0, $a1, $a3
            0x24C60001, // 80000010 ADDIU $a2, $a2, 0x1
            0x03E00008, // 80000014 JR $ra
            0x00000000, // 80000018 NOP
            0x00801021)); // 8000001C ADDU $v0, $a0, $zero

        // $a1 is written at index 2 before being read at 3, and $a0 is read only after the return,
        // so $a3 is the sole input.
        Assert.Equal(new[] { "$a3" }, contents.instructions[2].InputRegisters);
    }

    [Fact]
    public void FilesFollowEachOtherInTheInstructionArray()
    {
        // The file at 0x80100000 is listed first, so it fills indices 0 and 1 despite its higher
        // address; its JAL reaches index 3 in the second file.
        DisassemblyContents contents = Disassemble(true,
            File(0x80100000, 0x0C000001, 0x00000000), // JAL 0x80000004
            File(0x80000000, 0x00000000, 0x03E00008, 0x00000000));

        Assert.Equal(0, contents.binaryData[0].offsetInInstructions);
        Assert.Equal(2, contents.binaryData[1].offsetInInstructions);
        Assert.Equal(0x80000004u, contents.instructions[3].Address);
        Assert.True(contents.instructions[3].IsFunction);
        Assert.Null(contents.instructions[3].InputRegisters);
    }
}
