/*
 * Holds the unit's stored rows of the named tables, read by DWDM; StoredData stays null until Load
 * is called, and each Load replaces it.
 */
using System.Data;
using Beldevo.Year_2021_Rep.DataAccess;
using Beldevo.Year_2021_Rep.DataAccess.JTable;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;

namespace Beldevo.Year_2021_Rep.JTableLib
{
    //单位已保存的数据，用于与填报中的数据比较
    public class JTableDataComparer
    {
        public DataSet StoredData { get; private set; }

        public void Load(JTableSetting setting, string[] tableNames)
        {
            this.StoredData = DALResolver.Instance.Resolve<IDALJTable>().SelectUnitData(setting.DWDM, tableNames);
        }
    }
}
