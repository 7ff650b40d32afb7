/*
 * Serializable form of one instruction: its address as a string, its comment lines and its name.
 */
using System;
using System.Collections.Generic;

namespace MIPSDisassembler
{
    [Serializable]
    public class InstructionSerialized
    {
        public string address;
        public List<string> comments;
        public string name;
    }
}
