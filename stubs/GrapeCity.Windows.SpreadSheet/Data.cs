// Stand-in for the GrapeCity WPF SpreadSheet control (no rendering, no formula engine),
// written from how the project's callers (src/Common/JTable.cs, src/jsdr/JSDR.cs) use it.
// This file holds the in-memory sheet model: workbook, worksheet, cells, rows, columns, validators.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using GrapeCity.Windows.SpreadSheet.UI;

namespace GrapeCity.Windows.SpreadSheet.Data
{
    /// <summary>
    /// Holds sheet data in memory. Cells, rows and columns are created the first time they are
    /// indexed and are kept in dictionaries, so even a read adds an object. A RowRange or
    /// ColumnRange holds the collection's own Row or Column objects, so setting a property on it
    /// changes those objects. Setting a cell's Value to something that Equals the old value does
    /// nothing. Any other value raises the sheet's CellChanged, unless the owning control has
    /// suspended events. Lowering RowCount or ColumnCount keeps cells already created, but the
    /// indexer returns null for them and Existing leaves them out. Raising the count again brings
    /// back their old values.
    /// </summary>
    public enum SheetArea
    {
        Cells
    }

    public enum CopyToOption
    {
        Value
    }

    public enum ComparisonOperator
    {
        Between
    }

    public enum ErrorStyle
    {
        Stop
    }

    public enum DataValidationResult
    {
        Discard
    }

    public enum ExcelFileFormat
    {
        XLS
    }

    [Flags]
    public enum ExcelSaveFlags
    {
        None = 0,
        SaveAsViewed = 1,
        NoFormulas = 2
    }

    public class Workbook
    {
        public Worksheet ActiveSheet { get; internal set; }
    }

    public class CellRange
    {
        public CellRange(int row, int column, int rowCount, int columnCount)
        {
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }
    }

    public class CellChangedEventArgs : EventArgs
    {
        public CellChangedEventArgs(int row, int column, SheetArea sheetArea, string propertyName)
        {
            Row = row;
            Column = column;
            SheetArea = sheetArea;
            PropertyName = propertyName;
        }

        public int Row { get; }
        public int Column { get; }
        public SheetArea SheetArea { get; }
        public string PropertyName { get; }
    }

    public class GeneralFormatter
    {
        public GeneralFormatter(string formatString)
        {
            FormatString = formatString;
        }

        public string FormatString { get; }
    }

    public class DataValidator
    {
        public string ErrorMessage { get; set; }
        public ErrorStyle ErrorStyle { get; set; }
        public string ErrorTitle { get; set; }
        public string InputMessage { get; set; }
        public string InputTitle { get; set; }
        public bool ShowErrorMessage { get; set; }
        public bool ShowInputMessage { get; set; }

        public static DataValidator CreateNumberValidator(ComparisonOperator typeOperator, object v1, object v2, bool isIntegerNumber)
        {
            // Nothing here validates input, so the rule itself is not kept.
            return new DataValidator();
        }
    }

    public class Row
    {
        internal Row(int index)
        {
            Index = index;
        }

        public int Index { get; }
        public bool IsVisible { get; set; } = true;
    }

    public class Column
    {
        internal Column(int index)
        {
            Index = index;
        }

        public int Index { get; }
        public bool IsVisible { get; set; } = true;
        public bool CanUserResize { get; set; } = true;
    }

    /// <summary>Rows first..last; setting a property sets it on each row.</summary>
    public class RowRange
    {
        private readonly List<Row> rows;

        internal RowRange(List<Row> rows)
        {
            this.rows = rows;
        }

        public bool IsVisible
        {
            get { return rows.TrueForAll(r => r.IsVisible); }
            set { rows.ForEach(r => r.IsVisible = value); }
        }
    }

    /// <summary>Columns first..last; setting a property sets it on each column.</summary>
    public class ColumnRange
    {
        private readonly List<Column> columns;

        internal ColumnRange(List<Column> columns)
        {
            this.columns = columns;
        }

        public bool IsVisible
        {
            get { return columns.TrueForAll(c => c.IsVisible); }
            set { columns.ForEach(c => c.IsVisible = value); }
        }

        public bool CanUserResize
        {
            get { return columns.TrueForAll(c => c.CanUserResize); }
            set { columns.ForEach(c => c.CanUserResize = value); }
        }
    }

    public class RowCollection
    {
        private readonly Dictionary<int, Row> rows = new Dictionary<int, Row>();

        public Row this[int index]
        {
            get
            {
                Row row;
                if (!rows.TryGetValue(index, out row))
                {
                    row = new Row(index);
                    rows[index] = row;
                }
                return row;
            }
        }

        public RowRange this[int first, int last]
        {
            get
            {
                var list = new List<Row>();
                for (int i = first; i <= last; i++)
                {
                    list.Add(this[i]);
                }
                return new RowRange(list);
            }
        }
    }

    public class ColumnCollection
    {
        private readonly Dictionary<int, Column> columns = new Dictionary<int, Column>();

        public Column this[int index]
        {
            get
            {
                Column column;
                if (!columns.TryGetValue(index, out column))
                {
                    column = new Column(index);
                    columns[index] = column;
                }
                return column;
            }
        }

        public ColumnRange this[int first, int last]
        {
            get
            {
                var list = new List<Column>();
                for (int i = first; i <= last; i++)
                {
                    list.Add(this[i]);
                }
                return new ColumnRange(list);
            }
        }
    }

    public class SheetHeader
    {
        public int RowCount { get; set; } = 1;
        public int ColumnCount { get; set; } = 1;
    }

    /// <summary>Cells[row, column]: a cell inside the sheet bounds (created on demand), null outside.</summary>
    public class CellCollection
    {
        private readonly Worksheet sheet;
        private readonly Dictionary<long, Cell> cells = new Dictionary<long, Cell>();

        internal CellCollection(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get
            {
                if (row < 0 || column < 0 || row >= sheet.RowCount || column >= sheet.ColumnCount)
                {
                    return null;
                }
                long key = ((long)row << 32) | (uint)column;
                Cell cell;
                if (!cells.TryGetValue(key, out cell))
                {
                    cell = new Cell(sheet, row, column);
                    cells[key] = cell;
                }
                return cell;
            }
        }

        /// <summary>The cells created so far that lie inside the sheet bounds.</summary>
        internal IEnumerable<Cell> Existing
        {
            get
            {
                foreach (Cell cell in cells.Values)
                {
                    if (cell.RowIndex < sheet.RowCount && cell.ColumnIndex < sheet.ColumnCount)
                    {
                        yield return cell;
                    }
                }
            }
        }
    }

    public class Cell
    {
        private readonly Worksheet sheet;
        private object value;

        internal Cell(Worksheet sheet, int row, int column)
        {
            this.sheet = sheet;
            RowIndex = row;
            ColumnIndex = column;
        }

        internal int RowIndex { get; }
        internal int ColumnIndex { get; }

        public Row Row
        {
            get { return sheet.Rows[RowIndex]; }
        }

        public Column Column
        {
            get { return sheet.Columns[ColumnIndex]; }
        }

        public object Value
        {
            get { return value; }
            set
            {
                if (Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                sheet.RaiseCellChanged(RowIndex, ColumnIndex, "Value");
            }
        }

        /// <summary>Value as a string ("" when empty); setting it stores the string as the Value.</summary>
        public string Text
        {
            get { return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty; }
            set { Value = value; }
        }

        /// <summary>Stored only; never evaluated.</summary>
        public string Formula { get; set; }

        public Brush Background { get; set; }

        public Brush ActualBackground
        {
            get { return Background ?? Brushes.White; }
        }

        public bool Locked { get; set; } = true;

        public GeneralFormatter Formatter { get; set; }

        public DataValidator DataValidator { get; set; }
    }

    public class Worksheet
    {
        public Worksheet()
        {
            Cells = new CellCollection(this);
            Selections = new List<CellRange> { new CellRange(0, 0, 1, 1) };
        }

        /// <summary>The control showing this sheet; its SuspendEvent() silences CellChanged.</summary>
        internal GcSpreadSheet Owner { get; set; }

        public event EventHandler<CellChangedEventArgs> CellChanged;

        public string Name { get; set; } = "Sheet1";
        public int RowCount { get; set; } = 200;
        public int ColumnCount { get; set; } = 20;
        public CellCollection Cells { get; }
        public RowCollection Rows { get; } = new RowCollection();
        public ColumnCollection Columns { get; } = new ColumnCollection();
        public SheetHeader RowHeader { get; } = new SheetHeader();
        public SheetHeader ColumnHeader { get; } = new SheetHeader();
        public int FrozenRowCount { get; set; }
        public int FrozenColumnCount { get; set; }
        public bool ShowGridLine { get; set; } = true;
        public bool Protect { get; set; }
        public bool AutoGenerateColumns { get; set; } = true;
        public int ActiveRowIndex { get; private set; }
        public int ActiveColumnIndex { get; private set; }
        public List<CellRange> Selections { get; }

        public void SetValue(int row, int column, SheetArea area, object value, bool ignoreFormula)
        {
            Cell cell = Cells[row, column];
            if (cell != null)
            {
                cell.Value = value;
            }
        }

        /// <summary>Makes (row, column) the active cell and the single selection, then raises the owner's EnterCell.</summary>
        public void SetActiveCell(int row, int column)
        {
            ActiveRowIndex = row;
            ActiveColumnIndex = column;
            Selections.Clear();
            Selections.Add(new CellRange(row, column, 1, 1));
            if (Owner != null)
            {
                Owner.RaiseEnterCell(row, column);
            }
        }

        /// <summary>Copies the values of a block of cells; cells falling outside the sheet are skipped.</summary>
        public void CopyTo(int fromRow, int fromColumn, int toRow, int toColumn, int rowCount, int columnCount, CopyToOption option)
        {
            var values = new object[Math.Max(rowCount, 0), Math.Max(columnCount, 0)];
            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < columnCount; c++)
                {
                    Cell source = Cells[fromRow + r, fromColumn + c];
                    values[r, c] = source == null ? null : source.Value;
                }
            }
            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < columnCount; c++)
                {
                    Cell target = Cells[toRow + r, toColumn + c];
                    if (target != null)
                    {
                        target.Value = values[r, c];
                    }
                }
            }
        }

        internal void RaiseCellChanged(int row, int column, string propertyName)
        {
            if (Owner != null && Owner.EventsSuspended)
            {
                return;
            }
            CellChanged?.Invoke(this, new CellChangedEventArgs(row, column, SheetArea.Cells, propertyName));
        }
    }
}
