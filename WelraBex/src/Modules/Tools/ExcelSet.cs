/*
 * Holds an Excel set as a persisted record with name, text, category, description and XML,
 * alongside observable classes for a SQL statement and its parameters. The CommunityToolkit
 * generator turns each underscored field marked ObservableProperty into a public property that
 * raises change notifications. Each new ExcelSet starts with an empty ExcelXmlRecord whose
 * parameter collection is also empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using WahooORM;

namespace WelraBex.Modules.Tools
{
    public partial class ExcelSet : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int ExcelSetId { get; set; }
        [ObservableProperty]
        private string _name = string.Empty;
        [ObservableProperty]
        private string? _text;
        [ObservableProperty]
        private string? _category;
        [ObservableProperty]
        private string? _description;
        [ObservableProperty]
        private string _excelSetXml = string.Empty;

        public ExcelXmlRecord excelXmlRecord { get; set; } = new ExcelXmlRecord();
    }

    public partial class ExcelXmlParamter : ObservableObject
    {
        [ObservableProperty]
        private string _paramName;
        [ObservableProperty]
        private string _parameterSqlText;
        [ObservableProperty]
        private int _group;
        [ObservableProperty]
        private string _promptText;
        [ObservableProperty]
        private bool _required;
        [ObservableProperty]
        private string _paramEntryTypeString;
        [ObservableProperty]
        private EntryType _paramEntryType;
        [ObservableProperty]
        private DataTypeKind _dataType;
        [ObservableProperty]
        private string _defaultValue;
        /// <summary>
        /// XmlIgnore on the generated LowValue and HighValue properties leaves them out of
        /// XmlSerializer output, so these two values are lost when parameters are serialized to
        /// XML.
        /// </summary>
        [ObservableProperty]
        [property: System.Xml.Serialization.XmlIgnore]
        private string _lowValue;
        [ObservableProperty]
        [property: System.Xml.Serialization.XmlIgnore]
        private string _highValue;
        [ObservableProperty]
        private bool _operator;
    }

    public partial class ExcelXmlRecord : ObservableObject
    {
        [ObservableProperty]
        private string _sqlStatment;
        /// <summary>
        /// Initialised here so Parameters is non-null on new instances; additions and removals
        /// raise collection change notifications.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExcelXmlParamter> _parameters = new ObservableCollection<ExcelXmlParamter>();
    }
}
