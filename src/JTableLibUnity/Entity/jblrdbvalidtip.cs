/*
 * A plain holder with one settable JBDM and no logic.
 */
namespace Beldevo.Year_2021_Rep.JTableLibUnity.Entity
{
    //数据校验提示，JBDM为提示所指的表号
    public class jblrdbvalidtip
    {
        public string JBDM { get; set; }
    }
}
