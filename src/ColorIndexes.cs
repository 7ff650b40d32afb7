/*
 * Holds one fixed coloured run of listing text. The constructor sets the start offset, length and
 * colour, and the three read-only properties return them through IColorIndexes.
 * MIPS32InstructionSet.Colorize creates these and passes a System.Drawing.Color as the colour.
 */
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    /// <summary>
    /// A run of listing text and the colour it is drawn in.
    /// </summary>
    public class ColorIndexes : IColorIndexes
    {
        private int offset;
        private int length;
        /// <summary>
        /// Typed as object because IColorIndexes declares ColorValue that way.
        /// </summary>
        private object colorValue;

        public ColorIndexes(int offset, int length, object colorValue)
        {
            this.offset = offset;
            this.length = length;
            this.colorValue = colorValue;
        }

        public int Offset
        {
            get
            {
                return this.offset;
            }
        }

        public int Length
        {
            get
            {
                return this.length;
            }
        }

        public object ColorValue
        {
            get
            {
                return this.colorValue;
            }
        }
    }
}
