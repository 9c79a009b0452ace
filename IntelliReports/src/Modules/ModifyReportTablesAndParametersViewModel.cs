/*
 * Edits the table and parameter variables kept in a Stimulsoft report's dictionary and saves the
 * report back to its file. OnLoadedAsync takes the report passed in, has ReportController parse
 * its variables into table and parameter definition lists, and loads the database's base table
 * names. Choosing a table variable selects its SQL table. That writes the table name back into the
 * definition, loads the table's columns through sp_describe_first_result_set, and ticks the
 * columns already in the select list. The two apply commands remove the report's existing "p_" or
 * "t_" variables, rebuild one key=value text per definition, and save.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;

using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using IntelliReports.Helpers;
using IntelliReports.Model;

using Microsoft.Extensions.Logging;

using Galteza.Data.Common;
using Galteza.Data.Extensions;

using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;

using WahooORM;

using WpfMessageBoxScoped = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox;

namespace IntelliReports.Modules;

public partial class ModifyReportTablesAndParametersViewModel : CogBaseWindowViewModel
{
    private readonly ILogger<ModifyReportTablesAndParametersViewModel> _logger;

    public ModifyReportTablesAndParametersViewModel(ILogger<ModifyReportTablesAndParametersViewModel> logger)
    {
        _logger = logger;
        // The handler reacts only to SelectedSqlTable changes, reloading and ticking that table's
        // columns.
        PropertyChanged += ModifyReportTablesAndParametersViewModel_PropertyChanged;
    }

    /// <summary>
    /// The report being edited. It is set in OnLoadedAsync, and all dictionary edits and saves go
    /// through it.
    /// </summary>
    [ObservableProperty]
    private StiReport? _reportObject;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTableVarSelected))]
    private ReportTableDefinition? selectedReportTableVar;

    /// <summary>
    /// True while a table definition is selected. It is also re-raised when the parameter selection
    /// changes.
    /// </summary>
    public bool IsTableVarSelected => SelectedReportTableVar != null;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTableVarSelected))]
    private ReportParameterDefinition? selectedReportParamVar;

    [ObservableProperty]
    private SqlTableInfo? selectedSqlTable;

    /// <summary>
    /// Base table names from INFORMATION_SCHEMA, filled once in OnLoadedAsync and searched by name
    /// when a table variable is selected.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<SqlTableInfo>? sqlTableNameList;

    /// <summary>
    /// Columns of the selected SQL table. Their IsChecked flags mirror the select list and feed
    /// AddColumnsToTable.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SqlTableInfo>? sqlColumnNameList;

    [ObservableProperty]
    private ObservableCollection<ReportTableDefinition>? tableVariableList;

    [ObservableProperty]
    private ObservableCollection<ReportParameterDefinition>? parameterVariableList;

    [RelayCommand]
    private void ApplyChangesToParamVariables()
    {
        if (ReportObject != null)
        {
            // ToList copies the variables first, so removing them from the dictionary inside the
            // loop does not change the sequence being enumerated.
            var paramVariables = ReportObject.Dictionary.Variables.ToList().Where(tt => tt.Name.StartsWith("p_"));
            foreach (var item in paramVariables)
            {
                ReportObject.Dictionary.Variables.Remove(item);
            }
        }

        if (ParameterVariableList != null)
        {
            foreach (var paraVar in ParameterVariableList)
            {
                // The value is a list of key=value lines, each ending in a newline. For example, a
                // required string parameter at order 2 gives "req=y", "taborder=2", "entrytype=s",
                // "datatype=string", "exclude=i" and "addtooperator=and".
                var paramDefinition = string.Empty;

                // Optional keys are written only when their value is non-empty, so an empty field
                // produces no line at all rather than a key with nothing after it.
                if (!string.IsNullOrEmpty(paraVar.TableName))
                {
                    paramDefinition += "table=" + paraVar.TableName + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(paraVar.DefaultValue))
                {
                    paramDefinition += "default=" + paraVar.DefaultValue + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(paraVar.FieldName))
                {
                    paramDefinition += "field=" + paraVar.FieldName + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(paraVar.PromptText))
                {
                    paramDefinition += "prompt=" + paraVar.PromptText + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(paraVar.ListSqlStatement))
                {
                    paramDefinition += "listsql=" + paraVar.ListSqlStatement + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(paraVar.ListSqlKey))
                {
                    paramDefinition += "listkey=" + paraVar.ListSqlKey + Environment.NewLine;
                }

                // From here on every key except compareoperator is always written. The enum-based
                // keys fall back to s, string, i or and when the enum holds a value the switch
                // does not list.
                paramDefinition += "req=" + (paraVar.Required ? "y" : "n") + Environment.NewLine;

                paramDefinition += "taborder=" + paraVar.DisplayOrder.ToString() + Environment.NewLine;

                paramDefinition += "entrytype=" + paraVar.ParamEntryType switch
                {
                    ReportParameterDefinition.EntryType.Single => "s",
                    ReportParameterDefinition.EntryType.Range => "r",
                    ReportParameterDefinition.EntryType.MultiRange => "mr",
                    ReportParameterDefinition.EntryType.MultiSingle => "ms",
                    _ => "s",
                } + Environment.NewLine;

                paramDefinition += "datatype=" + paraVar.DataType switch
                {
                    ReportParameterDefinition.DataTypeKind.BooleanParameter => "boolean",
                    ReportParameterDefinition.DataTypeKind.CurrencyParameter => "currency",
                    ReportParameterDefinition.DataTypeKind.NumberParameter => "number",
                    ReportParameterDefinition.DataTypeKind.StringParameter => "string",
                    ReportParameterDefinition.DataTypeKind.DateParameter => "date",
                    ReportParameterDefinition.DataTypeKind.DateTimeParameter => "datetime",
                    ReportParameterDefinition.DataTypeKind.TimeParameter => "time",
                    ReportParameterDefinition.DataTypeKind.IntegerParameter => "integer",
                    ReportParameterDefinition.DataTypeKind.LongParameter => "long",
                    _ => "string",
                } + Environment.NewLine;

                paramDefinition += "exclude=" + paraVar.ParamIncludeOrExclude switch
                {
                    ReportParameterDefinition.IncludeOrExclude.Include => "i",
                    ReportParameterDefinition.IncludeOrExclude.Exclude => "e",
                    _ => "i",
                } + Environment.NewLine;

                paramDefinition += paraVar.ParamAddToOperator switch
                {
                    ReportParameterDefinition.AddToOperator.AND => "addtooperator=and" + Environment.NewLine,
                    ReportParameterDefinition.AddToOperator.OR => "addtooperator=or" + Environment.NewLine,
                    _ => "addtooperator=and" + Environment.NewLine,
                };

                // Only the five listed operators write a compareoperator line; any other value
                // leaves the key out.
                switch (paraVar.ParamCompareOperator)
                {
                    case ReportParameterDefinition.CompareOperator.LessThan:
                        paramDefinition += "compareoperator=<" + Environment.NewLine;
                        break;
                    case ReportParameterDefinition.CompareOperator.LessThanOrEqualTo:
                        paramDefinition += "compareoperator=<=" + Environment.NewLine;
                        break;
                    case ReportParameterDefinition.CompareOperator.NotEqual:
                        paramDefinition += "compareoperator=<>" + Environment.NewLine;
                        break;
                    case ReportParameterDefinition.CompareOperator.GreaterThanOrEqualTo:
                        paramDefinition += "compareoperator=>=" + Environment.NewLine;
                        break;
                    case ReportParameterDefinition.CompareOperator.GreaterThan:
                        paramDefinition += "compareoperator=>" + Environment.NewLine;
                        break;
                    default:
                        break;
                }

                // The variable is named by ParamName as it stands. With a null ReportObject the
                // definition text is built and then discarded.
                ReportObject?.Dictionary.Variables.Add(new StiVariable(paraVar.ParamName, paramDefinition));
            }
        }

        // Writes to the path held in ReportFile. Nothing is saved when no report is loaded.
        ReportObject?.Save(ReportObject.ReportFile);
    }

    [RelayCommand]
    private void ApplyChangesToTableVariables()
    {
        if (ReportObject != null)
        {
            // Table variables are recognised by the "t_" name prefix, using the same
            // copy-then-remove pattern as the parameters.
            var tableVariables = ReportObject.Dictionary.Variables.ToList().Where(tt => tt.Name.StartsWith("t_"));
            foreach (var item in tableVariables)
            {
                ReportObject.Dictionary.Variables.Remove(item);
            }
        }

        if (TableVariableList != null)
        {
            foreach (var tableVar in TableVariableList)
            {
                var tableDefinition = string.Empty;

                if (!string.IsNullOrEmpty(tableVar.TableName))
                {
                    tableDefinition += "table=" + tableVar.TableName + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(tableVar.SqlTableName))
                {
                    tableDefinition += "sqltable=" + tableVar.SqlTableName + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(tableVar.SqlSelectStatement))
                {
                    tableDefinition += "select=" + tableVar.SqlSelectStatement + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(tableVar.SqlWhereStatement))
                {
                    tableDefinition += "where=" + tableVar.SqlWhereStatement + Environment.NewLine;
                }

                // designwhere is written only while ReportController.IsDesignMode is true. Because
                // the old variable has just been removed, applying outside design mode saves the
                // variable without that line.
                if (ReportController.IsDesignMode && !string.IsNullOrEmpty(tableVar.SqlDesignWhereStatement))
                {
                    tableDefinition += "designwhere=" + tableVar.SqlDesignWhereStatement + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(tableVar.SqlOrderbyStatement))
                {
                    tableDefinition += "orderby=" + tableVar.SqlOrderbyStatement + Environment.NewLine;
                }

                // For example, TableName Orders with select "id,total" and orderby "id" gives a
                // variable "t_Orders" holding the lines "table=Orders", "select=id,total" and
                // "orderby=id".
                ReportObject?.Dictionary.Variables.Add(new StiVariable("t_" + tableVar.TableName, tableDefinition));
            }
        }

        ReportObject?.Save(ReportObject.ReportFile);
    }

    [RelayCommand]
    private void AddColumnsToTable()
    {
        // Joins the names of ticked columns with commas. With id and total ticked the text grows
        // to "id,total," and the trailing comma is then cut off.
        var newColumns = string.Empty;

        if (SqlColumnNameList != null)
        {
            foreach (var item in SqlColumnNameList)
            {
                if (item.IsChecked)
                {
                    newColumns += item.name + ",";
                }
            }
        }

        // Nothing is written without a selected table variable. If no column is ticked, the select
        // list is set to an empty string, replacing whatever was there.
        if (SelectedReportTableVar != null)
        {
            if (newColumns.Length > 0)
            {
                newColumns = newColumns.Remove(newColumns.Length - 1, 1);
            }
            SelectedReportTableVar.SqlSelectStatement = newColumns;
        }
    }

    [RelayCommand]
    private void CreateNewParameterVariable()
    {
        // The new empty definition is selected before it is added, so the editor shows it at once.
        // If the list is null, it is selected but not kept in any list.
        ReportParameterDefinition paramDef = new();
        SelectedReportParamVar = paramDef;
        ParameterVariableList?.Add(paramDef);
    }

    [RelayCommand]
    private void CreateNewTableVariable()
    {
        // Same pattern as for parameters: select the new empty table definition, then append it if
        // the list exists.
        ReportTableDefinition tableDef = new();
        SelectedReportTableVar = tableDef;
        TableVariableList?.Add(tableDef);
    }

    /// <summary>
    /// Runs after the generated OnSelectedSqlTableChanged, which does the same column load and
    /// ticking, so one table choice queries the columns twice. Being async void, it must catch its
    /// own errors.
    /// </summary>
    private async void ModifyReportTablesAndParametersViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedSqlTable))
        {
            if (SelectedSqlTable == null)
            {
                return;
            }


            try
            {
                using WahooTable<SqlTableInfo> sqlColTable = new() { PortalInterfaceCalls = await StaticData.CreateWahooConnection() };
                // sp_describe_first_result_set returns the column metadata of the query's first
                // result set. "]" is doubled for the bracketed name and "'" for the N'' literal,
                // so a table a]b becomes [a]]b].
                await sqlColTable.PrepareWahooQueryAndReadResults($"sp_describe_first_result_set N'SELECT * FROM [{SelectedSqlTable.TableName?.Replace("]", "]]").Replace("'", "''")}]'");

                // The rows are copied into a new collection, which replaces the old column list
                // and raises its change notification.
                SqlColumnNameList = [.. sqlColTable.Rows];
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, "Unable to load the columns of the selected table.");
                _ = WpfMessageBoxScoped.Show(WpfWindow,
                    "Unable to load the columns of the selected table.",
                    "Load Error",
                    exception: exc);
                return;
            }


            // Without a select list nothing is ticked. A "*" anywhere in it ticks every column.
            if (SelectedReportTableVar?.SqlSelectStatement is null)
            {
                return;
            }

            if (SelectedReportTableVar.SqlSelectStatement.Contains('*'))
            {
                foreach (var item in SqlColumnNameList)
                {
                    item.IsChecked = true;
                }
                return;
            }

            // Names are split on commas and matched exactly and case-sensitively. In "id, total"
            // the second entry is " total" and ticks nothing.
            var selectedItems = SelectedReportTableVar.SqlSelectStatement.Split(',');

            for (var i = 0; i < selectedItems.Length; i++)
            {
                var item = selectedItems[i];
                var selectedSqlCol = SqlColumnNameList.FirstOrDefault(sqlCol => sqlCol.name.Equals(item));

                if (selectedSqlCol != null)
                {
                    selectedSqlCol.IsChecked = true;
                }
            }
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        // A value that is not a StiReport leaves ReportObject as it was.
        if (passed is StiReport r)
        {
            ReportObject = r;
        }

        try
        {
            List<ReportTableDefinition>? reportTables = null;
            List<ReportParameterDefinition>? reportParams = null;

            // Without a report the definition lists stay unset, but the table name list is still
            // loaded.
            if (ReportObject != null)
            {
                (reportTables, reportParams) = await ReportController.ParseReportTablesAndParameters(ReportObject);
                TableVariableList = reportTables.ToObservableCollection();
                ParameterVariableList = reportParams.ToObservableCollection();
            }


            using WahooTable<SqlTableInfo> sqlTable = new() { PortalInterfaceCalls = await StaticData.CreateWahooConnection() };

            // Only TABLE_NAME is selected. The schema serves only for ordering, so tables in
            // different schemas can appear under the same name.
            var sqlcmd = new StringBuilder(
                "SELECT TABLE_NAME as TableName " +
                "FROM INFORMATION_SCHEMA.TABLES " +
                "WHERE TABLE_TYPE = 'BASE TABLE' " +
                "ORDER BY TABLE_SCHEMA + '.' + TABLE_NAME"
            );

            await sqlTable.PrepareWahooQueryAndReadResults(sqlcmd.ToString());

            // The query's rows collection is used directly rather than copied.
            SqlTableNameList = sqlTable.Rows;
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Unable to load Modify Report Tables And Parameters.");
            _ = WpfMessageBoxScoped.Show(WpfWindow,
                "Unable to load Modify Report Tables And Parameters.",
                "Load Error",
                exception: exc);
        }
    }

    /// <summary>
    /// A null selection is ignored, so clearing the selection leaves the current SQL table and
    /// columns in place.
    /// </summary>
    partial void OnSelectedReportTableVarChanged(ReportTableDefinition? value)
    {
        if (value == null)
        {
            return;
        }

        if (SqlTableNameList != null)
        {
            if (value?.SqlTableName != null)
            {
                // Setting SelectedSqlTable triggers the column load below. If no table has that
                // exact name, FirstOrDefault gives null, and the selection is cleared without
                // touching the definition.
                SelectedSqlTable = SqlTableNameList.FirstOrDefault(tt => string.Equals(tt.TableName, value.SqlTableName));
            }
        }
    }

    /// <summary>
    /// Runs before the PropertyChanged event for SelectedSqlTable. It is async void, so load errors
    /// are caught here.
    /// </summary>
    async partial void OnSelectedSqlTableChanged(SqlTableInfo? value)
    {
        // With no table variable selected, picking a SQL table neither records it nor loads
        // columns.
        if (SelectedReportTableVar == null)
        {
            return;
        }


        // Records the chosen table in the selected definition. A null value keeps the stored
        // SqlTableName unchanged.
        if (value != null)
        {
            SelectedReportTableVar.SqlTableName = value.TableName;
        }

        if (value == null)
        {
            return;
        }

        try
        {
            using WahooTable<SqlTableInfo> sqlcoltable = new() { PortalInterfaceCalls = await StaticData.CreateWahooConnection() };

            // Escaping follows the handler above: a table named a'b is written inside the literal
            // as a''b.
            await sqlcoltable.PrepareWahooQueryAndReadResults(
                $"sp_describe_first_result_set N'SELECT * FROM [{value.TableName?.Replace("]", "]]").Replace("'", "''")}]'");

            // A new collection replaces the previous columns, so ticks from an earlier table do
            // not carry over.
            SqlColumnNameList = [.. sqlcoltable.Rows];
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Unable to load the columns of the selected table.");
            _ = WpfMessageBoxScoped.Show(WpfWindow,
                "Unable to load the columns of the selected table.",
                "Load Error",
                exception: exc);
            return;
        }

        // Same ticking rules as in the handler: a "*" ticks all columns, otherwise exact
        // comma-separated names are matched.
        if (SelectedReportTableVar?.SqlSelectStatement is null)
        {
            return;
        }

        if (SelectedReportTableVar.SqlSelectStatement.Contains('*'))
        {
            foreach (var item in SqlColumnNameList)
            {
                item.IsChecked = true;
            }
            return;
        }

        var selectedItems = SelectedReportTableVar.SqlSelectStatement.Split(',');

        for (var i = 0; i < selectedItems.Length; i++)
        {
            var item = selectedItems[i];
            var selectedSqlCol = SqlColumnNameList.FirstOrDefault(sqlcol => sqlcol.name.Equals(item));

            if (selectedSqlCol != null)
            {
                selectedSqlCol.IsChecked = true;
            }
        }
    }
}
