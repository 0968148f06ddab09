/*
 * Shows one row of a DataTable as a protected GrapeCity spreadsheet form laid out by a template,
 * and writes the edited values back into that row. Init loads the template named by a
 * ModelJTableMapping, and PreInit sets protection and attaches handlers. ReanderFormat then pairs
 * header, read-only and writeable items with their cells in DataColumnNameToCellDic, and
 * SetSpecialCellValue locks cells that the unit's codes rule out. ShowData picks the row table and
 * RenderData pushes its values through SetValue, which divides by a positive Rate; AchieveData
 * multiplies back and stores whole numbers. Meanwhile, edit handlers normalise typed or pasted
 * numbers, steer Tab and Enter across mapped cells, and raise cell-enter, value-changed and
 * reporter-info events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Beldevo.Year_2021_Rep.JTableLibUnity;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;
using Beldevo.Year_2021_Rep.Unity;
using GrapeCity.Windows.SpreadSheet.Data;
using GrapeCity.Windows.SpreadSheet.UI;
using GrapeCity.Windows.SpreadSheet.UI.UndoRedo;

namespace Beldevo.Year_2021_Rep.JTableLib.Common
{
    /// <summary>
    /// Each instance must go through exactly one Init overload before anything else. AchieveData,
    /// RenderData and the value helpers work on row 0 of tempData, so ShowData must have run before
    /// them.
    /// </summary>
    public class JTable : GcSpreadSheet, IJTableBase, IDisposable
    {
        /// <summary>
        /// rowCount, columnCount, rowIndex and columnIndex hold the first selection recorded by
        /// JTable_ClipboardChanged. They tell JTable_ClipboardPasting which source block to copy
        /// and how large the target area is that it must check for locked cells.
        /// </summary>
        private int rowCount;

        private int columnCount;

        private ModelJTableMapping _Mapping;

        private JTableSettingItem _Setting;

        /// <summary>
        /// Keyed by DataColumnName. Each value pairs the mapping item with its sheet cell, or with
        /// a null cell for items without an ExcelPosition. Values of those unplaced items live only
        /// in row 0 of tempData, and SetValue, GetValue and GetDoubleValue read and write them
        /// there.
        /// </summary>
        private Dictionary<string, ModelMappingCell<Cell>> DataColumnNameToCellDic;

        /// <summary>
        /// The single-row table on display. ShowData assigns it, RenderData and AchieveData work on
        /// Rows[0], and Dispose disposes it and sets it to null.
        /// </summary>
        private DataTable tempData;

        /// <summary>
        /// -1 in columnIndex or rowIndex means no source block is pending. JTable_ClipboardPasting
        /// sets both back to -1 after one CopyTo, so a second paste without a new clipboard change
        /// copies nothing.
        /// </summary>
        private int columnIndex = -1;

        private int rowIndex = -1;

        /// <summary>
        /// Positions {row, column} of the tbr, fzr, lxfs and tbrq cells; entering one makes
        /// JTable_EnterCell ask JTableContext to broadcast the reporter details. JTable_EnterCell
        /// looks positions up with a freshly built int[], so matching rests on
        /// ArrayIEqualityComparer rather than on array identity.
        /// </summary>
        private HashSet<int[]> CellTBR_FZR_LSFS_TBRQClickListened = new HashSet<int[]>(new ArrayIEqualityComparer());

        /// <summary>
        /// Maps the positions of data cells other than the reporter cells to their DataColumnName,
        /// so JTable_EnterCell can raise CellEnterEvent with the right item. ReanderFormat clears
        /// and refills this map and the reporter set.
        /// </summary>
        private Dictionary<int[], string> DataCellListened = new Dictionary<int[], string>(new ArrayIEqualityComparer());

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(JTable));

        /// <summary>
        /// Each entry pairs a cell painted by Mark with the brush it showed just before; entries
        /// are appended in marking order.
        /// </summary>
        private List<GenericKV<Cell, Brush>> MarkedCell = new List<GenericKV<Cell, Brush>>();

        /// <summary>
        /// Non-negative decimals with at most two fraction digits. "12", "12.5" and "12.34" match;
        /// "12.345", "-1" and ".5" do not. ValueChaged uses it to leave short fractions in
        /// two-decimal columns as typed.
        /// </summary>
        private static Regex ValueFloat2Regex = new Regex("^[0-9]+([.]{1}[0-9]{1,2}){0,1}$");

        /// <summary>
        /// Non-negative decimals with any number of fraction digits, and no sign, exponent or group
        /// separator. ValueChaged turns any typed value that fails it into 0, so "1,000", "-3" and
        /// "1e5" all become 0.
        /// </summary>
        private static Regex ValueFloatRegex = new Regex("^[0-9]+([.]{1}[0-9]+){0,1}$");

        /// <summary>
        /// Digits only. AchieveData tests its "F0" text against this, so a negative result such as
        /// "-5" fails because of the sign.
        /// </summary>
        private static Regex ValueLongRegex = new Regex("^\\d+$");

        /// <summary>
        /// Raised by ValueChaged after an editable data cell's value has been normalised. It fires
        /// only for tables that are not read-only and whose DataTableName has an entry in
        /// JTableContext.Instance.JTableCellMonitorDic.
        /// </summary>
        public event EventHandler<JTableCellValueChanged> JTableCellValueChangedHandler;

         ~JTable()
        {
       
        }

        /// <summary>
        /// The Unloaded handler attached here does nothing; removeEvent detaches it again during
        /// Dispose.
        /// </summary>
        public JTable()
        {
            this.DataColumnNameToCellDic = new Dictionary<string, ModelMappingCell<Cell>>();
            base.Unloaded += new RoutedEventHandler(this.JTable_Unloaded);
        }

        /// <summary>
        /// Set only by the Init overloads. Every layout, navigation and value method reads it, so
        /// none of them may run before Init.
        /// </summary>
        public ModelJTableMapping Mapping
        {
            get
            {
                return this._Mapping;
            }
            private set
            {
                this._Mapping = value;
            }
        }

        /// <summary>
        /// PreInit and removeEvent both use Setting to decide whether the edit handlers are
        /// attached or detached. Setting must therefore keep the same ReadOnly state from Init to
        /// Dispose.
        /// </summary>
        public JTableSettingItem Setting
        {
            get
            {
                return this._Setting;
            }
            set
            {
                this._Setting = value;
            }
        }

        /// <summary>
        /// Copies cell values back into row 0 of tempData and returns that table as the only array
        /// element. Editable data cells are scaled by a positive Rate and stored as whole numbers.
        /// dqdm comes from Setting, tbrq is normalised to a yyyy-MM-dd text, and every other mapped
        /// cell is copied as it is. Example: a cell showing 12.34 with Rate 100 becomes 1234 in the
        /// row. ShowData must have created tempData first.
        /// </summary>
        public DataTable[] AchieveData()
        {
            this.tempData.Tag(this);
            DataRow item = this.tempData.Rows[0];
            // BeginEdit and EndEdit wrap all field writes in one row edit, so DataRow events are
            // held back until EndEdit rather than raised per field.
            item.BeginEdit();
            using (Dictionary<string, ModelMappingCell<Cell>>.Enumerator enumerator = this.DataColumnNameToCellDic.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // Only data cells that can be edited get the numeric handling below.
                    // COLUMN_READONLY data cells and non-data cells skip it and reach the
                    // name-based copy steps further down.
                    if (enumerator.Current.Value.Item.IsDataCell && enumerator.Current.Value.Item.DataOption != ReadWriteOptions.COLUMN_READONLY)
                    {
                        object value = enumerator.Current.Value.TResult.Value;
                        if (value != null && value != DBNull.Value)
                        {
                            // TryParse leaves scaledValue at 0 when it fails. An unreadable cell is
                            // therefore logged and then still stored as 0 by the steps below.
                            double scaledValue = 0;
                            if (double.TryParse(value.ToString(), out scaledValue))
                            {
                                if (enumerator.Current.Value.Item.Rate > 0)
                                {
                                    scaledValue *= enumerator.Current.Value.Item.Rate;
                                }
                                else
                                {
                                    scaledValue = Convert.ToDouble(value);
                                }
                            }
                            else
                            {
                                this.log.Error(string.Format(" {0} [{1}]输入或粘贴的数值[{2}]不正确", enumerator.Current.Value.Item.Title, enumerator.Current.Value.Item.OrgPos, enumerator.Current.Value.TResult.Value));
                            }
                            // "F0" rounds to a whole number with no group separators, so 1234.4
                            // gives "1234" and 7.6 gives "8". Any fraction is lost at this point,
                            // so a column can keep decimals only if a positive Rate multiplies
                            // them away first.
                            string text = scaledValue.ToString("F0").Trim();
                            // A negative result such as "-5" fails the digit pattern here. It is
                            // kept only for the j_nc_jzchj and j_hj_jzchj columns of the j1_7 and
                            // j2_6 tables. Any other negative is logged and its cell is reset to
                            // "0", and because of the continue the row column keeps its earlier
                            // value.
                            if (!ValueLongRegex.IsMatch(text))
                            {
                                bool negativeAllowed = (this.tempData.TableName == "j1_7" || this.tempData.TableName == "j2_6")
                                    && (enumerator.Current.Value.Item.DataColumnName == "j_nc_jzchj" || enumerator.Current.Value.Item.DataColumnName == "j_hj_jzchj");
                                if (!negativeAllowed)
                                {
                                    this.log.Error(string.Format(" {0} [{1}]输入或粘贴的数值[{2}]不正确", enumerator.Current.Value.Item.Title, enumerator.Current.Value.Item.OrgPos, enumerator.Current.Value.TResult.Value));
                                    enumerator.Current.Value.TResult.Value = "0";
                                    continue;
                                }
                            }
                            // A value too large for long, such as 1e20, still gives a digits-only
                            // "F0" text but fails long.TryParse. In that case the row column is
                            // left unchanged.
                            long storedValue = 0L;
                            if (long.TryParse(text, out storedValue))
                            {
                                item.SetField(enumerator.Current.Value.Item.DataColumnName, storedValue);
                                continue;
                            }
                            continue;
                        }
                        else
                        {
                            // An empty editable data cell stores whatever the Converter extension
                            // derives from the column's DataType, in place of a parsed number.
                            item[enumerator.Current.Value.Item.DataColumnName] = this.tempData.Rows[0].Table.Columns[enumerator.Current.Value.Item.DataColumnName].DataType.Converter();
                            continue;
                        }
                    }
                    // What remains are non-editable or non-data cells. dqdm always takes Setting's
                    // DQDM whatever the cell shows, tbrq is reformatted as a date, and every other
                    // column is copied from its cell when the item has one.
                    string dataColumnName;
                    if ((dataColumnName = enumerator.Current.Value.Item.DataColumnName) != null)
                    {
                        if (!(dataColumnName == "dqdm"))
                        {
                            if (dataColumnName == "tbrq")
                            {
                                if (enumerator.Current.Value.TResult == null)
                                {
                                    continue;
                                }
                                DateTime now = DateTime.Now;
                                // DateTime.TryParse sets its out value to MinValue on failure,
                                // which is why today's date is assigned again. As a result the row
                                // always receives a yyyy-MM-dd text, even from cell text that
                                // cannot be parsed.
                                if (!DateTime.TryParse(enumerator.Current.Value.TResult.Value.ToString(), out now))
                                {
                                    now = DateTime.Now;
                                }
                                item[enumerator.Current.Value.Item.DataColumnName] = now.ToString("yyyy-MM-dd");
                                continue;
                            }
                        }
                        else
                        {
                            // The cast needs Setting to be a JTableSetting. The same holds for
                            // every later ((JTableSetting)this.Setting) cast in this class,
                            // including those in RenderData, SetSpecialCellValue and
                            // SetSpeadSheetCellValue.
                            item[enumerator.Current.Value.Item.DataColumnName] = ((JTableSetting)this.Setting).DQDM;
                            continue;
                        }
                    }
                    if (enumerator.Current.Value.TResult != null)
                    {
                        item[enumerator.Current.Value.Item.DataColumnName] = enumerator.Current.Value.TResult.Value;
                    }
                }
            }
            item.EndEdit();
            return new DataTable[]
            {
                this.tempData
            };
        }

        /// <summary>
        /// Saves the sheet as an XLS workbook with values as they appear and without formulas. The
        /// stream is rewound so the caller can read it from the start, and the caller owns the
        /// MemoryStream from then on.
        /// </summary>
        public Stream[] AchieveExcel()
        {
            MemoryStream memoryStream = new MemoryStream();
            base.SaveExcel(memoryStream, ExcelFileFormat.XLS, ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas);
            memoryStream.Position = 0L;
            return new Stream[]
            {
                memoryStream
            };
        }

        /// <summary>
        /// Restores every marked cell's saved background, the last marked first, so that a cell
        /// marked twice gets back the background it had before its first mark; then forgets the
        /// marks.
        /// </summary>
        public void ClearMark()
        {
            if (this.MarkedCell.Count > 0)
            {
                for (int i = this.MarkedCell.Count - 1; i >= 0; i--)
                {
                    this.MarkedCell[i].Key1.Background = this.MarkedCell[i].Key2;
                }
                this.MarkedCell.Clear();
            }
        }

        /// <summary>
        /// Writes the text "0" into the cell of every CELL_WRITEABLE item and leaves header items
        /// alone. Each such item's ExcelPosition is indexed without a null check, so all of them
        /// must be placed.
        /// </summary>
        public void ClearWriteableCells()
        {
            List<ModelJTableMappingItem> items = this.Mapping.Items;
            ModelJTableMappingItem modelJTableMappingItem = null;
            for (int i = 0; i < items.Count; i++)
            {
                modelJTableMappingItem = items[i];
                if (modelJTableMappingItem.DataOption == ReadWriteOptions.CELL_WRITEABLE)
                {
                    base.ActiveSheet.SetValue(modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1], SheetArea.Cells, "0", true);
                }
            }
        }

        /// <summary>
        /// Does the same as ClearWriteableCells and also zeroes CELL_HEADER items that have an
        /// OrgPosition. Those items' ExcelPosition is indexed unchecked too, so they must be placed
        /// as well.
        /// </summary>
        public void ClearCellsTo0()
        {
            List<ModelJTableMappingItem> items = this.Mapping.Items;
            ModelJTableMappingItem modelJTableMappingItem = null;
            for (int i = 0; i < items.Count; i++)
            {
                modelJTableMappingItem = items[i];
                if (modelJTableMappingItem.DataOption == ReadWriteOptions.CELL_WRITEABLE || (modelJTableMappingItem.DataOption == ReadWriteOptions.CELL_HEADER && modelJTableMappingItem.OrgPosition != null))
                {
                    base.ActiveSheet.SetValue(modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1], SheetArea.Cells, "0", true);
                }
            }
        }

        /// <summary>
        /// Returns the DataColumnName of the first mapping item placed at that sheet position, or
        /// null when no item is there; items without an ExcelPosition never match.
        /// </summary>
        public string GetCellColumnName(int row, int column)
        {
            ModelJTableMappingItem modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem e) => e.ExcelPosition != null && e.ExcelPosition[0] == row && e.ExcelPosition[1] == column);
            if (modelJTableMappingItem != null)
            {
                return modelJTableMappingItem.DataColumnName;
            }
            return null;
        }

        /// <summary>
        /// A null or empty table name matches any table. Otherwise the name must equal
        /// Setting.DataTableName ignoring case, so "J1_1" matches "j1_1"; any other name returns
        /// null without looking the column up.
        /// </summary>
        public object GetValue(string datatableName, string dataColumnName)
        {
            if (!string.IsNullOrEmpty(datatableName) && string.Compare(this.Setting.DataTableName, datatableName, true) != 0)
            {
                return null;
            }
            return this.GetValue(dataColumnName);
        }

        /// <summary>
        /// Setting is assigned first because PreInit reads it to decide on edit handlers, and
        /// ReanderFormat reads it to decide which writeable cells to unlock. SetSpecialCellValue
        /// must follow ReanderFormat, since it re-locks cells that ReanderFormat has just unlocked.
        /// The mapping and the XML template bytes both come from TempFile under setting.Sign.
        /// </summary>
        public void Init(JTableSettingItem setting)
        {
            this.Setting = setting;
            this.Mapping = JTableContext.Instance.TempFile[setting.Sign].Key1;
            // A template path ending in .xls or .xlsx is opened as Excel through JTableSSXMLPath;
            // any other path is loaded as XML from the bytes held in Key3, not from the path.
            if (this.Mapping.TemplatePath.EndsWith(".xls") || this.Mapping.TemplatePath.EndsWith(".xlsx"))
            {
                this.OpenExcel(JTableContext.Instance.JTableSSXMLPath(this.Mapping.TemplatePath));
            }
            else
            {
                this.OpenXml(new MemoryStream(JTableContext.Instance.TempFile[setting.Sign].Key3));
            }
            this.PreInit();
            base.ActiveSheet.Name = setting.Name;
            this.ReanderFormat();
            this.SetSpecialCellValue();
        }

        /// <summary>
        /// This overload does not set Setting and does not lock unit-specific cells. With no
        /// Setting the table has no unit and nobody edits it: PreInit attaches no edit handlers,
        /// ReanderFormat keeps every cell locked and the template's header texts.
        /// </summary>
        public void Init(ModelJTableMapping mapping)
        {
            this.Mapping = mapping;
            if (this.Mapping.TemplatePath.EndsWith(".xls") || this.Mapping.TemplatePath.EndsWith(".xlsx"))
            {
                this.OpenExcel(JTableContext.Instance.JTableSSXMLPath(this.Mapping.TemplatePath));
            }
            else
            {
                // Unlike the Setting overload, the XML form here is read from the path that
                // JTableSSXMLPath returns rather than from cached bytes.
                this.OpenXml(JTableContext.Instance.JTableSSXMLPath(this.Mapping.TemplatePath));
            }
            this.PreInit();
            this.ReanderFormat();
        }

        /// <summary>
        /// Highlights in red the cells of the listed columns, but only when Setting's zxxcfxxlb,
        /// gjcf and Reserved all equal the three arguments; otherwise nothing changes. Each entry
        /// is "column" or "table.column". The second dot-separated part is used and the table part
        /// is not compared, so "x.y.z" uses "y". Unknown columns and columns without a cell are
        /// skipped. The first cell highlighted becomes active and is scrolled into view. The result
        /// is always true.
        /// </summary>
        public bool Mark(short ZXXCFXXLB, short GJCF, short Reserved, params string[] fieldCells)
        {
            if (this.Setting.zxxcfxxlb == ZXXCFXXLB && this.Setting.gjcf == GJCF && this.Setting.Reserved == Reserved)
            {
                int markedCount = 0;
                foreach (string item in fieldCells)
                {
                    // RemoveEmptyEntries makes ".col" yield just "col", while an empty entry
                    // yields nothing and is skipped.
                    string[] array = item.Split(new char[]
                    {
                        '.'
                    }, StringSplitOptions.RemoveEmptyEntries);
                    string columnName = string.Empty;
                    if (array.Length == 0)
                    {
                        continue;
                    }
                    if (array.Length == 1)
                    {
                        columnName = array[0];
                    }
                    else
                    {
                        columnName = array[1];
                    }
                    if (this.DataColumnNameToCellDic.ContainsKey(columnName))
                    {
                        ModelMappingCell<Cell> modelMappingCell = this.DataColumnNameToCellDic[columnName];
                        if (modelMappingCell != null && modelMappingCell.TResult != null)
                        {
                            // ActualBackground is what gets saved, and ClearMark later assigns it
                            // back to Background.
                            this.MarkedCell.Add(new GenericKV<Cell, Brush>(modelMappingCell.TResult, modelMappingCell.TResult.ActualBackground));
                            modelMappingCell.TResult.Background = new SolidColorBrush(Colors.Red);
                            if (markedCount == 0)
                            {
                                base.ActiveSheet.SetActiveCell(modelMappingCell.TResult.Row.Index, modelMappingCell.TResult.Column.Index);
                                base.ShowRow(0, modelMappingCell.TResult.Row.Index, VerticalPosition.Top);
                                base.ShowColumn(0, modelMappingCell.TResult.Column.Index, HorizontalPosition.Right);
                                base.Invalidate();
                            }
                            markedCount++;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the mapping once to prepare the sheet: header texts from Setting, number formats,
        /// the two enter-cell maps, DataColumnNameToCellDic and unlocked writeable cells. The two
        /// maps are cleared first, but DataColumnNameToCellDic is not, and Dictionary.Add throws on
        /// a key that is already present. Each DataColumnName may therefore appear only once among
        /// header, read-only and writeable items, and this method may run only once per instance.
        /// </summary>
        public virtual void ReanderFormat()
        {
            DataCellListened.Clear();
            CellTBR_FZR_LSFS_TBRQClickListened.Clear();
            List<ModelJTableMappingItem> items = this.Mapping.Items;
            ModelJTableMappingItem modelJTableMappingItem = null;
            for (int i = 0; i < items.Count; i++)
            {
                modelJTableMappingItem = items[i];
                switch (modelJTableMappingItem.DataOption)
                {
                    // Column headers only get their text from Setting. They never enter
                    // DataColumnNameToCellDic, so SetValue, GetValue and AchieveData never touch
                    // them.
                    case ReadWriteOptions.COLUMN_HEADER:
                        {
                            if (modelJTableMappingItem.ExcelPosition == null)
                            {
                                continue;
                            }
                            Cell cell = base.ActiveSheet.Cells[modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1]];
                            if (cell != null)
                            {
                                this.SetSpeadSheetCellValue(modelJTableMappingItem, cell);
                            }
                            break;
                        }
                    case ReadWriteOptions.CELL_HEADER:
                    case ReadWriteOptions.COLUMN_READONLY:
                        {
                            // An unplaced item still gets an entry with a null cell, so GetValue,
                            // GetDoubleValue and SetValue fall back to row 0 of tempData for it.
                            if (modelJTableMappingItem.ExcelPosition == null)
                            {
                                this.DataColumnNameToCellDic.Add(modelJTableMappingItem.DataColumnName, new ModelMappingCell<Cell>(modelJTableMappingItem, null));
                                continue;
                            }
                            Cell cell = base.ActiveSheet.Cells[modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1]];
                            if (cell == null)
                            {
                                continue;
                            }
                            string dataColumnName;
                            // Reporter cells go into the reporter set instead of DataCellListened.
                            // Entering one therefore raises the reporter-info request and not
                            // CellEnterEvent, even when the item is a data cell.
                            if ((dataColumnName = modelJTableMappingItem.DataColumnName) != null && (dataColumnName == "tbr" || dataColumnName == "fzr" || dataColumnName == "lxfs" || dataColumnName == "tbrq"))
                            {
                                this.CellTBR_FZR_LSFS_TBRQClickListened.Add(new int[]
                                {
                                        cell.Row.Index,
                                        cell.Column.Index
                                });
                            }
                            else
                            {
                                if (modelJTableMappingItem.IsDataCell)
                                {
                                    this.DataCellListened.Add(new int[]
                                    {
                                            cell.Row.Index,
                                            cell.Column.Index
                                    }, modelJTableMappingItem.DataColumnName);
                                }
                            }
                            // Columns that FenColumnConfigHelper reports for this Mapping.Sign
                            // show two decimals with group separators; all others show whole
                            // numbers. For example, 1234 appears as "1,234.00" or "1,234".
                            if (modelJTableMappingItem.IsDataCell)
                            {
                                if (FenColumnConfigHelper.IsFenColumn(modelJTableMappingItem.DataColumnName, this.Mapping.Sign))
                                {
                                    cell.Formatter = new GeneralFormatter("#,##0.00");
                                }
                                else
                                {
                                    cell.Formatter = new GeneralFormatter("#,##0");
                                }
                            }
                            // Header and read-only cells stay locked, because only the writeable
                            // branch unlocks cells. SetSpeadSheetCellValue then fills in the six
                            // Setting-derived header columns.
                            this.DataColumnNameToCellDic.Add(modelJTableMappingItem.DataColumnName, new ModelMappingCell<Cell>(modelJTableMappingItem, cell));
                            this.SetSpeadSheetCellValue(modelJTableMappingItem, cell);
                            break;
                        }
                    //填写列
                    case ReadWriteOptions.CELL_WRITEABLE:
                        {
                            if (modelJTableMappingItem.ExcelPosition != null)
                            {
                                Cell cell = base.ActiveSheet.Cells[modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1]];
                                if (cell != null)
                                {
                                    if (FenColumnConfigHelper.IsFenColumn(modelJTableMappingItem.DataColumnName, this.Mapping.Sign))
                                    {
                                        cell.Formatter = new GeneralFormatter("#,##0.00");
                                    }
                                    else
                                    {
                                        cell.Formatter = new GeneralFormatter("#,##0");
                                    }
                                    // Writeable cells always go into DataCellListened, whatever
                                    // their name, so entering one raises CellEnterEvent.
                                    this.DataColumnNameToCellDic.Add(modelJTableMappingItem.DataColumnName, new ModelMappingCell<Cell>(modelJTableMappingItem, cell));
                                    this.DataCellListened.Add(new int[]
                                    {
                                                cell.Row.Index,
                                                cell.Column.Index
                                    }, modelJTableMappingItem.DataColumnName);
                                    // The sheet is protected, so only cells unlocked here can be
                                    // edited. Formula cells, every cell of a read-only table and
                                    // every cell of a table with no Setting stay locked.
                                    if (this.Setting != null && !this.Setting.ReadOnly && string.IsNullOrEmpty(cell.Formula))
                                    {
                                        cell.Locked = false;
                                    }
                                }
                            }
                            break;
                        }
                }
            }
            // For a read-only table, formulas in mapped cells are removed, so those cells keep the
            // values that RenderData writes instead of computing new ones.
            if (this.Setting != null && this.Setting.ReadOnly)
            {
                foreach (ModelMappingCell<Cell> current in this.DataColumnNameToCellDic.Values)
                {
                    if (current.TResult != null && !string.IsNullOrEmpty(current.TResult.Formula))
                    {
                        current.TResult.Formula = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Fills row 0 of tempData with unit and reporter values for header and read-only columns.
        /// It then pushes each header, read-only and writeable column into its cell through
        /// SetValue, which divides by a positive Rate; COLUMN_HEADER items are skipped. Every such
        /// item's DataColumnName must be a column of tempData, since dataRow[name] is read without
        /// a check.
        /// </summary>
        public void RenderData()
        {
            DataRow dataRow = this.tempData.Rows[0];
            ModelJTableMappingItem modelJTableMappingItem = null;
            for (int i = 0; i < this.Mapping.Items.Count; i++)
            {
                modelJTableMappingItem = this.Mapping.Items[i];
                switch (modelJTableMappingItem.DataOption)
                {
                    case ReadWriteOptions.CELL_HEADER:
                    case ReadWriteOptions.COLUMN_READONLY:
                        {
                            string dataColumnName;
                            if ((dataColumnName = modelJTableMappingItem.DataColumnName) != null)
                            {
                                switch (dataColumnName)
                                {
                                    // Only the column named by the current item is overwritten, so
                                    // a row field such as dwdm is set only if the mapping has a
                                    // header or read-only item for it. tbr, fzr, lxfs and tbrq
                                    // come from JTableContext.Instance.DataState, not from
                                    // Setting.
                                    case "dwdm":
                                        dataRow["dwdm"] = ((JTableSetting)this.Setting).DWDM;
                                        break;
                                    case "dqdm":
                                        dataRow["dqdm"] = ((JTableSetting)this.Setting).DQDM;
                                        break;
                                    case "lsgxdm":
                                        dataRow["lsgxdm"] = ((JTableSetting)this.Setting).LSGXDM;
                                        break;
                                    case "xxlbdm":
                                        dataRow["xxlbdm"] = ((JTableSetting)this.Setting).XXLBDM;
                                        break;
                                    case "cxfldm":
                                        dataRow["cxfldm"] = ((JTableSetting)this.Setting).CXFLDM;
                                        break;
                                    case "zxxcfxxlb":
                                        dataRow["zxxcfxxlb"] = this.Setting.zxxcfxxlb;
                                        break;
                                    case "gjcf":
                                        dataRow["gjcf"] = this.Setting.gjcf;
                                        break;
                                    case "reserved":
                                        dataRow["reserved"] = this.Setting.Reserved;
                                        break;
                                    case "sourcedqdm":
                                        dataRow["sourcedqdm"] = this.Setting.SourceDQDM;
                                        break;
                                    case "sourcelsgxdm":
                                        dataRow["sourcelsgxdm"] = this.Setting.SourceLSGXDM;
                                        break;
                                    case "tbr":
                                        dataRow["tbr"] = JTableContext.Instance.DataState.TBR;
                                        break;
                                    case "fzr":
                                        dataRow["fzr"] = JTableContext.Instance.DataState.FZR;
                                        break;
                                    case "lxfs":
                                        dataRow["lxfs"] = JTableContext.Instance.DataState.TEL;
                                        break;
                                    case "bzsm":
                                        dataRow["bzsm"] = this.Setting.BZSM;
                                        break;
                                    case "tbrq":
                                        dataRow["tbrq"] = JTableContext.Instance.DataState.UpdateTime.ToString("yyyy-MM-dd");
                                        break;
                                }
                            }
                            // Runs once for every header and read-only item, but each run gives
                            // the same result: Setting.JGS and the row's JGSCell column both end
                            // up holding the larger of the two values. Example: stored 5 and
                            // Setting 3 give 5 in both. Stored text that int.TryParse rejects
                            // keeps Setting's 3, which is then written into the row. A negative
                            // Setting.JGS skips this step.
                            if (!string.IsNullOrEmpty(this.Mapping.JGSCell) && ((JTableSetting)this.Setting).JGS >= 0)
                            {
                                if (dataRow.Table.Columns.Contains(this.Mapping.JGSCell) && dataRow[this.Mapping.JGSCell] != null && dataRow[this.Mapping.JGSCell] != DBNull.Value)
                                {
                                    int storedJGS = 0;
                                    string text = dataRow[this.Mapping.JGSCell].ToString();
                                    if (int.TryParse(text, out storedJGS))
                                    {
                                        if (storedJGS > ((JTableSetting)this.Setting).JGS)
                                        {
                                            ((JTableSetting)this.Setting).JGS = storedJGS;
                                        }
                                    }
                                }
                                dataRow[this.Mapping.JGSCell] = ((JTableSetting)this.Setting).JGS;
                            }
                            this.SetValue(modelJTableMappingItem.DataColumnName, dataRow[modelJTableMappingItem.DataColumnName]);
                            break;
                        }
                    case ReadWriteOptions.CELL_WRITEABLE:
                        // Writeable values go from the row straight to their cells, with none of
                        // the header assignments above.
                        this.SetValue(modelJTableMappingItem.DataColumnName, dataRow[modelJTableMappingItem.DataColumnName]);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing before ShowData or after Dispose, when tempData is null.
        /// </summary>
        public void RerenderDataToView()
        {
            if (this.tempData != null)
            {
                this.RenderData();
            }
        }

        public void ResetActiveCell()
        {
            base.ActiveSheet.SetActiveCell(0, 0);
        }

        /// <summary>
        /// A null or empty table name matches any table. A name that differs from
        /// Setting.DataTableName, ignoring case, is silently ignored.
        /// </summary>
        public void SetValue(string datatableName, string dataColumnName, object value)
        {
            if (string.IsNullOrEmpty(datatableName) || string.Compare(this.Setting.DataTableName, datatableName, true) == 0)
            {
                this.SetValue(dataColumnName, value);
            }
        }

        /// <summary>
        /// Chooses the table to show and renders it. With no tables, an empty copy of the schema
        /// cached under Setting.Sign gets one new row with RecordID 0. With several, the choice is
        /// the table whose row 0 holds the largest value in the column of the item at OrgPosition
        /// (2,1) for j1_1 and j2_1, or (1,1) for other signs. The chosen table is used directly,
        /// not copied, so AchieveData later writes into the caller's table and Dispose disposes it.
        /// </summary>
        public void ShowData(params DataTable[] datas)
        {
            if (datas == null || (datas != null && datas.Length == 0))
            {
                // DataTable.Clone copies the columns but no rows, so a blank row is added before
                // RecordID is set.
                tempData = JTableContext.Instance.TempFile[this.Setting.Sign].Key2.Clone();
                tempData.Rows.Add(tempData.NewRow());
                tempData.SetRow(0, "RecordID", 0);
            }
            else if (datas.Length > 1)
            {
                ModelJTableMappingItem modelJTableMappingItem = null;
                if (this.Mapping.Sign == "j1_1" || this.Mapping.Sign == "j2_1")
                {
                    modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem itor) => itor.OrgPosition != null && itor.OrgPosition[0] == 2 && itor.OrgPosition[1] == 1);
                }
                else
                {
                    modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem itor) => itor.OrgPosition != null && itor.OrgPosition[0] == 1 && itor.OrgPosition[1] == 1);
                }
                // maxValue starts at 0 and only a strictly larger value replaces it. Ties keep the
                // earlier table, and if no table holds a positive value the first one is used.
                // Examples: values 3, 7, 7 choose index 1; values 0 and -2 choose index 0. The
                // Find above must succeed, because its DataColumnName is read without a null
                // check.
                int maxIndex = 0;
                double maxValue = 0.0;
                for (int i = 0; i < datas.Length; i++)
                {
                    double candidateValue = datas[i].Achieve<double>(0, modelJTableMappingItem.DataColumnName);
                    if (candidateValue > maxValue)
                    {
                        maxValue = candidateValue;
                        maxIndex = i;
                    }
                }
                tempData = datas[maxIndex];
            }
            else
            {
                tempData = datas[0];
            }
            Trace.WriteLine(this.Setting.Name + this.Setting.LSGX + "tempdate:" + this.tempData);
            RenderData();
        }

        /// <summary>
        /// Ends any open cell edit, then moves the active cell to the next cell that is both marked
        /// and mapped. The search runs rightward along the active row from the column after the
        /// active one, then row by row from column 0, and never wraps to the top. Returns false
        /// when nothing is marked or no such cell follows. Example: with (4,2) active the search
        /// starts at (4,3).
        /// </summary>
        public bool ShowNextMarkCell()
        {
            ((SheetView)base.View).StopCellEditing(false);
            bool result;
            if (this.MarkedCell.Count == 0)
            {
                result = false;
            }
            else
            {
                int r = base.ActiveSheet.ActiveRowIndex;
                int c = base.ActiveSheet.ActiveColumnIndex + 1;
                bool found = false;
                while (r < base.ActiveSheet.RowCount && !found)
                {
                    while (c < base.ActiveSheet.ColumnCount && !found)
                    {
                        if (this.Mapping.Items.Exists((ModelJTableMappingItem item) => item.ExcelPosition != null && item.ExcelPosition[0] == r && item.ExcelPosition[1] == c) && this.MarkedCell.Exists((GenericKV<Cell, Brush> e) => e.Key1.Row.Index == r && e.Key1.Column.Index == c))
                        {
                            base.ActiveSheet.SetActiveCell(r, c);
                            base.ShowActiveCell(VerticalPosition.Center, HorizontalPosition.Center);
                            found = true;
                        }
                        else
                        {
                            c++;
                        }
                    }
                    c = 0;
                    r++;
                }
                result = found;
            }
            return result;
        }

        /// <summary>
        /// Locks the cell of the mapping item whose Sign equals columnName, and greys it with
        /// silver unless it already has a Background of its own. The item must exist and have an
        /// ExcelPosition. Because PreInit protects the sheet, a locked cell can no longer be
        /// edited.
        /// </summary>
        private void SetCellDisabled(string columnName)
        {
            ModelJTableMappingItem modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem e) => e.Sign == columnName);
            Cell cell = base.ActiveSheet.Cells[modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1]];
            if (cell.Background == null)
            {
                cell.Background = new SolidColorBrush(Colors.Silver);
            }
            cell.Locked = true;
        }

        /// <summary>
        /// Locks cells that do not apply to the unit, chosen by Setting.Sign together with the
        /// codes on JTableSetting and Setting.zxxcfxxlb. It only ever locks, never unlocks, so it
        /// must run after ReanderFormat. Every name passed to SetCellDisabled must belong to an
        /// item of the mapping loaded for that sign.
        /// </summary>
        private void SetSpecialCellValue()
        {
            List<int> kindergartenFeeLSGXDMs = new List<int>
            {
                11,
                12,
                21,
                22
            };

            if (this.Setting.Sign == "j1_1" && ((JTableSetting)this.Setting).XXLBDM == 12)
            {
                this.SetCellDisabled("j_sl_nc_txxzxs");
                this.SetCellDisabled("j_sl_nm_txxzxs");
            }
            if (this.Setting.Sign == "j1_2")
            {
                // StartsWith("1") tests the decimal text of LSGXDM, so 1, 14 and 105 all match
                // while 21 does not.
                if (((JTableSetting)this.Setting).LSGXDM.ToString().StartsWith("1") || ((JTableSetting)this.Setting).LSGXDM == 24 || ((JTableSetting)this.Setting).LSGXDM == 25 || ((JTableSetting)this.Setting).LSGXDM == 26)
                {
                    this.SetCellDisabled("j_bnsr_dfzfzxzwjyjf");
                }
                if (((JTableSetting)this.Setting).LSGXDM.ToString().StartsWith("1"))
                {
                    this.SetCellDisabled("j_bnsr_dfzfybzwsrjyjf");
                }
                // Taken together, the three rules below leave j_bnsr_gyqybk open only for LSGXDM
                // 14 or 24, and j_bnsr_mbxxjbztr open only for LSGXDM 25. Every other code locks
                // both cells.
                if (((JTableSetting)this.Setting).LSGXDM == 14 || ((JTableSetting)this.Setting).LSGXDM == 24)
                {
                    this.SetCellDisabled("j_bnsr_mbxxjbztr");
                }
                if (((JTableSetting)this.Setting).LSGXDM == 25)
                {
                    this.SetCellDisabled("j_bnsr_gyqybk");
                }
                if (((JTableSetting)this.Setting).LSGXDM != 14 && ((JTableSetting)this.Setting).LSGXDM != 24 && ((JTableSetting)this.Setting).LSGXDM != 25)
                {
                    this.SetCellDisabled("j_bnsr_gyqybk");
                    this.SetCellDisabled("j_bnsr_mbxxjbztr");
                }
            }
            // For j1_3, any LSGXDM starting with "1" and the codes 24, 25 and 26 lock the whole
            // j_dfzfzwsr group.
            if (this.Setting.Sign == "j1_3" && (((JTableSetting)this.Setting).LSGXDM == 24 || ((JTableSetting)this.Setting).LSGXDM == 25 || ((JTableSetting)this.Setting).LSGXDM == 26 || ((JTableSetting)this.Setting).LSGXDM.ToString().StartsWith("1")))
            {
                this.SetCellDisabled("j_dfzfzwsr_zj");
                this.SetCellDisabled("j_dfzfzwsr_syxjfzc");
                this.SetCellDisabled("j_dfzfzwsr_zbxzc");
                this.SetCellDisabled("j_dfzfzwsr_fwjzwgj");
                this.SetCellDisabled("j_dfzfzwsr_bgsbgz");
                this.SetCellDisabled("j_dfzfzwsr_zysbgz");
                this.SetCellDisabled("j_dfzfzwsr_dxxs");
                this.SetCellDisabled("j_dfzfzwsr_xxwl");
                this.SetCellDisabled("j_dfzfzwsr_gwycgz");
                this.SetCellDisabled("j_dfzfzwsr_qtjtgjgz");
                this.SetCellDisabled("j_dfzfzwsr_wwhclpgz");
                this.SetCellDisabled("j_dfzfzwsr_wxzcgz");
                this.SetCellDisabled("j_dfzfzwsr_qtzbxzc");
                this.SetCellDisabled("j_dfzfzwsr_tsgz");
                this.SetCellDisabled("j_dfzfzwsr_nmysjzjy");
                this.SetCellDisabled("j_dfzfzwsr_syxxmzc");
                this.SetCellDisabled("j_dfzfzwsr_syxzbxzc");
                this.SetCellDisabled("j_dfzfzwsr_syxfwjzwgj");
                this.SetCellDisabled("j_dfzfzwsr_syxbgsbgz");
                this.SetCellDisabled("j_dfzfzwsr_syxzysbgz");
                this.SetCellDisabled("j_dfzfzwsr_syxdxxs");
                this.SetCellDisabled("j_dfzfzwsr_syxxxwl");
                this.SetCellDisabled("j_dfzfzwsr_syxgwycgz");
                this.SetCellDisabled("j_dfzfzwsr_syxqtjtgjgz");
                this.SetCellDisabled("j_dfzfzwsr_syxwwhclpgz");
                this.SetCellDisabled("j_dfzfzwsr_syxwxzcgz");
                this.SetCellDisabled("j_dfzfzwsr_syxqtzbxzc");
                this.SetCellDisabled("j_dfzfzwsr_syxtsgz");
            }
            // ToUpper makes the test case-insensitive, so a DWDM ending in "x" or "X" locks the
            // j1_5 cells listed below; a null or empty DWDM locks nothing.
            if (this.Setting.Sign == "j1_5" && !string.IsNullOrEmpty(((JTableSetting)this.Setting).DWDM) && ((JTableSetting)this.Setting).DWDM.ToUpper().EndsWith("X"))
            {
                this.SetCellDisabled("j_hj_zcczfy");
                this.SetCellDisabled("j_hj_sjsjfy");
                this.SetCellDisabled("j_hj_dfsdwbzfy");
                this.SetCellDisabled("j_hj_sdsfy");
                this.SetCellDisabled("j_hj_qtfy");
                this.SetCellDisabled("j_gzfl_jyfy");
                this.SetCellDisabled("j_wpjzg_jyfy");
                this.SetCellDisabled("j_dgrhjtbz_jyfy");
                this.SetCellDisabled("j_ltx_jyfy");
                this.SetCellDisabled("j_jzxj_jyfy");
                this.SetCellDisabled("j_sphfw_jyfy");
                this.SetCellDisabled("j_gdzczj_jyufy");
                this.SetCellDisabled("j_gdzczj_kyfy");
                this.SetCellDisabled("j_gdzczj_xzglfy");
                this.SetCellDisabled("j_gdzczj_hqbzfy");
                this.SetCellDisabled("j_gdzczj_dwtyfdqtglfy");
                this.SetCellDisabled("j_gdzczj_jyfy");
                this.SetCellDisabled("j_wxzctx_jyufy");
                this.SetCellDisabled("j_wxzctx_kyfy");
                this.SetCellDisabled("j_wxzctx_xzglfy");
                this.SetCellDisabled("j_wxzctx_hqbzfy");
                this.SetCellDisabled("j_wxzctx_dwtyfdqtglfy");
                this.SetCellDisabled("j_wxzctx_jyfy");
                this.SetCellDisabled("j_jtzyjj_jyufy");
                this.SetCellDisabled("j_jtzyjj_kyfy");
                this.SetCellDisabled("j_jtzyjj_xzglfy");
                this.SetCellDisabled("j_jtzyjj_hqbzfy");
                this.SetCellDisabled("j_jtzyjj_dwtyfdqtglfy");
                this.SetCellDisabled("j_jtzyjj_jyfy");
            }
            if (this.Setting.Sign == "j2_1")
            {
                // 412 locks the xx cells and 414 the gz cells; 415 locks none, and any other value
                // locks all eighteen cells listed in the last branch.
                if (this.Setting.zxxcfxxlb == 412)
                {
                    this.SetCellDisabled("j_sl_ncxx");
                    this.SetCellDisabled("j_sl_ncxxsbjd");
                    this.SetCellDisabled("j_sl_ncxxjsxs");
                    this.SetCellDisabled("j_sl_nmxx");
                    this.SetCellDisabled("j_sl_nmxxsbjd");
                    this.SetCellDisabled("j_sl_nmxxjsxs");
                }
                else if (this.Setting.zxxcfxxlb == 414)
                {
                    this.SetCellDisabled("j_sl_ncgz");
                    this.SetCellDisabled("j_sl_ncgzsbjd");
                    this.SetCellDisabled("j_sl_ncgzjsxs");
                    this.SetCellDisabled("j_sl_nmgz");
                    this.SetCellDisabled("j_sl_nmgzsbjd");
                    this.SetCellDisabled("j_sl_nmgzjsxs");
                }
                else if (this.Setting.zxxcfxxlb != 412 && this.Setting.zxxcfxxlb != 414 && this.Setting.zxxcfxxlb != 415)
                {
                    this.SetCellDisabled("j_sl_ncgz");
                    this.SetCellDisabled("j_sl_nccz");
                    this.SetCellDisabled("j_sl_ncxx");
                    this.SetCellDisabled("j_sl_ncgzsbjd");
                    this.SetCellDisabled("j_sl_ncczsbjd");
                    this.SetCellDisabled("j_sl_ncxxsbjd");
                    this.SetCellDisabled("j_sl_ncgzjsxs");
                    this.SetCellDisabled("j_sl_ncczjsxs");
                    this.SetCellDisabled("j_sl_ncxxjsxs");
                    this.SetCellDisabled("j_sl_nmgz");
                    this.SetCellDisabled("j_sl_nmcz");
                    this.SetCellDisabled("j_sl_nmxx");
                    this.SetCellDisabled("j_sl_nmgzsbjd");
                    this.SetCellDisabled("j_sl_nmczsbjd");
                    this.SetCellDisabled("j_sl_nmxxsbjd");
                    this.SetCellDisabled("j_sl_nmgzjsxs");
                    this.SetCellDisabled("j_sl_nmczjsxs");
                    this.SetCellDisabled("j_sl_nmxxjsxs");
                }
            }
            if (this.Setting.Sign == "j2_2")
            {
                // These two cells stay open only for unit category 8 with an affiliation code in
                // kindergartenFeeLSGXDMs.
                if (((JTableSetting)this.Setting).XXLBDM != 8 || !kindergartenFeeLSGXDMs.Contains(((JTableSetting)this.Setting).LSGXDM))
                {
                    this.SetCellDisabled("j_bnsr_gbyeybyf");
                    this.SetCellDisabled("j_bnsr_gbyeyzsf");
                }
                // Besides the LSGXDM codes used for j1_2, this lock is also triggered by XXLBDM
                // values. For 61 and 413, either XXLBDM or zxxcfxxlb matching is enough.
                if (((JTableSetting)this.Setting).LSGXDM.ToString().StartsWith("1") || ((JTableSetting)this.Setting).LSGXDM == 24 || ((JTableSetting)this.Setting).LSGXDM == 25 || ((JTableSetting)this.Setting).LSGXDM == 26 || ((JTableSetting)this.Setting).XXLBDM == 61 || this.Setting.zxxcfxxlb == 61 || ((JTableSetting)this.Setting).XXLBDM == 413 || this.Setting.zxxcfxxlb == 413 || ((JTableSetting)this.Setting).XXLBDM == 414 || ((JTableSetting)this.Setting).XXLBDM == 416 || ((JTableSetting)this.Setting).XXLBDM == 711 || ((JTableSetting)this.Setting).XXLBDM == 712 || ((JTableSetting)this.Setting).XXLBDM == 713 || ((JTableSetting)this.Setting).XXLBDM == 714 || ((JTableSetting)this.Setting).XXLBDM == 72)
                {
                    this.SetCellDisabled("j_bnsr_dfzfzxzwjyjf");
                }
                if (((JTableSetting)this.Setting).LSGXDM.ToString().StartsWith("1"))
                {
                    this.SetCellDisabled("j_bnsr_dfzfybzwsrjyjf");
                }
                // As for j1_2, j_bnsr_gyqybk stays open only for LSGXDM 14 or 24, and
                // j_bnsr_mbxxjbztr only for LSGXDM 25.
                if (((JTableSetting)this.Setting).LSGXDM == 14 || ((JTableSetting)this.Setting).LSGXDM == 24)
                {
                    this.SetCellDisabled("j_bnsr_mbxxjbztr");
                }
                if (((JTableSetting)this.Setting).LSGXDM == 25)
                {
                    this.SetCellDisabled("j_bnsr_gyqybk");
                }
                if (((JTableSetting)this.Setting).LSGXDM != 14 && ((JTableSetting)this.Setting).LSGXDM != 24 && ((JTableSetting)this.Setting).LSGXDM != 25)
                {
                    this.SetCellDisabled("j_bnsr_gyqybk");
                    this.SetCellDisabled("j_bnsr_mbxxjbztr");
                }
            }
            // Locks the same j_dfzfzwsr cells as for j1_3, also triggered by the XXLBDM and
            // zxxcfxxlb values used for j2_2 above, except 711 to 714, which do not lock here.
            if (this.Setting.Sign == "j2_3" && (((JTableSetting)this.Setting).LSGXDM == 24 || ((JTableSetting)this.Setting).LSGXDM == 25 || ((JTableSetting)this.Setting).LSGXDM == 26 || ((JTableSetting)this.Setting).LSGXDM.ToString().StartsWith("1") || ((JTableSetting)this.Setting).XXLBDM == 61 || this.Setting.zxxcfxxlb == 61 || ((JTableSetting)this.Setting).XXLBDM == 413 || this.Setting.zxxcfxxlb == 413 || ((JTableSetting)this.Setting).XXLBDM == 414 || ((JTableSetting)this.Setting).XXLBDM == 416 || ((JTableSetting)this.Setting).XXLBDM == 72))
            {
                this.SetCellDisabled("j_dfzfzwsr_zj");
                this.SetCellDisabled("j_dfzfzwsr_syxjfzc");
                this.SetCellDisabled("j_dfzfzwsr_zbxzc");
                this.SetCellDisabled("j_dfzfzwsr_fwjzwgj");
                this.SetCellDisabled("j_dfzfzwsr_bgsbgz");
                this.SetCellDisabled("j_dfzfzwsr_zysbgz");
                this.SetCellDisabled("j_dfzfzwsr_dxxs");
                this.SetCellDisabled("j_dfzfzwsr_xxwl");
                this.SetCellDisabled("j_dfzfzwsr_gwycgz");
                this.SetCellDisabled("j_dfzfzwsr_qtjtgjgz");
                this.SetCellDisabled("j_dfzfzwsr_wwhclpgz");
                this.SetCellDisabled("j_dfzfzwsr_wxzcgz");
                this.SetCellDisabled("j_dfzfzwsr_qtzbxzc");
                this.SetCellDisabled("j_dfzfzwsr_tsgz");
                this.SetCellDisabled("j_dfzfzwsr_nmysjzjy");
                this.SetCellDisabled("j_dfzfzwsr_syxxmzc");
                this.SetCellDisabled("j_dfzfzwsr_syxzbxzc");
                this.SetCellDisabled("j_dfzfzwsr_syxfwjzwgj");
                this.SetCellDisabled("j_dfzfzwsr_syxbgsbgz");
                this.SetCellDisabled("j_dfzfzwsr_syxzysbgz");
                this.SetCellDisabled("j_dfzfzwsr_syxdxxs");
                this.SetCellDisabled("j_dfzfzwsr_syxxxwl");
                this.SetCellDisabled("j_dfzfzwsr_syxgwycgz");
                this.SetCellDisabled("j_dfzfzwsr_syxqtjtgjgz");
                this.SetCellDisabled("j_dfzfzwsr_syxwwhclpgz");
                this.SetCellDisabled("j_dfzfzwsr_syxwxzcgz");
                this.SetCellDisabled("j_dfzfzwsr_syxqtzbxzc");
                this.SetCellDisabled("j_dfzfzwsr_syxtsgz");
            }
            if (this.Setting.Sign == "j2_4")
            {
                // Uses the same case-insensitive test on DWDM as for j1_5.
                if (!string.IsNullOrEmpty(((JTableSetting)this.Setting).DWDM) && ((JTableSetting)this.Setting).DWDM.ToUpper().EndsWith("X"))
                {
                    this.SetCellDisabled("j_hj_jyfy");
                    this.SetCellDisabled("j_hj_zcczfy");
                    this.SetCellDisabled("j_hj_sjsjfy");
                    this.SetCellDisabled("j_hj_dfsdwbzfy");
                    this.SetCellDisabled("j_hj_sdsfy");
                    this.SetCellDisabled("j_hj_qtfy");
                    this.SetCellDisabled("j_gzfl_jyfy");
                    this.SetCellDisabled("j_wpjzg_jyfy");
                    this.SetCellDisabled("j_dgrhjtbz_jyfy");
                    this.SetCellDisabled("j_ltx_jyfy");
                    this.SetCellDisabled("j_jzxj_jyfy");
                    this.SetCellDisabled("j_sphfw_jyfy");
                    this.SetCellDisabled("j_gdzczj_ywhdfy");
                    this.SetCellDisabled("j_gdzczj_dwglfy");
                    this.SetCellDisabled("j_gdzczj_jyfy");
                    this.SetCellDisabled("j_wxzctx_ywhdfy");
                    this.SetCellDisabled("j_wxzctx_dwglfy");
                    this.SetCellDisabled("j_wxzctx_jyfy");
                    this.SetCellDisabled("j_jtzyjj_ywhdfy");
                    this.SetCellDisabled("j_jtzyjj_dwglfy");
                    this.SetCellDisabled("j_jtzyjj_jyfy");
                }
                // XXLBDM 91 locks the dwglfy column group, and any other XXLBDM locks only
                // j_ltx_ywhdfy.
                if (((JTableSetting)this.Setting).XXLBDM != 91)
                {
                    this.SetCellDisabled("j_ltx_ywhdfy");
                }
                else
                {
                    this.SetCellDisabled("j_hj_dwglfy");
                    this.SetCellDisabled("j_gzfl_dwglfy");
                    this.SetCellDisabled("j_wpjzg_dwglfy");
                    this.SetCellDisabled("j_dgrhjtbz_dwglfy");
                    this.SetCellDisabled("j_ltx_dwglfy");
                    this.SetCellDisabled("j_sphfw_dwglfy");
                    this.SetCellDisabled("j_gdzczj_dwglfy");
                    this.SetCellDisabled("j_wxzctx_dwglfy");
                    this.SetCellDisabled("j_jtzyjj_dwglfy");
                }
            }
            if (this.Setting.Sign == "j2_7")
            {
                // XXLBDM is compared through its text. If it is an integer, as the numeric
                // comparisons elsewhere imply, this equals testing for 91 or 92.
                string xxlbdm = ((JTableSetting)this.Setting).XXLBDM.ToString();
                if (xxlbdm == "91" || xxlbdm == "92")
                {
                    this.SetCellDisabled("j_sl_tdsyqmj");
                    this.SetCellDisabled("j_sl_ydcdmj");
                    this.SetCellDisabled("j_sl_xwncldmj");
                    this.SetCellDisabled("j_sl_xyzqc");
                    this.SetCellDisabled("j_sl_nmjxjfzyfjzmj");
                    this.SetCellDisabled("j_sl_cqjxjfzyfjzmj");
                    this.SetCellDisabled("j_sl_fcqjxjfzyfjzmj");
                    this.SetCellDisabled("j_sl_wldmtjs");
                    this.SetCellDisabled("j_sl_xszds");
                    this.SetCellDisabled("j_sl_zl");
                }
            }
        }

        /// <summary>
        /// The item whose Sign equals columnName must exist and have an ExcelPosition. An existing
        /// validator's input title and message are kept as the prompt. Without one, the prompt is a
        /// default message naming Reserved2 and the title is empty.
        /// </summary>
        private void SetCellValidator(string columnName)
        {
            ModelJTableMappingItem modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem e) => e.Sign == columnName);
            Cell cell = base.ActiveSheet.Cells[modelJTableMappingItem.ExcelPosition[0], modelJTableMappingItem.ExcelPosition[1]];
            string text = string.Format("输入小于等于机构数{0}的整数", this.Setting.Reserved2);
            string inputTitle = string.Empty;
            if (cell.DataValidator != null)
            {
                inputTitle = cell.DataValidator.InputTitle;
                text = cell.DataValidator.InputMessage;
            }
            // The new validator replaces any existing one and accepts integers from 0 to Reserved2.
            // Entry errors stop input with a warning naming that limit.
            DataValidator dataValidator = DataValidator.CreateNumberValidator(ComparisonOperator.Between, 0, this.Setting.Reserved2, true);
            dataValidator.ErrorMessage = string.Format("只能输入小于等于机构数{0}的整数", this.Setting.Reserved2);
            dataValidator.ErrorStyle = ErrorStyle.Stop;
            dataValidator.ErrorTitle = "警告";
            dataValidator.InputMessage = text;
            dataValidator.InputTitle = inputTitle;
            dataValidator.ShowErrorMessage = true;
            dataValidator.ShowInputMessage = true;
            cell.DataValidator = dataValidator;
        }

        /// <summary>
        /// Computed afresh from the current values on every read.
        /// </summary>
        public bool IsAllZero
        {
            get
            {
                return this.IsJ1J2TableZero();
            }
        }
        /// <summary>
        /// Set to true by ValueChaged whenever a cell value changes; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool IsDirty { get; set; }
        public bool IsJ1J2TableZero()
        {
            double num = 0.0;
            string dataTableName = this.Setting.DataTableName;

            if (!(dataTableName == "j1_1"))
            {
                if (!(dataTableName == "j1_2"))
                {
                    if (!(dataTableName == "j1_2f"))
                    {
                        if (!(dataTableName == "j1_3"))
                        {
                            if (!(dataTableName == "j1_3f"))
                            {
                                if (!(dataTableName == "j1_4"))
                                {
                                    if (!(dataTableName == "j1_5"))
                                    {
                                        if (!(dataTableName == "j1_6"))
                                        {
                                            if (!(dataTableName == "j1_7"))
                                            {
                                                if (!(dataTableName == "j1_8"))
                                                {
                                                    if (!(dataTableName == "j2_1"))
                                                    {
                                                        if (!(dataTableName == "j2_2"))
                                                        {
                                                            if (!(dataTableName == "j2_2f"))
                                                            {
                                                                if (!(dataTableName == "j2_3"))
                                                                {
                                                                    if (!(dataTableName == "j2_3f"))
                                                                    {
                                                                        if (!(dataTableName == "j2_4"))
                                                                        {
                                                                            if (!(dataTableName == "j2_5"))
                                                                            {
                                                                                if (!(dataTableName == "j2_6"))
                                                                                {
                                                                                    // j2_7 sums exactly the same columns as j1_8.
                                                                                    if (dataTableName == "j2_7")
                                                                                    {
                                                                                        num = this.GetDoubleValue("j_sl_tdsyqmj") + this.GetDoubleValue("j_sl_xyzqc") + this.GetDoubleValue("j_sl_nmfwjzmj") + this.GetDoubleValue("j_sl_nmjxjfzyfjzmj") + this.GetDoubleValue("j_sl_nmwfmj") + this.GetDoubleValue("j_sl_nmqnmj") + this.GetDoubleValue("j_sl_wldmtjs") + this.GetDoubleValue("j_sl_ts") + this.GetDoubleValue("j_sl_szzds") + this.GetDoubleValue("j_sl_cl") + this.GetDoubleValue("j_sl_zl");
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        num = 1.0;
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    num = this.GetDoubleValue("j_nc_jzchj") + this.GetDoubleValue("j_hj_jzchj") + this.GetDoubleValue("j_czzcz_zchj");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                num = this.GetDoubleValue("j_zj_zwzjly") + this.GetDoubleValue("j_zj_zwzjyt");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            num = this.GetDoubleValue("j_hj_bnfy");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        num = this.GetDoubleValue("j_fczbz_zj") + this.GetDoubleValue("j_fczbz_nmysjzjy") + this.GetDoubleValue("j_fczbz_syxxmzc");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    num = this.GetDoubleValue("j_hj_zj") + this.GetDoubleValue("j_hj_nmysjzjy") + this.GetDoubleValue("j_hj_syxxmzc") + this.GetDoubleValue("j_hj_dfzfzwsrjyjf");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                num = this.GetDoubleValue("j_bnsr_zj");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            num = this.GetDoubleValue("j_bnsr_zj") + this.GetDoubleValue("j_bnsr_ybggysjbjszjf") + this.GetDoubleValue("j_bnsr_dfzfybzwsrjyjf") + this.GetDoubleValue("j_bnsr_bnsjsqbjf") + this.GetDoubleValue("j_bnsr_bnsjsqzsf") + this.GetDoubleValue("j_bnsr_bnsjgkk") + this.GetDoubleValue("j_bnsr_bnsjjsjz") + this.GetDoubleValue("j_bnsr_czapgyjf") + this.GetDoubleValue("j_bnsr_czapsbjf") + this.GetDoubleValue("j_bnsr_czapjssgy") + this.GetDoubleValue("j_bnsr_czapqnjf") + this.GetDoubleValue("j_bnsr_jyjjbnjzsr") + this.GetDoubleValue("j_bnsr_jyjjbncshdjf");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        num = this.GetDoubleValue("j_sl_nczzjzg") + this.GetDoubleValue("j_sl_nmzzjzg") + this.GetDoubleValue("j_sl_nmbzwry") + this.GetDoubleValue("j_sl_nmltxry") + this.GetDoubleValue("j_sl_ncxss") + this.GetDoubleValue("j_sl_ncsbjd") + this.GetDoubleValue("j_sl_ncjsxs") + this.GetDoubleValue("j_sl_nmxss") + this.GetDoubleValue("j_sl_nmsbjd") + this.GetDoubleValue("j_sl_nmjsxs") + this.GetDoubleValue("j_sl_ffqrzxlxsrs") + this.GetDoubleValue("j_sl_fdqpxrs");
                                                    }
                                                }
                                                else
                                                {
                                                    num = this.GetDoubleValue("j_sl_tdsyqmj") + this.GetDoubleValue("j_sl_xyzqc") + this.GetDoubleValue("j_sl_nmfwjzmj") + this.GetDoubleValue("j_sl_nmjxjfzyfjzmj") + this.GetDoubleValue("j_sl_nmwfmj") + this.GetDoubleValue("j_sl_nmqnmj") + this.GetDoubleValue("j_sl_wldmtjs") + this.GetDoubleValue("j_sl_ts") + this.GetDoubleValue("j_sl_szzds") + this.GetDoubleValue("j_sl_cl") + this.GetDoubleValue("j_sl_zl");
                                                }
                                            }
                                            else
                                            {
                                                num = this.GetDoubleValue("j_nc_zchj") + this.GetDoubleValue("j_nc_fzhj") + this.GetDoubleValue("j_hj_zchj") + this.GetDoubleValue("j_hj_fzhj") + this.GetDoubleValue("j_czzcz_zchj");
                                            }
                                        }
                                        else
                                        {
                                            num = this.GetDoubleValue("j_zj_zwzjly") + this.GetDoubleValue("j_zj_zwzjyt");
                                        }
                                    }
                                    else
                                    {
                                        num = this.GetDoubleValue("j_hj_bnfy");
                                    }
                                }
                                else
                                {
                                    num = this.GetDoubleValue("j_j_bnsr") + this.GetDoubleValue("j_j_bnzc") + this.GetDoubleValue("j_j_ljjzjy");
                                }
                            }
                            else
                            {
                                num = this.GetDoubleValue("j_fczbz_zj") + this.GetDoubleValue("j_fczbz_nmysjzjy") + this.GetDoubleValue("j_fczbz_syxxmzc");
                            }
                        }
                        else
                        {
                            num = this.GetDoubleValue("j_hj_zj") + this.GetDoubleValue("j_hj_nmysjzjy") + this.GetDoubleValue("j_hj_syxxmzc") + this.GetDoubleValue("j_hj_dfzfzwsrjyjf");
                        }
                    }
                    else
                    {
                        num = this.GetDoubleValue("j_bnsr_zj");
                    }
                }
                else
                {
                    num = this.GetDoubleValue("j_bnsr_zj") + this.GetDoubleValue("j_bnsr_ybggysjbjszjf") + this.GetDoubleValue("j_bnsr_dfzfybzwsrjyjf") + this.GetDoubleValue("j_bnsr_bnsjsqxf") + this.GetDoubleValue("j_bnsr_bnsjsqzsf") + this.GetDoubleValue("j_bnsr_bnsjsqpxf") + this.GetDoubleValue("j_bnsr_bnsjgkk") + this.GetDoubleValue("j_bnsr_bnsjjsjzsr") + this.GetDoubleValue("j_bnsr_jyjjbnjzsr") + this.GetDoubleValue("j_bnsr_jyjjbncshdjf");
                }
            }
            else
            {
                num = this.GetDoubleValue("j_sl_nczzjzg") + this.GetDoubleValue("j_sl_nmzzjzg") + this.GetDoubleValue("j_sl_nmbzpyry") + this.GetDoubleValue("j_sl_nmltxry") + this.GetDoubleValue("j_sl_ncxss") + this.GetDoubleValue("j_sl_nmxss") + this.GetDoubleValue("j_sl_nczhxss") + this.GetDoubleValue("j_sl_nmzhxss");
            }
            return num == 0.0;
        }

        /// <summary>
        /// Normalises a value typed or pasted into an editable data cell, then raises
        /// JTableCellValueChangedHandler; formula cells keep their value. Empty cells, and text
        /// that is not a plain non-negative decimal, become 0. Two-decimal columns are rounded to
        /// two places and other columns to whole numbers, with halves away from zero. Examples:
        /// "-3" gives 0, "12.5" gives 13 in a whole-number column, and "3.14159" gives 3.14 in a
        /// two-decimal column.
        /// </summary>
        protected virtual void ValueChaged(int row, int column)
        {
            this.IsDirty = true;
            ModelJTableMappingItem modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem itateror) => itateror.ExcelPosition != null && itateror.ExcelPosition[0] == row && itateror.ExcelPosition[1] == column);
            // Unmapped cells, non-data cells and COLUMN_READONLY cells stop here, with only
            // IsDirty set.
            if (modelJTableMappingItem != null && modelJTableMappingItem.IsDataCell && modelJTableMappingItem.DataOption != ReadWriteOptions.COLUMN_READONLY){
                Cell cell = this.ActiveSheet.Cells[row, column];
                if (string.IsNullOrEmpty(cell.Formula))
                {
                    if (cell.Value != null)
                    {
                        string input = cell.Value.ToString().Trim();
                        if (!ValueFloatRegex.IsMatch(input))
                        {
                            // Events are suspended around each rewrite, so that setting cell.Value
                            // does not raise CellChanged again and re-enter this method.
                            base.SuspendEvent();
                            cell.Value = 0;
                            base.ResumeEvent();
                        }
                        else
                        {
                            if (FenColumnConfigHelper.IsFenColumn(modelJTableMappingItem.DataColumnName, this.Mapping.Sign))
                            {
                                // A value that already has at most two decimals is left exactly as
                                // typed; only longer fractions are rounded.
                                if (!ValueFloat2Regex.IsMatch(input))
                                {
                                    double number = 0.0;
                                    if (double.TryParse(input, out number))
                                    {
                                        double value = Math.Round(number, 2, MidpointRounding.AwayFromZero);
                                        base.SuspendEvent();
                                        cell.Value = value;
                                        base.ResumeEvent();
                                    }
                                }
                            }
                            else
                            {
                                // A whole-number column is rewritten as a rounded double even when
                                // its text was already an integer.
                                double number = 0.0;
                                if (double.TryParse(input, out number))
                                {
                                    double value = Math.Round(number, MidpointRounding.AwayFromZero);
                                    base.SuspendEvent();
                                    cell.Value = value;
                                    base.ResumeEvent();
                                }
                            }
                        }
                    }
                    else
                    {
                        base.SuspendEvent();
                        cell.Value = 0;
                        base.ResumeEvent();
                    }
                }
                // Listeners receive the normalised value. hasMonitored tells them whether
                // JTableCellMonitorDic holds an entry for this column, and monitor carries that
                // entry or null.
                if (!this.Setting.ReadOnly && JTableContext.Instance.JTableCellMonitorDic.ContainsKey(this.Setting.DataTableName))
                {
                    if (this.JTableCellValueChangedHandler != null)
                    {
                        bool hasMonitored = JTableContext.Instance.JTableCellMonitorDic[this.Setting.DataTableName].ContainsKey(modelJTableMappingItem.DataColumnName);
                        object monitor = null;
                        if (hasMonitored)
                        {
                            monitor = JTableContext.Instance.JTableCellMonitorDic[this.Setting.DataTableName][modelJTableMappingItem.DataColumnName];
                        }
                        this.JTableCellValueChangedHandler(this, new JTableCellValueChanged(this, this.Setting, modelJTableMappingItem, cell.Value, hasMonitored, monitor));
                    }
                }
            }
        }

        /// <summary>
        /// Raised from JTable_EnterCell with the entered data cell's position, item, value and
        /// Setting.
        /// </summary>
        public event Action<object, CellEventArgs> CellEnterEvent;

        /// <summary>
        /// Disposes tempData, which may be a table the caller passed to ShowData, clears the maps
        /// and marks, and detaches handlers. Marked cells keep their red background, because the
        /// marks are dropped without ClearMark. Afterwards RerenderDataToView does nothing, while
        /// RenderData and AchieveData can no longer run.
        /// </summary>
        public void Dispose()
        {
            if (this.tempData != null)
            {
                this.tempData.Dispose();
                this.tempData = null;
            }
            this.DataCellListened.Clear();
            this.DataColumnNameToCellDic.Clear();
            this.CellTBR_FZR_LSFS_TBRQClickListened.Clear();
            this.MarkedCell.Clear();
            this.removeEvent();
            this.ClearCellStyle();
        }

        /// <summary>
        /// Only Value changes in the cell area reach ValueChaged; style changes and changes in
        /// header areas are ignored.
        /// </summary>
        private void ActiveSheet_CellChanged(object sender, CellChangedEventArgs e)
        {
            if (e.PropertyName == "Value" && e.SheetArea == SheetArea.Cells)
            {
                ValueChaged(e.Row, e.Column);
            }
        }

        /// <summary>
        /// Returns 0 for an unknown column, a null value or a value whose text is empty. A placed
        /// column returns the shown value, which for a positive Rate has been divided by SetValue;
        /// an unplaced column returns the row value from tempData.
        /// </summary>
        private double GetDoubleValue(string dataColumnName)
        {
            object obj = null;
            if (this.DataColumnNameToCellDic.ContainsKey(dataColumnName))
            {
                ModelMappingCell<Cell> modelMappingCell = this.DataColumnNameToCellDic[dataColumnName];
                if (modelMappingCell != null && modelMappingCell.TResult != null)
                {
                    obj = modelMappingCell.TResult.Value;
                }
                else
                {
                    if (this.tempData != null)
                    {
                        obj = this.tempData.Achieve<object>(0, modelMappingCell.Item.DataColumnName);
                    }
                }
            }
            return Convert.ToDouble((obj == null || string.IsNullOrEmpty(obj.ToString())) ? "0" : obj);
        }

        /// <summary>
        /// Same lookup as GetDoubleValue but without conversion; returns null for an unknown column
        /// or an empty value.
        /// </summary>
        private object GetValue(string dataColumnName)
        {
            object result = null;
            if (this.DataColumnNameToCellDic.ContainsKey(dataColumnName))
            {
                ModelMappingCell<Cell> modelMappingCell = this.DataColumnNameToCellDic[dataColumnName];
                if (modelMappingCell != null && modelMappingCell.TResult != null)
                {
                    result = modelMappingCell.TResult.Value;
                }
                else
                {
                    if (this.tempData != null)
                    {
                        result = this.tempData.Achieve<object>(0, modelMappingCell.Item.DataColumnName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the reporter details broadcast by JTableContext into the four reporter cells.
        /// fzr, tbr, lxfs and tbrq must each have an entry with a placed cell, because they are
        /// indexed and used without checks.
        /// </summary>
        private void Instance_OnReporterInfoChangedHandler(object sender, ReporterInfoChangeEventArgs e)
        {
            this.DataColumnNameToCellDic["fzr"].TResult.Text = e.fzr;
            this.DataColumnNameToCellDic["tbr"].TResult.Text = e.tbr;
            this.DataColumnNameToCellDic["lxfs"].TResult.Text = e.lxfs;
            this.DataColumnNameToCellDic["tbrq"].TResult.Text = e.tbrq.ToString("yyyy-MM-dd");
        }

        private void JTable_ClipboardChanged(object sender, EventArgs e)
        {
            // Only the first selection is recorded; any further selections are ignored.
            this.columnIndex = base.ActiveSheet.Selections[0].Column;
            this.rowIndex = base.ActiveSheet.Selections[0].Row;
            this.columnCount = base.ActiveSheet.Selections[0].ColumnCount;
            this.rowCount = base.ActiveSheet.Selections[0].RowCount;
        }

        /// <summary>
        /// A cut is turned into a values-only paste. If the target area of the recorded size holds
        /// no locked cell, the recorded source block is copied as values onto the target's top-left
        /// corner, and the record is cleared. Example: a recorded block 2 rows by 3 columns pasted
        /// at (10,4) needs rows 10 to 11 and columns 4 to 6 all unlocked.
        /// </summary>
        private void JTable_ClipboardPasting(object sender, ClipboardPastingEventArgs e)
        {
            if (e.IsCutting)
            {
                e.PasteOption = ClipboardPasteOptions.Values;
            }
            if (this.IsCopy(base.ActiveSheet.Selections[0].Row, base.ActiveSheet.Selections[0].Column))
            {
                if (this.rowIndex != -1 && this.columnIndex != -1)
                {
                    base.ActiveSheet.CopyTo(this.rowIndex, this.columnIndex, base.ActiveSheet.Selections[0].Row, base.ActiveSheet.Selections[0].Column, this.rowCount, this.columnCount, CopyToOption.Value);
                    this.rowIndex = -1;
                    this.columnIndex = -1;
                }
            }
        }

        /// <summary>
        /// True when every cell of the rowCount by columnCount rectangle starting at the given
        /// corner is unlocked. Before any recording both counts are 0, so the loops do not run and
        /// the result is true.
        /// </summary>
        private bool IsCopy(int startRow, int startColumn)
        {
            for (int i = startRow; i < startRow + this.rowCount; i++)
            {
                for (int j = startColumn; j < startColumn + this.columnCount; j++)
                {
                    if (base.ActiveSheet.Cells[i, j].Locked)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Dispatches on the entered position. A data cell raises CellEnterEvent with its item and
        /// current value. A reporter cell asks JTableContext to broadcast the four reporter texts,
        /// with an unparseable date replaced by today's date, and needs all four reporter entries
        /// to have placed cells.
        /// </summary>
        private void JTable_EnterCell(object sender, EnterCellEventArgs e)
        {
            int[] item =new int[] { e.Row, e.Column };
            if (this.DataCellListened.ContainsKey(item))
            {
                string text = this.DataCellListened[item];
                if (this.DataColumnNameToCellDic.ContainsKey(text))
                {
                    ModelMappingCell<Cell> modelMappingCell = this.DataColumnNameToCellDic[text];
                    CellEventArgs cellEventArgs = new CellEventArgs();
                    cellEventArgs.Column = e.Column;
                    cellEventArgs.Row = e.Row;
                    cellEventArgs.OriginalSource = this;
                    cellEventArgs.Setting = this.Setting;
                    cellEventArgs.Item = modelMappingCell.Item;
                    // TResult is used without a check; DataCellListened only ever receives
                    // positions of cells that exist, so a cell is present here.
                    cellEventArgs.Value = modelMappingCell.TResult.Value;
                    if (this.CellEnterEvent != null)
                    {
                        this.CellEnterEvent(this, cellEventArgs);
                    }
                }
            }
            else if (this.CellTBR_FZR_LSFS_TBRQClickListened.Contains(item))
            {
                ReporterInfoChangeEventArgs reporterInfoChangeEventArgs = new ReporterInfoChangeEventArgs();
                reporterInfoChangeEventArgs.fzr = this.DataColumnNameToCellDic["fzr"].TResult.Text;
                reporterInfoChangeEventArgs.tbr = this.DataColumnNameToCellDic["tbr"].TResult.Text;
                reporterInfoChangeEventArgs.lxfs = this.DataColumnNameToCellDic["lxfs"].TResult.Text;
                DateTime now = DateTime.Now;
                if (!DateTime.TryParse(this.DataColumnNameToCellDic["tbrq"].TResult.Text, out now))
                {
                    now = DateTime.Now;
                }
                reporterInfoChangeEventArgs.tbrq = now;
                JTableContext.Instance.RaiseReporterInfoWillChange(this, reporterInfoChangeEventArgs);
            }
            else
            {
                // Entering an untracked cell sends null to both listeners, so they can clear the
                // cell details they show; the context passes no null reporter info on to tables.
                if (this.CellEnterEvent != null)
                {
                    this.CellEnterEvent(this, null);
                }
                JTableContext.Instance.RaiseReporterInfoWillChange(this, null);
            }
        }

        private void JTable_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void JTable_ValidationDragDropBlock(object sender, ValidationDragDropBlockEventArgs e)
        {
        }

        /// <summary>
        /// Rejects a paste whose target range starts on a cell that no mapping item occupies; only
        /// the range's top-left cell is checked against the mapping.
        /// </summary>
        private void JTable_ValidationPasting(object sender, ValidationPastingEventArgs e)
        {
            CellRange range = e.ToRange;
            ModelJTableMappingItem modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem itor) => itor.ExcelPosition != null && itor.ExcelPosition[0] == range.Row && itor.ExcelPosition[1] == range.Column);
            if (modelJTableMappingItem == null)
            {
                e.IsInvalid = true;
            }
        }

        //数据校验错误时触发
        private void JTableBase_ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Logs the rejected value with the item's title and original position, or with raw
            // sheet coordinates for an unmapped cell, then answers Discard. For a mapped cell,
            // OrgPosition is read without a check.
            string text = string.Empty;
            object value = base.ActiveSheet.Cells[e.Row, e.Column].Value;
            if (value != null && value != DBNull.Value)
            {
                text = value.ToString().Trim();
            }
            ModelJTableMappingItem modelJTableMappingItem = this.Mapping.Items.Find((ModelJTableMappingItem itateror) => itateror.ExcelPosition != null && itateror.ExcelPosition[0] == e.Row && itateror.ExcelPosition[1] == e.Column);
            if (modelJTableMappingItem != null)
            {
                this.log.Error(string.Format("自动校验：数据科目\"{0} [{1},{2}]\"输入或粘贴的数值[{3}]不正确", new object[]
                {
                    modelJTableMappingItem.Title,
                    modelJTableMappingItem.OrgPosition[0],
                    modelJTableMappingItem.OrgPosition[1],
                    text
                }));
            }
            else
            {
                this.log.Error(string.Format("自动校验：表格数据格\"[{0},{1}]\"输入或粘贴的数值[{2}]不正确", e.Row, e.Column, value));
            }
            e.ValidationResult = DataValidationResult.Discard;
        }

        /// <summary>
        /// Applies the form-style settings shared by both Init overloads: protection, values-only
        /// clipboard, no drag-drop, drag-fill or formula editing, and no tab strip or headers. Edit
        /// handlers, Tab and Enter bindings, viewport handlers and the reporter-info subscription
        /// are attached only for a Setting that is not read-only. EnterCell is always attached, so
        /// read-only tables still raise cell-enter events. removeEvent mirrors this split.
        /// </summary>
        private void PreInit()
        {
            base.TabStripVisibility = Visibility.Collapsed;
            // Protection is what gives Locked its effect: only cells that ReanderFormat unlocks
            // accept input.
            base.Protect = true;
            base.AutoClipboard = true;
            base.ClipBoardOptions = ClipboardPasteOptions.Values;
            base.CanUserDragDrop = false;
            base.CanUserDragFill = false;
            base.CanUserEditFormula = false;
            base.ShowDragDropTip = false;
            base.ShowDragFillTip = false;
            base.ShowColumnRangeGroup = false;
            base.ShowFreezeLine = false;
            base.ShowRowRangeGroup = false;
            base.TabStripEditable = false;
            base.TabStripInsertTab = false;
            base.TabStripVisibility = Visibility.Collapsed;
            base.CanUserUndo = true;
            base.CanUserZoom = true;
            base.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
            ((SheetView)base.View).ValidateForPasting = true;
            base.ActiveSheet.ShowGridLine = true;
            base.ActiveSheet.Protect = true;
            base.ActiveSheet.AutoGenerateColumns = false;
            base.ActiveSheet.Columns[0, base.ActiveSheet.ColumnCount - 1].CanUserResize = true;
            // Zero header columns and zero header rows remove the row and column headers from
            // view.
            base.ActiveSheet.RowHeader.ColumnCount = 0;
            base.ActiveSheet.ColumnHeader.RowCount = 0;
            if (this.Setting != null && !this.Setting.ReadOnly)
            {
                base.ValidationDragDropBlock += new EventHandler<ValidationDragDropBlockEventArgs>(this.JTable_ValidationDragDropBlock);
                base.ValidationPasting += new EventHandler<ValidationPastingEventArgs>(this.JTable_ValidationPasting);
                base.ClipboardPasting += new EventHandler<ClipboardPastingEventArgs>(this.JTable_ClipboardPasting);
                base.ClipboardChanged += new EventHandler<EventArgs>(this.JTable_ClipboardChanged);
                base.ValidationError += new EventHandler<ValidationErrorEventArgs>(this.JTableBase_ValidationError);
                base.ActiveSheet.CellChanged += new EventHandler<CellChangedEventArgs>(this.ActiveSheet_CellChanged);
                base.TopRowChanged += new EventHandler<ViewportEventArgs>(this.SpreadSheet_TopRowChanged);
                base.LeftColumnChanged += new EventHandler<ViewportEventArgs>(this.SpreadSheet_LeftColumnChanged);

                // Tab and Enter are rebound to the mapped-cell search handlers, replacing any
                // binding the key map already held for the same key.
                KeyStroke key = new KeyStroke(Key.Tab, ModifierKeys.None);
                if (((SheetView)base.View).KeyMap.ContainsKey(key))
                {
                    ((SheetView)base.View).KeyMap[key] = new SpreadAction(this.SpreadSheet_TabKeyDown);
                }
                else
                {
                    ((SheetView)base.View).KeyMap.Add(key, new SpreadAction(this.SpreadSheet_TabKeyDown));
                }
                KeyStroke enterKey = new KeyStroke(System.Windows.Input.Key.Return, ModifierKeys.None);
                if (((SheetView)base.View).KeyMap.ContainsKey(enterKey))
                {
                    ((SheetView)base.View).KeyMap[enterKey] = new SpreadAction(this.SpreadSheet_EnterKeyDown);
                }
                else
                {
                    ((SheetView)base.View).KeyMap.Add(enterKey, new SpreadAction(this.SpreadSheet_EnterKeyDown));
                }
                // Entering the view focuses it, and leaving it ends cell editing, so an edit is
                // not left open after the pointer leaves.
                base.View.MouseLeave += new System.Windows.Input.MouseEventHandler(this.View_MouseLeave);
                base.View.MouseEnter += new System.Windows.Input.MouseEventHandler(this.View_MouseEnter);
                JTableContext.Instance.OnReporterInfoChangedHandler+=new EventHandler<ReporterInfoChangeEventArgs>(this.Instance_OnReporterInfoChangedHandler);
            }
            base.EnterCell += new EventHandler<EnterCellEventArgs>(this.JTable_EnterCell);
        }

        /// <summary>
        /// Writes Setting-derived text into the cell for the six header columns dwmc, dqdm, dqmc,
        /// lsgx, xxlb and bzsm, and returns true; every other column returns false. SetValue uses
        /// the true result to skip row data, so these columns always show Setting's values. dqdm
        /// and dqmc prefer the Source values whenever those are not empty.
        /// </summary>
        private bool SetSpeadSheetCellValue(ModelJTableMappingItem item, Cell cell)
        {
            string dataColumnName = item.DataColumnName;
            // A table with no Setting has no unit, so the header cells keep the template's text.
            if (dataColumnName != null && this.Setting != null)
            {
                if (dataColumnName == "dwmc")
                {
                    cell.Value = ((JTableSetting)this.Setting).DWMC;
                    return true;
                }
                if (dataColumnName == "dqdm")
                {
                    cell.Value = ((!string.IsNullOrEmpty(this.Setting.SourceDQDM)) ? this.Setting.SourceDQDM : ((JTableSetting)this.Setting).DQDM);
                    return true;
                }
                if (dataColumnName == "dqmc")
                {
                    cell.Value = ((string.IsNullOrEmpty(this.Setting.SourceDQMC)) ? ((JTableSetting)this.Setting).DQMC : this.Setting.SourceDQMC);
                    return true;
                }
                if (dataColumnName == "lsgx")
                {
                    cell.Value = this.Setting.LSGX;
                    return true;
                }
                if (dataColumnName == "xxlb")
                {
                    cell.Value = this.Setting.XXLB;
                    return true;
                }
                if (dataColumnName == "bzsm")
                {
                    cell.Value = this.Setting.BZSM;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts a row value into its column's cell, or into row 0 of tempData when the item has no
        /// cell; an unknown column is ignored. With a positive Rate, positive numbers are divided
        /// by it and passed on as text; negatives are divided only for the two jzchj columns of
        /// j1_7 and j2_6, and other values pass unchanged. Example: 1234 with Rate 100 becomes
        /// "12.34", which AchieveData turns back into 1234. Text that is not a number shows a
        /// message box and writes nothing.
        /// </summary>
        public void SetValue(string dataColumnName, object value)
        {
            if (this.DataColumnNameToCellDic.ContainsKey(dataColumnName))
            {
                ModelMappingCell<Cell> modelMappingCell = this.DataColumnNameToCellDic[dataColumnName];
                if (modelMappingCell.Item.Rate > 0 && value != null)
                {
                    string text = value.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        double number = 0.0;
                        if (double.TryParse(value.ToString(), out number))
                        {
                            if (number > 0.0 || (number < 0.0 && (this.Mapping.Sign == "j1_7" || this.Mapping.Sign == "j2_6") && (dataColumnName == "j_nc_jzchj" || dataColumnName == "j_hj_jzchj")))
                            {
                                value = (number / modelMappingCell.Item.Rate).ToString();
                            }
                        }
                        else
                        {
                            MessageBox.Show("单元格值出错");
                            return;
                        }
                    }
                }
                if (modelMappingCell != null && modelMappingCell.TResult != null)
                {
                    if (!this.SetSpeadSheetCellValue(modelMappingCell.Item, modelMappingCell.TResult))
                    {
                        // Unless Setting.IsDataCopy is set, two-decimal columns receive a parsed
                        // double, so text such as "12.34" from the division above is stored as a
                        // number and text that does not parse becomes 0. Other columns receive the
                        // value unchanged.
                        if (!this.Setting.IsDataCopy && FenColumnConfigHelper.IsFenColumn(dataColumnName, this.Mapping.Sign))
                        {
                            double number = 0.0;
                            double.TryParse(value.ToString(), out number);
                            modelMappingCell.TResult.Value = number;
                        }
                        else
                        {
                            modelMappingCell.TResult.Value = value;
                        }
                    }
                }
                else if (this.tempData != null)
                {
                    // For an unplaced item, the value, already divided by any positive Rate above,
                    // goes into row 0 of tempData.
                    this.tempData.SetRow(0, modelMappingCell.Item.DataColumnName, value);
                }
            }
        }

        /// <summary>
        /// Searches down the active column for the next mapped cell, then from row 0 of each
        /// following column, wrapping from the last column back to column 0; the active cell itself
        /// is skipped. The search ends only when another mapped cell is found. e.Handled stops the
        /// sheet's own Enter handling.
        /// </summary>
        private void SpreadSheet_EnterKeyDown(object sender, ActionEventArgs e)
        {
            ((SheetView)base.View).StopCellEditing(false);
            int activeRow = base.ActiveSheet.ActiveRowIndex;
            int activeColumn = base.ActiveSheet.ActiveColumnIndex;
            int r = activeRow;
            int c = activeColumn;
            bool found = false;
            while (c < base.ActiveSheet.ColumnCount && !found)
            {
                while (r < base.ActiveSheet.RowCount && !found)
                {
                    if (activeRow == r && activeColumn == c)
                    {
                        r++;
                    }
                    else
                    {
                        if (this.Mapping.Items.Exists((ModelJTableMappingItem item) => item.ExcelPosition != null && item.ExcelPosition[0] == r && item.ExcelPosition[1] == c))
                        {
                            base.ActiveSheet.SetActiveCell(r, c);
                            found = true;
                        }
                        else
                        {
                            r++;
                        }
                    }
                }
                r = 0;
                c++;
                if (c == base.ActiveSheet.ColumnCount)
                {
                    c = 0;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Keeps Mapping.FrozenColumnCount columns frozen and hides the HiddenColumnBeginIndex to
        /// HiddenColumnEndIndex range while the view is scrolled past them, and reverses both when
        /// scrolling back. Example with FrozenColumnCount 3: a new left column 5 freezes 3 columns
        /// and hides the range; moving from 5 back to 3 shows the range again; a new left column 1
        /// shows it and also unfreezes. A negative FrozenColumnCount turns all of this off.
        /// </summary>
        private void SpreadSheet_LeftColumnChanged(object sender, ViewportEventArgs e)
        {
            if (this.Mapping.FrozenColumnCount >= 0)
            {
                if (e.NewIndex < this.Mapping.FrozenColumnCount)
                {
                    if (this.Mapping.HiddenColumnBeginIndex >= 0 && this.Mapping.HiddenColumnEndIndex >= 0)
                    {
                        base.ActiveSheet.Columns[this.Mapping.HiddenColumnBeginIndex, this.Mapping.HiddenColumnEndIndex].IsVisible = true;
                    }
                    base.ActiveSheet.FrozenColumnCount = 0;
                }
                if (e.NewIndex == this.Mapping.FrozenColumnCount && e.OldIndex > e.NewIndex && this.Mapping.HiddenColumnBeginIndex >= 0 && this.Mapping.HiddenColumnEndIndex >= 0)
                {
                    base.ActiveSheet.Columns[this.Mapping.HiddenColumnBeginIndex, this.Mapping.HiddenColumnEndIndex].IsVisible = true;
                }
                if (e.NewIndex > this.Mapping.FrozenColumnCount)
                {
                    base.ActiveSheet.FrozenColumnCount = this.Mapping.FrozenColumnCount;
                    if (this.Mapping.HiddenColumnBeginIndex >= 0 && this.Mapping.HiddenColumnEndIndex >= 0)
                    {
                        base.ActiveSheet.Columns[this.Mapping.HiddenColumnBeginIndex, this.Mapping.HiddenColumnEndIndex].IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same search as SpreadSheet_EnterKeyDown, but row by row: rightward along the active row,
        /// then from column 0 of each following row, wrapping from the last row back to row 0.
        /// </summary>
        private void SpreadSheet_TabKeyDown(object sender, ActionEventArgs e)
        {
            ((SheetView)base.View).StopCellEditing(false);
            int activeRow = base.ActiveSheet.ActiveRowIndex;
            int activeColumn = base.ActiveSheet.ActiveColumnIndex;
            int r = activeRow;
            int c = activeColumn;
            bool found = false;
            while (r < base.ActiveSheet.RowCount && !found)
            {
                while (c < base.ActiveSheet.ColumnCount && !found)
                {
                    if (activeRow == r && activeColumn == c)
                    {
                        c++;
                    }
                    else
                    {
                        if (this.Mapping.Items.Exists((ModelJTableMappingItem item) => item.ExcelPosition != null && item.ExcelPosition[0] == r && item.ExcelPosition[1] == c))
                        {
                            base.ActiveSheet.SetActiveCell(r, c);
                            found = true;
                        }
                        else
                        {
                            c++;
                        }
                    }
                }
                c = 0;
                r++;
                if (r == base.ActiveSheet.RowCount)
                {
                    r = 0;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Row counterpart of SpreadSheet_LeftColumnChanged. It also shows or hides every row
        /// listed in Mapping.HiddenRows along with the HiddenRowBeginIndex to HiddenRowEndIndex
        /// range. It acts only when FrozenRowCount and FrozenRowBeginIndex are both non-negative.
        /// Reaching FrozenRowCount from a smaller index leaves freeze and visibility as they were.
        /// </summary>
        private void SpreadSheet_TopRowChanged(object sender, ViewportEventArgs e)
        {
            if (this.Mapping.FrozenRowCount >= 0 && this.Mapping.FrozenRowBeginIndex >= 0)
            {
                if (e.NewIndex < this.Mapping.FrozenRowCount)
                {
                    if (this.Mapping.HiddenRowBeginIndex >= 0 && this.Mapping.HiddenRowEndIndex >= 0)
                    {
                        base.ActiveSheet.Rows[this.Mapping.HiddenRowBeginIndex, this.Mapping.HiddenRowEndIndex].IsVisible = true;
                    }
                    if (this.Mapping.HiddenRows != null)
                    {
                        for (int i = 0; i < this.Mapping.HiddenRows.Count; i++)
                        {
                            base.ActiveSheet.Rows[this.Mapping.HiddenRows[i]].IsVisible = true;
                        }
                    }
                    base.ActiveSheet.FrozenRowCount = 0;
                }
                if (e.NewIndex == this.Mapping.FrozenRowCount && e.OldIndex > e.NewIndex)
                {
                    if (this.Mapping.HiddenRowBeginIndex >= 0 && this.Mapping.HiddenRowEndIndex >= 0)
                    {
                        base.ActiveSheet.Rows[this.Mapping.HiddenRowBeginIndex, this.Mapping.HiddenRowEndIndex].IsVisible = true;
                    }
                    if (this.Mapping.HiddenRows != null)
                    {
                        for (int j = 0; j < this.Mapping.HiddenRows.Count; j++)
                        {
                            base.ActiveSheet.Rows[this.Mapping.HiddenRows[j]].IsVisible = true;
                        }
                    }
                }
                if (e.NewIndex > this.Mapping.FrozenRowCount)
                {
                    base.ActiveSheet.FrozenRowCount = this.Mapping.FrozenRowCount;
                    if (this.Mapping.HiddenRowBeginIndex >= 0 && this.Mapping.HiddenRowEndIndex >= 0)
                    {
                        base.ActiveSheet.Rows[this.Mapping.HiddenRowBeginIndex, this.Mapping.HiddenRowEndIndex].IsVisible = false;
                    }
                    if (this.Mapping.HiddenRows != null)
                    {
                        for (int k = 0; k < this.Mapping.HiddenRows.Count; k++)
                        {
                            base.ActiveSheet.Rows[this.Mapping.HiddenRows[k]].IsVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes SpreadSheetSuspend in reverse order: the calculation service and events resume
        /// first, then refresh and recalculation are turned back on.
        /// </summary>
        private void SpreadSheetResume()
        {
            base.ResumeCalcService();
            base.ResumeEvent();
            base.AutoRefresh = true;
            base.AutoRecalculation = true;
        }

        /// <summary>
        /// Turns refresh and recalculation off before suspending events and the calculation
        /// service. Nothing here resumes them automatically, so each call needs a matching
        /// SpreadSheetResume.
        /// </summary>
        private void SpreadSheetSuspend()
        {
            base.AutoRefresh = false;
            base.AutoRecalculation = false;
            base.SuspendEvent();
            base.SuspendCalcService();
        }

        private void View_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as SpreadView).Focus();
        }

        private void View_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((SheetView)(sender as SpreadView)).StopCellEditing(false);
        }

        public void ClearCellStyle()
        {
        }

        /// <summary>
        /// Detaches what PreInit attached, using the same Setting test. The reporter-info handler
        /// is also removed once more outside the test. The Tab and Enter bindings placed in the key
        /// map stay in place.
        /// </summary>
        private void removeEvent()
        {
            if (this.Setting != null && !this.Setting.ReadOnly)
            {
                base.ValidationDragDropBlock -= new EventHandler<ValidationDragDropBlockEventArgs>(this.JTable_ValidationDragDropBlock);
                base.ValidationPasting -= new EventHandler<ValidationPastingEventArgs>(this.JTable_ValidationPasting);
                base.ClipboardPasting -= new EventHandler<ClipboardPastingEventArgs>(this.JTable_ClipboardPasting);
                base.ClipboardChanged -= new EventHandler<EventArgs>(this.JTable_ClipboardChanged);
                base.ValidationError -= new EventHandler<ValidationErrorEventArgs>(this.JTableBase_ValidationError);
                base.ActiveSheet.CellChanged -= new EventHandler<CellChangedEventArgs>(this.ActiveSheet_CellChanged);
                base.TopRowChanged -= new EventHandler<ViewportEventArgs>(this.SpreadSheet_TopRowChanged);
                base.LeftColumnChanged -= new EventHandler<ViewportEventArgs>(this.SpreadSheet_LeftColumnChanged);
                base.View.MouseLeave -= new System.Windows.Input.MouseEventHandler(this.View_MouseLeave);
                base.View.MouseEnter -= new System.Windows.Input.MouseEventHandler(this.View_MouseEnter);
                JTableContext.Instance.OnReporterInfoChangedHandler -= new EventHandler<ReporterInfoChangeEventArgs>(this.Instance_OnReporterInfoChangedHandler);
            }
            base.EnterCell -= new EventHandler<EnterCellEventArgs>(this.JTable_EnterCell);
            base.Unloaded -= new RoutedEventHandler(this.JTable_Unloaded);
            JTableContext.Instance.OnReporterInfoChangedHandler -= new EventHandler<ReporterInfoChangeEventArgs>(this.Instance_OnReporterInfoChangedHandler);
        }
    }
}
