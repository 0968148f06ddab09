/*
 * Command-line run of the batch import. It loads the workbook, builds a JSDR from the rules path,
 * and imports the listed tables for one school built from the arguments. It then reads that
 * school's stored rows back from the database and prints each row's j_ columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Beldevo.Year_2021_Rep.DataAccess;
using Beldevo.Year_2021_Rep.DataAccess.JTable;
using Beldevo.Year_2021_Rep.JTableLib.jsdr;
using Beldevo.Year_2021_Rep.Model;
using GemBox.Spreadsheet;

namespace Beldevo.Year_2021_Rep.JSDRExample
{
    //计算导入的表文件并批量写入数据库，再显示单位已保存的值
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Exactly nine arguments are required; any other count prints the usage line and exits
            // with 2 before any file is opened.
            if (args.Length != 9)
            {
                Console.Error.WriteLine("usage: JSDRExample.exe <workbook.xlsx> <rules.xlsx> <XXDM> <DQDM> <LSGXDM> <XXLBDM> <CXFLDM> <JGS> <table,table,...>");
                return 2;
            }
            ExcelFile workbook = ExcelFile.Load(args[0]);
            string rules = Path.GetFullPath(args[1]);
            // JSDR gets the sibling of the rules file with "formal" added before the extension,
            // not the rules file itself: rules.xlsx gives rulesformal.xlsx in the same folder.
            var jsdr = new JSDR(Path.Combine(Path.GetDirectoryName(rules), Path.GetFileNameWithoutExtension(rules) + "formal.xlsx"), workbook);
            var school = new ModelSchoolInfo
            {
                XXDM = args[2],
                DQDM = args[3],
                LSGXDM = int.Parse(args[4]),
                XXLBDM = int.Parse(args[5]),
                CXFLDM = int.Parse(args[6]),
                JGS = int.Parse(args[7])
            };
            // Names are split on commas with no trimming, so "a, b" gives the second name " b".
            List<string> tables = args[8].Split(',').ToList();
            jsdr.BatchImport(workbook, tables, school);

            // Rows are read back by XXDM as dwdm, giving one DataTable per listed table.
            DataSet stored = DALResolver.Instance.Resolve<IDALJTable>().SelectUnitData(school.XXDM, tables);
            foreach (DataTable table in stored.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    Console.WriteLine("{0} (zxxcfxxlb={1})", table.TableName, row["zxxcfxxlb"]);
                    foreach (DataColumn column in table.Columns.Cast<DataColumn>().Where(item => item.ColumnName.StartsWith("j_")))
                    {
                        Console.WriteLine("  {0} = {1}", column.ColumnName, row[column]);
                    }
                }
            }
            return 0;
        }
    }
}
