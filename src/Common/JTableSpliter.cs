/*
 * Tab control that holds one JTable per tab and opens on the first. Callers choose the shown tab
 * either by matching sign, zxxcfxxlb, gjcf and Reserved, or by passing the setting object itself.
 * Settings and AchieveJTables read the held tables back in tab order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;

namespace Beldevo.Year_2021_Rep.JTableLib.Common
{
    /// <summary>
    /// A split (非同级拆分) table: one JTable per fund source, a tab each, one shown at a time.
    /// Setting is the split table's own setting; Settings are those of its JTables.
    /// </summary>
    public class JTableSpliter : TabControl, IJTableBase
    {
        private readonly List<JTable> jtables;

        public JTableSpliter(JTableSettingItem setting, List<JTable> jtables)
        {
            this.Setting = setting;
            this.jtables = jtables;
            foreach (JTable jtable in jtables)
            {
                // The header joins the two source codes with a space, e.g. SourceDQDM "110000" and
                // SourceLSGXDM 2 give "110000 2".
                this.Items.Add(new TabItem { Header = jtable.Setting.SourceDQDM + " " + jtable.Setting.SourceLSGXDM, Content = jtable });
            }
            this.SelectedIndex = 0;
        }

        public JTableSettingItem Setting { get; private set; }

        public List<JTableSettingItem> Settings
        {
            get { return this.jtables.Select(item => item.Setting).ToList(); }
        }

        public List<JTable> AchieveJTables()
        {
            // A new list on each call, so callers can change it without touching the tabs; the
            // JTable objects in it are still the shown ones.
            return this.jtables.ToList();
        }

        //显示表号与类别相同的第一张表；没有则不变
        public void Switch(string sign, short zxxcfxxlb, short gjcf, short reserved)
        {
            // Sign is compared ignoring case; zxxcfxxlb, gjcf and Reserved must be equal.
            int index = this.jtables.FindIndex(item => string.Compare(item.Setting.Sign, sign, true) == 0 && item.Setting.zxxcfxxlb == zxxcfxxlb && item.Setting.gjcf == gjcf && item.Setting.Reserved == reserved);
            if (index >= 0)
            {
                this.SelectedIndex = index;
            }
        }

        public void Switch(JTableSettingItem setting)
        {
            // Matches by reference, so an equal but separate setting object finds no tab.
            int index = this.jtables.FindIndex(item => item.Setting == setting);
            if (index >= 0)
            {
                this.SelectedIndex = index;
            }
        }
    }
}
