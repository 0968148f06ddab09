/*
 * Common interface of the tables a JTableView holds, giving each one's setting.
 */
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;

namespace Beldevo.Year_2021_Rep.JTableLib.Common
{
    //JTableView中的一张表：JTable或JTableSpliter
    public interface IJTableBase
    {
        JTableSettingItem Setting { get; }
    }
}
