// Stand-in for Microsoft Word's interop assembly (see Application.cs): tables.
using System;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Tables
    {
        private readonly Document document;

        internal Tables(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Puts a table of empty cells at the range's start: each cell is an end of cell mark and
        /// each row ends with an end of row mark. A table starts a paragraph, so a range inside a
        /// paragraph splits it, and a paragraph always follows a table. AutoFitBehavior, when
        /// given, is read as a WdAutoFitBehavior; DefaultTableBehavior changes nothing shown here.
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            var characters = document.Characters;
            int position = Range.Start;
            if (position > 0 && !Document.IsMark(characters[position - 1].Value))
                document.Insert(position++, Document.ParagraphMark.ToString());
            if (position == characters.Count)
                document.Insert(position, Document.ParagraphMark.ToString());
            var table = new Table(document, NumRows, NumColumns);
            if (AutoFitBehavior != null)
                table.AutoFitBehavior((WdAutoFitBehavior)Convert.ToInt32(AutoFitBehavior));
            var source = characters[position];
            characters.InsertRange(position, Enumerable.Range(1, NumRows * (NumColumns + 1)).Select(i =>
            {
                var mark = source.With(i % (NumColumns + 1) == 0 ? Document.RowMark : Document.CellMark);
                mark.Table = table;
                return mark;
            }));
            return table;
        }
    }

    public class Table
    {
        private readonly Document document;
        internal readonly int RowCount, ColumnCount;
        private WdAutoFitBehavior autoFit;

        internal Table(Document document, int rows, int columns)
        {
            this.document = document;
            RowCount = rows;
            ColumnCount = columns;
            Rows = new Rows(Enumerable.Range(1, rows).Select(row => new Row(this, row)).ToArray());
            Columns = new Columns(Enumerable.Range(1, columns).Select(column => new Column()).ToArray());
        }

        public Borders Borders { get; } = new Borders();
        public Columns Columns { get; }
        public Rows Rows { get; }

        public Range Range => new Range(document, document.Characters.FindIndex(c => c.Table == this),
            document.Characters.FindLastIndex(c => c.Table == this) + 1);

        /// <summary>
        /// Word resizes the table's columns by this behaviour. This stub only records it for
        /// Describe.
        /// </summary>
        public void AutoFitBehavior(WdAutoFitBehavior Behavior) => autoFit = Behavior;

        /// <summary>
        /// The cell's text and its end of cell mark.
        /// </summary>
        internal Range CellRange(int row, int column)
        {
            int segment = (row - 1) * (ColumnCount + 1) + column - 1, start = Range.Start;
            for (int i = start; ; i++)
                if (Document.IsMark(document.Characters[i].Value))
                {
                    if (segment-- == 0)
                        return new Range(document, start, i + 1);
                    start = i + 1;
                }
        }

        internal string Describe() => $"table {RowCount}x{ColumnCount}, borders {Borders.Enable}, outside "
            + $"{Document.Name(Borders.OutsideLineStyle)}, {Document.Name(autoFit)}" + string.Concat(Enumerable.Range(1, ColumnCount)
                .Where(i => Columns[i].Width > 0).Select(i => string.Format(CultureInfo.InvariantCulture, ", column {0} {1}pt", i, Columns[i].Width)));
    }

    public class Borders
    {
        public int Enable { get; set; }
        public WdLineStyle OutsideLineStyle { get; set; }
    }

    public class Columns
    {
        private readonly Column[] columns;

        internal Columns(Column[] columns)
        {
            this.columns = columns;
        }

        public Column this[int index] => columns[index - 1];
    }

    public class Column
    {
        internal float Width;

        /// <summary>
        /// RulerStyle is ignored here. In Word it decides how the other columns are adjusted to the
        /// new width.
        /// </summary>
        public void SetWidth(float ColumnWidth, WdRulerStyle RulerStyle) => Width = ColumnWidth;
    }

    public class Rows
    {
        private readonly Row[] rows;

        internal Rows(Row[] rows)
        {
            this.rows = rows;
        }

        public Row this[int index] => rows[index - 1];
    }

    public class Row
    {
        private readonly Table table;
        private readonly int index;

        internal Row(Table table, int index)
        {
            this.table = table;
            this.index = index;
        }

        public Cells Cells => new Cells(table, index);
        public float Height { get; set; }
        public WdRowHeightRule HeightRule { get; set; }

        internal string Describe() => Height > 0
            ? string.Format(CultureInfo.InvariantCulture, ", {0} {1:0.##}pt", Document.Name(HeightRule), Height) : "";
    }

    public class Cells
    {
        private readonly Table table;
        private readonly int row;

        internal Cells(Table table, int row)
        {
            this.table = table;
            this.row = row;
        }

        public Cell this[int index] => new Cell(table, row, index);
    }

    public class Cell
    {
        private readonly Table table;
        private readonly int row, column;

        internal Cell(Table table, int row, int column)
        {
            this.table = table;
            this.row = row;
            this.column = column;
        }

        public Range Range => table.CellRange(row, column);
    }
}
