// The exchange (EDR) data set: which object data (OD) table each numeric object code's data goes to, loaded from TEDR_DataSet.xml.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SkaiTopas
{
    /// <summary>
    /// Rows are read from the data file TEDR_DataSet.xml that ships beside SkaiTopas.dll
    /// (DataSet.ReadXml, schema ignored): root &lt;TEDR_DataSet&gt;, one element per row,
    /// e.g. &lt;ODlenteles&gt;&lt;Kodas&gt;3125&lt;/Kodas&gt;&lt;Lentele&gt;Nuotek_linija&lt;/Lentele&gt;&lt;/ODlenteles&gt;.
    /// The data set is read-only once loaded.
    /// </summary>
    public partial class TEDR_DataSet : DataSet
    {
        /// <summary>Name of the data file read from the plug-in's own folder.</summary>
        public const string DataFileName = "TEDR_DataSet.xml";

        public ODlenteles_DataTable ODlenteles { get; }

        /// <summary>Object code to the name of its OD table.</summary>
        public Dictionary<int, string> CodeODtableNameCollection { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Builds the table and loads the rows from TEDR_DataSet.xml in the folder of
        /// SkaiTopas.dll. A missing or broken file throws, so Initialize() reports it.
        /// </summary>
        public TEDR_DataSet()
            : this(Path.Combine(Path.GetDirectoryName(typeof(TEDR_DataSet).Assembly.Location), DataFileName))
        {
        }

        /// <summary>Builds the table and loads the rows from the given data file.</summary>
        public TEDR_DataSet(string DataFile)
        {
            DataSetName = "TEDR_DataSet";

            ODlenteles = new ODlenteles_DataTable();
            Tables.Add(ODlenteles);

            if (!File.Exists(DataFile))
            {
                throw new FileNotFoundException("Nerastas EDR duomenų failas „" + DataFile + "“", DataFile);
            }

            ReadXml(DataFile, XmlReadMode.IgnoreSchema);
            AcceptChanges();

            foreach (DataRow row in ODlenteles.Rows)
            {
                CodeODtableNameCollection[(int)row[ODlenteles.KodasColumn]] = (string)row[ODlenteles.LenteleColumn];
            }
        }

        /// <summary>One row per object code that has object data; Kodas is unique.</summary>
        public partial class ODlenteles_DataTable : DataTable
        {
            public DataColumn KodasColumn { get; }
            public DataColumn LenteleColumn { get; }

            public ODlenteles_DataTable() : base("ODlenteles")
            {
                KodasColumn = Columns.Add("Kodas", typeof(int));
                KodasColumn.AllowDBNull = false;
                LenteleColumn = Columns.Add("Lentele", typeof(string));
                LenteleColumn.AllowDBNull = false;
                PrimaryKey = new[] { KodasColumn };
            }

            protected override DataTable CreateInstance() => new ODlenteles_DataTable();
        }
    }
}
