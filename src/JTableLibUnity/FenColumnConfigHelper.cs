using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Beldevo.Year_2021_Rep.Configuration.ConfigMgr;

namespace Beldevo.Year_2021_Rep.JTableLibUnity
{
    /// <summary>
    /// Fen columns hold amounts stored in fen (x100) and shown with two decimals. The list is read
    /// once from Config/FenColumns.txt, a line a table: "table sign: column, column".
    /// </summary>
    public static class FenColumnConfigHelper
    {
        private static readonly Lazy<Dictionary<string, HashSet<string>>> FenColumns = new Lazy<Dictionary<string, HashSet<string>>>(Load);

        public static bool IsFenColumn(string column, string tableSign)
        {
            HashSet<string> columns;
            return tableSign != null && FenColumns.Value.TryGetValue(tableSign, out columns) && columns.Contains(column);
        }

        private static Dictionary<string, HashSet<string>> Load()
        {
            var fenColumns = new Dictionary<string, HashSet<string>>();
            foreach (string line in File.ReadAllLines(Path.Combine(ConfigManager.ConfigFolder, "FenColumns.txt")))
            {
                string[] parts = line.Split(':');
                if (parts.Length == 2)
                {
                    fenColumns[parts[0].Trim()] = new HashSet<string>(parts[1].Split(',').Select(item => item.Trim()));
                }
            }
            return fenColumns;
        }
    }
}
