using System.Collections.Generic;
using System.Data;

namespace Beldevo.Year_2021_Rep.DataAccess.JTable
{
    public interface IDALJTable
    {
        /// <summary>
        /// Gives the unit a fresh row in each table. baseinfo holds XXDM, DQDM, LSGXDM, XXLBDM and
        /// CXFLDM, in that order.
        /// </summary>
        void InsertJSDR(List<string> tables, List<string> baseinfo);

        /// <summary>
        /// The unit's stored rows of each table, one DataTable a table name.
        /// </summary>
        DataSet SelectUnitData(string dwdm, IEnumerable<string> tableNames);
    }
}
