/*
 * Loaded once, on first use of Instance. The constructor reads ReporterSetting.xml, then for each
 * listed table its mapping XML, an empty copy of its database table and its template bytes, and
 * keys them by sign in TempFile. Any missing file or table throws from that first access. Reporter
 * info changes come in through RaiseReporterInfoWillChange and go out to
 * OnReporterInfoChangedHandler subscribers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using Beldevo.Year_2021_Rep.Configuration.ConfigMgr;
using Beldevo.Year_2021_Rep.DataAccess.SqlHelper;
using Beldevo.Year_2021_Rep.JTableLibCollection.Enum;
using Beldevo.Year_2021_Rep.JTableLibUnity.Model;
using Beldevo.Year_2021_Rep.Unity;

namespace Beldevo.Year_2021_Rep.JTableLibUnity
{
    /// <summary>
    /// What all report tables share: the reporter settings (Config/ReporterSetting.xml), and for
    /// each of its tables the mapping (Templates/{Sign}.xml), the empty schema of its data table
    /// and the template bytes.
    /// </summary>
    public class JTableContext
    {
        /// <summary>
        /// Lazy runs the constructor once even with several threads; if the constructor throws,
        /// Lazy keeps the exception and every later Instance access throws it again.
        /// </summary>
        private static readonly Lazy<JTableContext> instance = new Lazy<JTableContext>(() => new JTableContext());

        private JTableContext()
        {
            ReporterSetting = Read<ReporterSetting>(Path.Combine(ConfigManager.ConfigFolder, "ReporterSetting.xml"));
            // Setting and ReporterSetting.Setting start as the same object, so changes to one show
            // in the other until Setting is replaced.
            Setting = ReporterSetting.Setting;
            foreach (var table in ReporterSetting.Tables)
            {
                var mapping = Read<ModelJTableMapping>(JTableSSXMLPath(table.Sign + ".xml"));
                // WHERE 0 matches no row in SQLite, so only the columns come back: an empty table
                // with the data table's schema. This first query also creates the database if it
                // is missing.
                DataTable schema = DataBaseHelper.ExecuteDataTable(string.Format("SELECT * FROM {0} WHERE 0", table.DataTableName));
                schema.TableName = table.DataTableName;
                // The template path comes from the mapping and, like the mapping, is taken under
                // TemplateFolder; a second table with the same Sign overwrites the first entry.
                TempFile[table.Sign] = new GenericKV<ModelJTableMapping, DataTable, byte[]>(mapping, schema, File.ReadAllBytes(JTableSSXMLPath(mapping.TemplatePath)));
            }
        }

        public static JTableContext Instance => instance.Value;

        public event EventHandler<ReporterInfoChangeEventArgs> OnReporterInfoChangedHandler;

        public ReporterSetting ReporterSetting { get; }

        //当前单位的设置
        public JTableSetting Setting { get; set; }

        //当前单位的填报人信息与非同级拆分方式，从 ReporterSetting.xml 读入
        public JTableDataState DataState => ReporterSetting.DataState;

        /// <summary>
        /// Key1 is the mapping, Key2 the empty schema table and Key3 the template file's bytes.
        /// </summary>
        public Dictionary<string, GenericKV<ModelJTableMapping, DataTable, byte[]>> TempFile { get; } = new Dictionary<string, GenericKV<ModelJTableMapping, DataTable, byte[]>>();

        //数据表名 -> 列名 -> 监视对象
        public Dictionary<string, Dictionary<string, object>> JTableCellMonitorDic { get; } = new Dictionary<string, Dictionary<string, object>>();

        public string JTableSSXMLPath(string templatePath)
        {
            // For a rooted templatePath, Path.Combine drops the folder and returns templatePath as
            // it is.
            return Path.Combine(ConfigManager.TemplateFolder, templatePath);
        }

        /// <summary>
        /// Records new reporter info in DataState and hands it to every table that subscribed. A
        /// null (no info) is neither recorded nor passed on, since the tables write the info into
        /// their cells.
        /// </summary>
        public void RaiseReporterInfoWillChange(object sender, ReporterInfoChangeEventArgs e)
        {
            if (e != null)
            {
                DataState.TBR = e.tbr;
                DataState.FZR = e.fzr;
                DataState.TEL = e.lxfs;
                DataState.UpdateTime = e.tbrq;
                // Subscribers run only after DataState holds the new values, so they can read them
                // from there.
                OnReporterInfoChangedHandler?.Invoke(sender, e);
            }
        }

        private static T Read<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                // A new serializer is built on each call; XML that does not fit T throws
                // InvalidOperationException.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// Initial values stay when ReporterSetting.xml leaves an element out: empty strings, and the
    /// time the object was created.
    /// </summary>
    public class JTableDataState
    {
        public string TBR { get; set; } = string.Empty;

        public string FZR { get; set; } = string.Empty;

        public string TEL { get; set; } = string.Empty;

        public DateTime UpdateTime { get; set; } = DateTime.Now;

        public int ZXXCFMode { get; set; }
    }

    [XmlRoot("ReporterSetting")]
    public class ReporterSetting
    {
        //本单位的专项类型
        [XmlAttribute] public Reporters Reporter { get; set; }

        public JTableSetting Setting { get; set; }

        /// <summary>
        /// With no DataState element in the XML this stays null, and so does
        /// JTableContext.DataState.
        /// </summary>
        public JTableDataState DataState { get; set; }

        [XmlArrayItem("Table")]
        public List<ReporterTable> Tables { get; set; }
    }

    /// <summary>
    /// One table listed in ReporterSetting.xml: Sign names Templates/{Sign}.xml and is its key in
    /// TempFile, and DataTableName is the database table its schema is read from.
    /// </summary>
    public class ReporterTable
    {
        [XmlAttribute] public string Sign { get; set; }

        [XmlAttribute] public string DataTableName { get; set; }

        //非同级拆分表
        [XmlAttribute] public bool IsGJCF { get; set; }
    }
}
