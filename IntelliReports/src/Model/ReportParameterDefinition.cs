/*
 * Holds one report parameter's settings as observable properties for binding: how the value is
 * entered, its data type, default, the table, stored-procedure parameter and field it maps to, how
 * it joins and compares in a filter, and an optional SQL statement and key for filling a list.
 * Nested enums give the choices for entry style, data type, include or exclude, joining operator
 * and comparison.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace IntelliReports.Model
{
    public partial class ReportParameterDefinition : ObservableObject
    {
        [ObservableProperty]
        private EntryType paramEntryType;

        [ObservableProperty]
        private DataTypeKind dataType;

        [ObservableProperty]
        private string? defaultValue;

        [ObservableProperty]
        private string? tableName;

        [ObservableProperty]
        private string? spParameter;

        [ObservableProperty]
        private string? fieldName;

        [ObservableProperty]
        private IncludeOrExclude paramIncludeOrExclude;

        [ObservableProperty]
        private AddToOperator paramAddToOperator;

        [ObservableProperty]
        private CompareOperator paramCompareOperator;

        [ObservableProperty]
        private string? listSqlStatement;

        [ObservableProperty]
        private string? listSqlKey;

        /// <summary>
        /// Starts false, so the list key stays hidden until a caller sets it.
        /// </summary>
        [ObservableProperty]
        private bool showListSqlKey = false;

        /// <summary>
        /// Starts false: the list combo accepts only listed items unless this is set.
        /// </summary>
        [ObservableProperty]
        private bool isComboEditable = false;

        [ObservableProperty]
        private string? promptText;

        [ObservableProperty]
        private bool required;

        [ObservableProperty]
        private int displayOrder;

        /// <summary>
        /// Starts as an empty string rather than null, unlike the other text fields here.
        /// </summary>
        [ObservableProperty]
        private string paramName = string.Empty;

        /// <summary>
        /// Outer key is a string, inner key an int, each mapping to a string; starts empty rather
        /// than null, so callers can add entries at once.
        /// </summary>
        [ObservableProperty]
        private Dictionary<string, Dictionary<int, string>> spParamList = new();

        /// <summary>
        /// String-to-string map that starts empty, never null, on a new instance.
        /// </summary>
        [ObservableProperty]
        private Dictionary<string, string> paramWhereList = new();

        /// <summary>
        /// Starts as an empty string though the type allows null.
        /// </summary>
        [ObservableProperty]
        private string? toolTip = string.Empty;

        public enum EntryType
        {
            Single,
            Range,
            MultiRange,
            MultiSingle
        }

        public enum DataTypeKind
        {
            BooleanParameter,
            CurrencyParameter,
            NumberParameter,
            StringParameter,
            DateParameter,
            DateTimeParameter,
            TimeParameter,
            IntegerParameter,
            LongParameter,
            // Other spellings of BooleanParameter used by the multi-value controls' checks.
            TextParameter = BooleanParameter,
            BoolParameter = BooleanParameter,
            TypeParameter = BooleanParameter
        }

        public enum IncludeOrExclude
        {
            Include,
            Exclude
        }

        public enum AddToOperator
        {
            AND,
            OR
        }

        public enum CompareOperator
        {
            LessThan,
            LessThanOrEqualTo,
            NotEqual,
            Equal,
            GreaterThanOrEqualTo,
            GreaterThan,
        }
    }
}
