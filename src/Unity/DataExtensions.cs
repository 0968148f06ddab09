using System;
using System.Data;

namespace Beldevo.Year_2021_Rep.Unity
{
    public static class DataExtensions
    {
        /// <summary>
        /// Keeps the object that owns the table (for a report table, its JTable) with the table.
        /// </summary>
        public static void Tag(this DataTable table, object tag)
        {
            table.ExtendedProperties["Tag"] = tag;
        }

        public static void SetRow(this DataTable table, int row, string column, object value)
        {
            table.Rows[row][column] = value ?? DBNull.Value;
        }

        public static T Achieve<T>(this DataTable table, int row, string column)
        {
            return table.Rows[row].Get<T>(column);
        }

        /// <summary>
        /// The default value of a column of this type: 0 for numbers, DBNull for text.
        /// </summary>
        public static object Converter(this Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : DBNull.Value;
        }

        /// <summary>
        /// DBNull gives default(T); other values are converted to T.
        /// </summary>
        public static T Get<T>(this DataRow row, string column)
        {
            object value = row[column];
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
