// Stand-in for the GrapeCity WPF SpreadSheet control (no rendering, no formula engine),
// written from how the project's callers (src/Common/JTable.cs, src/jsdr/JSDR.cs) use it.
// This file holds the control, its view, key bindings and event argument types.
// Excel files are read and written with ClosedXML (.xlsx only).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ClosedXML.Excel;
using GrapeCity.Windows.SpreadSheet.Data;
using GrapeCity.Windows.SpreadSheet.UI.UndoRedo;

namespace GrapeCity.Windows.SpreadSheet.UI.UndoRedo
{
    /// <summary>
    /// GcSpreadSheet owns the Workbook's active sheet. Setting a sheet clears the old sheet's
    /// Owner, so only the current sheet checks this control's suspend counter and routes
    /// SetActiveCell to EnterCell. SuspendEvent and ResumeEvent nest as a counter that never drops
    /// below zero, and each suspend needs its own resume before CellChanged is raised again. The
    /// counter mutes only CellChanged; EnterCell is still raised. Loading an .xlsx builds a new
    /// Worksheet sized to the first sheet's used range, fills it, and then swaps it in. Handlers
    /// added to the old sheet's CellChanged do not move to the new sheet, and the fill itself
    /// raises no CellChanged. Saving writes each non-empty value of the cells created so far at
    /// 1-based positions.
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void SpreadAction(object sender, ActionEventArgs e);
}

namespace GrapeCity.Windows.SpreadSheet.UI
{
    public enum VerticalPosition
    {
        Top,
        Center
    }

    public enum HorizontalPosition
    {
        Center,
        Right
    }

    public enum ClipboardPasteOptions
    {
        Values
    }

    public struct KeyStroke : IEquatable<KeyStroke>
    {
        public KeyStroke(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; }
        public ModifierKeys Modifiers { get; }

        public bool Equals(KeyStroke other)
        {
            return Key == other.Key && Modifiers == other.Modifiers;
        }

        public override bool Equals(object obj)
        {
            return obj is KeyStroke && Equals((KeyStroke)obj);
        }

        public override int GetHashCode()
        {
            return ((int)Key * 397) ^ (int)Modifiers;
        }
    }

    public class SpreadView : Control
    {
    }

    public class SheetView : SpreadView
    {
        public Dictionary<KeyStroke, SpreadAction> KeyMap { get; } = new Dictionary<KeyStroke, SpreadAction>();

        public bool ValidateForPasting { get; set; }

        /// <summary>There is no in-cell editor, so there is never an edit to end.</summary>
        public void StopCellEditing(bool cancel)
        {
        }
    }

    public class EnterCellEventArgs : EventArgs
    {
        public EnterCellEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }
    }

    public class ViewportEventArgs : EventArgs
    {
        public ViewportEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; }
        public int NewIndex { get; }
    }

    public class ValidationPastingEventArgs : EventArgs
    {
        public ValidationPastingEventArgs(CellRange toRange)
        {
            ToRange = toRange;
        }

        public CellRange ToRange { get; }
        public bool IsInvalid { get; set; }
    }

    public class ValidationDragDropBlockEventArgs : EventArgs
    {
    }

    public class ValidationErrorEventArgs : EventArgs
    {
        public ValidationErrorEventArgs(int row, int column, DataValidationResult validationResult)
        {
            Row = row;
            Column = column;
            ValidationResult = validationResult;
        }

        public int Row { get; }
        public int Column { get; }
        public DataValidationResult ValidationResult { get; set; }
    }

    public class ClipboardPastingEventArgs : EventArgs
    {
        public ClipboardPastingEventArgs(bool isCutting, ClipboardPasteOptions pasteOption)
        {
            IsCutting = isCutting;
            PasteOption = pasteOption;
        }

        public bool IsCutting { get; }
        public ClipboardPasteOptions PasteOption { get; set; }
    }

    public class GcSpreadSheet : Control
    {
        private int eventSuspendCount;
        private int calcSuspendCount;

        public GcSpreadSheet()
        {
            Workbook = new Workbook();
            SetSheet(new Worksheet());
            View = new SheetView();
        }

        // Declared for the callers to subscribe to; nothing here raises them (there is no user input).
#pragma warning disable CS0067
        public event EventHandler<ValidationPastingEventArgs> ValidationPasting;
        public event EventHandler<ValidationDragDropBlockEventArgs> ValidationDragDropBlock;
        public event EventHandler<ValidationErrorEventArgs> ValidationError;
        public event EventHandler<ClipboardPastingEventArgs> ClipboardPasting;
        public event EventHandler<EventArgs> ClipboardChanged;
        public event EventHandler<ViewportEventArgs> TopRowChanged;
        public event EventHandler<ViewportEventArgs> LeftColumnChanged;
#pragma warning restore CS0067

        /// <summary>Raised by Worksheet.SetActiveCell.</summary>
        public event EventHandler<EnterCellEventArgs> EnterCell;

        public Workbook Workbook { get; }

        public Worksheet ActiveSheet
        {
            get { return Workbook.ActiveSheet; }
        }

        public SpreadView View { get; }

        public Visibility TabStripVisibility { get; set; }
        public bool Protect { get; set; }
        public bool AutoClipboard { get; set; }
        public ClipboardPasteOptions ClipBoardOptions { get; set; }
        public bool CanUserDragDrop { get; set; }
        public bool CanUserDragFill { get; set; }
        public bool CanUserEditFormula { get; set; }
        public bool ShowDragDropTip { get; set; }
        public bool ShowDragFillTip { get; set; }
        public bool ShowColumnRangeGroup { get; set; }
        public bool ShowFreezeLine { get; set; }
        public bool ShowRowRangeGroup { get; set; }
        public bool TabStripEditable { get; set; }
        public bool TabStripInsertTab { get; set; }
        public bool CanUserUndo { get; set; }
        public bool CanUserZoom { get; set; }
        public bool AutoRefresh { get; set; } = true;
        public bool AutoRecalculation { get; set; } = true;

        internal bool EventsSuspended
        {
            get { return eventSuspendCount > 0; }
        }

        public void SuspendEvent()
        {
            eventSuspendCount++;
        }

        public void ResumeEvent()
        {
            if (eventSuspendCount > 0)
            {
                eventSuspendCount--;
            }
        }

        /// <summary>There is no calculation engine; only the nesting is counted.</summary>
        public void SuspendCalcService()
        {
            calcSuspendCount++;
        }

        public void ResumeCalcService()
        {
            if (calcSuspendCount > 0)
            {
                calcSuspendCount--;
            }
        }

        // Scrolling and repainting: nothing is drawn, so these do nothing.
        public void ShowRow(int rowViewportIndex, int row, VerticalPosition verticalPosition)
        {
        }

        public void ShowColumn(int columnViewportIndex, int column, HorizontalPosition horizontalPosition)
        {
        }

        public void ShowActiveCell(VerticalPosition verticalPosition, HorizontalPosition horizontalPosition)
        {
        }

        public void Invalidate()
        {
        }

        /// <summary>Loads the first worksheet of an .xlsx file as the new active sheet.</summary>
        public void OpenExcel(string path)
        {
            using (var workbook = new XLWorkbook(path))
            {
                Load(workbook);
            }
        }

        /// <summary>Loads the first worksheet of an .xlsx file as the new active sheet.</summary>
        public void OpenXml(string path)
        {
            OpenExcel(path);
        }

        /// <summary>Loads the first worksheet of an .xlsx stream as the new active sheet.</summary>
        public void OpenXml(Stream stream)
        {
            using (var workbook = new XLWorkbook(stream))
            {
                Load(workbook);
            }
        }

        /// <summary>
        /// Writes the active sheet's cell values (no formulas, no styles) to the stream as .xlsx,
        /// whatever format and flags are passed.
        /// </summary>
        public void SaveExcel(Stream stream, ExcelFileFormat format, ExcelSaveFlags saveFlags)
        {
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet target = workbook.Worksheets.Add(ActiveSheet.Name);
                foreach (Cell cell in ActiveSheet.Cells.Existing)
                {
                    if (cell.Value != null && cell.Value != DBNull.Value)
                    {
                        target.Cell(cell.RowIndex + 1, cell.ColumnIndex + 1).Value = cell.Value;
                    }
                }
                workbook.SaveAs(stream);
            }
        }

        internal void RaiseEnterCell(int row, int column)
        {
            EnterCell?.Invoke(this, new EnterCellEventArgs(row, column));
        }

        private void SetSheet(Worksheet sheet)
        {
            if (Workbook.ActiveSheet != null)
            {
                Workbook.ActiveSheet.Owner = null;
            }
            sheet.Owner = this;
            Workbook.ActiveSheet = sheet;
        }

        private void Load(XLWorkbook workbook)
        {
            IXLWorksheet source = workbook.Worksheet(1);
            var sheet = new Worksheet { Name = source.Name };
            IXLRange used = source.RangeUsed(XLCellsUsedOptions.All);
            sheet.RowCount = used == null ? 0 : used.RangeAddress.LastAddress.RowNumber;
            sheet.ColumnCount = used == null ? 0 : used.RangeAddress.LastAddress.ColumnNumber;
            foreach (IXLCell xc in source.CellsUsed(XLCellsUsedOptions.Contents))
            {
                Cell cell = sheet.Cells[xc.Address.RowNumber - 1, xc.Address.ColumnNumber - 1];
                object value;
                if (xc.HasFormula)
                {
                    // The file's last computed result; ClosedXML hands it over as text.
                    cell.Formula = xc.FormulaA1;
                    value = xc.CachedValue;
                    double number;
                    if (value is string && double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        value = number;
                    }
                }
                else
                {
                    value = xc.Value;
                }
                cell.Value = (value as string) == string.Empty ? null : value;
            }
            SetSheet(sheet);
        }
    }
}
