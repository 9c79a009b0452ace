/*
 * Binds one integer report parameter to an IntegerSingle input control. It loads a default, saved
 * or passed-in value into the control, then validates that value and writes it into a Stimulsoft
 * report. When ListSqlStatement is set, StartDropDown fills the combo items from SQL, and the load
 * paths call it before matching values against those items. UpdateReportParameter only acts on
 * names that start with "p_" or "v_". For "p_" names it fills the stored-procedure and WHERE lists
 * and sets a display variable; for "v_" names it sets the variable and any "l_" companion.
 * ClearParameterData is the shared reset, used by both LoadParameter and
 * CheckForPassedInParameters.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WahooORM;
using static IntelliReports.Model.ReportParameterDefinition;

namespace IntelliReports.Modules;

/// <summary>
/// Wraps a single IntegerSingle control; ReportParameter, inherited from ReportViewerParameter,
/// holds the definition that every method here reads.
/// </summary>
public class RvIntegerSingleParam: ReportViewerParameter
{
    /// <summary>
    /// Forwards to the control's SaveParameter flag, so this property and the assignments in
    /// LoadParameter read and write the same state.
    /// </summary>
    public override bool SaveCheck
    {
        get =>  _integerSingleControl.SaveParameter; set => _integerSingleControl.SaveParameter = value;
    }

    private readonly IntegerSingle _integerSingleControl;
    
    public override string ParameterName { get; set; }

    /// <summary>
    /// True only while ClearParameterData runs; the finally block resets it even when an assignment
    /// there throws.
    /// </summary>
    public bool ClearingParameter { get; set; }

    public RvIntegerSingleParam()
    {
        // The control gets a back reference to this wrapper, so both are created together here.
        _integerSingleControl = new IntegerSingle{IntegerSingleParam = this};
    }

    public override void SetFocus()
    {
        _integerSingleControl.Focus();
    }

    public override RangeParameterItem GetParameterData()
    {
        // Only StartText is set, because a single value has no end; SaveParameter builds its row
        // from this.
        return new RangeParameterItem{StartText = _integerSingleControl.ParameterValue.ToString()};
    }


    public override void LoadParameter(List<RangeParameterItem> parameterValues)
    {
        // Resetting first means a value from an earlier load never survives when the new input
        // gives nothing to apply.
        ClearParameterData();

        if(parameterValues == null || parameterValues.Any() == false)
        {            
            // The parse runs before the emptiness check; when the default text is not an integer,
            // int.TryParse leaves defaultValue at 0, and that 0 is what the branches below assign.
            int.TryParse(ReportParameter.DefaultValue?.Trim(), out var defaultValue) ;

            if(string.IsNullOrEmpty(ReportParameter.DefaultValue) == false)
            {
                // The combo items must be loaded before the non-editable branch below can look for
                // the default among them.
                if(string.IsNullOrEmpty(ReportParameter.ListSqlStatement) == false)
                    StartDropDown(StaticData.SqlConnectionString);

                if (string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    //integer and no ListSQLStatement and no values
                    _integerSingleControl.ParameterValue = defaultValue;
                }
                else
                {
                    // An editable combo takes the default without checking the list. A
                    // non-editable one takes it only when a trimmed KeyValue equals the trimmed
                    // default; otherwise the control stays empty from ClearParameterData.
                    if(ReportParameter.IsComboEditable==true)
                    {
                        _integerSingleControl.ParameterValue = defaultValue;
                    }
                    else if(_integerSingleControl.ParameterComboItems!=null && _integerSingleControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim()==ReportParameter.DefaultValue?.Trim())==true)
                    {
                        _integerSingleControl.ParameterValue = defaultValue;
                    }
                }
            }
        }
        else if(parameterValues!=null && parameterValues.Any() == true)
        {
            //integer and saved parameters
            if(string.IsNullOrEmpty(ReportParameter.ListSqlStatement) == false)
                StartDropDown(StaticData.SqlConnectionString);

            //combo box with saved parameters
            //editable check box with saved parameters
            foreach(var row in parameterValues)
            {
                // Each saved row overwrites the one before, so with several rows the last row that
                // passes the checks wins; text that does not parse becomes 0.
                int.TryParse(row.StartText?.Trim(), out var s);
                
                if (string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    _integerSingleControl.SaveParameter = true;
                    _integerSingleControl.ParameterValue = s;
                }
                else
                {
                    if (ReportParameter.IsComboEditable == true)
                    {
                        _integerSingleControl.SaveParameter = true;
                        _integerSingleControl.ParameterValue = s;
                    }
                    else if (_integerSingleControl.ParameterComboItems != null && _integerSingleControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == row.StartText?.Trim()) == true)
                    {
                        // Reached only when the saved text matches an item key, so a saved value
                        // that is no longer in the list is ignored and the control stays cleared.
                        _integerSingleControl.SaveParameter = true;
                        _integerSingleControl.ParameterValue = s;
                    }
                }
            }
        }
    }

    public override void LoadReportParameter()
    {
        // The title falls back from PromptText to ParamName and then to an empty string.
        _integerSingleControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
        _integerSingleControl.IsRequired = ReportParameter.Required;
        // Free entry is on exactly when there is no list SQL, the same test the other methods use
        // to choose between a typed value and the combo.
        _integerSingleControl.IsFreeEntry = string.IsNullOrEmpty(ReportParameter.ListSqlStatement);
        _integerSingleControl.CbIsEditable = ReportParameter.IsComboEditable;
    }


    /// <summary>
    /// Returns false only when integer validation fails, after showing a warning; every other path,
    /// including names without a "p_" or "v_" prefix, returns true and leaves such names untouched.
    /// </summary>
    public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
    {
        //set variables to the RPTDocument		
        if (string.IsNullOrEmpty(ReportParameter.ParamName) == false)
        {
            //stored p or v parameter
            if (ReportParameter.ParamName.StartsWith("p_") || ReportParameter.ParamName.StartsWith("v_"))
            {
                // Both lists are rebuilt from scratch on every call, so entries from a previous
                // run are not appended a second time below.
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();

                var valueText = string.Empty;

                // The "<NULL>" marker is removed so it counts as no value. In that case valueText
                // stays empty.
                if(string.IsNullOrEmpty(_integerSingleControl.ParameterValue?.ToString())==false)
                    valueText = _integerSingleControl.ParameterValue?.ToString()?.Replace("<NULL>", string.Empty).Trim();

                // Only the IntegerParameter data type is checked. A value like "12a" shows the
                // warning and returns before any report variable is written, though the two lists
                // were already cleared.
                if(ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.IntegerParameter)
                {
                    //[integer] parameter data type
                    if(string.IsNullOrEmpty(valueText?.Trim()) == false)
                    {
                        if(!int.TryParse(valueText.Trim(), out _))
                        {
                            WpfMessageBox.Show(windowOwner, $"The value for {ReportParameter.PromptText} is not a valid Integer. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                    }
                }

                if(ReportParameter.ParamName.StartsWith("p_"))
                {
                    if(string.IsNullOrEmpty(ReportParameter.SpParameter?.Trim()) == false)
                    {
                        // SpParameter is a comma-separated list. GetSpAndParamOrderValues splits
                        // each entry into a procedure name and an ordinal, so one value can feed
                        // several procedures. This step runs even when valueText is empty.
                        var nStoreParams = ReportParameter.SpParameter.Split(',');
                        foreach(var storeProcName in nStoreParams)
                        {
                            (string spName, int pOrdinal) = ReportController.GetSpAndParamOrderValues(storeProcName);

                            if(ReportParameter.SpParamList.ContainsKey(spName) == false)
                            {
                                var nItem = new Dictionary<int, string>
                                {
                                    {pOrdinal, ReportController.ResolveDataType(ReportParameter.DataType, valueText ?? string.Empty) ?? "" }
                                };

                                ReportParameter.SpParamList.Add(spName, nItem);
                            }
                            else
                            {
                                // An absent or empty slot gets the resolved value. A filled slot
                                // gets it appended after a comma, so resolved texts X then Y end
                                // up as "X, Y".
                                if (ReportParameter.SpParamList[spName].ContainsKey(pOrdinal) == false || string.IsNullOrEmpty(ReportParameter.SpParamList[spName][pOrdinal]))
                                    ReportParameter.SpParamList[spName][pOrdinal] = ReportController.ResolveDataType(ReportParameter.DataType, valueText ?? string.Empty) ?? "";
                                else
                                    ReportParameter.SpParamList[spName][pOrdinal] += $", {ReportController.ResolveDataType(ReportParameter.DataType, valueText ?? string.Empty)}";
                            }
                        }
                    }
                }

                // This uses the raw control value, not valueText, so the "<NULL>" removal above
                // does not decide which branch runs.
                if(string.IsNullOrEmpty(_integerSingleControl.ParameterValue?.ToString()?.Trim()) == false)
                {
                    // showValue is the text shown to the user, which can differ from the key
                    // stored in the control.
                    var showValue = string.Empty;

                    if(string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                    {
                        //free entry (no lists sql) with show value
                        showValue = _integerSingleControl.ParameterValue?.ToString()?.Trim();
                    }
                    else
                    {
                        // An editable combo shows its visible Text, so a typed value appears
                        // exactly as typed. A non-editable combo shows the DisplayValue of the
                        // item whose trimmed KeyValue equals the control value.
                        if(ReportParameter.IsComboEditable)
                        {
                            //editable combo with show value
                            showValue = _integerSingleControl.comboBoxValue.Text;
                        }
                        else if(_integerSingleControl.ParameterComboItems != null && _integerSingleControl.ParameterComboItems.Any())
                        {
                            //non-editable combo with show value
                            showValue = _integerSingleControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == _integerSingleControl.ParameterValue?.ToString().Trim()).DisplayValue;
                        }
                    }


                    // A "p_" parameter may add WHERE fragments and a labelled display variable. A
                    // "v_" parameter passes the raw value to its variable and to any "l_"
                    // companion.
                    if(ReportParameter.ParamName.StartsWith("p_"))
                    {
                        // Fragments are built only when both a value and FieldName are present.
                        // Each comma-separated entry maps to a table and a field. A table's first
                        // fragment reads "field operator value"; a later fragment for the same
                        // table is appended with " and ".
                        if(string.IsNullOrEmpty(valueText?.Trim()) == false && string.IsNullOrEmpty(ReportParameter.FieldName) == false)
                        {
                            //if we have fields then we need to update the WHERE clause builder
                            var nField = ReportParameter.FieldName?.Split(',');
                            if (nField != null)
                            {
                                foreach (var t in nField)
                                {
                                    (string tblName, string fieldName) = ReportController.GetTableAndFieldValues(t);
                                    if (ReportParameter.ParamWhereList.ContainsKey(tblName) == false)
                                    {
                                        ReportParameter.ParamWhereList.Add(tblName, $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} {ReportController.ResolveDataType(ReportParameter.DataType, valueText)}");
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tblName]))
                                            ReportParameter.ParamWhereList[tblName] = $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} {ReportController.ResolveDataType(ReportParameter.DataType, valueText)}";
                                        else
                                            ReportParameter.ParamWhereList[tblName] += $" and {fieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} {ReportController.ResolveDataType(ReportParameter.DataType, valueText)}";
                                    }
                                }
                            }
                        }


                        // The variable gets "Prompt: display text", and the same string is handed
                        // to SetAllUserParamsVariable together with the parameter name.
                        if(string.IsNullOrEmpty(showValue) == false)
                        {

                            ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = ReportParameter.PromptText + ": " + showValue;

                            // Set All Parameters Variabale
                            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + showValue, ReportParameter.ParamName);
                        }
                        else
                        {
                            ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                        }
                    }
                    else if(ReportParameter.ParamName.StartsWith("v_"))
                    {
                        // The "v_" variable receives valueText, the cleaned key, not the display
                        // text.
                        if(string.IsNullOrEmpty(valueText?.Trim()) == false)
                        {                            
                            ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = valueText;
                        }
                        else
                        {
                            ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                        }

                        if(string.IsNullOrEmpty(showValue) == false)
                        {
                            //set All Parameters Variabale
                            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + showValue, ReportParameter.ParamName);
                        }


                        // The companion name swaps the first two characters for "l_", so "v_Count"
                        // maps to "l_Count". It is skipped in design mode, and nothing happens
                        // when no such variable exists.
                        if (ReportController.IsDesignMode == false)
                        {
                            //get 'l_' version variable
                            var lVariable = theRptDocument.Dictionary.Variables.ToList().Where(lb => lb.Name.Equals(string.Concat("l_", ReportParameter.ParamName.AsSpan(2, ReportParameter.ParamName.Length - 2)))).FirstOrDefault();
                            if(lVariable != null)
                            {
                                if (string.IsNullOrEmpty(valueText) == false)
                                {
                                    lVariable.Value = valueText;
                                }
                                else
                                {
                                    lVariable.Value = string.Empty;
                                }
                            }

                        }
                    }

                }
                else 
                {
                    //there is no value for the parameter
                    if(ReportParameter.ParamName.StartsWith("p_"))
                    {
                        ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                    }
                    else if(ReportParameter.ParamName.StartsWith("v_"))
                    {
                        ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;

                        // This mirrors the lookup above, so an empty value also blanks the "l_"
                        // companion outside design mode.
                        if (ReportController.IsDesignMode == false)
                        {
                            var lVariable = theRptDocument.Dictionary.Variables.ToList().Where(lb => lb.Name.Equals(string.Concat("l_", ReportParameter.ParamName.AsSpan(2, ReportParameter.ParamName.Length - 2)))).FirstOrDefault();
                            if(lVariable != null)
                            {
                                lVariable.Value = string.Empty;
                            }
                        }
                    }
                }
            }
        }


        return true;
    }

    /// <summary>
    /// Resets the value, the save flag and both no-value flags, which leaves the control as if
    /// nothing had been loaded.
    /// </summary>
    public override void ClearParameterData()
    {
        try
        {
            ClearingParameter = true;

            _integerSingleControl.ParameterValue = null;
            _integerSingleControl.SaveParameter = false;
            _integerSingleControl.NoStartValue = false;
            _integerSingleControl.NoEndValue = false;
        }
        finally
        {
            ClearingParameter = false;
        }
    }

    /// <summary>
    /// Adds one detail row from GetParameterData. Count is 0 and both no-value checks are false;
    /// EndText is stored as empty because GetParameterData never sets it.
    /// </summary>
    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        var p = GetParameterData();

        var nRow = savedParamDetailTable.NewRow(true);
        nRow.Count = 0;
        nRow.ParameterName = ReportParameter.ParamName ?? string.Empty;
        nRow.NoStartCheck = false;
        nRow.NoEndCheck = false;
        nRow.StartText = p.StartText ?? string.Empty;
        nRow.EndText = p.EndText ?? string.Empty;
        nRow.SavedParamHeaderId = parameterHeaderId;
    }

    public override void StartDropDown(string connectionString)
    {
        // The SQL runs only while the item list is null or empty. A filled list is reused, while
        // an empty result is queried again on the next call.
        if(_integerSingleControl.ParameterComboItems == null || _integerSingleControl.ParameterComboItems.Count <= 0)
        {
            var nList = new ObservableCollection<StringItem>();
            FillCombosFromSql2(connectionString, ReportParameter.ListSqlStatement, ReportParameter.ListSqlKey ?? string.Empty, ReportParameter.ShowListSqlKey, ref nList);
            _integerSingleControl.ParameterComboItems = nList;
        }
    }

    /// <summary>
    /// Adds this parameter's control to the shared list the viewer displays.
    /// </summary>
    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        paramControlList.Add(_integerSingleControl);
    }

    /// <summary>
    /// Looks for an item of the form "Name=value", matching the name case-insensitively with the
    /// current culture. The first matching item decides the result and ends the loop. Returns
    /// whether a value was applied.
    /// </summary>
    public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        var found = false;

        foreach (var item in passedParams)
        {
            if (item.StartsWith($"{ReportParameter.ParamName}=", System.StringComparison.CurrentCultureIgnoreCase))
            {
                // Takes everything after the first '=', trimmed and upper-cased, so "p_Count= 42"
                // yields "42".
                var valueString = item[(item.IndexOf('=') + 1)..].Trim().ToUpper();

                // An empty value ends the search with found still false, so the control is cleared
                // below.
                if(string.IsNullOrEmpty(valueString?.Trim()))
                    break;

                if(string.IsNullOrEmpty(ReportParameter.ListSqlStatement) == false)
                {
                    StartDropDown(StaticData.SqlConnectionString);

                    // Only a non-editable list rejects values. It rejects when no items loaded or
                    // when no key matches, with both sides upper-cased so case is ignored; an
                    // editable combo or free entry accepts any value.
                    if(ReportParameter.IsComboEditable == false)
                    {
                        if(_integerSingleControl.ParameterComboItems == null || _integerSingleControl.ParameterComboItems.Any() == false)
                            break;

                        if(_integerSingleControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == valueString?.Trim().ToUpper()) == false)
                            break;
                    }
                }

                found = true;
                // A value that passes the checks but is not numeric becomes 0.
                int.TryParse(valueString, out var n);

                _integerSingleControl.NoStartValue = false;
                _integerSingleControl.NoEndValue = false;
                _integerSingleControl.ParameterValue = n;

                break;
            }
        }

        //if we find one set then all must be set
        if (found == false)
            ClearParameterData();

        // When nothing matched, the control was already cleared just above, so a parameter that
        // was not passed in starts empty.
        return found;
    }


    /// <summary>
    /// Returns zero or one string: the trimmed control value, or an empty list when the control
    /// holds no text.
    /// </summary>
    public override List<string> GetValueStrings()
    {
        var ret = new List<string>();

        var val = string.Empty;

        val = _integerSingleControl.ParameterValue?.ToString().Trim();

        if(string.IsNullOrEmpty(val?.Trim()) == false)
            ret.Add(val);

        return ret;
    }

}
