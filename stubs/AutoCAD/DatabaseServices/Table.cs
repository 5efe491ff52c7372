// Stand-in for the CAD system's .NET API: tables (Table) with their cells, rows, columns and merged ranges.
// Drawing file: rowHeight.N and columnWidth.N lists, cell.N = "<row> <column>|<alignment or ->|<text height or ->|<text>"
// for each cell with a value, merge.N = "<top> <left> <bottom> <right>", plus position, direction, tableStyle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Table : Entity
    {
        internal sealed class CellData
        {
            public string Text = "";
            public CellAlignment? Alignment;
            public double? TextHeight;
        }

        internal List<double> m_rowHeights = new List<double> { 1.0 };
        internal List<double> m_columnWidths = new List<double> { 10.0 };
        // Per row, per column.
        internal List<List<CellData>> m_cells = new List<List<CellData>> { new List<CellData> { new CellData() } };
        internal List<int[]> m_merges = new List<int[]>();
        private Point3d m_position;
        private Vector3d m_direction = Vector3d.XAxis;
        private Vector3d m_normal = Vector3d.ZAxis;
        private ObjectId m_tableStyle;

        /// <summary>A table of one row and one column.</summary>
        public Table() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetDoubleList("rowHeight", m_rowHeights);
            fields.SetDoubleList("columnWidth", m_columnWidths);
            var cells = new List<string>();
            for (int r = 0; r < m_cells.Count; r++)
            {
                for (int c = 0; c < m_cells[r].Count; c++)
                {
                    CellData d = m_cells[r][c];
                    if (d.Text.Length == 0 && !d.Alignment.HasValue && !d.TextHeight.HasValue) continue;
                    cells.Add(r.ToString(CultureInfo.InvariantCulture) + " " + c.ToString(CultureInfo.InvariantCulture) + "|"
                        + (d.Alignment.HasValue ? d.Alignment.Value.ToString() : "-") + "|"
                        + (d.TextHeight.HasValue ? DrawingFields.FormatDouble(d.TextHeight.Value) : "-") + "|" + d.Text);
                }
            }
            fields.SetStrings("cell", cells);
            fields.SetList("merge", m_merges, m => string.Join(" ", m.Select(i => i.ToString(CultureInfo.InvariantCulture))));
            fields.SetPoint3d("position", m_position);
            fields.SetVector3d("direction", m_direction);
            fields.SetVector3d("normal", m_normal);
            fields.SetId("tableStyle", m_tableStyle);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_rowHeights = fields.GetDoubleList("rowHeight");
            m_columnWidths = fields.GetDoubleList("columnWidth");
            m_cells = m_rowHeights.Select(h => m_columnWidths.Select(w => new CellData()).ToList()).ToList();
            foreach (string s in fields.GetStrings("cell"))
            {
                string[] parts = s.Split(new[] { '|' }, 4);
                string[] rc = parts[0].Split(' ');
                int r = int.Parse(rc[0], CultureInfo.InvariantCulture), c = int.Parse(rc[1], CultureInfo.InvariantCulture);
                if (r >= m_cells.Count || c >= m_columnWidths.Count) continue;
                CellData d = m_cells[r][c];
                if (parts.Length > 1 && parts[1] != "-") d.Alignment = (CellAlignment)Enum.Parse(typeof(CellAlignment), parts[1]);
                if (parts.Length > 2 && parts[2] != "-") d.TextHeight = DrawingFields.ParseDouble(parts[2]);
                d.Text = parts.Length > 3 ? parts[3] : "";
            }
            m_merges = fields.GetList("merge", s => s.Split(' ').Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray());
            m_position = fields.GetPoint3d("position");
            m_direction = fields.GetVector3d("direction", Vector3d.XAxis);
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_tableStyle = fields.GetId("tableStyle");
        }

        internal override void DeepCopyFields()
        {
            m_rowHeights = new List<double>(m_rowHeights);
            m_columnWidths = new List<double>(m_columnWidths);
            m_cells = m_cells.Select(row => row.Select(d => new CellData { Text = d.Text, Alignment = d.Alignment, TextHeight = d.TextHeight }).ToList()).ToList();
            m_merges = m_merges.Select(m => (int[])m.Clone()).ToList();
        }

        // ---- placement and style ----

        /// <summary>The table's top left corner.</summary>
        public Point3d Position
        {
            get => m_position;
            set
            {
                NoteModified();
                m_position = value;
            }
        }

        /// <summary>The table style (the drawing's Standard table style when never set).</summary>
        public ObjectId TableStyle
        {
            get
            {
                if (!m_tableStyle.IsNull) return m_tableStyle;
                Database db = TablesDatabase;
                var styles = db?.TableStyleDictionaryId.Target as DBDictionary;
                return styles != null && styles.Contains("Standard") ? styles.GetAt("Standard") : ObjectId.Null;
            }
            set
            {
                NoteModified();
                m_tableStyle = value;
            }
        }

        internal TableStyle Style => TableStyle.Target as TableStyle;

        // ---- size ----

        public RowsCollection Rows => new RowsCollection(this);

        public ColumnsCollection Columns => new ColumnsCollection(this);

        public void InsertRows(int row, double height, int rows)
        {
            if (row < 0 || row > m_rowHeights.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Row " + row + ".");
            NoteModified();
            for (int i = 0; i < rows; i++) InsertRowData(row + i, height);
        }

        public void InsertColumns(int col, double width, int columns)
        {
            if (col < 0 || col > m_columnWidths.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Column " + col + ".");
            NoteModified();
            for (int i = 0; i < columns; i++) InsertColumnData(col + i, width);
        }

        private void InsertRowData(int row, double height)
        {
            m_rowHeights.Insert(row, height);
            m_cells.Insert(row, m_columnWidths.Select(w => new CellData()).ToList());
            foreach (int[] m in m_merges)
            {
                if (m[0] >= row) m[0]++;
                if (m[2] >= row) m[2]++;
            }
        }

        private void InsertColumnData(int col, double width)
        {
            m_columnWidths.Insert(col, width);
            foreach (List<CellData> r in m_cells) r.Insert(col, new CellData());
            foreach (int[] m in m_merges)
            {
                if (m[1] >= col) m[1]++;
                if (m[3] >= col) m[3]++;
            }
        }

        // ---- cells ----

        public CellsCollection Cells => new CellsCollection(this);

        internal CellData CellAt(int row, int column)
        {
            if (row < 0 || row >= m_rowHeights.Count || column < 0 || column >= m_columnWidths.Count)
                throw Database.Error(ErrorStatus.InvalidIndex, "Cell " + row + ", " + column + ".");
            return m_cells[row][column];
        }

        /// <summary>Joins the cells of a range into one (its top left cell keeps the value).</summary>
        public void MergeCells(CellRange range)
        {
            if (range == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No range.");
            CellAt(range.TopRow, range.LeftColumn);
            CellAt(range.BottomRow, range.RightColumn);
            NoteModified();
            // Merged ranges may not overlap: the old ones inside the new one go.
            m_merges.RemoveAll(m => m[0] <= range.BottomRow && m[2] >= range.TopRow && m[1] <= range.RightColumn && m[3] >= range.LeftColumn);
            m_merges.Add(new[] { range.TopRow, range.LeftColumn, range.BottomRow, range.RightColumn });
        }

        /// <summary>The kind of a row: the first is the title, the second the header, the rest data.</summary>
        internal RowType RowTypeOf(int row) => row == 0 ? RowType.TitleRow : row == 1 ? RowType.HeaderRow : RowType.DataRow;

        // ---- geometry ----

        public double Width => m_columnWidths.Sum();

        public double Height => m_rowHeights.Sum();

        private Vector3d Down => m_normal.CrossProduct(m_direction).GetNormal() * -1;

        internal override Extents3d? ComputeExtents()
        {
            Vector3d x = m_direction.GetNormal() * Width, y = Down * Height;
            return ExtentsOf(new[] { m_position, m_position + x, m_position + x + y, m_position + y });
        }

        internal override void TransformCore(Matrix3d transform)
        {
            double scale = ScaleOf(transform);
            m_position = m_position.TransformBy(transform);
            m_direction = m_direction.TransformBy(transform).GetNormal();
            m_normal = m_normal.TransformBy(transform).GetNormal();
            for (int i = 0; i < m_rowHeights.Count; i++) m_rowHeights[i] *= scale;
            for (int i = 0; i < m_columnWidths.Count; i++) m_columnWidths[i] *= scale;
            foreach (List<CellData> row in m_cells)
                foreach (CellData d in row)
                    if (d.TextHeight.HasValue) d.TextHeight = d.TextHeight.Value * scale;
        }

        /// <summary>The grid lines and the cell texts (as MText at each cell's top left).</summary>
        internal override List<Entity> ExplodeCore()
        {
            var result = new List<Entity>();
            Vector3d x = m_direction.GetNormal(), y = Down;
            double top = 0;
            // Unlike AutoCAD's explode, which leaves out the grid lines inside merged cells, this
            // stub draws every row line and column line across the whole table, merged ranges
            // included.
            for (int r = 0; r <= m_rowHeights.Count; r++)
            {
                result.Add(new Line(m_position + y * top, m_position + y * top + x * Width));
                if (r < m_rowHeights.Count) top += m_rowHeights[r];
            }
            double left = 0;
            for (int c = 0; c <= m_columnWidths.Count; c++)
            {
                result.Add(new Line(m_position + x * left, m_position + x * left + y * Height));
                if (c < m_columnWidths.Count) left += m_columnWidths[c];
            }
            top = 0;
            for (int r = 0; r < m_rowHeights.Count; r++)
            {
                left = 0;
                for (int c = 0; c < m_columnWidths.Count; c++)
                {
                    CellData d = m_cells[r][c];
                    if (d.Text.Length > 0)
                    {
                        var mt = new MText();
                        mt.Contents = d.Text;
                        // Each text goes at its cell's top left corner, with no regard for the
                        // cell's alignment or margins. AutoCAD places exploded cell text by the
                        // cell's alignment.
                        mt.Location = m_position + x * left + y * top;
                        mt.TextHeight = d.TextHeight ?? Style?.TextHeightOf(RowTypeOf(r)) ?? 0.18;
                        result.Add(mt);
                    }
                    left += m_columnWidths[c];
                }
                top += m_rowHeights[r];
            }
            return result;
        }
    }

    /// <summary>A cell of a table (a live view: changes go to the table).</summary>
    public partial class Cell
    {
        private readonly Table m_table;

        internal Cell(Table table, int row, int column)
        {
            m_table = table;
            Row = row;
            Column = column;
        }

        public int Row { get; }

        public int Column { get; }

        private Table.CellData Data => m_table.CellAt(Row, Column);

        public string TextString
        {
            get => Data.Text;
            set
            {
                m_table.NoteModified();
                Data.Text = value ?? "";
            }
        }

        /// <summary>Alignment of the cell (the table style's for its row kind when never set).</summary>
        public CellAlignment? Alignment
        {
            get => Data.Alignment ?? m_table.Style?.AlignmentOf(m_table.RowTypeOf(Row)) ?? CellAlignment.TopLeft;
            set
            {
                m_table.NoteModified();
                Data.Alignment = value;
            }
        }

        /// <summary>Text height of the cell (the table style's for its row kind when never set).</summary>
        public double? TextHeight
        {
            get => Data.TextHeight ?? m_table.Style?.TextHeightOf(m_table.RowTypeOf(Row)) ?? 0.18;
            set
            {
                m_table.NoteModified();
                Data.TextHeight = value;
            }
        }

    }

    public partial class CellsCollection
    {
        private readonly Table m_table;

        internal CellsCollection(Table table) { m_table = table; }

        public Cell this[int row, int column]
        {
            get
            {
                m_table.CellAt(row, column);
                return new Cell(m_table, row, column);
            }
        }
    }

    public partial class Column
    {
        private readonly Table m_table;
        private readonly int m_index;

        internal Column(Table table, int index)
        {
            m_table = table;
            m_index = index;
        }

        public double Width
        {
            get => m_table.m_columnWidths[m_index];
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "A column width must be positive.");
                m_table.NoteModified();
                m_table.m_columnWidths[m_index] = value;
            }
        }
    }

    public partial class RowsCollection
    {
        private readonly Table m_table;

        internal RowsCollection(Table table) { m_table = table; }

        public int Count => m_table.m_rowHeights.Count;
    }

    public partial class ColumnsCollection
    {
        private readonly Table m_table;

        internal ColumnsCollection(Table table) { m_table = table; }

        public int Count => m_table.m_columnWidths.Count;

        public Column this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw Database.Error(ErrorStatus.InvalidIndex, "Column " + index + ".");
                return new Column(m_table, index);
            }
        }

    }

    /// <summary>A block of cells of a table.</summary>
    public partial class CellRange
    {
        private CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            Table = table;
            TopRow = Math.Min(topRow, bottomRow);
            BottomRow = Math.Max(topRow, bottomRow);
            LeftColumn = Math.Min(leftColumn, rightColumn);
            RightColumn = Math.Max(leftColumn, rightColumn);
        }

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            if (table == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No table.");
            return new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
        }

        public Table Table { get; }
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }
    }
}
