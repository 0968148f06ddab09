/*
 * Opens a fresh SQLite connection for each call and disposes it at the end, so no connection or
 * transaction is shared between calls. ExecuteNonQuery commits its work; ExecuteDataTable reads
 * with no transaction.
 */
using System.Data;
using System.IO;
using Beldevo.Year_2021_Rep.Configuration.ConfigMgr;
using Microsoft.Data.Sqlite;

namespace Beldevo.Year_2021_Rep.DataAccess.SqlHelper
{
    //SQLite数据库访问，新建的数据库文件先建表（Config/schema.sql）
    public static class DataBaseHelper
    {
        /// <summary>
        /// Runs every statement of the string in order, in one transaction.
        /// </summary>
        public static int ExecuteNonQuery(string sql, params SqliteParameter[] parameters)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            using (var command = new SqliteCommand(sql, connection, transaction))
            {
                command.Parameters.AddRange(parameters);
                int count = command.ExecuteNonQuery();
                // Commit comes only after every statement has run; an exception skips it, and
                // disposing the uncommitted transaction rolls all of them back.
                transaction.Commit();
                return count;
            }
        }

        public static DataTable ExecuteDataTable(string sql, params SqliteParameter[] parameters)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                var table = new DataTable();
                using (var reader = command.ExecuteReader())
                {
                    // Load reads every row before the reader and connection close, so the returned
                    // table stays usable with no open connection.
                    table.Load(reader);
                }
                return table;
            }
        }

        private static SqliteConnection Open()
        {
            // The check has to come before Open, because opening creates the file and it would
            // then always exist.
            bool isNew = !File.Exists(ConfigManager.DatabasePath);
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = ConfigManager.DatabasePath }.ToString());
            connection.Open();
            if (isNew)
            {
                // The schema runs on the same connection before it is returned, so the caller's
                // first statement already sees the tables.
                using (var command = new SqliteCommand(File.ReadAllText(Path.Combine(ConfigManager.ConfigFolder, "schema.sql")), connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            return connection;
        }
    }
}
