using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Beldevo.Year_2021_Rep.Configuration.ConfigMgr;
using Beldevo.Year_2021_Rep.DataAccess;
using Beldevo.Year_2021_Rep.DataAccess.JTable;
using Beldevo.Year_2021_Rep.DataAccess.SqlHelper;
using Beldevo.Year_2021_Rep.JTableLib;
using Beldevo.Year_2021_Rep.JTableLib.jsdr;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;
using Beldevo.Year_2021_Rep.Model;
using GemBox.Spreadsheet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Beldevo.Year_2021_Rep.JTableLib.Tests
{
    // Runs JSDR as the example does, on the example's sample workbook and rules template, each test
    // on a new database file.
    public class JSDRTests : IDisposable
    {
        private const string XXDM = "4401001";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "jsdr-" + Guid.NewGuid().ToString("N"));

        private readonly ExcelFile workbook = ExcelFile.Load(DataFile("Sample", "workbook.xlsx"));

        private readonly string formal;

        public JSDRTests()
        {
            Directory.CreateDirectory(dir);
            File.Copy(DataFile("Sample", "jsdr.xlsx"), Path.Combine(dir, "jsdr.xlsx"));
            formal = Path.Combine(dir, "jsdrformal.xlsx");
            ConfigManager.DatabasePath = Path.Combine(dir, "test.db");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Constructor_WritesEachFormulaExpandedAgainstTheWorkbook()
        {
            new JSDR(formal, workbook);

            var rules = ExcelFile.Load(formal).Worksheets[0].Rows;
            // F01 cells are found by their 行次 and 栏次 labels.
            Assert.Equal("sheetF01_3,2", rules[1].Cells[2].Value);
            // Other sheets: rows as given, columns shifted by the 栏次 offset; (5-3)x(1-2) expands
            // with the signs of the products.
            Assert.Equal("sheetF02_5,1-sheetF02_5,2-sheetF02_3,1+sheetF02_3,2", rules[2].Cells[2].Value);
            // 合计 is the row right after the 栏次 row.
            Assert.Equal("sheetF02_2,3", rules[3].Cells[2].Value);
            // A minus before an operand turns the signs of all its terms.
            Assert.Equal("sheetF01_3,2-sheetF02_5,1+sheetF02_5,2+sheetF02_3,1-sheetF02_3,2", rules[4].Cells[2].Value);
            // A label that is not there gives -1.
            Assert.Equal("sheetF01_-1,2", rules[7].Cells[2].Value);
            // An operand whose sheet the workbook lacks is dropped, here leaving no formula.
            Assert.Null(rules[8].Cells[2].Value);
        }

        [Fact]
        public void Constructor_TakesTheColumnFromTheFirstHeaderBlockWithTheLabel()
        {
            // A second 栏次 block below the data, with column label 1 one column further right.
            var f01 = workbook.Worksheets[0].Rows[7].Cells;
            f01[0].Value = "栏次";
            f01[3].Value = "1";

            new JSDR(formal, workbook);

            Assert.Equal("sheetF01_3,2", ExcelFile.Load(formal).Worksheets[0].Rows[1].Cells[2].Value);
        }

        [Fact]
        public void BatchImport_StoresEachRulesValueInTheUnitsRow()
        {
            new JSDR(formal, workbook).BatchImport(workbook, new List<string> { "j1_1", "j1_2" }, School(21, 211));

            DataRow j1_2 = Stored("j1_2", 0);
            Assert.Equal(1000.0, j1_2["j_bnsr_zj"]);
            Assert.Equal(180.0, j1_2["j_bnsr_ybggysjbjszjf"]);
            Assert.Equal(6.0, j1_2["j_bnsr_bnsjgkk"]);
            Assert.Equal(820.0, j1_2["j_bnsr_jyjjbnjzsr"]);
            Assert.Equal(300.0, j1_2["j_bnsr_dfzfzxzwjyjf"]);
            // A fen column is stored x100.
            Assert.Equal(234567.0, (double)j1_2["j_bnsr_jyjjbncshdjf"], 6);
            // A term with no matching label is skipped instead of storing -1.
            Assert.Equal(0.0, j1_2["j_bnsr_bnsjsqxf"]);
            // The institution count goes to j1_1 when all tables are j1 tables.
            Assert.Equal(3.0, Stored("j1_1", 0)["j_sl_jgs"]);
        }

        [Fact]
        public void BatchImport_ZeroesTheSpecialDebtColumnForCentralAffiliations()
        {
            new JSDR(formal, workbook).BatchImport(workbook, new List<string> { "j1_2" }, School(11, 211));

            Assert.Equal(1000.0, Stored("j1_2", 0)["j_bnsr_zj"]);
            Assert.Equal(0.0, Stored("j1_2", 0)["j_bnsr_dfzfzxzwjyjf"]);
        }

        [Fact]
        public void BatchImport_ForCategory412UpdatesOnlyThatCategorysRow()
        {
            var jsdr = new JSDR(formal, workbook);
            var tables = new List<string> { "j2_1", "j2_2" };
            jsdr.BatchImport(workbook, tables, School(21, 415));
            DataBaseHelper.ExecuteNonQuery("UPDATE j2_2 SET j_bnsr_zj=0;");

            jsdr.BatchImport(workbook, tables, School(21, 412));

            Assert.Equal(207.0, Stored("j2_2", 412)["j_bnsr_zj"]);
            Assert.Equal(0.0, Stored("j2_2", 415)["j_bnsr_zj"]);
            Assert.Equal(3.0, Stored("j2_1", 412)["j_sl_jgs"]);
        }

        [Fact]
        public void BatchImport_WritesNoInstitutionCountForMixedTables()
        {
            new JSDR(formal, workbook).BatchImport(workbook, new List<string> { "j1_1", "j2_1" }, School(21, 211));

            Assert.Equal(0.0, Stored("j1_1", 0)["j_sl_jgs"]);
            Assert.Equal(0.0, Stored("j2_1", 0)["j_sl_jgs"]);
        }

        [Fact]
        public void BatchImport_WithASheetMissingFromTheWorkbookGivesAFormulaError()
        {
            var jsdr = new JSDR(formal, workbook);

            var error = Assert.Throws<ArgumentException>(() => jsdr.BatchImport(ExcelFile.Load(DataFile("Data", "workbook_noF02.xlsx")), new List<string> { "j1_2" }, School(21, 211)));
            Assert.Equal("计算公式出错", error.Message);
        }

        [Fact]
        public void DataComparerLoad_ReadsTheUnitsStoredRows()
        {
            new JSDR(formal, workbook).BatchImport(workbook, new List<string> { "j1_2" }, School(21, 211));
            var comparer = new JTableDataComparer();

            comparer.Load(new JTableSetting { DWDM = XXDM }, new[] { "j1_2", "j1_3" });

            Assert.Equal(1000.0, comparer.StoredData.Tables["j1_2"].Rows[0]["j_bnsr_zj"]);
            Assert.Equal(0, comparer.StoredData.Tables["j1_3"].Rows.Count);
        }

        private static ModelSchoolInfo School(int lsgxdm, int xxlbdm)
        {
            return new ModelSchoolInfo { XXDM = XXDM, DQDM = "440100", LSGXDM = lsgxdm, XXLBDM = xxlbdm, CXFLDM = 1, JGS = 3 };
        }

        private static DataRow Stored(string table, int zxxcfxxlb)
        {
            return DALResolver.Instance.Resolve<IDALJTable>().SelectUnitData(XXDM, new[] { table }).Tables[0].Select("zxxcfxxlb=" + zxxcfxxlb)[0];
        }

        internal static string DataFile(string folder, string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, name);
        }
    }
}
