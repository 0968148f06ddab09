/*
 * The same three codes that DALJTable.InsertJSDR keeps as zxxcfxxlb, held here as shorts.
 */
using System.Collections.Generic;

namespace Beldevo.Year_2021_Rep.JTableLibUnity
{
    public static class JTableZXXCFHelper
    {
        //按zxxcfxxlb拆分填报的学校类别
        public static readonly List<short> xxlbdmNeedCF = new List<short> { 412, 414, 415 };
    }
}
