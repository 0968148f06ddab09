/*
 * SQLite access to the report tables through DataBaseHelper. InsertJSDR replaces a unit's row in
 * each named table with one holding only its codes. SelectUnitData reads a unit's rows back, one
 * DataTable per table name.
 */
using System.Collections.Generic;
using System.Data;
using Beldevo.Year_2021_Rep.DataAccess.SqlHelper;
using Microsoft.Data.Sqlite;

namespace Beldevo.Year_2021_Rep.DataAccess.JTable
{
    public class DALJTable : IDALJTable
    {
        public void InsertJSDR(List<string> tables, List<string> baseinfo)
        {
            // Categories 412, 414 and 415 keep one row per category, told apart by zxxcfxxlb.
            string zxxcfxxlb = baseinfo[3] == "412" || baseinfo[3] == "414" || baseinfo[3] == "415" ? baseinfo[3] : "0";
            // For example, XXLBDM "414" is kept as zxxcfxxlb 414, while "211" gives 0.
            foreach (string table in tables)
            {
                // Delete and insert go in one ExecuteNonQuery call and so in one transaction: a
                // unit never ends with two rows of the same zxxcfxxlb, and a failed insert rolls
                // back its delete. Each table has its own transaction, so a failure midway leaves
                // the earlier tables written.
                DataBaseHelper.ExecuteNonQuery(string.Format(
                    "DELETE FROM {0} WHERE dwdm=@dwdm AND zxxcfxxlb=@zxxcfxxlb;" +
                    "INSERT INTO {0} (dwdm, dqdm, lsgxdm, xxlbdm, cxfldm, zxxcfxxlb) VALUES (@dwdm, @dqdm, @lsgxdm, @xxlbdm, @cxfldm, @zxxcfxxlb);", table),
                    new SqliteParameter("@dwdm", baseinfo[0]),
                    new SqliteParameter("@dqdm", baseinfo[1]),
                    new SqliteParameter("@lsgxdm", baseinfo[2]),
                    new SqliteParameter("@xxlbdm", baseinfo[3]),
                    new SqliteParameter("@cxfldm", baseinfo[4]),
                    new SqliteParameter("@zxxcfxxlb", zxxcfxxlb));
            }
        }

        public DataSet SelectUnitData(string dwdm, IEnumerable<string> tableNames)
        {
            var data = new DataSet();
            foreach (string name in tableNames)
            {
                // Rows come in RecordID order, and the table is renamed to the requested name so
                // callers can find it in the DataSet by that name.
                DataTable table = DataBaseHelper.ExecuteDataTable(string.Format("SELECT * FROM {0} WHERE dwdm=@dwdm ORDER BY RecordID", name), new SqliteParameter("@dwdm", dwdm));
                table.TableName = name;
                data.Tables.Add(table);
            }
            return data;
        }
    }
}
