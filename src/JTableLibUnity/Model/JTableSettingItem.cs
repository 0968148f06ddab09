/*
 * Plain settings with no logic: JTableSettingItem describes one table, and JTableSetting adds the
 * unit's codes, so one object can serve as both.
 */
namespace Beldevo.Year_2021_Rep.JTableLibUnity.Model
{
    //一张报表的设置：表号、数据表、非同级拆分的类别与资金来源
    public class JTableSettingItem
    {
        public string Sign { get; set; }

        public string Name { get; set; }

        public string DataTableName { get; set; }

        /// <summary>
        /// Together with gjcf, Reserved and a case-insensitive Sign, this picks the tab in
        /// JTableSpliter.Switch.
        /// </summary>
        public short zxxcfxxlb { get; set; }

        public short gjcf { get; set; }

        public int Reserved { get; set; }

        public int Reserved2 { get; set; }

        public string SourceDQDM { get; set; } = string.Empty;

        public string SourceDQMC { get; set; }

        public short SourceLSGXDM { get; set; }

        public string LSGX { get; set; }

        public string XXLB { get; set; }

        public string BZSM { get; set; } = string.Empty;

        public bool ReadOnly { get; set; }

        public bool IsDataCopy { get; set; }
    }

    //当前单位的设置
    public class JTableSetting : JTableSettingItem
    {
        /// <summary>
        /// ReporterConnection and JTableDataComparer match by this code, against the stored
        /// settings and the rows' dwdm.
        /// </summary>
        public string DWDM { get; set; }

        public string DWMC { get; set; }

        public string DQDM { get; set; }

        public string DQMC { get; set; }

        public int LSGXDM { get; set; }

        public int XXLBDM { get; set; }

        public int CXFLDM { get; set; }

        public int JGS { get; set; }
    }
}
