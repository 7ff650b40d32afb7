namespace MIPSDisassemblerShared
{
    /// <summary>
    /// How an instruction passes control: the listing names references by it.
    /// </summary>
    public enum InstructionType
    {
        NORMAL,
        JUMP,
        BRANCH,
        SUBROUTINE_CALL,
        SUBROUTINE_JUMP
    }
}
