/*
 * Fills reporting tables from an imported workbook of report sheets, driven by a rule workbook.
 * The constructor rewrites each rule's source formula from row and column labels into cell
 * positions found in the imported sheets. It saves the result to the "formal" settings path and
 * parses it back into jsdrMappingRule objects, so the workbook given to the constructor should
 * have the same layout as the one later passed to Import or BatchImport. Import writes computed
 * values into cells of in-memory JTable workbooks. BatchImport collects (table, column, value)
 * triples and sends them to the database as one batch of UPDATE statements. Both zero certain
 * columns for listed lsgxdm, xxlbdm and zxxcfxxlb codes.
 */
using Beldevo.Year_2021_Rep.JTableLib.Common;
using Beldevo.Year_2021_Rep.JTableLibUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Beldevo.Year_2021_Rep.Unity;
using System.Text.RegularExpressions;
using Beldevo.Year_2021_Rep.DataAccess;
using Beldevo.Year_2021_Rep.DataAccess.JTable;
using Beldevo.Year_2021_Rep.Configuration.ConfigMgr;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;
using Beldevo.Year_2021_Rep.DataAccess.SqlHelper;
using System.IO;
using log4net;
using GemBox.Spreadsheet;
using GrapeCity.Windows.SpreadSheet.Data;
using Beldevo.Year_2021_Rep.Model;

namespace Beldevo.Year_2021_Rep.JTableLib.jsdr
{
    //根据映射规则从导入的表文件计算并填报表值
    public class JSDR
    {
        private ILog Log = LogManager.GetLogger("JSDR");  
        private IDALJTable jtableDal;//jtable数据访问层

        /// <summary>
        /// Filled once by the constructor with one rule per data row that has a ColJsSrc value, in
        /// sheet order; Import and BatchImport walk it in that order.
        /// </summary>
        private IList<jsdrMappingRule> rules;
        //记录每行需更新到表里的数据
        List<GenericKV<string, string, double>> KV = new List<GenericKV<string, string, double>>();

        /// <summary>
        /// The order matters: the old formal file is deleted, rebuilt from the template with
        /// position-based formulas, and only then parsed, so the rules never come from a previous
        /// run's output.
        /// </summary>
        public JSDR(string settingFilePath, ExcelFile jsExcel)
        {
            //计算入口
            //每次计算删除之前计算的结果
            if (File.Exists(settingFilePath))
            {
                File.Delete(settingFilePath);
            }
            FormatedSettingFile(settingFilePath, jsExcel);

            rules = new List<jsdrMappingRule>();
            parseSettingFile(settingFilePath);
            jtableDal = DALResolver.Instance.Resolve<IDALJTable>();
        }

        //计算规则解析
        private void parseSettingFile(string settingFilePath)
        {
            // This is the file FormatedSettingFile has just saved, so the ColJsSrc cell already
            // holds the rewritten formula rather than the label-based one from the template.
            ExcelFile file = ExcelFile.Load(settingFilePath);
            var ruleSettingWorkSheet = file.Worksheets[0];
            //第一行为标题 所以从第二行获取
            var enumrator = ruleSettingWorkSheet.Rows.GetEnumerator();
            // The first MoveNext only consumes the title row; a sheet with no rows yields no
            // rules.
            if (enumrator.MoveNext())
            {
                while (enumrator.MoveNext())
                {
                    var row = enumrator.Current;
                    if (row.Cells[jsdrMappingRule.ColJsSrc].Value != null)
                    {
                        try
                        {
                            // A row that the rule constructor rejects is logged with its row index
                            // and the exception is rethrown, which aborts construction of the
                            // whole JSDR.
                            rules.Add(new jsdrMappingRule(row));
                        }
                        catch (Exception ex)
                        {
                            Log.DebugFormat("第{0}行：{1}；{2}", row.Index, row.Cells[jsdrMappingRule.ColJsSrc].Value, ex.Message);
                            throw;
                        }

                    }
                }
            }
        }

        private void FormatedSettingFile(string settingFilePath, ExcelFile jsExcel)
        {
            // The sheet code is the worksheet name up to its first space, e.g. "F01 资产表" gives
            // "F01"; a name without a space is used whole. Two sheets with the same code make Add
            // throw.
            Dictionary<string, ExcelWorksheet> nameToSheet = new Dictionary<string, ExcelWorksheet>();
            foreach (var item in jsExcel.Worksheets)
            {
                string sheetName = item.Name;
                int index = sheetName.IndexOf(' ');
                string sheetcode;
                if (index != -1)
                {
                    sheetcode = sheetName.Substring(0, index);
                }
                else
                {
                    sheetcode = sheetName;
                }
                nameToSheet.Add(sheetcode, item);
            }
            // The template path is the settings path with "formal" removed; if the path has no
            // "formal", this is the same file that the constructor has just deleted.
            string oriSettingFilePath = settingFilePath.Replace("formal", "");
            ExcelFile file = ExcelFile.Load(oriSettingFilePath);
            var ruleSettingWorkSheet = file.Worksheets[0];
            //第一行为标题 所以从第二行获取
            var enumrator = ruleSettingWorkSheet.Rows.GetEnumerator();
            if (enumrator.MoveNext())
            {
                while (enumrator.MoveNext())
                {
                    var row = enumrator.Current;
                    if (row.Cells[jsdrMappingRule.ColJsSrc].Value != null)
                    {
                        try
                        {
                            string formula = row.Cells[jsdrMappingRule.ColJsSrc].Value.ToString();
                            // The result can be null when none of the formula's sheet codes exist
                            // in the imported workbook; that null is written back into the cell.
                            string formatedFormula = GetFormatedFormula(formula, nameToSheet);
                            row.Cells[jsdrMappingRule.ColJsSrc].Value = formatedFormula;
                        }
                        catch (Exception)
                        {
                            Log.DebugFormat("第{0}行：{1}", row.Index, row.Cells[jsdrMappingRule.ColJsSrc].Value);
                            throw;
                        }
                    }
                }
                // Saving happens only when the sheet has at least one row, and writes to
                // settingFilePath, the file parseSettingFile loads next.
                file.Save(settingFilePath);
            }
        }

        //生成template
        private string GetFormatedFormula(string originalFormula, Dictionary<string, ExcelWorksheet> nameToSheet)
        {
            //原始公式，根据需要，要先把“行”“列”去掉 
            originalFormula = originalFormula.Replace("行", "").Replace("列", "").Replace("\r", "").Replace("\n", "").Replace(" ", "");
            // Splitting on "sheet" leaves each operand with the operator that follows it, e.g.
            // "sheetF01_(3,1+2)-sheetF02_(5,1)" gives "F01_(3,1+2)-" and "F02_(5,1)".
            List<string> splitedFormula = originalFormula.Split(new string[] { "sheet" }, StringSplitOptions.RemoveEmptyEntries).ToList();//根据操作数分割，但保留操作符
            List<string> operators = new List<string>();
            StringBuilder sbFormula = new StringBuilder();
            for (int i = 0; i < splitedFormula.Count; i++)
            {
                // The first operand always gets "+", and every operand ending in "-" or "+"
                // supplies the sign of the next one; in the example above, operators becomes
                // ["+","-"] and the trailing "-" is trimmed off the first piece.
                if (i == 0)
                {
                    operators.Add("+");
                }
                string content = splitedFormula[i];
                if (content.EndsWith("-") || content.EndsWith("+"))//此操作符为后面的操作符
                {
                    operators.Add(content[content.Length - 1].ToString());
                    splitedFormula[i] = content.TrimEnd('-', '+');
                }
            }
            for (int i = 0; i < splitedFormula.Count; i++)
            {
                // Each operand is expanded into signed cell terms with its own sign; operands
                // whose sheet is missing come back empty and are dropped.
                string formatedString = GetUnFolded(splitedFormula[i], operators[i], nameToSheet);
                if (!string.IsNullOrEmpty(formatedString))
                {
                    sbFormula.Append(formatedString);
                }
            }
            if (sbFormula.Length == 0)
            {
                // Null rather than an empty string marks a formula with no usable operand.
                return null;
            }
            // Only a leading "+" is trimmed, so a formula whose first term is negative keeps its
            // "-".
            return sbFormula.ToString().TrimStart('+');
        }

        //获取sheet中起始坐标
        private Tuple<int, int> GetDataStartPosition(string sheetname, Dictionary<string, ExcelWorksheet> nameToSheet, string rowName, string colName)
        {
            // The indexer throws for an unknown code; GetUnFolded checks the code before calling.
            ExcelWorksheet sheet = nameToSheet[sheetname];
            // The -1 defaults survive when a label is not found and are then written into the
            // formula as they are.
            int iStartRow = -1;
            int iStartCol = -1;
            // Quotes are stripped from the row label only; the column label is compared as given.
            rowName = rowName.Replace("\"", "");
            bool isFound = false;
            string findStr = "行次";
            for (int i = 0; i < sheet.Rows.Count; i++)
            {
                if (isFound)
                {
                    break;
                }
                for (int j = 0; j < sheet.Columns.Count; j++)
                {
                    if (isFound)
                    {
                        break;
                    }
                    // Rows are located through a "行次" header cell: the label is searched for
                    // downward in that same column, and the first header whose column holds it
                    // wins.
                    if (sheet.Rows[i].Cells[j].Value != null && sheet.Rows[i].Cells[j].Value.ToString().Replace(" ", "") == findStr)
                    {
                        for (int k = i + 1; k < sheet.Rows.Count; k++)
                        {
                            if (sheet.Rows[k].Cells[j].Value != null && sheet.Rows[k].Cells[j].Value.ToString().Trim() == rowName)
                            {
                                iStartRow = k;
                                isFound = true;
                                break;
                            }
                        }
                    }
                }
            }

            // The flag is reset so that the column search runs independently of the row result.
            isFound = false;
            findStr = "栏次";
            for (int i = 0; i < sheet.Rows.Count; i++)
            {
                if (isFound)
                {
                    break;
                }
                for (int j = 0; j < sheet.Columns.Count; j++)
                {
                    if (isFound)
                    {
                        break;
                    }
                    // As with the rows, the first "栏次" header that holds the label wins; later
                    // headers are scanned only while it is not found.
                    if (sheet.Rows[i].Cells[j].Value != null && sheet.Rows[i].Cells[j].Value.ToString().Replace(" ", "") == findStr)
                    {
                        // Column labels are searched only in the header's own row, to the right of
                        // the "栏次" cell.
                        for (int k = j + 1; k < sheet.Columns.Count; k++)
                        {
                            if (sheet.Rows[i].Cells[k].Value != null && sheet.Rows[i].Cells[k].Value.ToString().Trim() == colName)
                            {
                                iStartCol = k;
                                isFound = true;
                                break;
                            }
                        }
                    }
                }
            }
            return Tuple.Create<int, int>(iStartRow, iStartCol);
        }


        /// <summary>
        /// Returns the "栏次" header's row and the column just before the cell labelled "1", so
        /// adding a numeric column label gives its column: header at column 2 and "1" at column 4
        /// give (row, 3), and label "2" maps to column 5. The arithmetic treats labels as
        /// consecutive columns.
        /// </summary>
        private Tuple<int, int> GetDataStartPosition(string sheetname, Dictionary<string, ExcelWorksheet> nameToSheet)
        {
            string findStr = "栏次";
            ExcelWorksheet sheet = nameToSheet[sheetname];
            for (int i = 0; i < sheet.Rows.Count; i++)
            {
                for (int j = 0; j < sheet.Columns.Count; j++)
                {
                    if (sheet.Rows[i].Cells[j].Value != null && sheet.Rows[i].Cells[j].Value.ToString().Replace(" ", "") == findStr)
                    {
                        for (int k = j + 1; k < sheet.Columns.Count; k++)
                        {
                            if (sheet.Rows[i].Cells[k].Value != null && sheet.Rows[i].Cells[k].Value.ToString().Trim() == "1")
                            {
                                return Tuple.Create<int, int>(i, k - 1);
                            }
                        }
                    }
                }
            }

            // (-1, -1) when no "栏次" header with a "1" to its right exists; callers then shift
            // every column by -1.
            return Tuple.Create<int, int>(-1, -1);
        }

        // F01_R2C1index,R3C4index  ＝ 不展开
        // 由于 R2C1index等与F01没有直接关系 因此需要根据其在job.xlsx中的相对位置
        // 从 sheet F01 中获得 真实位置 
        private string GetUnFolded(string content, string curOperate, Dictionary<string, ExcelWorksheet> nameToSheet)
        {
            // The match includes the trailing underscore: for "F01_(3,1)" Groups[0] is "F01_".
            // Lookups trim it, but it stays in the emitted term.
            Regex regex = new Regex(@"^(?<StNo>(\w|_)+)_");//sheetcode的字符为字母数字或下划线
            var match = regex.Match(content);
            string sheetcode = match.Groups[0].Value;//sheet号
            // A content without a match yields an empty code, which is not a key, so the operand
            // is dropped.
            if (!nameToSheet.ContainsKey(sheetcode.TrimEnd('_')))
            {
                return string.Empty;//如果模版sheet中没有，就返回空，行次规则中必然有，例如表二2-3
            }
            Tuple<int, int> dataStartPosition = GetDataStartPosition(sheetcode.TrimEnd('_'), nameToSheet);
            // Every occurrence of the code text is removed before the parentheses go and the rest
            // is split at the comma. rest[0] holds the row part and rest[1] the column part, so an
            // operand without a comma throws here.
            var rest = content.Replace(sheetcode, "").Replace("(", "").Replace(")", "").Split(new char[] { ',' }).ToList();
            // Row and column parts may themselves be sums or differences of labels, e.g. "3-5";
            // split pieces and GetOperators results line up with an offset of one.
            var rowPos = rest[0].Split(new char[] { '-', '+' }).ToList();
            var rowOperator = GetOperators(rest[0]);
            var colPos = rest[1].Split(new char[] { '-', '+' }).ToList();
            var colOperator = GetOperators(rest[1]);

            StringBuilder sbFormula = new StringBuilder();

            // Every row label is crossed with every column label, so "(3-5,1+2)" expands into four
            // terms.
            for (int i = 0; i < rowPos.Count; i++)
            {
                string rowName = rowPos[i];
                string row2Operator;
                if (i == 0)
                {
                    row2Operator = "+";
                }
                else
                {
                    row2Operator = rowOperator[i - 1];
                }
                // The term's sign combines three signs. Row and column signs that agree give "+",
                // and that result is compared with the operand's sign. With curOperate "-", row
                // "+" and column "-": they differ, giving "-", which matches "-", so the term is
                // emitted as "+".
                for (int j = 0; j < colPos.Count; j++)
                {
                    string colName = colPos[j];
                    string col2Operator;
                    if (j == 0)
                    {
                        col2Operator = "+";
                    }
                    else
                    {
                        col2Operator = colOperator[j - 1];
                    }
                    //操作符
                    string tmpOperator = row2Operator == col2Operator ? "+" : "-";
                    //与当前要计算的操作符相同则加，不同则减
                    tmpOperator = tmpOperator == curOperate ? "+" : "-";
                    string transRowName, transColName;
                    // Sheets other than F01, F03 and CS03 keep the row label as the row and shift
                    // the column label by the header offset; those three are resolved by searching
                    // for both labels.
                    if (sheetcode.TrimEnd('_') != "F01" && sheetcode.TrimEnd('_') != "F03" && sheetcode.TrimEnd('_') != "CS03")
                    {
                        if (rowName.Contains("合计"))
                        {
                            // A "合计" row is placed one row after the "栏次" header row.
                            transRowName = (dataStartPosition.Item1 + 1).ToString();
                        }
                        else
                        {
                            transRowName = rowName;
                        }
                        // A non-numeric column label makes Convert.ToInt32 throw, which propagates
                        // out of the constructor.
                        transColName = (Convert.ToInt32(colName) + dataStartPosition.Item2).ToString();
                    }
                    else
                    {
                        var pos = GetDataStartPosition(sheetcode.TrimEnd('_'), nameToSheet, rowName, colName);
                        transRowName = pos.Item1.ToString();
                        transColName = pos.Item2.ToString();
                    }

                    // Each term looks like "-sheetF01_12,5": sign, "sheet", the code with its
                    // underscore, then row and column.
                    string itemString = string.Format("{0}sheet{1}{2},{3}", tmpOperator, sheetcode, transRowName, transColName);
                    sbFormula.Append(itemString);
                }
            }

            return sbFormula.ToString();
        }

        //提取内容中的加减操作符
        private List<string> GetOperators(string content)
        {
            // Signs are returned in text order, e.g. "3-5+7" gives ["-","+"], which pairs with the
            // second and third labels.
            List<string> operators = new List<string>();
            foreach (char c in content)
            {

                if (c == '-' || c == '+')
                {
                    operators.Add(c.ToString());
                }
            }
            return operators;
        }

        public void Import(ExcelFile jsExcel, IEnumerable<JTable> jTables)
        {
            // Tables are keyed by Setting.Sign; when two share a sign, the first one is kept.
            Dictionary<string, JTable> dic = new Dictionary<string, JTable>();
            foreach (var item in jTables)
            {
                if (!dic.ContainsKey(item.Setting.Sign))
                {
                    dic.Add(item.Setting.Sign, item);
                }
            }
            Dictionary<string, ExcelWorksheet> nameToSheet = new Dictionary<string, ExcelWorksheet>();
            foreach (var item in jsExcel.Worksheets)
            {
                string sheetName = item.Name;
                int index = sheetName.IndexOf(' ');
                string sheetcode;
                if (index != -1)
                {
                    sheetcode = sheetName.Substring(0, index);
                }
                else
                {
                    sheetcode = sheetName;
                }
                nameToSheet.Add(sheetcode, item);
            }

            // success and val are reassigned on every rule, so no value carries over between
            // rules.
            bool success = false;
            double val = 0;
            foreach (var rule in rules)
            {
                // Rules for tables not passed in are skipped silently.
                if (dic.ContainsKey(rule.JYJF_Table))
                {
                    try
                    {
                        // When success is false, the target cell is left untouched.
                        val = rule.CalcSrcValue(nameToSheet, out success);
                        if (success)
                        {
                            var jTable = dic[rule.JYJF_Table];
                            int lsgxdm = ((JTableSetting)jTable.Setting).LSGXDM;
                            int xxlbdm = ((JTableSetting)jTable.Setting).XXLBDM;
                            short zxxcfxxlb = jTable.Setting.zxxcfxxlb;
                            // For these four tables, listed columns are forced to 0 when the
                            // table's lsgxdm, xxlbdm or zxxcfxxlb falls in the listed codes.
                            // BatchImport applies the same codes through SQL.
                            switch (rule.JYJF_Table)
                            {
                                //表二2-3
                                case "j1_2":
                                    if ((rule.jyjf_Column == "j_bnsr_dfzfzxzwjyjf") && (lsgxdm == 11 || lsgxdm == 12 || lsgxdm == 14 || lsgxdm == 24 || lsgxdm == 25 || lsgxdm == 26))
                                    {
                                        val = 0;
                                    }
                                    break;
                                //表二2-4
                                case "j1_3":
                                    if ((new List<string>() { "j_dfzfzwsr_zj", "j_dfzfzwsr_syxjfzc", "j_dfzfzwsr_zbxzc", "j_dfzfzwsr_fwjzwgj", "j_dfzfzwsr_bgsbgz", "j_dfzfzwsr_zysbgz", "j_dfzfzwsr_dxxs", "j_dfzfzwsr_xxwl", "j_dfzfzwsr_gwycgz", "j_dfzfzwsr_qtjtgjgz", "j_dfzfzwsr_wwhclpgz", "j_dfzfzwsr_wxzcgz", "j_dfzfzwsr_qtzbxzc", "j_dfzfzwsr_tsgz", "j_dfzfzwsr_nmysjzjy", "j_dfzfzwsr_syxxmzc", "j_dfzfzwsr_syxzbxzc", "j_dfzfzwsr_syxfwjzwgj", "j_dfzfzwsr_syxbgsbgz", "j_dfzfzwsr_syxzysbgz", "j_dfzfzwsr_syxdxxs", "j_dfzfzwsr_syxxxwl", "j_dfzfzwsr_syxgwycgz", "j_dfzfzwsr_syxqtjtgjgz", "j_dfzfzwsr_syxwwhclpgz", "j_dfzfzwsr_syxwxzcgz", "j_dfzfzwsr_syxqtzbxzc", "j_dfzfzwsr_syxtsgz" }).Contains(rule.jyjf_Column) && (lsgxdm == 11 || lsgxdm == 12 || lsgxdm == 14 || lsgxdm == 24 || lsgxdm == 25 || lsgxdm == 26))
                                    {
                                        val = 0;
                                    }
                                    break;
                                //表三3-2
                                case "j2_2":
                                    // The j2 tables add xxlbdm and zxxcfxxlb codes to the lsgxdm
                                    // codes used for the j1 tables.
                                    if ((new List<string>() { "j_bnsr_dfzfzxzwjyjf" }.Contains(rule.jyjf_Column) && (lsgxdm == 11 || lsgxdm == 12 || lsgxdm == 14 || lsgxdm == 24 || lsgxdm == 25 || lsgxdm == 26 || xxlbdm == 61 || zxxcfxxlb == 61 || xxlbdm == 413 || zxxcfxxlb == 413 || xxlbdm == 414 || xxlbdm == 416 || xxlbdm == 72)))
                                    {
                                        val = 0;
                                    }
                                    break;
                                //表三3-3
                                case "j2_3":
                                    if ((new List<string>() { "j_dfzfzwsr_zj", "j_dfzfzwsr_syxjfzc", "j_dfzfzwsr_zbxzc", "j_dfzfzwsr_fwjzwgj", "j_dfzfzwsr_bgsbgz", "j_dfzfzwsr_zysbgz", "j_dfzfzwsr_dxxs", "j_dfzfzwsr_xxwl", "j_dfzfzwsr_gwycgz", "j_dfzfzwsr_qtjtgjgz", "j_dfzfzwsr_wwhclpgz", "j_dfzfzwsr_wxzcgz", "j_dfzfzwsr_qtzbxzc", "j_dfzfzwsr_tsgz", "j_dfzfzwsr_nmysjzjy", "j_dfzfzwsr_syxxmzc", "j_dfzfzwsr_syxzbxzc", "j_dfzfzwsr_syxfwjzwgj", "j_dfzfzwsr_syxbgsbgz", "j_dfzfzwsr_syxzysbgz", "j_dfzfzwsr_syxdxxs", "j_dfzfzwsr_syxxxwl", "j_dfzfzwsr_syxgwycgz", "j_dfzfzwsr_syxqtjtgjgz", "j_dfzfzwsr_syxwwhclpgz", "j_dfzfzwsr_syxwxzcgz", "j_dfzfzwsr_syxqtzbxzc", "j_dfzfzwsr_syxtsgz" }).Contains(rule.jyjf_Column) && (lsgxdm == 11 || lsgxdm == 12 || lsgxdm == 14 || lsgxdm == 24 || lsgxdm == 25 || lsgxdm == 26 || xxlbdm == 61 || zxxcfxxlb == 61 || xxlbdm == 413 || zxxcfxxlb == 413 || xxlbdm == 414 || xxlbdm == 416 || xxlbdm == 72))
                                    {
                                        val = 0;
                                    }
                                    break;
                            }
                            // The value goes into the active sheet of that table's workbook, at
                            // the row and column held by the rule.
                            jTable.Workbook.ActiveSheet.Cells[rule.jyjf_CellIndex.Item1, rule.jyjf_CellIndex.Item2].Value = val;
                        }

                    }
                    catch (Exception)
                    {
                        // Any failure, including a missing sheet code, is reported only as
                        // "计算公式出错"; the original message is not passed on.
                        //计算出错
                        throw new System.ArgumentException("计算公式出错");
                    }
                }
            }
        }
        //批量导入 - 直接操作数据库
        public void BatchImport(ExcelFile jsExcel, List<string> jTables, ModelSchoolInfo modelSchool)
        {

            // Same sheet-code mapping as in FormatedSettingFile, so codes in the rewritten
            // formulas find their sheets here.
            Dictionary<string, ExcelWorksheet> nameToSheet = new Dictionary<string, ExcelWorksheet>();
            foreach (var item in jsExcel.Worksheets)
            {
                string sheetName = item.Name;
                int index = sheetName.IndexOf(' ');
                string sheetcode;
                if (index != -1)
                {
                    sheetcode = sheetName.Substring(0, index);
                }
                else
                {
                    sheetcode = sheetName;
                }
                nameToSheet.Add(sheetcode, item);
            }

            // These values are passed to InsertJSDR in this fixed order: XXDM, DQDM, LSGXDM,
            // XXLBDM, CXFLDM.
            List<string> baseinfo = new List<string>();
            baseinfo.Add(modelSchool.XXDM);
            baseinfo.Add(modelSchool.DQDM);
            baseinfo.Add(modelSchool.LSGXDM.ToString());
            baseinfo.Add(modelSchool.XXLBDM.ToString());
            baseinfo.Add(modelSchool.CXFLDM.ToString());

            IDALJTable dal = DALResolver.Instance.Resolve<IDALJTable>();
            dal.InsertJSDR(jTables, baseinfo);
            // KV is cleared so that a second call on the same instance does not resend the
            // previous batch.
            KV.Clear();

            bool success;
            foreach (var rule in rules)
            {
                // Only rules whose table name is in jTables are evaluated; the rest are skipped.
                string jtableName = jTables.FirstOrDefault(x => x == rule.JYJF_Table);
                if (jtableName != null)
                {
                    try
                    {
                        double batchVal = 0;
                        var val = rule.CalcSrcValue(nameToSheet, out success);
                        if (val < 0)
                        {//计算公式无对应值的不处理
                            continue;
                        }
                        if (success && !string.IsNullOrEmpty(rule.jyjf_Column))
                        {
                            // Columns that IsFenColumn reports are stored as value times 100, e.g.
                            // 12.5 becomes 1250.
                            if (true == Beldevo.Year_2021_Rep.JTableLibUnity.FenColumnConfigHelper.IsFenColumn(rule.jyjf_Column, jtableName))
                            {
                                batchVal = val * 100;
                            }
                            else
                            {
                                batchVal = val;
                            }
                            // Triples are kept in rule order; a column hit by two rules gets two
                            // UPDATE statements, and the later one takes effect.
                            KV.Add(new GenericKV<string, string, double>(jtableName, rule.jyjf_Column, batchVal));
                        }
                    }
                    catch (Exception)
                    {
                        //计算出错
                        throw new System.ArgumentException("计算公式出错");
                    }
                }
            }
            StringBuilder updateSqlBuilder = new StringBuilder();
            // Single quotes in the school code are doubled before it is placed inside the SQL
            // string literal; a null code becomes an empty string.
            string xxdm = (modelSchool.XXDM ?? string.Empty).Replace("'", "''");

            //拼接sql语句
            foreach (var item in KV)
            {
                // For xxlbdm 412, 414 and 415, updates also filter on zxxcfxxlb equal to that
                // code, so only that category's row is touched.
                if (modelSchool.XXLBDM == 412 || modelSchool.XXLBDM == 414 || modelSchool.XXLBDM == 415)
                {
                    updateSqlBuilder.AppendFormat("UPDATE {0} SET {1}={2} where dwdm='{3}' and zxxcfxxlb={4};", item.Key1, item.Key2, item.Key3, xxdm, modelSchool.XXLBDM);
                }
                else
                {
                    updateSqlBuilder.AppendFormat("UPDATE {0} SET {1}={2} where dwdm='{3}';", item.Key1, item.Key2, item.Key3, xxdm);
                }
            }

            // All returns true for an empty list, so an empty jTables takes the j1 branch.
            if (jTables.All(item => item.StartsWith("j1")))
            {
                updateSqlBuilder.AppendFormat("update j1_1 set j_sl_jgs={0} where dwdm='{1}';", modelSchool.JGS, xxdm);
            }
            else if (jTables.All(item => item.StartsWith("j2")))
            {
                if (modelSchool.XXLBDM == 412 || modelSchool.XXLBDM == 414 || modelSchool.XXLBDM == 415)
                {
                    updateSqlBuilder.AppendFormat("update j2_1 set j_sl_jgs={0} where dwdm='{1}' and zxxcfxxlb={2};", modelSchool.JGS, xxdm, modelSchool.XXLBDM);
                }
                else
                {
                    updateSqlBuilder.AppendFormat("update j2_1 set j_sl_jgs={0} where dwdm='{1}';", modelSchool.JGS, xxdm);
                }
            }
            //生成的时候还要置零
            if (jTables.All(item => item.StartsWith("j1")))
            {
                //二2-3
                updateSqlBuilder.Append("update j1_2 set j_bnsr_dfzfzxzwjyjf=0 where (lsgxdm=11 or lsgxdm=12 or lsgxdm=14 or lsgxdm=24 or lsgxdm=25 or lsgxdm=26);");
                //二2-4
                updateSqlBuilder.Append("update j1_3 set j_dfzfzwsr_zj=0,j_dfzfzwsr_syxjfzc=0,j_dfzfzwsr_zbxzc=0,j_dfzfzwsr_fwjzwgj=0,j_dfzfzwsr_bgsbgz=0,j_dfzfzwsr_zysbgz=0,j_dfzfzwsr_dxxs=0,j_dfzfzwsr_xxwl=0,j_dfzfzwsr_gwycgz=0,j_dfzfzwsr_qtjtgjgz=0,j_dfzfzwsr_wwhclpgz=0,j_dfzfzwsr_wxzcgz=0,j_dfzfzwsr_qtzbxzc=0,j_dfzfzwsr_tsgz=0,j_dfzfzwsr_nmysjzjy=0,j_dfzfzwsr_syxxmzc=0,j_dfzfzwsr_syxzbxzc=0,j_dfzfzwsr_syxfwjzwgj=0,j_dfzfzwsr_syxbgsbgz=0,j_dfzfzwsr_syxzysbgz=0,j_dfzfzwsr_syxdxxs=0,j_dfzfzwsr_syxxxwl=0,j_dfzfzwsr_syxgwycgz=0,j_dfzfzwsr_syxqtjtgjgz=0,j_dfzfzwsr_syxwwhclpgz=0,j_dfzfzwsr_syxwxzcgz=0,j_dfzfzwsr_syxqtzbxzc=0,j_dfzfzwsr_syxtsgz=0 where (lsgxdm=11 or lsgxdm=12 or lsgxdm=14 or lsgxdm=24 or lsgxdm=25 or lsgxdm=26);");
            }
            else if (jTables.All(item => item.StartsWith("j2")))
            {
                //三3-2 
                updateSqlBuilder.Append("update j2_2 set j_bnsr_dfzfzxzwjyjf=0 where (lsgxdm=11 or lsgxdm=12 or lsgxdm=14 or lsgxdm=24 or lsgxdm=25 or lsgxdm=26 or xxlbdm=61 or zxxcfxxlb=61 or xxlbdm=413 or zxxcfxxlb=413 or xxlbdm=414 or xxlbdm=416 or xxlbdm=72);");
                //三3-3
                updateSqlBuilder.Append("update j2_3 set j_dfzfzwsr_zj=0,j_dfzfzwsr_syxjfzc=0,j_dfzfzwsr_zbxzc=0,j_dfzfzwsr_fwjzwgj=0,j_dfzfzwsr_bgsbgz=0,j_dfzfzwsr_zysbgz=0,j_dfzfzwsr_dxxs=0,j_dfzfzwsr_xxwl=0,j_dfzfzwsr_gwycgz=0,j_dfzfzwsr_qtjtgjgz=0,j_dfzfzwsr_wwhclpgz=0,j_dfzfzwsr_wxzcgz=0,j_dfzfzwsr_qtzbxzc=0,j_dfzfzwsr_tsgz=0,j_dfzfzwsr_nmysjzjy=0,j_dfzfzwsr_syxxmzc=0,j_dfzfzwsr_syxzbxzc=0,j_dfzfzwsr_syxfwjzwgj=0,j_dfzfzwsr_syxbgsbgz=0,j_dfzfzwsr_syxzysbgz=0,j_dfzfzwsr_syxdxxs=0,j_dfzfzwsr_syxxxwl=0,j_dfzfzwsr_syxgwycgz=0,j_dfzfzwsr_syxqtjtgjgz=0,j_dfzfzwsr_syxwwhclpgz=0,j_dfzfzwsr_syxwxzcgz=0,j_dfzfzwsr_syxqtzbxzc=0,j_dfzfzwsr_syxtsgz=0 where (lsgxdm=11 or lsgxdm=12 or lsgxdm=14 or lsgxdm=24 or lsgxdm=25 or lsgxdm=26 or xxlbdm=61 or zxxcfxxlb=61 or xxlbdm=413 or zxxcfxxlb=413 or xxlbdm=414 or xxlbdm=416 or xxlbdm=72);");
            }
            // Every statement runs in one ExecuteNonQuery call. The zeroing statements carry no
            // dwdm condition, so they reach every row of those tables that matches the codes, not
            // only this school's.
            DataBaseHelper.ExecuteNonQuery(updateSqlBuilder.ToString());
        }
    }
}
