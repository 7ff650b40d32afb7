/*
 * Holds the state of one disassembled instruction: its address, raw word, name, comments, parent
 * and exit links, and the definition that decodes it. InstructionText, Registers and
 * InstrDefResults are not stored. Each read calls the definition's Parse again with a fresh
 * results array. Each of those reads passes the target field by reference, so a read can change
 * Target. With no definition set, these views fall back to an empty string, null or NORMAL rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    public class Instruction : IInstruction
    {
        /// <summary>
        /// Address and Target start at UInt32.MaxValue rather than zero, and the raw word starts at
        /// zero. Every list and reference field starts null, so readers of Parents, Exits, Comment
        /// or IsEnd get null until something assigns them.
        /// </summary>
        public Instruction()
        {
            this.address = UInt32.MaxValue;
            this.name = null;
            this.comment = null;
            this.instructionRaw = 0;
            this.parents = null;
            this.target = UInt32.MaxValue;
            isFunction = false;
            exits = null;
            isEnd = null;
            instructionDefinition = null;
            inputRegisters = null;
        }
        /// <summary>
        /// The parents list is stored by reference, not copied, so later changes the caller makes
        /// to that list show up through Parents.
        /// </summary>
        public Instruction(UInt32 address, UInt32 instructionRaw, List<IInstruction> parents)
        {
            this.address = address;
            this.name = null;
            this.comment = null;
            this.instructionRaw = instructionRaw;
            this.parents = parents;
            this.target = UInt32.MaxValue;
            isFunction = false;
            exits = null;
            isEnd = null;
            instructionDefinition = null;
            inputRegisters = null;
        }
        #region IInstruction Members

        public virtual string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public virtual List<string> Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        public virtual UInt32 InstructionRaw
        {
            get
            {
                return this.instructionRaw;
            }
            set
            {
                this.instructionRaw = value;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no definition is set, unlike Registers and
        /// InstrDefResults.
        /// </summary>
        public virtual string InstructionText
        {
            get
            {
                if (this.instructionDefinition != null)
                {
                    object[] instrDefResults = new object[instructionDefinition.GetCountInstrResults()];

                    // A null register list tells Parse to skip collecting registers. The result
                    // array exists only because Parse requires it, and it is discarded here.
                    return instructionDefinition.Parse(this.address, this.instructionRaw, null, ref this.target, ref instrDefResults);
                }
                else
                {
                    return "";
                }
            }
        }

        public virtual List<IInstruction> Parents
        {
            get
            {
                return this.parents;
            }
            set
            {
                this.parents = value;
            }
        }

        /// <summary>
        /// Builds a new list on every read by running the full Parse and keeping only the registers
        /// it collects. Returns null when no definition is set.
        /// </summary>
        public virtual List<string> Registers
        {
            get
            {
                if (instructionDefinition != null)
                {
                    List<string> registers = new List<string>();
                    object[] instrDefResults = new object[instructionDefinition.GetCountInstrResults()];
                    instructionDefinition.Parse(this.address, this.instructionRaw, registers, ref this.target, ref instrDefResults);
                    return registers;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A stored list, separate from the computed Registers, that nothing in this class fills.
        /// </summary>
        public virtual List<string> InputRegisters
        {
            get
            {
                return this.inputRegisters;
            }
            set
            {
                this.inputRegisters = value;
            }
        }

        public virtual UInt32 Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        public virtual UInt32 Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Runs the same Parse as InstructionText but returns the results array, sized by
        /// GetCountInstrResults, instead of the text. Each read allocates a new array.
        /// </summary>
        public virtual object[] InstrDefResults
        {
            get
            {
                if (instructionDefinition != null)
                {
                    object[] instrDefResults = new object[instructionDefinition.GetCountInstrResults()];
                    instructionDefinition.Parse(this.address, this.instructionRaw, null, ref this.target, ref instrDefResults);
                    return instrDefResults;
                }
                else
                {
                    return null;
                }
            }
        }

        public virtual bool IsFunction
        {
            get
            {
                return this.isFunction;
            }
            set
            {
                this.isFunction = value;
            }
        }

        public virtual List<IInstruction> Exits
        {
            get
            {
                return this.exits;
            }
            set
            {
                this.exits = value;
            }
        }

        /// <summary>
        /// Comes from the definition rather than the Name field, and is null without a definition.
        /// </summary>
        public virtual string InstructionName
        {
            get
            {
                if (this.instructionDefinition != null)
                {
                    return this.instructionDefinition.GetName();
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Holds an instruction reference, not a bool, and is null by default.
        /// </summary>
        public virtual IInstruction IsEnd
        {
            get
            {
                return this.isEnd;
            }
            set
            {
                this.isEnd = value;
            }
        }

        public virtual IInstructionDefinition InstructionDefinition
        {
            get
            {
                return this.instructionDefinition;
            }
            set
            {
                this.instructionDefinition = value;
            }
        }

        /// <summary>
        /// Falls back to InstructionType.NORMAL when no definition is set, so undecoded words are
        /// treated as ordinary instructions.
        /// </summary>
        public virtual InstructionType InstrType
        {
            get
            {
                if (this.instructionDefinition != null)
                {
                    return this.instructionDefinition.GetInstructionType();
                }
                else
                    return InstructionType.NORMAL;
            }
        }

        #endregion

        private string name;
        private List<string> comment;
        private UInt32 instructionRaw;
        private List<IInstruction> parents;
        private List<string> inputRegisters;
        /// <summary>
        /// This must stay a field, not an auto-property, because the computed properties pass it to
        /// Parse by ref.
        /// </summary>
        private UInt32 target;
        private UInt32 address;
        private bool isFunction;
        private List<IInstruction> exits;
        private IInstruction isEnd;
        private IInstructionDefinition instructionDefinition;
    }
}
