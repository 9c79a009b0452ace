/*
 * Connects one single-value string report parameter to its StringSingle input control. The control
 * is either a free-text box or a combo box filled from the parameter's list SQL. The control's
 * value can come from saved rows, the parameter's default, or "name=value" strings passed in.
 * UpdateReportParameter then checks that value against the parameter's data type and writes it
 * out. It goes into the stored-procedure argument map and the where-clause map for names beginning
 * "p_", and into the StiReport dictionary variables. LoadReportParameter configures the control,
 * and StartDropDown must run before any combo-key lookup, since the item list starts empty.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;

using CommunityToolkit.Mvvm.ComponentModel;

using IntelliReports.Controls.Parameters;
using IntelliReports.Model;
using Galteza.Data;
using Galteza.Data.Common;

using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using WahooORM;
using IntelliReports.Helpers;
using Galteza.Data.Tables;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace IntelliReports.Modules;

public class RvStringSingleParam : ReportViewerParameter
{
    /// <summary>
    /// The input control this parameter owns and the only place its current value is held; the
    /// constructor gives the control a back-reference to this object.
    /// </summary>
    private readonly StringSingle _stringSingleControl;

    public override string ParameterName { get; set; }
    /// <summary>
    /// True only while ClearParameterData is resetting the control's values; LoadReportParameter
    /// also sets it back to false.
    /// </summary>
    public bool ClearingParameter { get; set; }

    /// <summary>
    /// Getter / Setter to determine if this should be saved in the parameter save.
    /// </summary>
    public override bool SaveCheck
    {
        get => _stringSingleControl.SaveParameter;
        set => _stringSingleControl.SaveParameter = value;
    }

    public RvStringSingleParam()
    {
        // The control receives this instance through StringSingleParam, so the control and its
        // parameter refer to each other for their whole lifetime.
        _stringSingleControl = new StringSingle
        {
            StringSingleParam = this
        };
    }

    public override void SetFocus()
    {
        _stringSingleControl.Focus();
    }

    // Overridden so when saving the list box only we get a value only.
    public override RangeParameterItem GetParameterData()
    {
        // Only StartText is filled; EndText stays at its default, and SaveParameter then stores it
        // as an empty string.
        return new()
        {
            StartText = _stringSingleControl.ParameterValue
        };
    }

    public override void LoadParameter(List<RangeParameterItem> parameterValues)
    {
        // The control is reset first, so a load that finds no usable value leaves it empty and
        // unsaved rather than keeping an earlier value.
        ClearParameterData();

        if (parameterValues == null || !parameterValues.Any())
        {
            // The default is used only when no saved values were passed, and a default that is
            // blank after trimming is ignored.
            if(!string.IsNullOrEmpty(ReportParameter.DefaultValue?.Trim()))
            {
                if(!string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    // The combo items are loaded before the membership check below, because that
                    // check reads ParameterComboItems.
                    StartDropDown(StaticData.SqlConnectionString);
                }

                if(string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    _stringSingleControl.ParameterValue = ReportParameter.DefaultValue.Trim();
                }
                else if (ReportParameter.IsComboEditable)
                {
                    _stringSingleControl.ParameterValue = ReportParameter.DefaultValue.Trim();
                }
                else
                {
                    // For a non-editable combo, the default is applied only if it matches an item
                    // key after trimming both sides (case-sensitive). Otherwise the control stays
                    // empty.
                    if(_stringSingleControl.ParameterComboItems is not null && _stringSingleControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == ReportParameter.DefaultValue.Trim()))
                    {
                        _stringSingleControl.ParameterValue = ReportParameter.DefaultValue.Trim();
                    }
                }
            }
        }
        else
        {
            if (parameterValues != null && parameterValues.Any())
            {
                // This actually loads all values from the table and assumes only 1 value is returned!
                if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    StartDropDown(StaticData.SqlConnectionString);
                }

                // Each accepted row overwrites the previous value, so with several rows the last
                // accepted one is what the control shows. SaveParameter is switched on only when a
                // row is accepted.
                foreach (RangeParameterItem row in parameterValues)
                {
                    if(string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                    {
                        _stringSingleControl.SaveParameter = true;
                        _stringSingleControl.ParameterValue = row.StartText?.Trim() ?? string.Empty;
                    }
                    else if (ReportParameter.IsComboEditable)
                    {
                        _stringSingleControl.SaveParameter = true;
                        _stringSingleControl.ParameterValue = row.StartText?.Trim() ?? string.Empty;
                    }
                    else
                    {
                        // A saved value that no longer matches any combo key is skipped, which
                        // leaves the control cleared.
                        if (_stringSingleControl.ParameterComboItems is not null && _stringSingleControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == row.StartText?.Trim()))
                        {
                            _stringSingleControl.SaveParameter = true;
                            _stringSingleControl.ParameterValue = row.StartText?.Trim() ?? string.Empty;
                        }
                    }
                }
            }
        }
    }

    public override void LoadReportParameter()
    {
        // The title falls back from the prompt text to the parameter name, then to an empty
        // string.
        _stringSingleControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
        _stringSingleControl.IsRequired = ReportParameter.Required;

        // Is it a combo or a free text entry?
        _stringSingleControl.IsFreeEntry = string.IsNullOrEmpty(ReportParameter.ListSqlStatement);
        // IsFreeEntry and CbIsEditable are set together. A parameter with list SQL becomes a
        // combo, which is editable or not according to IsComboEditable.
        _stringSingleControl.CbIsEditable = ReportParameter.IsComboEditable;

        ClearingParameter = false;
    }

    /// <summary>
    /// Updates the variables and/or procedures with their contents for this param values.
    /// </summary>
    public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
    {
        // Build the correct variable names from the fields again so we have the correct values.
        if ((!string.IsNullOrEmpty(ReportParameter.ParamName) && ReportParameter.ParamName.StartsWith("p_"))
            || (!string.IsNullOrEmpty(ReportParameter.ParamName) && ReportParameter.ParamName.StartsWith("v_")))
        {
            // Both maps are rebuilt from scratch on every call, so repeated updates do not pile up
            // stale entries.
            ReportParameter.SpParamList.Clear();
            ReportParameter.ParamWhereList.Clear();

            string theValue = string.Empty;

            // Check if they are empty for Editable combos
            if (!string.IsNullOrEmpty(_stringSingleControl.ParameterValue?.Trim()))
            {
                // The "<NULL>" marker text is removed before trimming, so a value made up only of
                // that marker leaves theValue empty.
                theValue = _stringSingleControl.ParameterValue.Replace("<NULL>", string.Empty).Trim();
            }

            if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter)
            {
                // An empty value passes every type check. Currency must parse as a decimal, so
                // "12.50" passes and "12,5x" does not.
                if (!string.IsNullOrEmpty(theValue?.Trim()) && !decimal.TryParse(theValue.Trim(), out _))
                {
                    WpfMessageBox.Show(windowOwner, $"The value for {ReportParameter.PromptText} is not a valid Currency. " +
                                                    "Please fix and try again",
                        "Parameter Validation",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    // The method returns false here, before any variable is written. By this point
                    // the SP and where maps have already been cleared.
                    return false;
                }
            }

            if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.BooleanParameter)
            {
                // A boolean is accepted if its first character is '0' or '1', or if the whole
                // value is "true" or "false" in any case. So "10" passes because it starts with
                // '1', while "yes" is rejected.
                if (!string.IsNullOrEmpty(theValue?.Trim()) && (theValue.Trim().ToLower()[0] == '0' || theValue.Trim().ToLower()[0] == '1'
                                                                || (theValue.Trim().ToLower() == "false" || theValue.Trim().ToLower() == "true")) == false)
                {
                    WpfMessageBox.Show(windowOwner, $"The value for {ReportParameter.PromptText} is not a valid Type. " +
                                                    "Please fix and try again",
                        "Parameter Validation",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter)
            {
                // Number uses int.TryParse, so "12.5" is rejected even though Currency would
                // accept it.
                if (!string.IsNullOrEmpty(theValue?.Trim()) && !int.TryParse(theValue.Trim(), out _))
                {
                    WpfMessageBox.Show(windowOwner, $"The value for {ReportParameter.PromptText} is not a valid Number. " +
                                                    "Please fix and try again",
                        "Parameter Validation",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // See what sp and param order this is - if a sp is required.
            if (ReportParameter.ParamName.StartsWith("p_"))
            {
                if (!string.IsNullOrEmpty(ReportParameter.SpParameter))
                {
                    // SpParameter is a comma-separated list. Each entry is split by
                    // GetSpAndParamOrderValues into a procedure name and an argument position.
                    string[] nameSplit = ReportParameter.SpParameter.Split(',');
                    foreach (string name in nameSplit)
                    {
                        (string sp, int order) = ReportController.GetSpAndParamOrderValues(name);

                        // If the procedure has no entry yet, a new inner map is created holding
                        // just this position's resolved value, with null turned into an empty
                        // string.
                        if (!ReportParameter.SpParamList.ContainsKey(sp))
                        {
                            // Add a new Procedurename, # param dictionary with 1/0
                            ReportParameter.SpParamList.Add(sp,
                                new Dictionary<int, string>
                                {
                                    { order, ReportController.ResolveDataType(ReportParameter.DataType, theValue) ?? "" }
                                });
                        }
                        else
                        {
                            // Add the 1/0 to the list to the dict
                            if (!ReportParameter.SpParamList[sp].TryGetValue(order, out var existingSpValue) || string.IsNullOrEmpty(existingSpValue))
                            {
                                // An empty or missing slot is filled directly.
                                ReportParameter.SpParamList[sp][order] =
                                    ReportController.ResolveDataType(ReportParameter.DataType, theValue) ?? "";
                            }
                            else
                            {
                                // An occupied slot is extended with a comma, so an existing "5"
                                // followed by a resolved "7" becomes "5, 7" at the same position.
                                ReportParameter.SpParamList[sp][order] +=
                                    $", {ReportController.ResolveDataType(ReportParameter.DataType, theValue)}";
                            }
                        }
                    }
                }
            }

            // Check if they are empty for Editable combos
            if (!string.IsNullOrEmpty(_stringSingleControl.ParameterValue?.Trim()))
            {
                string theDisplayValue = string.Empty;

                // The display text depends on the control mode. Free text uses the trimmed value,
                // and an editable combo uses the combo box text. A fixed combo uses the
                // DisplayValue of the item whose key matches the value, ignoring case.
                if (string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    theDisplayValue = _stringSingleControl.ParameterValue?.Trim();
                }
                else if (ReportParameter.IsComboEditable)
                {
                    theDisplayValue = _stringSingleControl.comboBoxValue.Text;
                }
                else
                {
                    if(_stringSingleControl.ParameterComboItems is not null && _stringSingleControl.ParameterComboItems.Any())
                    {
                        theDisplayValue = _stringSingleControl.ParameterComboItems.First(ll => string.Equals(ll.KeyValue?.Trim(), _stringSingleControl.ParameterValue?.Trim(), StringComparison.OrdinalIgnoreCase)).DisplayValue;
                    }
                }

                // For "p_" names, where-clause parts are built only when theValue is non-empty
                // after "<NULL>" has been removed.
                if (ReportParameter.ParamName.StartsWith("p_"))
                {
                    if (!string.IsNullOrEmpty(theValue?.Trim()))
                    {
                        if (!string.IsNullOrEmpty(ReportParameter.FieldName))
                        {
                            // Build into param where data - from the fieldname(s) table with values appended for any more numberes?
                            string[] nameSplit = ReportParameter.FieldName?.Split(',');
                            if (nameSplit != null)
                            {
                                foreach (string name in nameSplit)
                                {
                                    (string theTable, string theFieldName) = ReportController.GetTableAndFieldValues(name);

                                    // The c_sqlParameter will be the table.fieldname = sendstopdev part
                                    if (!ReportParameter.ParamWhereList.ContainsKey(theTable))
                                    {
                                        // Add a new Tablename, Where clause part for this table with this param info
                                        ReportParameter.ParamWhereList.Add(theTable,
                                            $"{theFieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} " +
                                            $"{ReportController.ResolveDataType(ReportParameter.DataType, theValue)}");
                                    }
                                    else
                                    {
                                        // Append the where part with and
                                        if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[theTable]))
                                        {
                                            // An existing but empty where part for this table is
                                            // replaced rather than appended to.
                                            ReportParameter.ParamWhereList[theTable] =
                                                $"{theFieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} " +
                                                $"{ReportController.ResolveDataType(ReportParameter.DataType, theValue)}";
                                        }
                                        else
                                        {
                                            // Further conditions for the same table are joined
                                            // with " and ". For example, a part "a = 1" followed
                                            // by field b becomes "a = 1 and b = …" with the
                                            // resolved operator and value.
                                            ReportParameter.ParamWhereList[theTable] +=
                                                $" and {theFieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} " +
                                                $"{ReportController.ResolveDataType(ReportParameter.DataType, theValue)}";
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Update the variable as well
                    if (!string.IsNullOrEmpty(theDisplayValue))
                    {
                        // A "p_" variable holds a caption of the form "Prompt: display text", not
                        // the raw value, and the same caption is passed to
                        // SetAllUserParamsVariable.
                        theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = $"{ReportParameter.PromptText}: {theDisplayValue}";

                        ReportViewerParameter.SetAllUserParamsVariable(theRptDocument, $"{ReportParameter.PromptText}: {theDisplayValue}", ReportParameter.ParamName);
                    }
                    else
                    {
                        // A "p_" variable is blanked when no display text could be worked out.
                        theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                    }
                }
                else if (ReportParameter.ParamName.StartsWith("v_"))
                {
                    // A "v_" variable holds the raw checked value rather than the caption, while
                    // the caption still goes to SetAllUserParamsVariable.
                    if (!string.IsNullOrEmpty(theValue?.Trim()))
                    {
                        // Update the variable as well
                        theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = theValue;
                    }
                    else
                    {
                        // Update the variable as well
                        theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(theDisplayValue))
                    {
                        ReportViewerParameter.SetAllUserParamsVariable(theRptDocument, $"{ReportParameter.PromptText}: {theDisplayValue}", ReportParameter.ParamName);
                    }

                    // The companion variable's name is "l_" plus the parameter name without its
                    // two-character prefix, so "v_Region" maps to "l_Region". This step is skipped
                    // when ReportController.IsDesignMode is set.
                    if (!ReportController.IsDesignMode)
                    {
                        // For a variable second time in case we have a where part in query by the variable name as well.
                        // This should only happen for l_ variables
                        StiVariable theL_Variable = theRptDocument.Dictionary.Variables.ToList()
                            .Where(lb => lb.Name.Equals("l_" + ReportParameter.ParamName[2..]))
                            .FirstOrDefault();

                        if (theL_Variable is not null)
                        {
                            if (!string.IsNullOrEmpty(theValue))
                            {
                                theL_Variable.Value = theValue;
                            }
                            else
                            {
                                theL_Variable.Value = string.Empty;
                            }
                        }
                    }
                }
            }
            else
            {
                // We still need to define the bloody variables
                if (ReportParameter.ParamName.StartsWith("p_"))
                {
                    // Update the variable as well
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                }
                else if (ReportParameter.ParamName.StartsWith("v_"))
                {
                    // Update the variable as well
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;

                    if (!ReportController.IsDesignMode)
                    {
                        // For a variable second time in case we have a where part in query by the variable name as well.
                        // This should only happen for l_ variables
                        StiVariable theL_Variable = theRptDocument.Dictionary.Variables.ToList()
                            .Where(lb => lb.Name.Equals("l_" + ReportParameter.ParamName[2..]))
                            .FirstOrDefault();

                        if (theL_Variable is not null)
                        {
                            // Update the variable as well
                            theL_Variable.Value = string.Empty;
                        }
                    }
                }
            }
        }

        return true;
    }

    public override void ClearParameterData()
    {
        try
        {
            // The finally block puts the flag back to false even if one of the control setters
            // throws.
            ClearingParameter = true;

            _stringSingleControl.ParameterValue = string.Empty;
            // Clearing also turns off SaveParameter, so a cleared parameter is not marked for
            // saving.
            _stringSingleControl.SaveParameter = false;
            _stringSingleControl.NoStartValue = false;
            _stringSingleControl.NoEndValue = false;
        }
        finally
        {
            ClearingParameter = false;
        }
    }

    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        RangeParameterItem startData = GetParameterData();

        // The new row is filled field by field from the control's current value, and both NoStart
        // and NoEnd are always stored as false for this single-value type.
        SavedParameterDetail theSavedParamDetail = savedParamDetailTable.NewRow(true);

        theSavedParamDetail.Count = 0; // Used for List Subset to store how many lines in letter box.
        theSavedParamDetail.ParameterName = ReportParameter.ParamName ?? string.Empty;
        theSavedParamDetail.NoStartCheck = false;
        theSavedParamDetail.NoEndCheck = false;
        theSavedParamDetail.StartText = startData.StartText ?? string.Empty;
        theSavedParamDetail.EndText = startData.EndText ?? string.Empty;
        theSavedParamDetail.SavedParamHeaderId = parameterHeaderId;
    }

    public override void StartDropDown(string connectionString)
    {
        // The list SQL runs only when there are no items yet. Later calls reuse the filled list,
        // but an empty result means the query runs again on the next call.
        if (_stringSingleControl.ParameterComboItems is null || _stringSingleControl.ParameterComboItems.Count <= 0)
        {
            ObservableCollection<StringItem> comboItems = new();

            // ListSqlKey falls back to an empty string, and the results are gathered into a new
            // collection before being assigned to the control in one step.
            FillCombosFromSql2(connectionString, ReportParameter.ListSqlStatement, ReportParameter.ListSqlKey ?? string.Empty, ReportParameter.ShowListSqlKey, ref comboItems);

            _stringSingleControl.ParameterComboItems = comboItems;
        }
    }

    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        // The control is added to the caller's collection, which is passed by reference.
        paramControlList.Add(_stringSingleControl);
    }

    /// <summary>
    /// Will be passed the whole param=value or value must be after a = and find the correct param for 
    /// the value to populate all the map params back to.
    /// </summary>
    /// <param name="passedParams"></param>
    public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        bool foundParam = false;

        foreach (string parameter in passedParams)
        {
            // Names are matched case-insensitively against the text before "=". The value is
            // trimmed and upper-cased, so "p_region=north" sets the control to "NORTH".
            if (parameter.StartsWith(ReportParameter.ParamName + "=", StringComparison.CurrentCultureIgnoreCase))
            {
                // Get the value for this map and try and find the options and set the combo - also check if its valid first
                string? theValue = parameter[(parameter.IndexOf('=') + 1)..]?.Trim().ToUpper();

                // Every break below stops at the first argument for this parameter, so any later
                // argument with the same name is never looked at.
                if (string.IsNullOrEmpty(theValue.Trim()))
                {
                    // This will never work so skip this loop
                    break;
                }

                // A combo parameter loads its items first. A non-editable combo accepts the value
                // only if some item key matches it, ignoring case; otherwise the loop ends without
                // a match.
                if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    StartDropDown(StaticData.SqlConnectionString);

                    // See if combo and if its valid entry within the _comboitems list
                    if (!ReportParameter.IsComboEditable)
                    {
                        if(!_stringSingleControl.ParameterComboItems.Any())
                        {
                            break;
                        }

                        if (!_stringSingleControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == theValue?.Trim().ToUpper()))
                        {
                            break;
                        }
                    }
                }

                // This line is reached for free-text parameters, for editable combos, and for
                // fixed combos where the value matched a key.
                foundParam = true;

                _stringSingleControl.NoStartValue = false;
                _stringSingleControl.NoEndValue = false;
                _stringSingleControl.ParameterValue = theValue;

                break;
            }
        }

        // When no usable argument was found, the control is cleared so it does not keep an earlier
        // value.
        if (!foundParam)
        {
            ClearParameterData();
        }

        return foundParam;
    }

    public override List<string> GetValueStrings()
    {
        // The returned list has no entries when the trimmed value is empty, and one entry
        // otherwise.
        List<string> valueStrings = [];
        string theValue = string.Empty;

        theValue = _stringSingleControl?.ParameterValue.Trim();

        if (!string.IsNullOrEmpty(theValue))
        {
            valueStrings.Add(theValue);
        }

        return valueStrings;
    }
}
