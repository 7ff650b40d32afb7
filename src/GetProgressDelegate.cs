/*
 * Declares a parameterless callback type whose only output is one float return value.
 */
namespace MIPSDisassembler
{
    public delegate float GetProgressDelegate();
}
