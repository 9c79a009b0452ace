/*
 * Holds the SQL fragments that describe one report table; the toolkit's source generator turns
 * each underscore field into a public property that raises change notifications when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IntelliReports.Model
{
    public partial class ReportTableDefinition : ObservableObject
    {
        [ObservableProperty]
        private string? _sqlStoredProcedureName;

        [ObservableProperty]
        private string? _sqlTableName;

        /// <summary>
        /// Declared non-nullable but starts as null through null!, so it stays null until assigned.
        /// </summary>
        [ObservableProperty]
        private string _sqlSpParameters = null!;

        [ObservableProperty]
        private string? _sqlDesignSpParameters;

        [ObservableProperty]
        private string? _sqlSelectStatement;

        [ObservableProperty]
        private string? _sqlWhereStatement;

        [ObservableProperty]
        private string? _sqlDesignWhereStatement;

        [ObservableProperty]
        private string? _sqlGroupbyStatement;

        [ObservableProperty]
        private string? _sqlHavingStatement;

        [ObservableProperty]
        private string? _sqlOrderbyStatement;

        [ObservableProperty]
        private string? _tableName;
    }
}
