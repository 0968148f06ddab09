/*
 * Plain data filled from the command line and passed to BatchImport; XXDM is also the dwdm the
 * stored rows are read back by.
 */
namespace Beldevo.Year_2021_Rep.Model
{
    //批量导入的学校（单位）信息
    public class ModelSchoolInfo
    {
        public string XXDM { get; set; }

        public string DQDM { get; set; }

        public int LSGXDM { get; set; }

        public int XXLBDM { get; set; }

        public int CXFLDM { get; set; }

        public int JGS { get; set; }
    }
}
