/*
 * Loads the disassembler configuration from an XML file with XmlSerializer. It then drops every
 * processor row whose instruction set cannot be activated, that is, where ActivateInstructionSet
 * returns null for the row's DLL and class. If tabs or processors are absent, a message box
 * reports it and the object is still returned unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    public class ReadXMLConfiguration
    {
        public static disassembler ReadDisassembler(string filename)
        {
            disassembler disassembler;
            List<disassembler.processorRow> list;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(disassembler));
            // FileMode.Open throws if the file does not exist. The file is only read, so it may
            // be read-only.
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                disassembler = xmlSerializer.Deserialize(fileStream) as disassembler;
            }
            if (disassembler.tab != null && disassembler.processor != null)
            {
                // Failing rows are collected first and removed afterwards, so the row arrays are
                // not altered while they are being walked.
                list = new List<disassembler.processorRow>();
                for (int i = 0; i < disassembler.tab.Count; i++)
                {
                    disassembler.processorRow[] processorRows = disassembler.tab[i].GetprocessorRows();
                    for (int j = 0; j < processorRows.Length; j++)
                    {
                        disassembler.processorRow row = processorRows[j];
                        if (DisassemblerSharedFunctions.ActivateInstructionSet(row.DLL, row._class) == null)
                        {
                            list.Add(row);
                        }
                    }
                }
                foreach (disassembler.processorRow item in list)
                {
                    disassembler.processor.Rows.Remove(item);
                }
            }
            else
            {
                MessageBox.Show("Error no disassembler processors present", "Error");
            }
            return disassembler;
        }
    }
}
