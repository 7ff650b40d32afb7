/*
 * Declares a callback type that takes no arguments and returns no value.
 */
namespace MIPSDisassembler
{
    public delegate void ProgressRunDelegate();
}
