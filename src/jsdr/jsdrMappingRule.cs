using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GemBox.Spreadsheet;

namespace Beldevo.Year_2021_Rep.JTableLib.jsdr
{
    /// <summary>
    /// One rule row of the formatted setting file: column 0 the target table, column 1 the target
    /// column, column 2 (ColJsSrc) the expanded formula, column 3 the target cell "row,column"
    /// (0-based) in the table's sheet.
    /// </summary>
    public class jsdrMappingRule
    {
        public const int ColJsSrc = 2;

        //"<符号>sheet<表号_><行>,<列>"
        private static readonly Regex TermRegex = new Regex(@"(?<sign>[+-]?)sheet(?<code>\w+?)_(?<row>-?\d+),(?<col>-?\d+)");

        private readonly string formula;

        public jsdrMappingRule(ExcelRow row)
        {
            JYJF_Table = Convert.ToString(row.Cells[0].Value);
            jyjf_Column = Convert.ToString(row.Cells[1].Value);
            formula = Convert.ToString(row.Cells[ColJsSrc].Value);
            string[] cell = Convert.ToString(row.Cells[3].Value).Split(',');
            jyjf_CellIndex = Tuple.Create(int.Parse(cell[0]), int.Parse(cell[1]));
        }

        public string JYJF_Table { get; private set; }

        public string jyjf_Column { get; private set; }

        public Tuple<int, int> jyjf_CellIndex { get; private set; }

        /// <summary>
        /// Sums the signed cells the formula names. A term whose row or column was not found (-1)
        /// makes the result -1 with no success ("no matching data"); a sheet missing from
        /// nameToSheet throws.
        /// </summary>
        public double CalcSrcValue(Dictionary<string, ExcelWorksheet> nameToSheet, out bool success)
        {
            double sum = 0;
            foreach (Match term in TermRegex.Matches(formula))
            {
                ExcelWorksheet sheet = nameToSheet[term.Groups["code"].Value];
                int row = int.Parse(term.Groups["row"].Value);
                int col = int.Parse(term.Groups["col"].Value);
                if (row < 0 || col < 0)
                {
                    success = false;
                    return -1;
                }
                object value = sheet.Rows[row].Cells[col].Value;
                double cellValue = value == null || string.IsNullOrWhiteSpace(value.ToString()) ? 0 : Convert.ToDouble(value);
                sum += term.Groups["sign"].Value == "-" ? -cellValue : cellValue;
            }
            success = true;
            return sum;
        }
    }
}
