using System.Collections.Generic;
using System.Xml.Serialization;

namespace Beldevo.Year_2021_Rep.JTableLibUnity.Model
{
    /// <summary>
    /// A report table's template and the place of each data column in it, read from
    /// Templates/{Sign}.xml. A negative frozen or hidden index turns that feature off.
    /// </summary>
    [XmlRoot("Mapping")]
    public class ModelJTableMapping
    {
        [XmlAttribute] public string Sign { get; set; }

        [XmlAttribute] public string TemplatePath { get; set; }

        [XmlAttribute] public string JGSCell { get; set; }

        [XmlAttribute] public int FrozenColumnCount { get; set; } = -1;

        [XmlAttribute] public int HiddenColumnBeginIndex { get; set; } = -1;

        [XmlAttribute] public int HiddenColumnEndIndex { get; set; } = -1;

        [XmlAttribute] public int FrozenRowCount { get; set; } = -1;

        [XmlAttribute] public int FrozenRowBeginIndex { get; set; } = -1;

        [XmlAttribute] public int HiddenRowBeginIndex { get; set; } = -1;

        [XmlAttribute] public int HiddenRowEndIndex { get; set; } = -1;

        public List<int> HiddenRows { get; set; }

        [XmlElement("Item")]
        public List<ModelJTableMappingItem> Items { get; set; } = new List<ModelJTableMappingItem>();
    }

    public class ModelJTableMappingItem
    {
        [XmlAttribute] public string Sign { get; set; }

        [XmlAttribute] public string Title { get; set; }

        [XmlAttribute] public string DataColumnName { get; set; }

        [XmlAttribute] public ReadWriteOptions DataOption { get; set; }

        /// <summary>0-based row and column of the cell in the template sheet.</summary>
        [XmlAttribute] public int[] ExcelPosition { get; set; }

        /// <summary>Row and column of the item in the printed report (行次, 栏次).</summary>
        [XmlAttribute] public int[] OrgPosition { get; set; }

        [XmlAttribute] public string OrgPos { get; set; }

        [XmlAttribute] public bool IsDataCell { get; set; }

        [XmlAttribute] public int Rate { get; set; }
    }

    public enum ReadWriteOptions
    {
        COLUMN_HEADER,
        CELL_HEADER,
        COLUMN_READONLY,
        CELL_WRITEABLE
    }

    public class ModelMappingCell<T>
    {
        public ModelMappingCell(ModelJTableMappingItem item, T result)
        {
            Item = item;
            TResult = result;
        }

        public ModelJTableMappingItem Item { get; set; }

        public T TResult { get; set; }
    }
}
