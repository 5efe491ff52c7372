// Stand-in for the CAD system's .NET API: multiline styles and table styles (kept in dictionaries).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A multiline style: its name and the offsets of its lines from the multiline's axis.</summary>
    public partial class MlineStyle : DBObject
    {
        private string m_name = "";
        private List<double> m_offsets = new List<double>();

        public MlineStyle() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("name", m_name);
            fields.SetDoubles("offsets", m_offsets);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_name = fields.GetString("name", "");
            m_offsets = fields.GetDoubles("offsets").ToList();
        }

        public string Name
        {
            get => m_name;
            set { NoteModified(); m_name = value ?? ""; }
        }

        /// <summary>Offsets of the style's lines from the axis (unit scale; Standard: 0.5 and -0.5).</summary>
        internal List<double> ElementOffsets
        {
            get => m_offsets;
        }

        /// <summary>The Standard style of a new drawing.</summary>
        internal static MlineStyle CreateStandard() => new MlineStyle { Name = "Standard", m_offsets = new List<double> { 0.5, -0.5 } };
    }

    /// <summary>The kinds of table rows (flags).</summary>
    [Flags]
    public enum RowType
    {
        UnknownRow = 0,
        DataRow = 1,
        TitleRow = 2,
        HeaderRow = 4,
    }

    /// <summary>The margins of a table cell (flags).</summary>
    [Flags]
    public enum CellMargins
    {
        Top = 1,
        Left = 2,
        Bottom = 4,
        Right = 8,
    }

    /// <summary>Where a table cell's content sits.</summary>
    public enum CellAlignment
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
    }

    /// <summary>The kind of value of a table cell.</summary>
    public enum DataType
    {
        Unknown = 0,
        String = 4,
        CharString = 4,
    }

    /// <summary>The unit of a table cell's value.</summary>
    public enum UnitType
    {
        Unitless = 0,
        Distance = 1,
    }

    /// <summary>
    /// A table style: margins per cell style (_TITLE, _HEADER, _DATA), and per row type (title, header,
    /// data) the value type, alignment, text style and text height.
    /// </summary>
    public partial class TableStyle : DBObject
    {
        private static readonly RowType[] s_rowTypes = { RowType.TitleRow, RowType.HeaderRow, RowType.DataRow };
        private static readonly CellMargins[] s_margins = { CellMargins.Top, CellMargins.Left, CellMargins.Bottom, CellMargins.Right };

        private string m_name = "";
        // Per row type.
        private readonly Dictionary<RowType, ObjectId> m_textStyles = new Dictionary<RowType, ObjectId>();
        private readonly Dictionary<RowType, double> m_textHeights = new Dictionary<RowType, double>();
        private readonly Dictionary<RowType, CellAlignment> m_alignments = new Dictionary<RowType, CellAlignment>();
        private readonly Dictionary<RowType, DataType> m_dataTypes = new Dictionary<RowType, DataType>();
        private readonly Dictionary<RowType, UnitType> m_unitTypes = new Dictionary<RowType, UnitType>();
        // Per cell style name and margin.
        private readonly Dictionary<string, double> m_margins = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

        public TableStyle() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetString("name", m_name);
            foreach (RowType row in s_rowTypes)
            {
                if (m_textStyles.TryGetValue(row, out ObjectId ts)) fields.SetId("textStyle." + row, ts);
                if (m_textHeights.TryGetValue(row, out double h)) fields.SetDouble("textHeight." + row, h);
                if (m_alignments.TryGetValue(row, out CellAlignment a)) fields.SetEnum("alignment." + row, a);
                if (m_dataTypes.TryGetValue(row, out DataType d)) fields.SetEnum("dataType." + row, d);
                if (m_unitTypes.TryGetValue(row, out UnitType u)) fields.SetEnum("unitType." + row, u);
            }
            foreach (var pair in m_margins) fields.SetDouble("margin." + pair.Key, pair.Value);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_name = fields.GetString("name", "");
            m_textStyles.Clear();
            m_textHeights.Clear();
            m_alignments.Clear();
            m_dataTypes.Clear();
            m_unitTypes.Clear();
            m_margins.Clear();
            foreach (RowType row in s_rowTypes)
            {
                if (fields.Has("textStyle." + row)) m_textStyles[row] = fields.GetId("textStyle." + row);
                if (fields.Has("textHeight." + row)) m_textHeights[row] = fields.GetDouble("textHeight." + row);
                if (fields.Has("alignment." + row)) m_alignments[row] = fields.GetEnum<CellAlignment>("alignment." + row);
                if (fields.Has("dataType." + row)) m_dataTypes[row] = fields.GetEnum<DataType>("dataType." + row);
                if (fields.Has("unitType." + row)) m_unitTypes[row] = fields.GetEnum<UnitType>("unitType." + row);
            }
            foreach (string key in fields.Keys.Where(k => k.StartsWith("margin.", StringComparison.Ordinal)).ToList())
            {
                m_margins[key.Substring("margin.".Length)] = fields.GetDouble(key);
            }
        }

        public string Name
        {
            get => m_name;
            set { NoteModified(); m_name = value ?? ""; }
        }

        private static IEnumerable<RowType> Rows(int rowTypes) => s_rowTypes.Where(r => (rowTypes & (int)r) != 0);

        /// <summary>Sets margins (flags) of a cell style (_TITLE, _HEADER, _DATA).</summary>
        public void SetMargin(CellMargins margins, double value, string cellStyle)
        {
            NoteModified();
            foreach (CellMargins m in s_margins.Where(m => (margins & m) != 0))
            {
                m_margins[(cellStyle ?? "_DATA") + "." + m] = value;
            }
        }

        public void SetDataType(DataType dataType, UnitType unitType, RowType rowType)
        {
            NoteModified();
            foreach (RowType row in Rows((int)rowType))
            {
                m_dataTypes[row] = dataType;
                m_unitTypes[row] = unitType;
            }
        }

        public void SetAlignment(CellAlignment alignment, int rowTypes)
        {
            NoteModified();
            foreach (RowType row in Rows(rowTypes)) m_alignments[row] = alignment;
        }

        public void SetTextStyle(ObjectId textStyleId, int rowTypes)
        {
            NoteModified();
            foreach (RowType row in Rows(rowTypes)) m_textStyles[row] = textStyleId;
        }

        public void SetTextHeight(double height, int rowTypes)
        {
            NoteModified();
            foreach (RowType row in Rows(rowTypes)) m_textHeights[row] = height;
        }

        /// <summary>Text height of a row type (0.18 when never set).</summary>
        internal double TextHeightOf(RowType row) => m_textHeights.TryGetValue(row, out double h) ? h : 0.18;

        /// <summary>Alignment of a row type (TopLeft for data, TopCenter for title and header when never set).</summary>
        internal CellAlignment AlignmentOf(RowType row) =>
            m_alignments.TryGetValue(row, out CellAlignment a) ? a : row == RowType.DataRow ? CellAlignment.TopLeft : CellAlignment.TopCenter;
    }
}
