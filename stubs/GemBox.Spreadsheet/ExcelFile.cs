// Stand-in for GemBox.Spreadsheet, which is not served: a small working replacement written from
// this project's callers. It reads and writes .xlsx files only, handing the work on to ClosedXML.
// Indexes are 0-based; Rows.Count and Columns.Count reach the last used cell.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GemBox.Spreadsheet
{
    public class ExcelFile
    {
        private readonly XLWorkbook workbook;

        private ExcelFile(XLWorkbook workbook)
        {
            this.workbook = workbook;
            Worksheets = new ExcelWorksheetCollection(workbook.Worksheets.Select(item => new ExcelWorksheet(item)).ToList());
        }

        public ExcelWorksheetCollection Worksheets { get; }

        public static ExcelFile Load(string path)
        {
            return new ExcelFile(new XLWorkbook(path));
        }

        public void Save(string path)
        {
            workbook.SaveAs(path);
        }
    }

    public class ExcelWorksheetCollection : IEnumerable<ExcelWorksheet>
    {
        private readonly List<ExcelWorksheet> sheets;

        internal ExcelWorksheetCollection(List<ExcelWorksheet> sheets)
        {
            this.sheets = sheets;
        }

        /// <summary>
        /// Sheets are found here only by position; GemBox's worksheet collection can also be
        /// indexed by sheet name.
        /// </summary>
        public ExcelWorksheet this[int index] => sheets[index];

        public IEnumerator<ExcelWorksheet> GetEnumerator() => sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExcelWorksheet
    {
        internal ExcelWorksheet(IXLWorksheet sheet)
        {
            Name = sheet.Name;
            Rows = new ExcelRowCollection(sheet);
            Columns = new ExcelColumnCollection(sheet);
        }

        public string Name { get; }

        public ExcelRowCollection Rows { get; }

        public ExcelColumnCollection Columns { get; }
    }

    public class ExcelRowCollection
    {
        private readonly IXLWorksheet sheet;

        internal ExcelRowCollection(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public int Count => sheet.LastRowUsed()?.RowNumber() ?? 0;

        public ExcelRow this[int index] => new ExcelRow(sheet, index);

        public IEnumerator<ExcelRow> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }
    }

    public class ExcelColumnCollection
    {
        private readonly IXLWorksheet sheet;

        internal ExcelColumnCollection(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public int Count => sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
    }

    public class ExcelRow
    {
        internal ExcelRow(IXLWorksheet sheet, int index)
        {
            Index = index;
            Cells = new ExcelCellCollection(sheet, index);
        }

        public int Index { get; }

        public ExcelCellCollection Cells { get; }
    }

    public class ExcelCellCollection
    {
        private readonly IXLWorksheet sheet;
        private readonly int row;

        internal ExcelCellCollection(IXLWorksheet sheet, int row)
        {
            this.sheet = sheet;
            this.row = row;
        }

        public ExcelCell this[int column] => new ExcelCell(sheet.Cell(row + 1, column + 1));
    }

    public class ExcelCell
    {
        private readonly IXLCell cell;

        internal ExcelCell(IXLCell cell)
        {
            this.cell = cell;
        }

        /// <summary>
        /// Null for an empty cell; otherwise a double, string, bool or DateTime. Setting null
        /// empties the cell, and a string is stored as text, never parsed.
        /// </summary>
        public object Value
        {
            get { return cell.IsEmpty() ? null : cell.Value; }
            set
            {
                if (value == null)
                {
                    cell.Clear(XLClearOptions.Contents);
                }
                else if (value is string text)
                {
                    cell.SetValue(text);
                }
                else
                {
                    cell.Value = value;
                }
            }
        }
    }
}
