/*
 * Tests the JTableContext singleton and ReporterConnection against a throwaway database file. The
 * constructor points ConfigManager.DatabasePath at a new temporary file before each test body
 * reaches JTableContext.Instance, which is shared by all tests. The tests check the templates held
 * for each reporter table, check that reporter-info notifications update DataState and reach
 * subscribers, and check how CheckReporter picks a reporter kind.
 */
using System;
using System.IO;
using System.Linq;
using Beldevo.Year_2021_Rep.Configuration.ConfigMgr;
using Beldevo.Year_2021_Rep.DataAccess;
using Beldevo.Year_2021_Rep.JTableLibCollection.Enum;
using Beldevo.Year_2021_Rep.JTableLibUnity;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;
using Xunit;

namespace Beldevo.Year_2021_Rep.JTableLib.Tests
{
    // The non-WPF parts that JTableView and JTable rest on, with the settings that ship.
    public class JTableContextTests
    {
        public JTableContextTests()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each test instance gets a
            // distinct file name.
            ConfigManager.DatabasePath = Path.Combine(Path.GetTempPath(), "context-" + Guid.NewGuid().ToString("N") + ".db");
        }

        [Fact]
        public void Instance_HoldsMappingSchemaAndTemplateForEachReporterTable()
        {
            var context = JTableContext.Instance;

            Assert.Equal(1, context.DataState.ZXXCFMode);

            Assert.Equal(new[] { "j1_2", "j1_2f" }, context.ReporterSetting.Tables.Select(item => item.Sign));
            foreach (var table in context.ReporterSetting.Tables)
            {
                var temp = context.TempFile[table.Sign];
                Assert.Equal(table.Sign, temp.Key1.Sign);
                // Key2 must be an empty schema: it has no rows, but it has a column for each
                // mapped non-header item.
                Assert.Equal(0, temp.Key2.Rows.Count);
                // JTable.RenderData reads every mapped column but the display-only headers.
                foreach (var item in temp.Key1.Items.Where(item => item.DataOption != ReadWriteOptions.COLUMN_HEADER))
                {
                    Assert.True(temp.Key2.Columns.Contains(item.DataColumnName), table.Sign + "." + item.DataColumnName);
                }
                // JTable shows a fen column divided by Rate and stores it multiplied back.
                foreach (var item in temp.Key1.Items.Where(item => FenColumnConfigHelper.IsFenColumn(item.DataColumnName, temp.Key1.Sign)))
                {
                    // With Rate 100, a stored value of 250 shows as 2.5.
                    Assert.Equal(100, item.Rate);
                }
                Assert.NotEmpty(temp.Key3);
            }
        }

        [Fact]
        public void RaiseReporterInfoWillChange_RecordsInfoAndReachesSubscribersWithInfoOnly()
        {
            int received = 0;
            EventHandler<ReporterInfoChangeEventArgs> handler = (sender, e) => received++;
            JTableContext.Instance.OnReporterInfoChangedHandler += handler;

            JTableContext.Instance.RaiseReporterInfoWillChange(this, new ReporterInfoChangeEventArgs { tbr = "张三", fzr = "李四", lxfs = "123", tbrq = new DateTime(2022, 1, 5) });
            // A null argument must not reach subscribers, so the count stays at 1.
            JTableContext.Instance.RaiseReporterInfoWillChange(this, null);
            // Unsubscribe before asserting, so the shared singleton does not keep this handler for
            // later tests.
            JTableContext.Instance.OnReporterInfoChangedHandler -= handler;

            Assert.Equal(1, received);
            var state = JTableContext.Instance.DataState;
            // The event fields map onto DataState as tbr to TBR, fzr to FZR, lxfs to TEL and tbrq
            // to UpdateTime.
            Assert.Equal(new object[] { "张三", "李四", "123", new DateTime(2022, 1, 5) }, new object[] { state.TBR, state.FZR, state.TEL, state.UpdateTime });
        }

        [Fact]
        public void CheckReporter_GivesTheStoredKindForTheStoredUnitOnly()
        {
            var connection = new ReporterConnection();

            Assert.Equal(Reporters.Special1_9, connection.CheckReporter(JTableContext.Instance.Setting));
            // A DWDM that differs from the stored unit gives Normal.
            Assert.Equal(Reporters.Normal, connection.CheckReporter(new JTableSetting { DWDM = "4409999" }));
        }
    }
}
