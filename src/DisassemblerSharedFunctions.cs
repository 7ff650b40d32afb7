/*
 * Creates an instruction set at run time from an assembly name and a type name. Any failure is
 * shown in a message box and returns null instead of throwing, so callers must check for null.
 */
using System;
using System.Windows.Forms;
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    public class DisassemblerSharedFunctions
    {
        public static IInstructionSet ActivateInstructionSet(string DLL, string _class)
        {
            try
            {
                System.Runtime.Remoting.ObjectHandle handle =
                        System.Activator.CreateInstance(DLL, _class);
                // The cast throws if the created object does not implement IInstructionSet, and
                // the catch below handles that; a null unwrap reaches the check that follows.
                IInstructionSet instructionSet = (IInstructionSet)handle.Unwrap();
                if (instructionSet == null)
                {
                    MessageBox.Show("Error processing " + (DLL + "," + _class), "Error loading");
                    return null;
                }
                return instructionSet;
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, goes into the message body,
                // and the assembly and class go into the caption.
                MessageBox.Show(e.ToString(), "Error processing " + (DLL + "," + _class));
                return null;
            }
        }
    }
}
