/*
 * Declares a callback type that receives one float argument and returns nothing.
 */
namespace MIPSDisassembler
{
    public delegate void UpdateProgressDelegate(float value);
}
