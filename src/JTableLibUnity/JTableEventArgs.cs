/*
 * Event data for reporter info changes, entering a cell and changes to a cell's value. The first
 * two are settable holders; JTableCellValueChanged is filled once by its constructor and read-only
 * after that.
 */
using System;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;

namespace Beldevo.Year_2021_Rep.JTableLibUnity
{
    //填报人、负责人、联系方式、填报日期
    public class ReporterInfoChangeEventArgs : EventArgs
    {
        /// <summary>
        /// RaiseReporterInfoWillChange copies tbr, fzr, lxfs and tbrq into DataState's TBR, FZR,
        /// TEL and UpdateTime.
        /// </summary>
        public string fzr { get; set; }

        public string tbr { get; set; }

        public string lxfs { get; set; }

        public DateTime tbrq { get; set; }
    }

    //进入数据单元格
    public class CellEventArgs : EventArgs
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public object OriginalSource { get; set; }

        public JTableSettingItem Setting { get; set; }

        public ModelJTableMappingItem Item { get; set; }

        public object Value { get; set; }
    }

    //受监视表的数据单元格值改变
    public class JTableCellValueChanged : EventArgs
    {
        /// <summary>
        /// All six values are set only here; none can change after construction.
        /// </summary>
        public JTableCellValueChanged(object source, JTableSettingItem setting, ModelJTableMappingItem item, object value, bool hasMonitored, object monitor)
        {
            Source = source;
            Setting = setting;
            Item = item;
            Value = value;
            HasMonitored = hasMonitored;
            Monitor = monitor;
        }

        public object Source { get; }

        public JTableSettingItem Setting { get; }

        public ModelJTableMappingItem Item { get; }

        public object Value { get; }

        public bool HasMonitored { get; }

        public object Monitor { get; }
    }
}
