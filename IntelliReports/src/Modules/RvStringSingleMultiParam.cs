/*
 * Wraps a StringSingleMulti control as a report parameter holding a list of string values, which
 * it turns into SQL where-clause text and a display string for a Stimulsoft report. The
 * constructor links the control back to this instance, so each can reach the other.
 * LoadReportParameter copies prompt, required flag and entry mode to the control. LoadParameter,
 * CheckForPassedInParameters and the control itself fill the control's ParameterItemList.
 * UpdateReportParameter validates that list and writes ParamWhereList and the report variable,
 * while SaveParameter and GetValueStrings read the same list.
 */
using System.Linq;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using WahooORM;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Stimulsoft.Report.Components;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Windows.Documents;

namespace IntelliReports.Modules;

public class RvStringSingleMultiParam : ReportViewerParameter
{
    /// <summary>
    /// Created once in the constructor; its ParameterItemList is the single store of values that
    /// every method below reads or fills.
    /// </summary>
    private readonly StringSingleMulti _stringSingleMultiControl;
    public override string? ParameterName { get; set; }
    /// <summary>
    /// True only while ClearParameterData runs; the finally block there resets it even if a control
    /// setter throws.
    /// </summary>
    public bool ClearingParameter { get; set; }
    /// <summary>
    /// No state of its own: reads and writes the control's SaveParameter flag, which LoadParameter
    /// and ClearParameterData also set.
    /// </summary>
    public override bool SaveCheck
    {
        get => _stringSingleMultiControl.SaveParameter;
        set => _stringSingleMultiControl.SaveParameter = value;
    }

    public RvStringSingleMultiParam()
    {
        // The object initializer hands the control a back-reference to this wrapper before any
        // other member runs.
        _stringSingleMultiControl = new StringSingleMulti
        {
            StringSingleMultiParam = this
        };
    }

    public override void SetFocus()
    {
        _stringSingleMultiControl.Focus();
    }

    /// <summary>
    /// Returns a freshly constructed item with nothing set; the actual values live in the control's
    /// ParameterItemList.
    /// </summary>
    public override RangeParameterItem GetParameterData()
    {
        return new RangeParameterItem();
    }
    /// <summary>
    /// Clears first so a reload replaces earlier values instead of appending to them. With no saved
    /// values it falls back to ReportParameter.DefaultValue split on commas: "A, B" yields
    /// StartText "A" and "B" with DisplayText "[  A  ]" and "[  B  ]". In that case SaveParameter
    /// stays false from the clear, and only saved values switch it on.
    /// </summary>
    public override void LoadParameter(List<RangeParameterItem>? parameterValues)
    {
        //  This is for when we reload the parameters

        ClearParameterData();

        if (parameterValues == null || !parameterValues.Any())
        {
            if (!string.IsNullOrEmpty(ReportParameter.DefaultValue))
            {
                var parms = ReportParameter.DefaultValue.Split(',');

                foreach (var parm in parms)
                {
                    var item = new RangeParameterItem
                    {
                        StartText  = parm?.Trim() ?? string.Empty,
                        DisplayText = (parm != null ? "[  " + parm.Trim() + "  ]" : string.Empty)
                    };

                    _stringSingleMultiControl.ParameterItemList.Add(item);
                }
            }

            // Defaults are loaded only when nothing was passed, so saved values never mix with
            // defaults.
            return;
        }

        if (parameterValues != null && parameterValues.Any())
        {
            // Values came from a saved set, so the control's save flag is turned on to match.
            _stringSingleMultiControl.SaveParameter = true;

            foreach (var parm in parameterValues)
            {
                // A null StartText stays null here, and its DisplayText becomes "[    ]" because
                // concatenating null adds nothing.
                var item = new RangeParameterItem
                {
                    StartText = parm.StartText?.Trim(),
                    DisplayText = "[  " + parm.StartText?.Trim() + "  ]"
                };

                _stringSingleMultiControl.ParameterItemList.Add(item);
            }
        }
    }
    public override void LoadReportParameter()
    {
        // The title falls back from PromptText to ParamName and then to an empty string.
        _stringSingleMultiControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
        _stringSingleMultiControl.IsRequired = ReportParameter.Required;
        // Free entry is used only when there is no list SQL; otherwise choices come from the combo
        // list that StartDropDown fills.
        _stringSingleMultiControl.IsFreeEntry = string.IsNullOrEmpty(ReportParameter.ListSqlStatement);
        _stringSingleMultiControl.CbIsEditable = ReportParameter.IsComboEditable;
    }
    /// <summary>
    /// Acts only when ParamName starts with "p_"; any other name returns true without touching the
    /// report. The first pass validates every item and returns false on the first bad one. The
    /// second pass builds the where text and display string, so nothing is written when validation
    /// fails.
    /// </summary>
    public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
    {
        if (!string.IsNullOrEmpty(ReportParameter.ParamName))
        {
            if (ReportParameter.ParamName.StartsWith("p_"))
            {
                // Cleared on every run so repeated updates do not pile up clauses from earlier
                // runs.
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();
                var valueCount = 0;

                foreach (var item in _stringSingleMultiControl.ParameterItemList)
                {
                    // Counts every item, blank ones included, so the bracketed number in the
                    // message is the item's 1-based position in the list.
                    valueCount++;

                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter)
                    {
                        if (!string.IsNullOrEmpty(item.StartText?.Trim()))
                        {
                            // Blank values skip validation. decimal.TryParse uses the current
                            // culture's number format.
                            if (!decimal.TryParse(item.StartText?.Trim(), out _))
                            {
                                WpfMessageBox.Show(windowOwner, @"The value for " + ReportParameter.PromptText + @"[" + valueCount + @"] is not a valid Currency. Please fix and try again",
                                    "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.None);
                                return false;
                            }
                        }
                    }
                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.TypeParameter)
                    {
                        if (!string.IsNullOrEmpty(item.StartText?.Trim()))
                        {
                            // Only the first character is checked first: any value starting with 0
                            // or 1 passes. Anything else must parse as a bool as a whole, such as
                            // "True" or "false".
                            var type = item.StartText?.Trim().ToLower()[0];
                            if (type != '0' && type != '1')
                            {
                                if (!bool.TryParse(item.StartText?.Trim(), out _))
                                {
                                    WpfMessageBox.Show(windowOwner, @"The value for " + ReportParameter.PromptText + @"[" + valueCount + @"] is not a valid Type. Please fix and try again",
                                        "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.None);
                                    return false;
                                }
                            }
                        }
                    }
                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter)
                    {
                        if (!string.IsNullOrEmpty(item.StartText?.Trim()))
                        {
                            // int.TryParse rejects decimals and values outside the Int32 range,
                            // for example "2.5".
                            if (!int.TryParse(item.StartText?.Trim(), out _))
                            {
                                WpfMessageBox.Show(windowOwner, @"the value for " + ReportParameter.PromptText + @"[" + valueCount + @"] is not a valid Number. Please fix and try again",
                                    "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.None);
                                return false;
                            }
                        }
                    }
                }

                var fieldCount = 0;
                var parameterDisplayList = string.Empty;
                var startText = string.Empty;

                // FieldName may hold several comma-separated keys, each resolved to a table and
                // field. Keys that resolve to no field name are skipped and do not advance
                // fieldCount.
                var fieldSplit = ReportParameter.FieldName?.Split(',');

                if (fieldSplit != null)
                {
                    foreach (var key in fieldSplit)
                    {
                        var (tableName, fieldName) = ReportController.GetTableAndFieldValues(key);

                        if (string.IsNullOrEmpty(fieldName))
                        {
                            continue;
                        }

                        fieldCount += 1;

                        // Reset for each field; from here it counts only non-blank values, so
                        // blank items neither open nor extend a clause.
                        valueCount = 0;

                        foreach (var item in _stringSingleMultiControl.ParameterItemList)
                        {
                            startText = string.Empty;
                            startText = item.StartText?.Trim() ?? string.Empty;
                            if (!string.IsNullOrEmpty(item.StartText?.Trim()))
                            {
                                valueCount++;

                                // The first non-blank value opens the clause: field name, the
                                // keyword from ResolveParamIncludeOrExcludeForSet, " (", then the
                                // value as returned by ResolveDataType. A table with no entry gets
                                // a new one, and an empty entry is replaced. An entry that already
                                // has text gets " and " plus this clause, so two fields on one
                                // table become "f1 op (x, y) and f2 op (x, y)".
                                if (valueCount == 1)
                                {
                                    if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                    {
                                        ReportParameter.ParamWhereList.Add(tableName, fieldName + " " +
                                                                                      ReportController
                                                                                          .ResolveParamIncludeOrExcludeForSet(ReportParameter
                                                                                              .ParamIncludeOrExclude) +
                                                                                      @" (" +
                                                                                      ReportController.ResolveDataType(
                                                                                          ReportParameter.DataType,
                                                                                          item.StartText?.Trim() ?? string.Empty));
                                    }
                                    else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                    {
                                        ReportParameter.ParamWhereList[tableName] = fieldName + " " +
                                                                                     ReportController
                                                                                         .ResolveParamIncludeOrExcludeForSet(ReportParameter
                                                                                             .ParamIncludeOrExclude) +
                                                                                     @" (" +
                                                                                     ReportController.ResolveDataType(
                                                                                         ReportParameter.DataType,
                                                                                         item.StartText?.Trim() ?? string.Empty);
                                    }
                                    else
                                    {
                                        ReportParameter.ParamWhereList[tableName] += @" and " + fieldName + " " +
                                                                                     ReportController
                                                                                         .ResolveParamIncludeOrExcludeForSet(ReportParameter
                                                                                             .ParamIncludeOrExclude) +
                                                                                     @" (" +
                                                                                     ReportController.ResolveDataType(
                                                                                         ReportParameter.DataType,
                                                                                         item.StartText?.Trim() ?? string.Empty);
                                    }
                                }
                                else
                                {
                                    // Every later non-blank value is appended after a comma inside
                                    // the clause that is still open.
                                    ReportParameter.ParamWhereList[tableName] += @", " +
                                                                                 ReportController
                                                                                     .ResolveDataType(
                                                                                         ReportParameter.DataType,
                                                                                         item.StartText?.Trim() ?? string.Empty);
                                }
                            }

                            // The display string is built only while processing the first named
                            // field, so several fields do not repeat the values. With PromptText
                            // "Region" and values "N" and "S" it reads "Region: (N, S)".
                            if (fieldCount == 1)
                            {
                                if (valueCount == 1)
                                {
                                    if (!string.IsNullOrEmpty(startText))
                                    {
                                        parameterDisplayList = ReportParameter.PromptText + @": (" + startText;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(startText))
                                    {
                                        parameterDisplayList = parameterDisplayList + @", " + startText;
                                    }
                                }
                            }
                        }

                        // The parenthesis is closed only if a value opened it; when every value is
                        // blank, this field leaves the table entry untouched.
                        if (valueCount > 0)
                        {
                            ReportParameter.ParamWhereList[tableName] += ")";
                        }

                        if (fieldCount == 1 && valueCount > 0)
                        {
                            parameterDisplayList = parameterDisplayList + ")";
                        }
                    }
                }

                // Assumes the report dictionary holds a variable named ParamName of type
                // StiExpression. SetAllUserParamsVariable is called only when there is display
                // text; otherwise the variable is just set to empty.
                if (!string.IsNullOrEmpty(parameterDisplayList))
                {
                    ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value =
                        parameterDisplayList ?? "";
                    SetAllUserParamsVariable(theRptDocument, parameterDisplayList ?? "", ReportParameter.ParamName);
                }
                else
                {
                    ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value =
                        string.Empty;
                }
            }
        }
        // Also reached when ParamName is empty or lacks the prefix, so those parameters always
        // pass.
        return true;
    }
    public override void ClearParameterData()
    {
        try
        {
            // The flag is raised for the duration of the reset and lowered in the finally block
            // whatever happens.
            ClearingParameter = true;
            _stringSingleMultiControl.ParameterValue = string.Empty;
            _stringSingleMultiControl.ParameterItemList.Clear();
            _stringSingleMultiControl.SaveParameter = false;
            _stringSingleMultiControl.NoStartValue = false;
            _stringSingleMultiControl.NoEndValue = false;
        }
        finally
        {
            ClearingParameter = false;
        }
    }
    /// <summary>
    /// Adds one detail row per list item, blank ones included, with Count as the 1-based position
    /// and null texts stored as empty strings.
    /// </summary>
    public override void SaveParameter(WahooORM.WahooTable<Galteza.Data.Tables.SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        var valueCount = 0;

        foreach (var item in _stringSingleMultiControl.ParameterItemList)
        {
            valueCount++;
            var row = savedParamDetailTable.NewRow(true);
            row.Count = valueCount;
            row.ParameterName = ReportParameter.ParamName ?? string.Empty;
            row.NoStartCheck = item.NoStartCheck;
            row.NoEndCheck = item.NoEndCheck;
            row.StartText = item.StartText ?? string.Empty;
            row.EndText = item.EndText ?? string.Empty;
            row.SavedParamHeaderId = parameterHeaderId;
        }
    }
    public override void StartDropDown(string connectionString)
    {
        // The combo list is filled from SQL only when it is missing or empty, so later calls reuse
        // the list already loaded.
        if (_stringSingleMultiControl.ParameterComboItems == null || _stringSingleMultiControl.ParameterComboItems.Count <= 0)
        {
            var paramComboList = new ObservableCollection<StringItem>();
            // FillCombosFromSql2 fills the new collection through the ref argument, and the
            // control then receives that collection.
            FillCombosFromSql2(connectionString, ReportParameter.ListSqlStatement, ReportParameter.ListSqlKey ?? string.Empty, ReportParameter.ShowListSqlKey, ref paramComboList);
            _stringSingleMultiControl.ParameterComboItems = paramComboList;
        }
    }
    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
         // The caller's collection receives the same control instance each time this is called.
         paramControlList.Add(_stringSingleMultiControl);
    }
    /// <summary>
    /// Looks for an entry of the form "ParamName=value", matching the prefix ignoring case. Only
    /// the first matching entry is used, because both branches break. The text after the first '='
    /// is trimmed and upper-cased, so "p_region= north " gives "NORTH". A missing match or a blank
    /// value clears the control and returns false.
    /// </summary>
    public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        var valueFound = false;

        foreach (var item in passedParams)
        {
            if (item.StartsWith(ReportParameter.ParamName + @"=",StringComparison.CurrentCultureIgnoreCase))
            {
                var value= item.Substring(item.IndexOf(@"=", StringComparison.Ordinal) + 1)?.Trim().ToUpper();

                if (!string.IsNullOrEmpty(value?.Trim()))
                {
                    valueFound = true;
                    var parm = new RangeParameterItem
                    {
                        NoStartCheck = false, NoEndCheck = false, StartText = value, DisplayText = "[  " + value + "  ]" 
                    };
                    // Goes through the control's ItemAdd instead of adding to ParameterItemList
                    // directly.
                    _stringSingleMultiControl.ItemAdd(parm);
                    break;
                }
                valueFound = false;
                break;
            }
        }

        if (!valueFound)
        {
            ClearParameterData();
        }

        return valueFound;
    }
    /// <summary>
    /// Returns the trimmed, non-blank StartText values in list order. Blank items are dropped, so
    /// this can return fewer entries than SaveParameter writes rows.
    /// </summary>
    public override List<string> GetValueStrings()
    {
        var values = new List<string>();
        string? value;

        foreach (var item in _stringSingleMultiControl.ParameterItemList)
        {
            value = string.Empty;
            value = item.StartText?.Trim();
            if (!string.IsNullOrEmpty(value))
            {
                values.Add(value);
            }
        }
        return values;
    }
}
