/*
 * Tracks which table of a panel is shown. Setting SelectedSettingItem finds its index in Items and
 * shows the panel child at that index, collapsing all the others. This only works while Items and
 * the panel's children are in the same order. A setting not in Items collapses every child and
 * leaves SelectedJTableBase null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Beldevo.Year_2021_Rep.JTableLib.Common;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;

namespace Beldevo.Year_2021_Rep.JTableLib
{
    /// <summary>
    /// The tables of a JTableView: Items[i] is the setting of the control JTables()[i]. The
    /// selected one is shown, the others are collapsed.
    /// </summary>
    public class JTableViewModel
    {
        private readonly Panel panel;

        private JTableSettingItem selectedSettingItem;

        public JTableViewModel(Panel panel)
        {
            this.panel = panel;
        }

        public List<JTableSettingItem> Items { get; } = new List<JTableSettingItem>();

        public IJTableBase SelectedJTableBase { get; private set; }

        public JTableSettingItem SelectedSettingItem
        {
            get
            {
                return this.selectedSettingItem;
            }
            set
            {
                this.selectedSettingItem = value;
                int index = this.Items.IndexOf(value);
                for (int i = 0; i < this.panel.Children.Count; i++)
                {
                    // Hidden children are collapsed, not removed, so they keep their state and
                    // come back as they were.
                    this.panel.Children[i].Visibility = i == index ? Visibility.Visible : Visibility.Collapsed;
                }
                // A child that does not implement IJTableBase also gives null here.
                this.SelectedJTableBase = index >= 0 ? this.panel.Children[index] as IJTableBase : null;
            }
        }

        //拆分表为其当前显示的表
        public JTable SelectedJTable
        {
            get
            {
                var spliter = this.SelectedJTableBase as JTableSpliter;
                // For a split table, the JTable of its selected tab; with SelectedIndex -1 the
                // list index throws ArgumentOutOfRangeException.
                return spliter != null ? spliter.AchieveJTables()[spliter.SelectedIndex] : this.SelectedJTableBase as JTable;
            }
        }

        //拆分表的zxxcfxxlb
        public List<short> GJCFXXLBS
        {
            // Distinct makes two split tables with the same zxxcfxxlb count once.
            get { return this.JTableFindAll(item => item is JTableSpliter).Select(item => item.Setting.zxxcfxxlb).Distinct().ToList(); }
        }

        public UIElementCollection JTables()
        {
            return this.panel.Children;
        }

        public List<IJTableBase> JTableFindAll(Predicate<IJTableBase> match)
        {
            // Children that are not IJTableBase are dropped before match sees them.
            return this.panel.Children.OfType<IJTableBase>().Where(item => match(item)).ToList();
        }
    }
}
