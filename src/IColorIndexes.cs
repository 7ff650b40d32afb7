namespace MIPSDisassemblerShared
{
    /// <summary>
    /// A run of text to colour: Offset and Length in the coloured text, ColorValue a
    /// System.Drawing.Color.
    /// </summary>
    public interface IColorIndexes
    {
        int Offset { get; }
        int Length { get; }
        object ColorValue { get; }
    }
}
