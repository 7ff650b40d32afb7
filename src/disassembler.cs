/*
 * Holds the configuration as a typed DataSet of two tables, tab and processor, joined by a hidden
 * tab_Id. Through the nested relation, ReadXml puts each processor element under its tab element
 * and copies the parent's id into the child, so GetprocessorRows finds a tab's processors. The
 * other columns are strings mapped to XML attributes and read back through the typed row
 * properties.
 */
using System;
using System.Data;
using System.Xml;

namespace MIPSDisassembler
{
    /// <summary>
    /// The configuration: tabs of processors, each processor naming the DLL and class of its
    /// instruction set. Read from DisassemblerConfiguration.xml.
    /// </summary>
    [Serializable]
    public class disassembler : DataSet
    {
        private tabDataTable tableTab;
        private processorDataTable tableProcessor;

        public disassembler()
        {
            this.DataSetName = "disassembler";
            this.tableTab = new tabDataTable();
            this.tableProcessor = new processorDataTable();
            this.Tables.Add(this.tableTab);
            this.Tables.Add(this.tableProcessor);
            // Nested means processor elements sit inside their tab element in the XML, not beside
            // it.
            DataRelation relation = new DataRelation("tab_processor", this.tableTab.Columns["tab_Id"], this.tableProcessor.Columns["tab_Id"]);
            relation.Nested = true;
            this.Relations.Add(relation);
        }

        public tabDataTable tab
        {
            get
            {
                return this.tableTab;
            }
        }

        public processorDataTable processor
        {
            get
            {
                return this.tableProcessor;
            }
        }

        /// <summary>
        /// XmlSerializer hands over the configuration file itself, not a DiffGram.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            // IgnoreSchema reads data into the tables the constructor built and drops elements or
            // attributes that match no table or column.
            this.ReadXml(reader, XmlReadMode.IgnoreSchema);
        }

        private static DataColumn AddColumn(DataTable table, string name, MappingType mapping)
        {
            DataColumn column = new DataColumn(name, typeof(string), null, mapping);
            table.Columns.Add(column);
            return column;
        }

        public class tabDataTable : DataTable
        {
            public tabDataTable() : base("tab")
            {
                DataColumn id = new DataColumn("tab_Id", typeof(int), null, MappingType.Hidden);
                // AutoIncrement gives each tab row its own id as it is added; Hidden keeps that id
                // out of the XML.
                id.AutoIncrement = true;
                this.Columns.Add(id);
                AddColumn(this, "name", MappingType.Attribute);
            }

            public int Count
            {
                get
                {
                    return this.Rows.Count;
                }
            }

            public tabRow this[int index]
            {
                get
                {
                    return (tabRow)this.Rows[index];
                }
            }

            protected override Type GetRowType()
            {
                return typeof(tabRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tabRow(builder);
            }
        }

        public class processorDataTable : DataTable
        {
            public processorDataTable() : base("processor")
            {
                AddColumn(this, "name", MappingType.Attribute);
                AddColumn(this, "DLL", MappingType.Attribute);
                AddColumn(this, "class", MappingType.Attribute);
                // Not auto-incremented: the relation fills it from the parent tab row.
                this.Columns.Add(new DataColumn("tab_Id", typeof(int), null, MappingType.Hidden));
            }

            /// <summary>
            /// GetRowType also sets the element type of the arrays GetChildRows returns, which lets
            /// GetprocessorRows cast to processorRow[].
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(processorRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new processorRow(builder);
            }
        }

        public class tabRow : DataRow
        {
            internal tabRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string name
            {
                get
                {
                    // A tab read without a name attribute holds DBNull here, and this cast then
                    // throws.
                    return (string)this["name"];
                }
            }

            public processorRow[] GetprocessorRows()
            {
                // Finds the relation by the tab_processor name the constructor gave it.
                return (processorRow[])this.GetChildRows(this.Table.ChildRelations["tab_processor"]);
            }
        }

        public class processorRow : DataRow
        {
            internal processorRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string name
            {
                get
                {
                    return (string)this["name"];
                }
            }

            public string DLL
            {
                get
                {
                    return (string)this["DLL"];
                }
            }

            public string _class
            {
                get
                {
                    return (string)this["class"];
                }
            }
        }
    }
}
