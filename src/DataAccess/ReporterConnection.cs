using Beldevo.Year_2021_Rep.JTableLibCollection.Enum;
using Beldevo.Year_2021_Rep.JTableLibUnity;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;

namespace Beldevo.Year_2021_Rep.DataAccess
{
    public class ReporterConnection
    {
        /// <summary>
        /// The unit's report kind, as its stored settings (Config/ReporterSetting.xml) give it.
        /// </summary>
        public Reporters CheckReporter(JTableSetting setting)
        {
            ReporterSetting stored = JTableContext.Instance.ReporterSetting;
            return setting != null && setting.DWDM == stored.Setting.DWDM ? stored.Reporter : Reporters.Normal;
        }
    }
}
